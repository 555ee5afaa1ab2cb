// Stand-in for the Unity engine: scenes. Scenes are not written: the host registers a builder per scene
// (SceneManager.RegisterScene) that creates the scene's manager objects in code; a load destroys the old
// scene's objects (not the DontDestroyOnLoad ones) and runs the new scene's builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal readonly int m_Handle;
		internal Scene(int handle, string name, int buildIndex) { m_Handle = handle; this.name = name; this.buildIndex = buildIndex; }
		public string name { get; }
		public int buildIndex { get; }
		public int handle { get { return m_Handle; } }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
		public bool isLoaded { get { return m_Handle != 0 && (SceneManager.s_Active.m_Handle == m_Handle || m_Handle == SceneManager.DontDestroyScene.m_Handle); } }
		public bool IsValid() { return m_Handle != 0; }
		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.AllGameObjects()) if (go.transform.parent == null && go.m_Scene.m_Handle == m_Handle) list.Add(go);
			return list.ToArray();
		}
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object o) { return o is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Handle; }
		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
	}

	public static class SceneManager
	{
		private sealed class Entry { public string Name; public int Index; public Action Build; }
		private static readonly List<Entry> s_Entries = new List<Entry>();
		private static int s_NextHandle = 2;
		internal static Scene s_Active = new Scene(1, "", -1);
		internal static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad", -1);

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		/// <summary>Host setting: the scene of this name and build index is built by this action.</summary>
		public static void RegisterScene(string name, int buildIndex, Action builder)
		{
			s_Entries.RemoveAll(e => e.Name == name);
			s_Entries.Add(new Entry { Name = name, Index = buildIndex, Build = builder });
		}
		internal static void ResetScenes() { s_Active = new Scene(1, "", -1); Resources.ForgetPrefabs(); }

		/// <summary>
		/// Fixed at 1 in this stub, even after an additive load; Unity counts the loaded scenes.
		/// </summary>
		public static int sceneCount { get { return 1; } }
		public static int sceneCountInBuildSettings { get { return s_Entries.Count; } }
		public static Scene GetActiveScene() { return s_Active; }
		/// <summary>
		/// The index is ignored and the active scene is always returned; Unity returns the scene at
		/// that index and throws when the index is out of range.
		/// </summary>
		public static Scene GetSceneAt(int index) { return s_Active; }
		public static Scene GetSceneByName(string name) { return s_Active.name == name ? s_Active : default(Scene); }
		public static bool SetActiveScene(Scene scene) { s_Active = scene; return true; }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Load(s_Entries.Find(e => e.Index == sceneBuildIndex), sceneBuildIndex.ToString(), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Load(s_Entries.Find(e => e.Name == sceneName), sceneName, mode); }
		/// <summary>
		/// Nothing is unloaded in this stub; the operation comes back complete at once.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName) { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }

		private static AsyncOperation Load(Entry entry, string what, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			if (entry == null) { Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings"); return null; }
			Engine.AtNextFrame(() => Activate(entry, op, mode));
			return op;
		}

		private static void Activate(Entry entry, AsyncOperation op, LoadSceneMode mode)
		{
			if (!op.allowSceneActivation) { Engine.AtNextFrame(() => Activate(entry, op, mode)); return; }
			Scene old = s_Active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in old.GetRootGameObjects()) go.DestroyNow();
				sceneUnloaded?.Invoke(old);
			}
			s_Active = new Scene(s_NextHandle++, entry.Name, entry.Index);
			activeSceneChanged?.Invoke(old, s_Active);
			Time.LevelLoaded();
			Engine.s_BuildingScene = true;
			try { entry.Build?.Invoke(); }
			finally { Engine.s_BuildingScene = false; }
			op.Complete();
			sceneLoaded?.Invoke(s_Active, mode);
		}
	}
}
