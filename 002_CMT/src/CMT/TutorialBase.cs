/*
 * Runs the custom map tutorial as a chain of steps. Each step subclass starts its work in Run, and
 * a callback from a popup, timer, scene script or web window sets _Finish. Execute hands
 * ExecuteLoop to the app-wide coroutine runner. The loop waits for _Finish, pauses for _Delay, and
 * then moves to the next step through CustomMapTutorial. A skip sets _Finish together with _Skip,
 * so the loop ends without moving on.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;

namespace CMT {
	/// <summary>
	/// CustomMapTutorial のステップを定義
	/// </summary>
	public abstract class TutorialBase {
		/// <summary>
		/// Pause in seconds after a step finishes and before the next one starts. With the default
		/// of 0.1, a popup closed at time t hands over at about t+0.1.
		/// </summary>
		protected float _Delay = 0.1f;
		/// <summary>
		/// Replaces the default move to the next step when set. Every step in this file leaves it
		/// null, so each one chains through CustomMapTutorial.
		/// </summary>
		protected Action _OnRunFinish = null;
		protected bool _Finish = false;
		protected bool _Skip = false;

		public TutorialBase() {
			// Init runs from the base constructor, so it runs before any derived constructor body.
			// Setup there must not depend on work done in a subclass constructor.
			Init();
		}

		protected abstract void Init();
		protected abstract void Run();

		public void Execute() {
			AppSystemManager ins = AppSystemManager.GetInstance();
			// The loop runs on AppSystemManager's coroutine host, so the step object needs no
			// MonoBehaviour of its own.
			ins.RegisterCoroutine(ExecuteLoop());
		}

		public virtual void OnSkip() {
			// Both flags are set, so ExecuteLoop leaves its wait and then stops at the _Skip check
			// without starting the next step.
			_Skip = true;
			_Finish = true;
		}

		IEnumerator ExecuteLoop() {

			Run();

			// The flag is checked once per frame. A step whose callback never fires keeps this
			// coroutine alive without end.
			while (!_Finish) {
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForSeconds(_Delay);

			// _Skip is checked after the delay, so a skip that arrives during the delay still
			// stops the chain.
			if (_Skip) {
				yield break;
			}

			if (_OnRunFinish != null) {
				_OnRunFinish();
			} else {
				OnRunFinish();
			}
		}

		void OnRunFinish() {
			// Next is called before Execute, so Execute runs the step that follows this one.
			CustomMapTutorial.Next();
			CustomMapTutorial.Execute();
		}
	}

	public class ShowPopup : TutorialBase {
		protected int _PrefabId;

		public ShowPopup() : base() {
		}

		protected override void Init() { }

		/// <summary>
		/// TempInitParam is one shared dictionary, so it is cleared before the new keys go in. The
		/// window's close callback is the only thing that ends this step in normal play.
		/// </summary>
		protected override void Run() {
			PopupWindowManager.TempInitParam.Clear();
			Action OnClose = () => {
				_Finish = true;
			};
			PopupWindowManager.TempInitParam.Add((int)PopupCommonNoticeWindow.InputType.OnClose, OnClose);
			PopupWindowManager.TempInitParam.Add((int)PopupCommonNoticeWindow.InputType.PrefabId, _PrefabId);

			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CustomMapTutorialWindow, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
		}

		public override void OnSkip() {
			// Custom mode is ended first, so the map does not stay in custom editing after the
			// tutorial is dropped.
			if (MapManager.instance.IsCustomMode) {
				MapManager.instance.HideCustomModeUI();
				MapManager.instance.ForceFinishCustomEnd();
			}

			// The map's skip handling is stored as a callback for CustomMapTutorial to run, not
			// called here.
			CustomMapTutorial.OnTutorialSkip = () => {
				MapManager.instance.CMTSkip();
			};

			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
			base.OnSkip();
		}
	}

	public class Delay : TutorialBase {
		protected float _DelayTime = 3.0f;

		public Delay() : base() {
		}

		protected override void Init() { }

		protected override void Run() {
			// The step ends after _DelayTime plus the base _Delay: 3.0 + 0.1 ≈ 3.1 seconds with
			// the defaults.
			StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(_DelayTime, () => {
				_Finish = true;
			});
		}
	}

	public class ADVDisplay : TutorialBase {
		protected string _ADV_Filename = "Tutorial0003";

		public ADVDisplay() : base() { }

		protected override void Init() { }

		protected override void Run() {
			// The start callback is ignored. Only the end of the script playback finishes the
			// step.
			AdvManager.PlayAdvAsync(_ADV_Filename, (bool start) => { }, () => { _Finish = true; });
		}
	}

	public class UIInteract : TutorialBase {
		protected MapManager _MapInst;
		private Canvas _Canvas = null;
		private UnityEngine.UI.GraphicRaycaster _RC = null;

		public UIInteract() : base() { }

		protected override void Init() {
			_MapInst = MapManager.instance;
		}

		/// <summary>
		/// Run does nothing here, so a UIInteract step only ends once a subclass or OnSkip sets
		/// _Finish.
		/// </summary>
		protected override void Run() { }

		protected void AddCanvas(GameObject target) {
			if (target == null) {
				return;
			}

			// The added Canvas with overrideSorting draws the target on the "Particle_2" sorting
			// layer, apart from its parent canvas. The GraphicRaycaster lets the lifted element
			// still receive clicks.
			_Canvas = target.AddComponent<Canvas>();
			_Canvas.overrideSorting = true;
			_Canvas.sortingLayerName = "Particle_2";
			_RC = target.AddComponent<UnityEngine.UI.GraphicRaycaster>();
		}

		protected void RemoveCanvas(GameObject target) {
			// The components are looked up on the target when the fields are empty, so a canvas
			// added elsewhere can still be removed.
			if (target != null && _Canvas == null) {
				_Canvas = target.GetComponent<Canvas>();
			}

			if (target != null && _RC == null) {
				_RC = target.GetComponent<UnityEngine.UI.GraphicRaycaster>();
			}

			RemoveCanvas();
		}

		protected void RemoveCanvas() {
			if (_Canvas == null) {
				return;
			}

			// The raycaster is destroyed before the Canvas because Unity's GraphicRaycaster
			// requires a Canvas on the same object.
			UnityEngine.Object.Destroy(_RC);
			UnityEngine.Object.Destroy(_Canvas);
		}

		public static readonly string TAG = "CustomMapTutorial";
	}

	public class ShowWebview : TutorialBase {
		protected string _Url;

		public ShowWebview() : base() { }

		protected override void Init() { }

		protected override void Run() {
			// The URL is passed through UrlHelper.DefaultBind before it reaches the window.
			string url = UrlHelper.DefaultBind(_Url);
			var param = PopupWindowManager.TempInitParam;
			param.Clear();
			param.Add((int)NewsWindow.InputType.URL, url);
			param.Add((int)NewsWindow.InputType.TITLE, SystemTextManager.GetText(SystemTextManager.Keywords.btn_ip_help));
			// Backは使用しない
			param.Add((int)NewsWindow.InputType.BACK, null);
			param.Add((int)NewsWindow.InputType.CLOSE, SystemTextManager.GetText(SystemTextManager.Keywords.btn_close));
			param.Add((int)NewsWindow.InputType.WindowMode, NewsWindow.WindowMode.Detail);

			// The step finishes only when the pushed NewsWindow reports that it closed.
			var w = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.NewsWindow, param, PopupWindowManager.WindowBackType.Default) as NewsWindow;
			w.SetOnClose(
				() => {
					_Finish = true;
				}
			);
		}
	}
}
