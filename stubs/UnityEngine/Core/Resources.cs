// Stand-in for the Unity engine: Resources (the project's own 002_CMT/Resources folder), TextAsset and ScriptableObject.
// A text file comes back as a TextAsset; a prefab comes from the builder the host registered (Engine.RegisterPrefab), else from its file (PrefabFile);
// art that was never made comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// Only the constructor runs in this stub; Unity's CreateInstance also calls Awake and
		/// OnEnable on the new object.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		private static string s_Folder;
		private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
		private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		/// <summary>The project's Resources folder: UNITY_RESOURCES, else 002_CMT/Resources found above the program.</summary>
		public static string Folder
		{
			get
			{
				if (s_Folder != null) return s_Folder;
				s_Folder = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
				for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); s_Folder == null && d != null; d = d.Parent)
				{
					string c = Path.Combine(d.FullName, "002_CMT", "Resources");
					if (Directory.Exists(Path.Combine(d.FullName, "002_CMT"))) s_Folder = c;
				}
				return s_Folder ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			}
			set { s_Folder = value; }
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject prefab = Prefab(path);
				if (prefab != null || type == typeof(GameObject)) return prefab;
			}
			string file = FindFile(path, type == typeof(TextAsset) || type == typeof(Object) ? TextExtensions : null);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				return file == null ? null : new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(path));
			}
			if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
			{
				// A 1x1 texture, or a sprite made from it, is returned even when no image file
				// exists; Unity's Load gives null for a missing path.
				Texture2D tex = new Texture2D(1, 1);
				string png = FindFile(path, new[] { ".png", ".jpg" });
				if (png != null) tex.LoadImage(File.ReadAllBytes(png));
				tex.name = Path.GetFileName(path);
				if (type != typeof(Sprite)) return tex;
				Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				s.name = tex.name;
				return s;
			}
			// Unity would give null here when nothing is at the path; this stub makes a new empty
			// object of the asked type.
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			{
				// A blank placeholder for art that was never made (a clip, a material, an animator controller...).
				Object o = (Object)Activator.CreateInstance(type, true);
				o.name = Path.GetFileName(path);
				return o;
			}
			return null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		/// <summary>
		/// The load runs at once, so the asset is ready when this returns; Unity's request finishes
		/// on a later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.asset = Load(path, type);
			r.Complete();
			return r;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string dir = Path.Combine(Folder, path);
			if (!Directory.Exists(dir)) return list.ToArray();
			foreach (string f in Directory.GetFiles(dir))
			{
				T o = Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'));
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}
		/// <summary>
		/// Nothing is unloaded here; the operation just comes back complete.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
		/// <summary>
		/// Empty in this stub; Unity frees the asset's loaded data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.AllLiveObjectsIncludingAssets(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		private static GameObject Prefab(string path)
		{
			if (s_Prefabs.TryGetValue(path, out GameObject p) && p != null) return p;
			if (!Engine.s_PrefabBuilders.TryGetValue(path, out Func<GameObject> build))
			{
				string file = FindFile(path + PrefabFile.EXTENSION, null);
				if (file == null) return null;
				build = () => PrefabFile.Build(file);
			}
			Engine.s_BuildingAsset = true;
			try { p = build(); }
			finally { Engine.s_BuildingAsset = false; }
			s_Prefabs[path] = p;
			return p;
		}
		internal static void ForgetPrefabs() { s_Prefabs.Clear(); }

		private static string FindFile(string path, string[] extensions)
		{
			string basePath = Path.Combine(Folder, path);
			if (extensions == null) return File.Exists(basePath) ? basePath : null;
			foreach (string e in extensions) if (File.Exists(basePath + e)) return basePath + e;
			return File.Exists(basePath) ? basePath : null;
		}
	}
}
