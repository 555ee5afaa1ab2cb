// Stand-in for the Unity engine: asset bundles. A bundle here is a zip archive whose entries are its assets by name;
// text entries come back as TextAsset; the manifest bundle holds an entry "AssetBundleManifest" (JSON:
// {"bundles":{"name":{"hash":"...","dependencies":["..."]}}}); a top-level folder is one asset whose serialized
// fields are a TextAsset[] (its files) and a string[] (their lower-cased paths in the folder), as a text package is;
// a text file asked for as such a package comes back as a package of that one text; a prefab asked for by its asset path in a
// Resources folder comes from Resources (the host's builder or its file).
// Art that was never made comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, byte[]> m_Assets = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle b = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (MemoryStream ms = new MemoryStream()) { e.Open().CopyTo(ms); b.m_Assets[e.FullName] = ms.ToArray(); }
					}
			}
			catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle"); return null; }
			// Loading the same data twice adds a second bundle to the loaded list here, whereas
			// Unity refuses a bundle whose files are already loaded and returns null.
			s_Loaded.Add(b);
			return b;
		}
		/// <summary>
		/// A missing file gives null with no error logged, whereas Unity logs an error.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null; }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			// The request is already complete when it is returned, whereas Unity finishes loading
			// on a later frame.
			AssetBundleCreateRequest r = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
			r.Complete();
			return r;
		}
		public static AssetBundle[] GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }

		/// <summary>
		/// Only top-level entry names are listed, in their stored case, unlike Unity, which lists
		/// every asset's full lower-case path.
		/// </summary>
		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			foreach (string k in m_Assets.Keys)
			{
				int slash = k.IndexOf('/');
				string top = slash < 0 ? k : k.Substring(0, slash);
				if (!names.Contains(top)) names.Add(top);
			}
			return names.ToArray();
		}
		public bool Contains(string name) { return Find(name) != null; }

		private string Find(string name)
		{
			if (m_Assets.ContainsKey(name)) return name;
			foreach (string k in m_Assets.Keys)
				if (string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase)) return k;
			return null;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			// a prefab asked for by its asset path in a Resources folder (Assets/.../Resources/X.prefab) is that Resources prefab
			int resources = name.IndexOf("/Resources/", StringComparison.Ordinal);
			if (type == typeof(GameObject) && resources >= 0) return Resources.Load<GameObject>(Path.ChangeExtension(name.Substring(resources + 11), null));
			string key = Find(name);
			if (key == null) return typeof(ScriptableObject).IsAssignableFrom(type) ? LoadFolder(name, type) : null;
			byte[] data = m_Assets[key];
			if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest(data);
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return Package(type, name, new[] { key });
			if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(data, Path.GetFileNameWithoutExtension(key));
			if (type == typeof(Texture2D) || type == typeof(Sprite) || type == typeof(Texture))
			{
				Texture2D tex = new Texture2D(1, 1);
				tex.LoadImage(data);
				tex.name = Path.GetFileNameWithoutExtension(key);
				return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
			}
			if (!type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			{
				Object o = (Object)Activator.CreateInstance(type, true);
				o.name = Path.GetFileNameWithoutExtension(key);
				return o;
			}
			return null;
		}
		private Object LoadFolder(string name, Type type)
		{
			string prefix = name.TrimEnd('/') + "/";
			List<string> keys = new List<string>();
			foreach (string k in m_Assets.Keys) if (k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) keys.Add(k);
			return keys.Count == 0 ? null : Package(type, name, keys.ToArray(), prefix.Length);
		}

		/// <summary>A text package: the entries as its TextAsset[] field, their lower-cased paths as its string[] field.</summary>
		private Object Package(Type type, string name, string[] keys, int prefixLength = 0)
		{
			List<TextAsset> texts = new List<TextAsset>();
			List<string> paths = new List<string>();
			foreach (string k in keys)
			{
				string rel = k.Substring(prefixLength);
				texts.Add(new TextAsset(m_Assets[k], Path.GetFileNameWithoutExtension(rel)));
				paths.Add(rel.ToLowerInvariant());
			}
			ScriptableObject so = ScriptableObject.CreateInstance(type);
			so.name = name;
			foreach (System.Reflection.FieldInfo f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				if (f.FieldType == typeof(TextAsset[])) f.SetValue(so, texts.ToArray());
				else if (f.FieldType == typeof(string[])) f.SetValue(so, paths.ToArray());
			}
			return so;
		}

		/// <summary>
		/// Only the main asset comes back and never its sub-assets, unlike Unity.
		/// </summary>
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
		{
			T a = LoadAsset<T>(name);
			return a == null ? new T[0] : new[] { a };
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			// The asset is loaded at once and the request is complete before it is returned,
			// whereas Unity loads over later frames.
			AssetBundleRequest r = new AssetBundleRequest { asset = LoadAsset(name, type) };
			r.Complete();
			return r;
		}
		/// <summary>
		/// This only drops the bundle from the loaded list and ignores the argument; Unity also
		/// unloads the bundle and, when the argument is true, destroys the objects loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }
	}
	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

	public class AssetBundleManifest : Object
	{
		private readonly Dictionary<string, (string hash, string[] deps)> m_Bundles = new Dictionary<string, (string, string[])>();
		private AssetBundleManifest() { }
		internal AssetBundleManifest(byte[] json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				foreach (JsonProperty p in doc.RootElement.GetProperty("bundles").EnumerateObject())
				{
					List<string> deps = new List<string>();
					if (p.Value.TryGetProperty("dependencies", out JsonElement d)) foreach (JsonElement x in d.EnumerateArray()) deps.Add(x.GetString());
					m_Bundles[p.Name] = (p.Value.TryGetProperty("hash", out JsonElement h) ? h.GetString() : "0", deps.ToArray());
				}
		}
		public string[] GetAllAssetBundles() { return new List<string>(m_Bundles.Keys).ToArray(); }
		public string[] GetAllAssetBundlesWithVariant() { return Array.FindAll(GetAllAssetBundles(), n => n.Contains(".")); }
		/// <summary>
		/// The dependencies listed in the manifest come back as they are, without following their
		/// own dependencies as Unity does.
		/// </summary>
		public string[] GetAllDependencies(string assetBundleName) { return m_Bundles.TryGetValue(assetBundleName, out var b) ? b.deps : new string[0]; }
		public string[] GetDirectDependencies(string assetBundleName) { return GetAllDependencies(assetBundleName); }
		public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(m_Bundles.TryGetValue(assetBundleName, out var b) ? b.hash : ""); }
	}

	public struct Hash128
	{
		private readonly string m_Text;
		public Hash128(string text) { m_Text = text ?? ""; }
		public bool isValid { get { return !string.IsNullOrEmpty(m_Text); } }
		/// <summary>
		/// Any text is kept unchanged and compared exactly, whereas Unity parses the hex digits
		/// into a 128-bit value.
		/// </summary>
		public static Hash128 Parse(string hashString) { return new Hash128(hashString); }
		public override string ToString() { return m_Text; }
		public override bool Equals(object o) { return o is Hash128 h && h.m_Text == m_Text; }
		public override int GetHashCode() { return m_Text.GetHashCode(); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.m_Text == b.m_Text; }
		public static bool operator !=(Hash128 a, Hash128 b) { return a.m_Text != b.m_Text; }
	}
}
