// ゲームサーバーの代役 (stand-in for the game's server): a console program on 127.0.0.1 that answers the client's
// /v1/init/exec, /v1/api/exec and /v1/mst/exec calls and serves the asset bundle manifest and bundles under /asset/, a blank placeholder for each movie under /movie/ and for each news banner's image.
// Usage: GameServer [--port N] [--data DIR (default: TEMP/GameServer-data)] [--bundles DIR] [--catalog FILE] [--bundle-version V] [--maintenance 000000] [--quiet 1]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>API が断るときに投げる (error envelope with retry)</summary>
	public class ApiError : Exception
	{
		public long Code; public int Retry;
		public ApiError(long code, string message, int retry = 2) : base(message) { Code = code; Retry = retry; }
	}

	public static class Program
	{
		public const long SUCCESS = 10000, INVALID_UUID = 21000;
		public const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
		static readonly JsonSerializerOptions JsonOpt = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public static Store Store;
		public static JsonObject Catalog;
		static string m_DataFile, m_BundleDir, m_BundleVersion = "0.0.0", m_Maintenance = "000000";
		static readonly object m_Lock = new object();
		static bool m_Quiet;

		/// <summary>リクエストのログは stderr へ (--quiet 1 で出さない)</summary>
		public static void Log(string text) { if (!m_Quiet) Console.Error.WriteLine(text); }

		public static int Main(string[] args)
		{
			int port = 0;
			string dataDir = null, catalog = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": dataDir = args[i + 1]; break;
					case "--bundles": m_BundleDir = args[i + 1]; break;
					case "--catalog": catalog = args[i + 1]; break;
					case "--bundle-version": m_BundleVersion = args[i + 1]; break;
					case "--maintenance": m_Maintenance = args[i + 1]; break;
					case "--quiet": m_Quiet = args[i + 1] != "0"; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			string home = ProjectDir();
			dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "GameServer-data");
			m_BundleDir = m_BundleDir ?? Path.Combine(home, "bundles");
			Catalog = JsonNode.Parse(File.ReadAllText(catalog ?? Path.Combine(home, "catalog.json"))).AsObject();
			Directory.CreateDirectory(dataDir);
			m_DataFile = Path.Combine(dataDir, "users.json");
			Store = File.Exists(m_DataFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(m_DataFile), JsonOpt) : new Store();

			// 127.0.0.1 だけで待つ。Host ヘッダは見ない (クライアントは game-api.example などの名前のまま来てよい)
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("listening http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
			Console.Out.Flush();
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				System.Threading.Tasks.Task.Run(() => Serve(client));
			}
		}

		/// <summary>GameServer.csproj のあるフォルダ (bin/ から上へ探す)</summary>
		static string ProjectDir()
		{
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "GameServer.csproj"))) return d.FullName;
			}
			return AppContext.BaseDirectory;
		}

		/// <summary>1 接続 1 リクエスト (HTTP/1.1, Connection: close)</summary>
		static void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream net = client.GetStream())
			{
				try
				{
					// ヘッダ
					var head = new List<byte>();
					while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
					{
						int b = net.ReadByte();
						if (b < 0) return;
						head.Add((byte)b);
					}
					string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
					string[] first = lines[0].Split(' ');
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (string l in lines.Skip(1).Where(l => l.Contains(':'))) headers[l.Substring(0, l.IndexOf(':')).Trim()] = l.Substring(l.IndexOf(':') + 1).Trim();
					byte[] input = ReadBody(net, headers);

					string target = first.Length > 1 ? first[1] : "/";
					var uri = new Uri(target.StartsWith("/") ? "http://127.0.0.1" + target : target);
					string path = uri.AbsolutePath, value;
					byte[] body; string type = "application/json; charset=utf-8", status = "200 OK";
					if (path.EndsWith("/exec") && first[0] == "POST")
					{
						string param = ReadApiParam(headers.TryGetValue("Content-Type", out value) ? value : null, input);
						string text;
						lock (m_Lock) { text = Exec(path, uri.Query, headers.TryGetValue("App-Id", out value) ? value : null, param); }
						body = Encoding.UTF8.GetBytes(text);
					}
					else if (path.StartsWith("/asset/") && (body = Bundle(path)) != null)
					{
						type = "application/zip";
					}
					else if ((body = BannerImage(path)) != null)
					{
						type = "image/png";
					}
					else if (path.StartsWith("/movie/"))
					{
						// the resource server's movies (the opening) were never made: a blank placeholder, a movie of no frames
						type = "video/mp4"; body = new byte[0];
					}
					else
					{
						status = "404 Not Found"; type = "text/plain"; body = Encoding.UTF8.GetBytes("not found: " + path);
					}
					Log(first[0] + " " + target + " -> " + status + " " + body.Length + "b");
					byte[] resHead = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					net.Write(resHead, 0, resHead.Length);
					net.Write(body, 0, body.Length);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("error: " + e);
				}
			}
		}

		/// <summary>Content-Length か chunked の本文</summary>
		static byte[] ReadBody(Stream net, Dictionary<string, string> headers)
		{
			var ms = new MemoryStream();
			string value;
			if (headers.TryGetValue("Transfer-Encoding", out value) && value.Contains("chunked"))
			{
				while (true)
				{
					var line = new StringBuilder();
					for (int b; (b = net.ReadByte()) >= 0 && b != '\n';) if (b != '\r') line.Append((char)b);
					int size = Convert.ToInt32(line.ToString().Split(';')[0].Trim(), 16);
					if (size == 0) break;
					Copy(net, ms, size);
					net.ReadByte(); net.ReadByte();
				}
			}
			else if (headers.TryGetValue("Content-Length", out value))
			{
				Copy(net, ms, long.Parse(value));
			}
			return ms.ToArray();
		}

		static void Copy(Stream from, Stream to, long count)
		{
			var buf = new byte[8192];
			for (int n; count > 0 && (n = from.Read(buf, 0, (int)Math.Min(buf.Length, count))) > 0; count -= n) to.Write(buf, 0, n);
		}

		/// <summary>
		/// The client posts a form whose field api_param is Base64(UTF-8 JSON) (HTTP.cs Request). Accepts the
		/// urlencoded and the multipart form, and for curl a body that is the JSON itself.
		/// </summary>
		static string ReadApiParam(string contentType, byte[] raw)
		{
			string text = Encoding.UTF8.GetString(raw);
			if (text.TrimStart().StartsWith("{")) return text;
			string b64 = null;
			if (contentType != null && contentType.StartsWith("multipart/form-data"))
			{
				Match m = Regex.Match(text, "name=\"api_param\"[^\\n]*\\n(?:[^\\r\\n]+\\r?\\n)*\\r?\\n([^\\r\\n]*)");
				if (m.Success) b64 = m.Groups[1].Value;
			}
			else
			{
				foreach (string pair in text.Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == "api_param")
						b64 = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				}
			}
			if (string.IsNullOrEmpty(b64)) return null;
			// Base64 に空白は無いので、'+' を空白にした送り手の分を戻す
			return Encoding.UTF8.GetString(Convert.FromBase64String(b64.Trim().Replace(' ', '+')));
		}

		/// <summary>One batch: api0..apiN from the query (or the body's key order), run in order on one user.</summary>
		static string Exec(string path, string query, string appId, string input)
		{
			JsonObject body = null;
			try { body = input == null ? null : JsonNode.Parse(input) as JsonObject; } catch (JsonException) { }
			if (body == null) return Envelope(400, "bad api_param", 2, new JsonObject()).ToJsonString();

			var apis = new List<string>();
			foreach (Match m in Regex.Matches(query ?? "", "api(\\d+)=([A-Za-z0-9_]+)"))
			{
				int n = int.Parse(m.Groups[1].Value);
				if (n == apis.Count) apis.Add(m.Groups[2].Value);	// api0, api1, … の順 (同じ番号の重なりは捨てる)
			}
			if (apis.Count == 0) apis.AddRange(body.Select(kv => kv.Key));

			var c = new Ctx { Now = DateTime.Now, User = FindUser(appId, body) };
			string before = JsonSerializer.Serialize(Store, JsonOpt);
			var ret = new JsonObject();
			try
			{
				foreach (string api in apis)
				{
					c.P = body[api] as JsonObject ?? new JsonObject();
					Apis.Handler h;
					if (!Apis.Table.TryGetValue(api, out h))
					{
						Log("unhandled api " + api + ": answered with {}");
						ret[api] = new JsonObject();
						continue;
					}
					if (c.User == null && !Apis.NoUser.Contains(api))
						throw new ApiError(INVALID_UUID, "user not found", 3);
					if (c.User != null) Apis.RecoverLife(c);
					ret[api] = h(c);
				}
			}
			catch (ApiError e)
			{
				// 失敗したバッチの変更は捨てる
				Store = JsonSerializer.Deserialize<Store>(before, JsonOpt);
				Log("refused: " + e.Code + " " + e.Message);
				return Envelope(e.Code, e.Message, e.Retry, new JsonObject()).ToJsonString();
			}
			if (c.User != null) Save();
			JsonObject env = Envelope(SUCCESS, "", 0, ret);
			if (path.Contains("/mst/"))
			{
				// master_gasha_banner はルート直下から読まれる (MasterGashaBannerResponseParam)
				foreach (var kv in ret.ToList()) env[kv.Key] = kv.Value.DeepClone();
			}
			return env.ToJsonString();
		}

		/// <summary>§3.4 の封筒: ResponseHandler が読むキーをすべて入れる</summary>
		static JsonObject Envelope(long code, string message, int retry, JsonObject ret)
		{
			return new JsonObject
			{
				["error_code"] = code, ["error_message"] = message, ["retry"] = retry,
				["is_enable_version"] = true, ["bundle_version"] = m_BundleVersion,
				["maintenance"] = m_Maintenance, ["maintenance_text"] = new JsonArray("", "", "", "", "", ""),
				["server_date_time"] = DateTime.Now.ToString(DATE_FORMAT),
				["api_return"] = ret,
			};
		}

		/// <summary>
		/// App-Id carries the crypted_user_id (or user_id) that user_init handed out. Without one, a
		/// platform_user_id in the batch, or the only user there is.
		/// </summary>
		static User FindUser(string appId, JsonObject body)
		{
			if (!string.IsNullOrEmpty(appId))
				return Store.users.Values.FirstOrDefault(u => u.crypted_user_id == appId || u.user_id == appId);
			foreach (var kv in body)
			{
				string pid = (kv.Value as JsonObject)?["platform_user_id"]?.ToString();
				User u = string.IsNullOrEmpty(pid) ? null : Store.users.Values.FirstOrDefault(x => x.platform_user_id == pid);
				if (u != null) return u;
			}
			return Store.users.Count == 1 ? Store.users.Values.First() : null;
		}

		public static void Save()
		{
			string tmp = m_DataFile + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(Store, JsonOpt));
			File.Move(tmp, m_DataFile, true);
		}

		/// <summary>A news banner's image (its article_url), never made: a blank PNG of the news' width x height; null for any other path.</summary>
		static byte[] BannerImage(string path)
		{
			JsonNode news = Catalog["news"].AsArray().FirstOrDefault(n => "/" + n["article_url"] == path && path.EndsWith(".png"));
			if (news == null) return null;
			using (var image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(Apis.Int(news["width"], 1), Apis.Int(news["height"], 1)))
			using (var ms = new MemoryStream())
			{
				SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, ms);
				return ms.ToArray();
			}
		}

		// ---------------------------------------------------------------- asset bundles

		/// <summary>
		/// /asset/VERSION/PLATFORM/PLATFORM is the manifest bundle, /asset/VERSION/PLATFORM/NAME a bundle. A bundle
		/// is the first folder under the bundle root whose name has a variant (server.init) or that holds a file;
		/// its path is the bundle name, and it is served as a zip of the files under it.
		/// </summary>
		static byte[] Bundle(string path)
		{
			string[] parts = path.Split('/', 5);	// "", asset, version, platform, name
			if (parts.Length < 5) return null;
			string name = Uri.UnescapeDataString(parts[4]).ToLowerInvariant();
			Dictionary<string, string> bundles = FindBundles();
			if (name == parts[3].ToLowerInvariant())
			{
				var manifest = new JsonObject();
				foreach (var kv in bundles)
					manifest[kv.Key] = new JsonObject { ["hash"] = Hash(kv.Value), ["dependencies"] = new JsonArray() };
				return Zip(new[] { ("AssetBundleManifest", Encoding.UTF8.GetBytes(new JsonObject { ["bundles"] = manifest }.ToJsonString())) });
			}
			string dir;
			if (!bundles.TryGetValue(name, out dir)) return null;
			return Zip(Files(dir).Select(f => (Path.GetRelativePath(dir, f).Replace('\\', '/'), File.ReadAllBytes(f))));
		}

		static Dictionary<string, string> FindBundles()
		{
			var found = new Dictionary<string, string>();
			if (!Directory.Exists(m_BundleDir)) return found;
			var todo = new Stack<string>(Directory.GetDirectories(m_BundleDir));
			while (todo.Count > 0)
			{
				string d = todo.Pop();
				if (Path.GetFileName(d).Contains('.') || Directory.GetFiles(d).Any(f => !Path.GetFileName(f).StartsWith(".")))
					found[Path.GetRelativePath(m_BundleDir, d).Replace('\\', '/').ToLowerInvariant()] = d;
				else
					foreach (string sub in Directory.GetDirectories(d)) todo.Push(sub);
			}
			return found;
		}

		static IEnumerable<string> Files(string dir)
		{
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
				.Where(f => !Path.GetFileName(f).StartsWith(".")).OrderBy(f => f, StringComparer.Ordinal);
		}

		/// <summary>内容から決まる 128bit ハッシュ (Hash128 の代わり)</summary>
		static string Hash(string dir)
		{
			using (var md5 = MD5.Create())
			using (var ms = new MemoryStream())
			{
				foreach (string f in Files(dir))
				{
					byte[] n = Encoding.UTF8.GetBytes(Path.GetRelativePath(dir, f) + "\n");
					ms.Write(n, 0, n.Length);
					byte[] b = File.ReadAllBytes(f);
					ms.Write(b, 0, b.Length);
				}
				return Convert.ToHexString(md5.ComputeHash(ms.ToArray())).ToLowerInvariant();
			}
		}

		static byte[] Zip(IEnumerable<(string name, byte[] data)> entries)
		{
			using (var ms = new MemoryStream())
			{
				using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					foreach (var e in entries)
					{
						ZipArchiveEntry entry = zip.CreateEntry(e.name, CompressionLevel.Optimal);
						entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
						using (Stream s = entry.Open()) s.Write(e.data, 0, e.data.Length);
					}
				}
				return ms.ToArray();
			}
		}
	}
}
