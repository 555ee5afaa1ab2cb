// Stand-in for the Unity engine's player loop: the object registry, the message calls (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke and destruction at the frame's end.
// Start/ and the tests drive it with Engine.Frame / Run / RunUntil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal enum Phase { Immediate, Update, EndOfFrame }

		/// <summary>A built-in component that runs on the frame loop (animators, audio, particles, video) and hears its object's activation.</summary>
		internal interface IFrameComponent { void Tick(); void Activated(bool active); }

		internal sealed class InvokeEntry
		{
			public readonly string Method; public float Due; public readonly float Repeat;
			public InvokeEntry(string m, float due, float repeat) { Method = m; Due = due; Repeat = repeat; }
		}

		private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static readonly HashSet<MonoBehaviour> s_Awoken = new HashSet<MonoBehaviour>();
		private static readonly HashSet<MonoBehaviour> s_Started = new HashSet<MonoBehaviour>();
		private static readonly List<Object> s_DestroyQueue = new List<Object>();
		private static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
		private static readonly List<Action> s_FrameStartActions = new List<Action>();
		private static readonly List<Func<bool>> s_Pollers = new List<Func<bool>>();
		internal static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
		internal static bool s_BuildingAsset, s_BuildingScene;

		/// <summary>Seconds of game time one frame takes (fixed, so runs repeat).</summary>
		public static float FrameSeconds = 1f / 30f;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Every line that Debug writes goes here too (type, text).</summary>
		public static event Action<LogType, string> Logged;
		/// <summary>Where Debug writes; null keeps it quiet.</summary>
		public static System.IO.TextWriter LogWriter = Console.Out;

		/// <summary>A prefab that Resources.Load&lt;GameObject&gt;(path) hands out: built once by the host, copied by Instantiate.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> builder) { s_PrefabBuilders[path] = builder; }

		internal static void Log(LogType type, string text)
		{
			LogWriter?.WriteLine("[" + type + "] " + text);
			Logged?.Invoke(type, text);
			Application.RaiseLog(text, type == LogType.Exception ? Environment.StackTrace : "", type);
		}

		// ---- registry ----------------------------------------------------------------------
		internal static void Register(Object o)
		{
			if (o is GameObject go) { go.m_IsAsset = s_BuildingAsset; s_GameObjects.Add(go); }
			else if (o is Component c) s_Components.Add(c);
		}
		internal static void Unregister(GameObject go) { s_GameObjects.Remove(go); }
		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in s_GameObjects.ToArray()) if (Object.IsAlive(go) && !go.m_IsAsset) yield return go;
		}
		internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
				foreach (GameObject go in AllGameObjects()) if (includeInactive || go.activeInHierarchy) yield return go;
			foreach (Component c in s_Components.ToArray())
			{
				if (!Object.IsAlive(c) || c.m_GameObject == null || c.m_GameObject.m_IsAsset || !type.IsInstanceOfType(c)) continue;
				if (!includeInactive && !c.m_GameObject.activeInHierarchy) continue;
				yield return c;
			}
		}
		internal static IEnumerable<Object> AllLiveObjectsIncludingAssets(Type type)
		{
			foreach (GameObject go in s_GameObjects.ToArray()) if (Object.IsAlive(go) && type.IsInstanceOfType(go)) yield return go;
			foreach (Component c in s_Components.ToArray()) if (Object.IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
		}

		// ---- messages ----------------------------------------------------------------------
		internal static bool WasAwoken(MonoBehaviour mb) { return s_Awoken.Contains(mb); }

		private static MethodInfo FindMethod(Type t, string name, int args)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == args || (args == 1 && n == 0)) return m;
				}
			}
			return null;
		}

		internal static object InvokeMethod(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1) ?? FindMethod(mb.GetType(), name, 1);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		/// <summary>Calls a message on a script; an exception is logged and the loop goes on, as in Unity.</summary>
		internal static void CallMessage(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
			if (m == null) return;
			object result;
			try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
			if (result is IEnumerator e2 && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e2);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is IFrameComponent fc && !c.m_GameObject.m_IsAsset && c.m_GameObject.activeInHierarchy) fc.Activated(true);
			if (!(c is MonoBehaviour mb) || c.m_GameObject.m_IsAsset) return;
			if (!mb.m_GameObject.activeInHierarchy) return;
			Awaken(mb);
		}

		private static void Awaken(MonoBehaviour mb)
		{
			if (s_Awoken.Contains(mb)) return;
			s_Awoken.Add(mb);
			CallMessage(mb, "Awake", null);
			if (Object.IsAlive(mb) && mb.enabled && mb.m_GameObject.activeInHierarchy) CallMessage(mb, "OnEnable", null);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.m_IsAsset) return;
			foreach (Component c in go.CollectTyped(typeof(IFrameComponent), true, false, true))
				if (c.m_GameObject.activeInHierarchy == active) ((IFrameComponent)c).Activated(active);
			foreach (Component c in go.CollectTyped(typeof(MonoBehaviour), true, false, true))
			{
				MonoBehaviour mb = (MonoBehaviour)c;
				if (mb.m_GameObject.activeInHierarchy != active) continue;
				if (active)
				{
					if (!s_Awoken.Contains(mb)) Awaken(mb);
					else if (mb.enabled) CallMessage(mb, "OnEnable", null);
				}
				else
				{
					mb.StopAllCoroutines();
					if (s_Awoken.Contains(mb) && mb.enabled) CallMessage(mb, "OnDisable", null);
				}
			}
		}

		internal static void DestroyComponent(Component c, bool wasActive)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (s_Awoken.Contains(mb))
				{
					if (wasActive && mb.enabled) CallMessage(mb, "OnDisable", null);
					CallMessage(mb, "OnDestroy", null);
				}
				mb.StopAllCoroutines();
				mb.m_Invokes.Clear();
				s_Awoken.Remove(mb); s_Started.Remove(mb);
			}
			c.m_Destroyed = true;
			s_Components.Remove(c);
		}

		internal static void QueueDestroy(Object o) { if (!s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o); }
		internal static void DestroyLater(Object o, float at) { s_TimedDestroy.Add(new KeyValuePair<float, Object>(at, o)); }

		private static void FlushDestroyQueue()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object o = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				if (!Object.IsAlive(o)) continue;
				if (o is Component c && !(o is Transform))
				{
					DestroyComponent(c, c.m_GameObject != null && c.m_GameObject.activeInHierarchy);
					c.m_GameObject?.m_Components.Remove(c);
				}
				else if (o is Transform t) t.gameObject.DestroyNow();
				else o.DestroyNow();
			}
		}

		/// <summary>Polls a check at the start of every frame until it returns true (web requests finishing).</summary>
		internal static void AddPoller(Func<bool> poll) { s_Pollers.Add(poll); }

		/// <summary>Runs an action at the start of the next frame (scene loads).</summary>
		internal static void AtNextFrame(Action a) { s_FrameStartActions.Add(a); }

		// ---- the frame -----------------------------------------------------------------------
		public static int FrameCount { get; private set; }

		public static void Frame()
		{
			FrameCount++;
			Time.Advance(FrameSeconds);
			Input.NextFrame();
			foreach (Func<bool> poll in s_Pollers.ToArray())
			{
				bool done;
				try { done = poll(); } catch (Exception e) { Debug.LogException(e); done = true; }
				if (done) s_Pollers.Remove(poll);
			}
			Action[] starts = s_FrameStartActions.ToArray();
			s_FrameStartActions.Clear();
			foreach (Action a in starts)
			{
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}
			for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
			{
				if (s_TimedDestroy[i].Key > Time.time) continue;
				QueueDestroy(s_TimedDestroy[i].Value);
				s_TimedDestroy.RemoveAt(i);
			}
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (s_Started.Contains(mb) || !s_Awoken.Contains(mb) || !mb.isActiveAndEnabled || !Object.IsAlive(mb)) continue;
				s_Started.Add(mb);
				CallMessage(mb, "Start", null);
			}
			MouseEvents.Send();
			live = Behaviours();
			// FixedUpdate runs exactly once per frame here, just before Update, unlike Unity,
			// which calls it on its own fixed timestep, zero or several times in a frame.
			foreach (MonoBehaviour mb in live) if (Runs(mb)) CallMessage(mb, "FixedUpdate", null);
			foreach (MonoBehaviour mb in live) if (Runs(mb)) CallMessage(mb, "Update", null);
			foreach (MonoBehaviour mb in live)
			{
				if (!Object.IsAlive(mb)) continue;
				foreach (InvokeEntry inv in mb.m_Invokes.ToArray())
				{
					if (inv.Due > Time.time || !Object.IsAlive(mb)) continue;
					if (inv.Repeat > 0f) inv.Due += inv.Repeat; else mb.m_Invokes.Remove(inv);
					// A name given to Invoke that matches no method is skipped silently, as
					// CallMessage returns when FindMethod finds nothing, unlike Unity, which logs
					// an error that the method couldn't be called.
					if (mb.isActiveAndEnabled || inv.Repeat <= 0f) CallMessage(mb, inv.Method, null);
				}
			}
			StepCoroutines(Phase.Update);
			foreach (Component c in s_Components.ToArray())
			{
				if (!(c is IFrameComponent fc) || !Object.IsAlive(c) || c.m_GameObject == null || c.m_GameObject.m_IsAsset || !c.m_GameObject.activeInHierarchy) continue;
				try { fc.Tick(); } catch (Exception e) { Debug.LogException(e); }
			}
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) CallMessage(mb, "LateUpdate", null);
			StepCoroutines(Phase.EndOfFrame);
			FlushDestroyQueue();
		}

		private static bool Runs(MonoBehaviour mb) { return Object.IsAlive(mb) && s_Started.Contains(mb) && mb.isActiveAndEnabled; }

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Component c in s_Components.ToArray()) if (c is MonoBehaviour mb && Object.IsAlive(mb) && mb.m_GameObject != null && !mb.m_GameObject.m_IsAsset) list.Add(mb);
			return list;
		}

		private static void StepCoroutines(Phase phase)
		{
			foreach (MonoBehaviour mb in Behaviours())
				foreach (Coroutine c in mb.m_Coroutines.ToArray()) c.Step(phase);
		}

		public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Frame(); }

		/// <summary>Runs frames until the condition holds or the real time runs out; sleeps a little between frames so
		/// that web requests on other threads can finish.</summary>
		public static bool RunUntil(Func<bool> condition, float realSeconds = 20f)
		{
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (sw.Elapsed.TotalSeconds > realSeconds || QuitRequested) return condition();
				Frame();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Destroys every object and clears the loop's state (a fresh start for a test).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray()) if (Object.IsAlive(go) && go.transform != null && go.transform.parent == null) go.DestroyNow();
			s_GameObjects.Clear(); s_Components.Clear(); s_Awoken.Clear(); s_Started.Clear();
			s_DestroyQueue.Clear(); s_TimedDestroy.Clear(); s_FrameStartActions.Clear(); s_Pollers.Clear();
			Input.ResetState();
			RenderTexture.active = null;
			QuitRequested = false;
			FrameCount = 0;
			Time.ResetClock();
			SceneManagement.SceneManager.ResetScenes();
		}

		internal static void Quit()
		{
			// Quit itself sends only OnApplicationQuit and sets the flag, with no OnDisable or
			// OnDestroy after it, unlike Unity, which destroys the scene's objects after
			// OnApplicationQuit.
			foreach (MonoBehaviour mb in Behaviours()) CallMessage(mb, "OnApplicationQuit", null);
			QuitRequested = true;
		}

		/// <summary>Tells every script that the application paused or resumed (OnApplicationPause).</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours()) CallMessage(mb, "OnApplicationPause", paused);
		}
	}
}
