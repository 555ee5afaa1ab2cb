using System;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>One server stand-in process (stubs/GameServer) for the tests of a collection, as Start runs it.</summary>
	public sealed class GameServerFixture : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "cmt-server-" + Guid.NewGuid().ToString("N"));
		private readonly ServerProcess m_Server;

		public string Url { get { return m_Server.Url; } }

		public GameServerFixture()
		{
			m_Server = new ServerProcess(m_Dir, Path.Combine(Resources.Folder, "Bundles"));
		}

		public void Dispose()
		{
			m_Server.Dispose();
			try { Directory.Delete(m_Dir, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("GameServer")]
	public class GameServerCollection : ICollectionFixture<GameServerFixture> { }

	/// <summary>A test of the game booted as Start boots it, on the server stand-in.</summary>
	public abstract class GameTest : EngineTest
	{
		protected readonly GameServerFixture Server;

		protected GameTest(GameServerFixture server)
		{
			Server = server;
			WebHost.Target = server.Url;
			CryptographicProtection.CleraLocalMemoryUUId();
			TitleOpeningObject.ResetSplashPlayedFlag();
			ForgetSingletons();
			Engine.Logged += OnLog;
		}

		/// <summary>The server calls, as the game logs each one's address.</summary>
		protected readonly System.Collections.Generic.List<string> Sent = new System.Collections.Generic.List<string>();

		/// <summary>The exceptions the game has logged.</summary>
		protected readonly System.Collections.Generic.List<string> Thrown = new System.Collections.Generic.List<string>();

		/// <summary>The art the game's loaders have looked up by name and not found (ResourceManager's "not found", a bundle's "Load Fail");
		/// not the villains' stage list, which has no list asset (StageDataLoader.GetListName) and whose load the encounter window expects to fail.</summary>
		protected readonly System.Collections.Generic.List<string> Missing = new System.Collections.Generic.List<string>();

		private void OnLog(LogType type, string text)
		{
			if (text.Contains("/v1/")) Sent.Add(text);
			if (type == LogType.Exception) Thrown.Add(text);
			if ((text.Contains("not found") || text.Contains("Load Fail")) && !text.Contains("StageData/Villains/")) Missing.Add(text);
		}

		/// <summary>How many times the API has been called.</summary>
		protected int SentCount(string api) { return Sent.FindAll(x => System.Text.RegularExpressions.Regex.IsMatch(x, "=" + api + "\\b")).Count; }

		/// <summary>
		/// A launch is a new process: the game's singletons that no scene holds (SingletonBase) start afresh, as Engine.Reset does not
		/// make them (a fetch cut off by the last test's end leaves EventInfoManager's connection count up, a stage chosen stays chosen);
		/// so do the villain encounter's timer and flag, which the map's villains button reads.
		/// </summary>
		private static void ForgetSingletons()
		{
			VillainsEncountTimer.Stop();
			VillainsEncounter.IsVillainsEncounting = false;
			foreach (Type type in typeof(SingletonBase<>).Assembly.GetTypes())
				if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SingletonBase<>))
					type.BaseType.GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		}

		public override void Dispose()
		{
			Engine.Logged -= OnLog;
			WebHost.Target = null;
			base.Dispose();
		}

		protected static AppSystemManager App { get { return UnityEngine.Object.FindObjectOfType<AppSystemManager>(); } }

		/// <summary>Loads the Title scene as Unity does at launch.</summary>
		protected static void LoadTitle()
		{
			GameScenes.Register();
			SceneManager.LoadScene(GameScenes.FIRST_SCENE);
		}

		/// <summary>Boots until the given scene is current and done holds (by default: its scene change has finished).</summary>
		protected static bool Boot(AppSystemManager.SceneId scene = AppSystemManager.SceneId.StartupMap, System.Func<bool> done = null)
		{
			LoadTitle();
			return Engine.RunUntil(() => App != null && App.CurrentScene == scene && (done != null ? done() : !App.IsSceneChanging), 60f);
		}

		/// <summary>Sends a call and runs frames until its answer is in.</summary>
		protected static bool Send(int packet)
		{
			return Engine.RunUntil(() => !ApiDataManager.GetInstance().IsBusy) && HTTP.PacketSuccession(packet);
		}

		/// <summary>A second launch on the same data folder.</summary>
		protected static void Relaunch()
		{
			Engine.Reset();
			CryptographicProtection.CleraLocalMemoryUUId();
			ForgetSingletons();
		}

		/// <summary>A new user taken past the tutorial, launched again: the title sends them to the normal map.</summary>
		protected static void BootToNormalMap()
		{
			Assert.True(Boot());
			Assert.True(Send(new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP)));
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().IsSceneInitialized(), 30f));
		}

		/// <summary>Taps the named button of the window (null: the scene's) once it is there and takes taps (not within half a second
		/// of another tap, nor while a window moves).</summary>
		protected static void Tap(Func<Component> window, string name)
		{
			float after = Time.time + 0.6f;
			Transform button = null;
			Assert.True(Engine.RunUntil(() => Time.time >= after && (button = window == null ? GameObject.Find(name)?.transform : window()?.transform.Find(name)) != null
				&& button.GetComponent<ExclusionButton>().IsActive, 30f), name);
			Click(button.gameObject);
		}

		protected static PuzzleBoardManager Board { get { return SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance(); } }

		/// <summary>A pointer event at a cell's piece, sent to the board's touch area as the event system sends it.</summary>
		protected static void Touch<T>(int index, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
		{
			Vector2 at = Camera.main.WorldToScreenPoint(Board.GetPieceByIndex(index).transform.position);
			ExecuteEvents.Execute(UnityEngine.Object.FindObjectOfType<PuzzleBoardTouchController>().gameObject, new PointerEventData(EventSystem.current) { position = at }, handler);
		}

		/// <summary>A swipe from one cell into the next: down, drag, up.</summary>
		protected static void Swap(int from, int to)
		{
			Touch(from, ExecuteEvents.pointerDownHandler);
			Touch(to, ExecuteEvents.dragHandler);
			Touch(to, ExecuteEvents.pointerUpHandler);
		}

		/// <summary>A tap on a cell: down and up.</summary>
		protected static void Tap(int index)
		{
			Touch(index, ExecuteEvents.pointerDownHandler);
			Touch(index, ExecuteEvents.pointerUpHandler);
		}

		protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>The object of the kind is up, no window's animation runs and the calls are answered.</summary>
		protected static bool Settled<T>() where T : UnityEngine.Object
		{
			return Find<T>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow() && !ApiDataManager.GetInstance().IsBusy;
		}

		/// <summary>The named object under the root (null: the scene's).</summary>
		protected static GameObject Part(Component root, string name)
		{
			if (root == null) return GameObject.Find(name);
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
				if (t.name == name) return t.gameObject;
			return null;
		}

		/// <summary>Taps the named object under the root once it takes taps (a tap is refused for half a second after another, and while a
		/// window's animation runs), then runs until done holds.</summary>
		protected static bool Tap(Component root, string name, Func<bool> done)
		{
			GameObject go = null;
			float after = Time.time + 0.6f;
			Assert.True(Engine.RunUntil(() => Time.time >= after && (go = Part(root, name)) != null && (go.GetComponent<ExclusionButton>() == null || go.GetComponent<ExclusionButton>().IsActive), 30f), name);
			Click(go);
			return Engine.RunUntil(done, 30f);
		}

		/// <summary>Taps a button (found again each frame: a window's, by the name the builder gives it) until what it leads to holds; a tap
		/// while the buttons are locked is ignored.</summary>
		protected static bool TapUntil(Func<Transform> button, Func<bool> done)
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				Transform t = button();
				if (t != null) Click(t.gameObject);
				return false;
			}, 30f);
		}

		/// <summary>A click on an object, as the event system sends it.</summary>
		protected static void Click(GameObject go)
		{
			ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}
	}
}
