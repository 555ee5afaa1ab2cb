// Stand-in for the Unity engine: WWW and WWWForm, doing real HTTP through HttpClient (hosts sent through WebHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		/// <summary>
		/// The bytes go out as a Base64 text field of the url-encoded form, unlike Unity, which
		/// switches the form to multipart/form-data and sends them as a file part.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents)); }
		public Dictionary<string, string> headers { get { return m_Headers; } }
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
		public override string ToString() { return Encoding.UTF8.GetString(data); }
	}

	/// <summary>One web request, started when made; isDone turns true when the answer (or the failure) is in.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly Task m_Task;
		private byte[] m_Bytes = new byte[0];
		private string m_Error;
		private volatile bool m_Done;
		private Texture2D m_Texture;
		public string url { get; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Task = Task.Run(() => Fetch(url, postData, headers));
		}

		private async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				string real = WebHost.Rewrite(address);
				if (real == null) { m_Error = "Cannot resolve destination host"; return; }
				Uri u = new Uri(real);
				if (u.IsFile) { m_Bytes = File.ReadAllBytes(u.LocalPath); return; }
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, u);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage res = await WebHost.Client.SendAsync(req).ConfigureAwait(false))
				{
					m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					foreach (var h in res.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					foreach (var h in res.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					responseHeaders["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e.InnerException?.Message ?? e.Message; }
			finally { m_Done = true; }
		}

		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !m_Done; } }
		/// <summary>
		/// Only 0 or 1 here, where Unity reports the fraction done while the transfer runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(bytes); }
				return m_Texture;
			}
		}
		public AssetBundle assetBundle { get { return m_Done && m_Error == null ? AssetBundle.LoadFromMemory(m_Bytes) : null; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
		public void Dispose() { }
	}
}
