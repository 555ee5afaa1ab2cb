using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The scenes' parts reached by taps from the program's start: the startup map's tutorial, the normal map's stage buttons and
	/// camera, the card and gacha scenes and the custom area; a window's buttons are found by name (the builder names a button after the
	/// handler it calls where the window's class names no button for it).
	/// </summary>
	[Collection("GameServer")]
	public class SceneTests : GameTest
	{
		public SceneTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			Input.SetTouches();
			Connections.ClearPuzzleConnectStatus();
			// a cleared stage meets the villains event's villain: a flag of one launch
			VillainsEncounter.IsVillainsEncounting = false;
			base.Dispose();
		}

		private static bool SceneIs(AppSystemManager.SceneId scene) { return App.CurrentScene == scene && !App.IsSceneChanging; }

		/// <summary>Runs frames, tapping the story's text window (and its first choice) whenever it waits, until done holds.</summary>
		private static bool TapStoryUntil(System.Func<bool> done, float seconds = 60f)
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				AdvTextViewer viewer = AdvManager.IsExist ? AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>() : null;
				if (viewer != null && viewer.IsWaitingTouch) Click(viewer.transform.Find("TouchArea").gameObject);
				AdvSelectNode choice = AdvManager.IsExist ? AdvManager.GetInstance().GetComponentInChildren<AdvSelectNode>() : null;
				if (choice != null) Click(choice.gameObject);
				return false;
			}, seconds);
		}

		/// <summary>Taps a window's button (found again each frame) until what it leads to holds: a tap while the buttons are locked is ignored.</summary>
		private static bool TapUntil<T>(string button, System.Func<bool> done, float seconds = 30f) where T : PopupWindowBase
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				T window = Find<T>();
				Transform t = window != null ? window.transform.Find(button) : null;
				if (t != null) Click(t.gameObject);
				return false;
			}, seconds);
		}

		private static bool Gone<T>() where T : PopupWindowBase { return Find<T>() == null || Find<T>().IsClosing(); }


		/// <summary>
		/// Whether swapping a and b, normal pieces of two colours, lines up three normal pieces of a colour through either (the board is 9
		/// wide, cells 9-89; a special piece may stand beside two of its colour with no line).
		/// </summary>
		private static bool MakesLine(int a, int b)
		{
			System.Func<int, int> color = i => { BasePiece p = Board.GetPieceByIndex(i == a ? b : i == b ? a : i); return p != null && p.IsNormalPiece ? (int)p.ThisPieceColor : -1 - i; };
			if (color(a) < 0 || color(b) < 0 || color(a) == color(b)) return false;
			foreach (int c in new[] { a, b })
			{
				int x = c % 9, across = 1, down = 1;
				for (int i = c - 1; i % 9 < x && i >= 9 && Board.GetPieceByIndex(i) != null && color(i) == color(c); i--) across++;
				for (int i = c + 1; i % 9 > x && Board.GetPieceByIndex(i) != null && color(i) == color(c); i++) across++;
				for (int i = c - 9; i >= 9 && Board.GetPieceByIndex(i) != null && color(i) == color(c); i -= 9) down++;
				for (int i = c + 9; i < 90 && Board.GetPieceByIndex(i) != null && color(i) == color(c); i += 9) down++;
				if (across >= 3 || down >= 3) return true;
			}
			return false;
		}

		/// <summary>
		/// Whenever the board waits for input, taps a skill piece, else swipes two pieces that make a line (down, drag into the
		/// next cell, up on the board's touch area), until done holds.
		/// </summary>
		internal static bool PlayUntil(System.Func<bool> done)
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				if (!SingletonMonoBehaviour<PuzzleBoardManager>.IsExist || !Board.Inputtable || !Board.IsWaitingInputPhase()) return false;
				foreach (BasePiece skill in Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill))
					if (!((SkillPiece)skill).IsLock)
					{
						Tap(skill.GetIndex);
						return false;
					}
				for (int i = 9; i < 90; i++)
					foreach (int j in new[] { i + 1, i + 9 })
					{
						if (j >= 90 || j % 9 == 0 || Board.GetPieceByIndex(i) == null || Board.GetPieceByIndex(j) == null || !MakesLine(i, j)) continue;
						Swap(i, j);
						return false;
					}
				return false;
			}, 120f);
		}

		private static GachaExchangeButtonViewer TutorialGachaButton()
		{
			return System.Array.Find(Object.FindObjectsOfType<GachaExchangeButtonViewer>(), v => v.GetComponentInParent<GachaExchangeWindow>() == null);
		}

		private static int TutorialStep { get { return ((UserTutorial)GamePlayData.GetInstance().GetApiData(ApiDataType.tutorial_step)).step; } }

		/// <summary>
		/// The first story, the gacha button in the focus area, the tutorial gacha's button in its guide window, the draw skipped to its
		/// result and back; the second story, the puzzle button in its guide window, the stage's start, the stage's lesson played to its clear and
		/// back; the third story and the tutorial's clear window, then the normal map.
		/// </summary>
		[Fact]
		public void TheStartupMapsTutorialRunsByTapsFromItsFirstStoryToTheNormalMap()
		{
			Assert.True(Boot());
			Assert.True(TapStoryUntil(() => GameObject.Find("FocusArea") != null && !ApiDataManager.GetInstance().IsBusy));
			Assert.Same(GameObject.Find("FocusArea").transform, GameObject.Find("GashaButton").transform.parent);
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Gacha) && Find<GachaTutorialWindow>() != null && TutorialGachaButton() != null, 30f));
			Assert.True(Engine.RunUntil(() => { Click(TutorialGachaButton().gameObject); return Find<GachaConfirmWindow>() != null; }));
			Assert.True(TapUntil<GachaConfirmWindow>("OnYes", Gone<GachaConfirmWindow>));
			GameObject skip = GachaEffectManager.GetInstance().transform.Find("SkipButton").gameObject;
			// the skip, shown once the draw's effect plays, tapped until the result is in: a tap while the buttons are locked is ignored
			Assert.True(Engine.RunUntil(() =>
			{
				if (Find<GachaResultList>() != null && Find<GachaResultList>().isEndCardLoad) return true;
				if (skip.activeSelf) Click(skip);
				return false;
			}, 30f));
			Assert.False(GameObject.Find("RetryGachaButton"));
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("ReturnButton")); return App.IsSceneChanging; }));

			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.StartupMap), 30f));
			Assert.Equal(2, TutorialStep);
			Assert.True(TapStoryUntil(() => Find<PuzzleStartTutorialWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Click(GameObject.Find("PuzzleButton"));
			Assert.True(Engine.RunUntil(() => Find<StageDetailTutorialWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(TapUntil<StageDetailTutorialWindow>("OnStageStart", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Puzzle) && Find<PuzzleTutorialWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			// the stage's lesson: its window shows its line and is closed by its button; the board then refuses another swap (the pieces
			// never trade places: an allowed swap with no line trades and trades back) and takes the swap of its two lit pieces
			Assert.Contains(Find<PuzzleTutorialWindow>().GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "光っているピースを入れかえて、同じ色を3つそろえよう！");
			Assert.True(TapUntil<PuzzleTutorialWindow>("OnClose", () => Find<PuzzleTutorialWindow>() == null && !PuzzleTutorialController.IsTutorialEffectPlaying && Board.IsWaitingInputPhase()));
			BasePiece left = Board.GetPieceByIndex(85), right = Board.GetPieceByIndex(86);
			Swap(85, 86);
			Assert.False(Engine.RunUntil(() => Board.GetPieceByIndex(85) == right, 1f));
			Assert.Same(left, Board.GetPieceByIndex(85));
			Swap(11, 20);
			Assert.True(Engine.RunUntil(() => Find<PuzzleClearWindow>() != null, 30f));
			Assert.True(TapUntil<PuzzleClearWindow>("Buttons/ReturnStageButton", () => App.IsSceneChanging));

			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.StartupMap), 30f));
			Assert.Equal(3, TutorialStep);
			Assert.True(TapStoryUntil(() => Find<TutorialClearWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.Equal(TitleSceneManager.TUTORIAL_END_STEP, TutorialStep);
			Assert.True(TapUntil<TutorialClearWindow>("OnClieckdCloseAndDestroy", Gone<TutorialClearWindow>));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.NormalMap) && MapManager.GetInstance().IsSceneInitialized(), 60f));
		}

		[Fact]
		public void TheNewStageButtonOpensStageOnesDetailAndItsStartEntersThePuzzle()
		{
			BootToNormalMap();
			Click(GameObject.Find("NewStagePlayButton"));
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>() != null && Find<StageDetailWindow>().gameObject.activeInHierarchy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.Equal(1, PuzzleStageSelectInfo.GetInstance().SelectStageId);
			Assert.True(TapUntil<StageDetailWindow>("OnStageStart", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Puzzle) && Board.IsWaitingInputPhase(), 30f));
			Assert.Equal(1, PuzzlePlayLogInfo.GetInstance().StageId);
		}

		/// <summary>Stage 1 played from the new-stage button to its clear; back on the map the button offers stage 2.</summary>
		[Fact]
		public void AfterClearingStageOneTheNewStageButtonOffersStageTwo()
		{
			BootToNormalMap();
			Click(GameObject.Find("NewStagePlayButton"));
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>() != null && Find<StageDetailWindow>().gameObject.activeInHierarchy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(TapUntil<StageDetailWindow>("OnStageStart", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Puzzle), 30f));
			Assert.True(PlayUntil(() => Find<PuzzleClearWindow>() != null));
			Assert.True(TapUntil<PuzzleClearWindow>("Buttons/ReturnStageButton", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.NormalMap) && MapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(Engine.RunUntil(() => NewStagePlayButton.Instance.GetComponentInChildren<NumberViewer>().CurrentNum == 2));
			// the finish and its reward are sent once: a second finish would follow the first on the map
			Engine.Run(90);
			Assert.Equal(1, SentCount("puzzle_finish"));
			Assert.Equal(1, SentCount("stage_reward"));
		}

		private static Touch Finger(int id, float x, float y, TouchPhase phase) { return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase }; }

		/// <summary>Touches held over frames: each step's positions, the first step beginning and the last ending.</summary>
		private static void Gesture(params Vector2[][] steps)
		{
			for (int s = 0; s < steps.Length; s++)
			{
				Touch[] touches = new Touch[steps[s].Length];
				TouchPhase phase = s == 0 ? TouchPhase.Began : s == steps.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
				for (int f = 0; f < touches.Length; f++) touches[f] = Finger(f, steps[s][f].x, steps[s][f].y, phase);
				Input.SetTouches(touches);
				Engine.Frame();
			}
			Engine.RunUntil(() => false, 1f);
		}

		[Fact]
		public void ADragPansTheNormalMapsCameraAndAPinchZoomsIt()
		{
			BootToNormalMap();
			Assert.True(Engine.RunUntil(() => Find<MapControl.MapCameraController>().IsActive));
			Camera camera = Camera.main;
			Vector3 start = camera.transform.position;
			float size = camera.orthographicSize;

			// one finger drawn 200 pixels left moves the view right over the map; the zoom stays
			List<Vector2[]> drag = new List<Vector2[]>();
			for (int i = 0; i <= 20; i++) drag.Add(new[] { new Vector2(400f - i * 10f, 500f) });
			Gesture(drag.ToArray());
			Assert.True(camera.transform.position.x > start.x + 0.5f);
			Assert.Equal(start.y, camera.transform.position.y, 3);
			Assert.Equal(size, camera.orthographicSize);

			// two fingers spread apart zoom in
			List<Vector2[]> pinch = new List<Vector2[]>();
			for (int i = 0; i <= 10; i++) pinch.Add(new[] { new Vector2(280f - i * 4f, 500f), new Vector2(360f + i * 4f, 500f) });
			Gesture(pinch.ToArray());
			Assert.True(camera.orthographicSize < size);
		}

		[Fact]
		public void TheCardButtonOpensTheCardSceneAndBackReturns()
		{
			BootToNormalMap();
			Click(GameObject.Find("CardButton"));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Card) && CardSceneManager.GetInstance().IsSceneInitialized(), 30f));
			// a node for each card of the master data, the user's cards among them
			CardSelectNode[] nodes = Object.FindObjectsOfType<CardSelectNode>();
			Assert.Equal(CardMasterData.CardMasterDataList.Count, nodes.Length);
			Assert.Contains(nodes, n => n.CardId > 0 && UserCardData.IsHaveUserCard(n.CardId));
			// the main card's detail button opens its detail, closed by its button
			Assert.True(Tap(Find<CardMainViewer>(), "OnClickCardDetailButton", () => Find<CardDetailWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(Tap(Find<CardDetailWindow>(), "OnClose", () => Find<CardDetailWindow>() == null));
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("ReturnButton")); return App.IsSceneChanging; }));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.NormalMap) && MapManager.GetInstance().IsSceneInitialized(), 30f));
		}

		[Fact]
		public void TheGachasPecosTabDrawsWithPecos()
		{
			BootToNormalMap();
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue(), gems = GamePlayData.GetInstance().Player.GetTotalGemValue();
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Gacha) && GachaSceneManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("FlowerTab")); return GameObject.Find("FlowerSelected") != null; }));
			Assert.Null(GameObject.Find("PremiumSelected"));
			Click(GameObject.Find("SingleButton"));
			Assert.True(Engine.RunUntil(() => Find<GachaConfirmWindow>() != null));
			Assert.True(TapUntil<GachaConfirmWindow>("OnYes", Gone<GachaConfirmWindow>));
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != null, 30f));
			Assert.Equal(pecos - 500, GamePlayData.GetInstance().Player.GetPecosValue());
			Assert.Equal(gems, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>The IP event's button (shown while the server holds an IP event) opens the IP map: its board, sub-map change area and first sub-map with a stage icon for each of its stages.</summary>
		[Fact]
		public void TheIPEventsButtonOpensTheIPMapWithItsStages()
		{
			BootToNormalMap();
			Assert.True(GameObject.Find("IPPlayButton") != null);
			Click(GameObject.Find("IPPlayButton"));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.IPMap) && IPMapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.NotNull(Find<IPCompBoard>());
			Assert.NotNull(Find<IPSubMapChangeArea>());
			int ip = PuzzleStageSelectInfo.GetInstance().SelectEventId;
			int stages = StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.IP, ip, 1) - StageMasterData.GetFirstStageIdInSerialArea(AppDefine.EventType.IP, ip, 1) + 1;
			Assert.True(stages > 0);
			Assert.Equal(stages, Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>().Length);
			// the icons' stage numbers find their digits
			Assert.Empty(Thrown);
		}

		/// <summary>
		/// The button to the garden moves the camera into the custom area, which starts the custom map tutorial; its story and guide windows,
		/// the garden's and custom buttons, a swipe on the location list, the tree's row, the swing in the parts list and its apply button,
		/// the end button and the closing news page take it to its end, which the server keeps.
		/// </summary>
		[Fact]
		public void TheGardenButtonEntersTheCustomAreaAndItsTutorialRunsToItsEnd()
		{
			BootToNormalMap();
			Assert.True(Engine.RunUntil(() => !PopupWindowManager.GetInstance().IsExistAnyWindow() && !AdvManager.IsExist));
			Click(GameObject.Find("CustomMap"));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().CurrentScene == MapManager.Scene.CustomMap));
			Assert.Equal(CMT.CustomMapTutorial.STEP.INTRO_LOUGE_ADV, CMT.CustomMapTutorial.Step);
			Assert.True(TapStoryUntil(() =>
			{
				PopupWindowBase top = PopupWindowManager.GetInstance().CurrentWindow;
				CMT.CustomMapTutorial.STEP step = CMT.CustomMapTutorial.Step;
				if (top != null && (PopupWindowManager.GetInstance().IsAnimationAnyWindow() || top.IsOpening() || top.IsClosing())) return false;
				if (top is CustomMapTutorialWindow) Click(top.transform.Find("CloseButton").gameObject);
				else if (top is NewsWindow) Click(top.transform.Find("OnClickPositive").gameObject);
				// each step that waits on a tap or a swipe gets it until it moves on (a tap while the buttons are locked is ignored)
				else if (step == CMT.CustomMapTutorial.STEP.MYHOUSE_UI_WAIT) Click(GameObject.Find("CustomMap"));
				else if (step == CMT.CustomMapTutorial.STEP.CUSTOM_UI_WAIT) Click(GameObject.Find("CustomButton"));
				else if (step == CMT.CustomMapTutorial.STEP.LOCATION_UI_WAIT)
				{
					GameObject list = Find<CMT.DragDispatcher>().gameObject;
					ExecuteEvents.Execute(list, new PointerEventData(EventSystem.current) { position = new Vector2(400f, 300f) }, ExecuteEvents.pointerDownHandler);
					ExecuteEvents.Execute(list, new PointerEventData(EventSystem.current) { position = new Vector2(400f, 300f) }, ExecuteEvents.beginDragHandler);
					ExecuteEvents.Execute(list, new PointerEventData(EventSystem.current) { position = new Vector2(300f, 300f), delta = new Vector2(-100f, 0f) }, ExecuteEvents.dragHandler);
					ExecuteEvents.Execute(list, new PointerEventData(EventSystem.current) { position = new Vector2(300f, 300f) }, ExecuteEvents.pointerUpHandler);
				}
				else if (step == CMT.CustomMapTutorial.STEP.TREE_UI_WAIT)
					Click(System.Array.Find(Object.FindObjectsOfType<CustomLocationListNode>(), n => n.Data.LocationId == CMT.CMT_9.TREE_LOCATION_ID).transform.Find("Button").gameObject);
				else if (step == CMT.CustomMapTutorial.STEP.BLANCO_UI_WAIT)
					Click(System.Array.Find(Object.FindObjectsOfType<CustomPartsListNode>(), n => n.Data.Id == CMT.CMT_10.BLANCO_TREE_ID).transform.Find("Button").gameObject);
				else if (step == CMT.CustomMapTutorial.STEP.BLANCO_UI_SELECT && top is CustomPartsListWindow) Click(top.transform.Find("ApplyButton").gameObject);
				else if (step == CMT.CustomMapTutorial.STEP.CUSTOM_FIN_UI_WAIT) Click(GameObject.Find("CustomEndButton"));
				return CMT.CustomMapTutorial.IsDone && !ApiDataManager.GetInstance().IsBusy;
			}, 120f));
			Assert.False(MapManager.GetInstance().IsCustomMode);
			// the server keeps the tutorial's last step
			List<TutorialGuide> guides = (List<TutorialGuide>)GamePlayData.GetInstance().GetApiData(ApiDataType.tutorial_guide);
			Assert.Equal((int)CMT.CustomMapTutorial.STEP.MAX, guides.Find(g => g.tutorial_id == 3).step);
		}
	}
}
