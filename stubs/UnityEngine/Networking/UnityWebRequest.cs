// Stand-in for the Unity engine: UnityWebRequest with its download and upload handlers, doing real HTTP through
// HttpClient (every host sent through WebHost, as WWW does). The request runs on another thread; it is done when
// a frame of the loop sees it finished. Asset bundles fetched with a version hash are kept in the Caching folder
// and read from there the next time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal volatile byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }
		public bool isDone { get; internal set; }
		/// <summary>Checks the whole answer on the main thread; an error text when it cannot be used.</summary>
		internal virtual string Complete() { return null; }
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		private Texture2D m_Texture;
		public DownloadHandlerTexture() { }
		/// <summary>
		/// The readable flag is ignored here; in Unity it decides whether the texture's pixels stay
		/// readable from script.
		/// </summary>
		public DownloadHandlerTexture(bool readable) { }
		/// <summary>The answer decoded as a PNG or JPEG.</summary>
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null && m_Data != null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(m_Data); }
				return m_Texture;
			}
		}
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		internal readonly Hash128 m_Hash;
		internal readonly string m_Name;
		private AssetBundle m_Bundle;
		public DownloadHandlerAssetBundle(string url, uint crc) : this(url, default(Hash128), crc) { }
		/// <summary>
		/// The crc is ignored and no checksum is checked, while Unity fails the download when a
		/// nonzero crc does not match the bundle.
		/// </summary>
		public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
		{
			m_Hash = hash;
			m_Name = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? Path.GetFileName(u.AbsolutePath) : Path.GetFileName(url ?? "");
		}
		internal string CacheFile { get { return m_Hash.isValid ? Caching.FileOf(m_Name, m_Hash) : null; } }
		public AssetBundle assetBundle { get { return m_Bundle; } }
		public static AssetBundle GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle; }
		internal override string Complete()
		{
			m_Bundle = m_Data != null ? AssetBundle.LoadFromMemory(m_Data) : null;
			return m_Bundle == null ? "Failed to decompress data for the AssetBundle '" + m_Name + "'." : null;
		}
	}

	public class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";

		private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private UnityWebRequestAsyncOperation m_Op;
		private volatile bool m_Finished, m_Aborted;
		private string m_Error;
		private long m_Code;
		private Result m_Result = Result.InProgress;

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		/// <summary>Seconds after which the request fails; 0 waits as long as the connection does.</summary>
		public int timeout { get; set; }

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UploadHandlerRaw up = new UploadHandlerRaw(formData.data);
			formData.headers.TryGetValue("Content-Type", out string type);
			up.contentType = type;
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
		}
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, hash, crc), null);
		}

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with no name");
			m_RequestHeaders[name] = value ?? "";
		}
		public string GetRequestHeader(string name) { return m_RequestHeaders.TryGetValue(name, out string v) ? v : ""; }
		public string GetResponseHeader(string name) { return isDone && m_ResponseHeaders.TryGetValue(name, out string v) ? v : null; }
		public Dictionary<string, string> GetResponseHeaders() { return isDone ? new Dictionary<string, string>(m_ResponseHeaders) : null; }

		public bool isDone { get { return m_Op != null && m_Op.isDone; } }
		public string error { get { return isDone ? m_Error : null; } }
		public long responseCode { get { return isDone ? m_Code : 0; } }
		public Result result { get { return isDone ? m_Result : Result.InProgress; } }
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public bool isHttpError { get { return result == Result.ProtocolError; } }

		/// <summary>Starts the request (once; later calls give back the same operation).</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Op != null) return m_Op;
			m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
			if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			string cache = (downloadHandler as DownloadHandlerAssetBundle)?.CacheFile;
			Task.Run(() => Fetch(cache));
			Engine.AddPoller(Poll);
			return m_Op;
		}
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
		public void Abort() { m_Aborted = true; m_Cancel.Cancel(); }
		public void Dispose() { if (!m_Finished) { m_Aborted = true; m_Cancel.Cancel(); } downloadHandler?.Dispose(); uploadHandler?.Dispose(); }

		private bool Poll()
		{
			if (!m_Finished) return false;
			if (m_Error == null && downloadHandler != null)
			{
				string bad = downloadHandler.Complete();
				if (bad != null) { m_Error = bad; m_Result = Result.DataProcessingError; }
			}
			if (downloadHandler != null) downloadHandler.isDone = true;
			m_Op.Complete();
			return true;
		}

		private void Fail(Result r, string message) { m_Result = r; m_Error = message; }

		private async Task Fetch(string cacheFile)
		{
			try
			{
				if (cacheFile != null && File.Exists(cacheFile))
				{
					Receive(File.ReadAllBytes(cacheFile));
					m_Code = 200; m_Result = Result.Success;
					return;
				}
				string real = WebHost.Rewrite(url);
				if (real == null) { Fail(Result.ConnectionError, "Cannot resolve destination host"); return; }
				Uri u = new Uri(real);
				if (u.IsFile)
				{
					if (!File.Exists(u.LocalPath)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
					Receive(File.ReadAllBytes(u.LocalPath));
					m_Code = 200; m_Result = Result.Success;
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), u);
				if (uploadHandler != null && uploadHandler.data != null)
				{
					req.Content = new ByteArrayContent(uploadHandler.data);
					if (!string.IsNullOrEmpty(uploadHandler.contentType)) req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
				}
				foreach (KeyValuePair<string, string> h in m_RequestHeaders)
				{
					if (req.Headers.TryAddWithoutValidation(h.Key, h.Value) || req.Content == null) continue;
					req.Content.Headers.Remove(h.Key);
					req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage res = await WebHost.Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await res.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
					foreach (var h in res.Headers) m_ResponseHeaders[h.Key] = string.Join(",", h.Value);
					foreach (var h in res.Content.Headers) m_ResponseHeaders[h.Key] = string.Join(",", h.Value);
					m_Code = (int)res.StatusCode;
					Receive(body);
					if (m_Code >= 400) { Fail(Result.ProtocolError, "HTTP/1.1 " + m_Code + " " + res.ReasonPhrase); return; }
					m_Result = Result.Success;
					if (cacheFile != null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						File.WriteAllBytes(cacheFile, body);
					}
				}
			}
			catch (OperationCanceledException) { Fail(Result.ConnectionError, m_Aborted ? "Request aborted" : "Request timeout"); }
			catch (Exception e) { Fail(Result.ConnectionError, e.InnerException?.Message ?? e.Message); }
			finally { m_Finished = true; }
		}

		private void Receive(byte[] body) { if (downloadHandler != null) downloadHandler.m_Data = body; }
	}
}
