// Stand-in for the Unity engine's web layer: the host setting. Every request the game makes to a host it names
// (game-api.example, cdn.example, ...) goes to the address this setting gives, on this machine, never to the named host.
using System;
using System.Net.Http;

namespace UnityEngine.Networking
{
	public static class WebHost
	{
		/// <summary>Where named hosts are sent, e.g. "http://127.0.0.1:5000" (host setting; UNITY_SERVER_URL by default).</summary>
		public static string Target = Environment.GetEnvironmentVariable("UNITY_SERVER_URL");
		internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(60) };

		/// <summary>The URL that is really fetched; null when a named host has no target set (the request then fails).</summary>
		public static string Rewrite(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return null;
			if (u.IsFile) return url;
			if (u.IsLoopback) return url;
			if (string.IsNullOrEmpty(Target)) return null;
			Uri t = new Uri(Target);
			UriBuilder b = new UriBuilder(u) { Scheme = t.Scheme, Host = t.Host, Port = t.Port };
			string prefix = t.AbsolutePath.TrimEnd('/');
			if (prefix.Length > 0) b.Path = prefix + u.AbsolutePath;
			return b.Uri.ToString();
		}
	}
}
