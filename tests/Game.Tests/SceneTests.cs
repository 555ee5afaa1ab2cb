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
		/// wide, cells 9-89; a special piece may stand beside two of its colour with no line, and a piece under a stone plate matches none);
		/// with three, only a line of just three (no special piece made).
		/// </summary>
		internal static bool MakesLine(int a, int b, bool three = false)
		{
			System.Func<int, int> color = i => { BasePiece p = Board.GetPieceByIndex(i == a ? b : i == b ? a : i); return p != null && p.IsNormalPiece && !Board.GetBoardByIndex(i).IsNoMatchGimicOnPiece ? (int)p.ThisPieceColor : -1 - i; };
			if (color(a) < 0 || color(b) < 0 || color(a) == color(b)) return false;
			foreach (int c in new[] { a, b })
			{
				int x = c % 9, across = 1, down = 1;
				for (int i = c - 1; i % 9 < x && i >= 9 && Board.GetPieceByIndex(i) != null && color(i) == color(c); i--) across++;
				for (int i = c + 1; i % 9 > x && Board.GetPieceByIndex(i) != null && color(i) == color(c); i++) across++;
				for (int i = c - 9; i >= 9 && Board.GetPieceByIndex(i) != null && color(i) == color(c); i -= 9) down++;
				for (int i = c + 9; i < 90 && Board.GetPieceByIndex(i) != null && color(i) == color(c); i += 9) down++;
				if (three && (across > 3 || down > 3 || (across >= 3 && down >= 3))) return false;
				if (across >= 3 || down >= 3) return true;
			}
			return false;
		}

		/// <summary>
		/// Whenever the board waits for input, taps a skill piece, else swipes two pieces that make a line and that the board lets move
		/// (down, drag into the next cell, up on the board's touch area), the lowest first, until done holds; played plainly, no skill
		/// piece is tapped and the highest line is swiped (few pieces fall into new lines).
		/// </summary>
		internal static bool PlayUntil(System.Func<bool> done, bool plainly = false)
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				if (!SingletonMonoBehaviour<PuzzleBoardManager>.IsExist || !Board.Inputtable || !Board.IsWaitingInputPhase()) return false;
				foreach (BasePiece skill in Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill))
					if (!plainly && !((SkillPiece)skill).IsLock)
					{
						Tap(skill.GetIndex);
						return false;
					}
				for (int i = plainly ? 89 : 9; i >= 9 && i < 90; i += plainly ? -1 : 1)
					foreach (int j in new[] { i + 1, i + 9 })
					{
						if (j >= 90 || j % 9 == 0 || Board.GetPieceByIndex(i) == null || Board.GetPieceByIndex(j) == null || !MakesLine(i, j)) continue;
						// a piece that an obstacle binds is passed over, as a user tries another swipe
						if (Board.GetPieceByIndex(i).IsBind || Board.GetPieceByIndex(j).IsBind || !Board.GetBoardByIndex(i).IsReplaceablePiece() || !Board.GetBoardByIndex(j).IsReplaceablePiece()) continue;
						Swap(i, j);
						return false;
					}
				// with no such line (the moves left are a bomb's), the swap that the board's hint shows
				int[] hint = System.Array.ConvertAll(new[] { "m_HintIndex", "m_HintTargetIndex" }, f => (int)typeof(HintView).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(HintView.GetInstance()));
				if (hint[0] >= 0 && hint[1] >= 0) Swap(hint[0], hint[1]);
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
		/// back; the third story and the tutorial's clear window, then the normal map and its login bonus. There, in the same run, the new stage button's stage
		/// (the drop event's) cleared: the stage list button opens the list, and the stage's present is received.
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
			// its image shown (its close fetches every bundle anew)
			Assert.True(Engine.RunUntil(() => System.Array.Exists(Find<TutorialClearWindow>().GetComponentsInChildren<UnityEngine.UI.Image>(), i => i.sprite != null && i.sprite.texture.name == "tutorial_image")));
			Assert.True(TapUntil<TutorialClearWindow>("OnClieckdCloseAndDestroy", Gone<TutorialClearWindow>));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.NormalMap) && MapManager.GetInstance().IsSceneInitialized(), 60f));
			// the map's start shows the day's login bonus (it would close a window opened before it): closed by its button first
			Assert.True(Engine.RunUntil(Settled<LoginBonusWindow>, 30f));
			Assert.True(Tap(Find<LoginBonusWindow>(), "OnClick_Close", () => Find<LoginBonusWindow>() == null));
			GameJobsTests.ClearTheNewStage();
			Assert.True(Tap(null, "StageSelectListButton", () => Settled<StageSelectWindow>() && Find<StageSelectEndlessListItem>() != null));
			Assert.True(Tap(Find<StageSelectWindow>(), "OnClieckdCloseAndDestroy", () => Find<StageSelectWindow>() == null));
			Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
			Assert.True(Tap(Find<PresentEndlessItem>(), "btnGet", () => Find<PresentGetWindow>() != null));
			Assert.Empty(Missing);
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
			Assert.Empty(Missing);
		}

		/// <summary>The value the map's header shows in a viewer's text.</summary>
		private static string Header(string viewer, string text = "m_NumberText")
		{
			return Part(GameObject.Find(viewer).transform, text).GetComponent<UnityEngine.UI.Text>().text;
		}

		/// <summary>
		/// Stage 1 played from the new-stage button to its clear: its matches fill the main card's skill gauge, and a skill piece comes
		/// from play; back on the map the button offers stage 2, the mission button's rows show the clear's progress, and the header shows a life
		/// fewer than before the start; the clear's reward received from the present box adds its pecos there, a shovel bought in the shop
		/// takes its gems.
		/// </summary>
		[Fact]
		public void AfterClearingStageOneTheNewStageButtonOffersStageTwo()
		{
			BootToNormalMap();
			PlayerInfo player = GamePlayData.GetInstance().Player;
			int pecos = player.GetPecosValue(), gems = player.GetTotalGemValue();
			Assert.True(Engine.RunUntil(() => Header("LifeTextViewer", "m_FreeNumberText") == "5" && Header("GemViewer") == gems.ToString() && Header("PecosViewer") == pecos.ToString()));
			Click(GameObject.Find("NewStagePlayButton"));
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>() != null && Find<StageDetailWindow>().gameObject.activeInHierarchy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(TapUntil<StageDetailWindow>("OnStageStart", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Puzzle), 30f));
			bool skill = false;
			Assert.True(PlayUntil(() => (skill |= Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill).Count > 0) && Find<PuzzleClearWindow>() != null));
			GameJobsTests.CloseRewardPopups();
			Assert.True(TapUntil<PuzzleClearWindow>("Buttons/ReturnStageButton", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.NormalMap) && MapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(Engine.RunUntil(() => NewStagePlayButton.Instance.GetComponentInChildren<NumberViewer>().CurrentNum == 2));
			Assert.Equal("4", Header("LifeTextViewer", "m_FreeNumberText"));
			Assert.True(Tap(null, "MissionButton", () => Find<MissionListWindow>() != null && Find<MissionEndlessItem>() != null && !ApiDataManager.GetInstance().IsBusy));
			List<string> rows = new List<string>();
			foreach (MissionTextBar bar in Find<MissionListWindow>().GetComponentsInChildren<MissionTextBar>()) rows.Add(bar.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
			Assert.Contains("1/1", rows);
			Assert.Contains("1/10", rows);
			Assert.True(TapUntil(() => Part(Find<MissionListWindow>(), "OnClick_Close").transform, () => Find<MissionListWindow>() == null));
			// the finish and its reward are sent once: a second finish would follow the first on the map
			Engine.Run(90);
			Assert.Equal(1, SentCount("puzzle_finish"));
			Assert.Equal(1, SentCount("stage_reward"));

			Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
			Assert.True(Tap(Find<PresentEndlessItem>(), "btnGet", () => Settled<PresentGetWindow>() && player.GetPecosValue() > pecos && Header("PecosViewer") == player.GetPecosValue().ToString()));
			Assert.True(Tap(Find<PresentGetWindow>(), "OnClieckdCloseAndDestroy", () => Find<PresentGetWindow>() == null));
			Assert.True(Tap(Find<PresentListWindow>(), "OnClick_Close", () => Find<PresentListWindow>() == null));
			Assert.True(Tap(null, "ShopButton", () => Settled<ShopMainWindow>() && Find<ItemShopView>() != null));
			Assert.True(Tap(Find<ItemShopView>(), "shovelButton", Settled<PurchaseConfirmWindow>));
			Assert.True(Tap(Find<PurchaseConfirmWindow>(), "OnConfirm", () => Settled<PurchaseResultWindow>() && Header("GemViewer") == (gems - 5).ToString()));
			Assert.True(Tap(Find<PurchaseResultWindow>(), "OnClose", () => Find<PurchaseResultWindow>() == null));
			Assert.True(Tap(Find<ShopMainWindow>(), "OnBack", () => Find<ShopMainWindow>() == null));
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
			// the map's clouds over its tiles
			Assert.NotEmpty(Find<CloudGenerator>().GetComponentsInChildren<SpriteRenderer>());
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

		/// <summary>The main menu's opening button plays the opening again: a copy of the opening plays its movie, then goes.</summary>
		[Fact]
		public void TheMainMenusOpeningButtonPlaysTheOpeningAgain()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "OpeningPlayButton", () => TitleOpeningObject.instance != null && Find<UnityEngine.Video.VideoPlayer>() != null && Find<UnityEngine.Video.VideoPlayer>().isPlaying));
			Assert.True(Engine.RunUntil(() => Find<TitleOpeningObject>() == null, 60f));
			Assert.Empty(Thrown);
		}

		/// <summary>The card button opens the card scene with a node for each card; the main card's detail opens; the party button's view sets the
		/// card tapped into the party slot tapped (the main card, from the first slot into the second), which the server keeps; back returns.</summary>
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
			// the party button shows the party's slots: a slot tapped, then a card, sets the card there; back in the normal view the party
			// is sent, and the server keeps it
			Assert.True(Tap(null, "PartyButton", () => Find<CardPartyViewer>() != null && !Find<CardSceneLayouter>().IsChanging));
			int card = GamePlayData.GetInstance().Player.GetMainCardId();
			Assert.True(Tap(Part(Find<CardPartyViewer>(), "Party1").transform, "OnSelected", () => PartyCardSelectViewer.SelectPartyNo == 1));
			Assert.True(Tap(System.Array.Find(Object.FindObjectsOfType<CardSelectNode>(), n => n.CardId == card), "Touch", () => Part(Find<CardPartyViewer>(), "Party1").GetComponent<PartyCardSelectViewer>().m_CardId == card));
			Assert.True(Tap(null, "ReturnButton", () => Find<CardMainViewer>() != null && SentCount("character_party_update") == 1 && !ApiDataManager.GetInstance().IsBusy));
			Assert.True(Send(new Connections().FetchCharacterParty()));
			Assert.Equal(new List<int> { 0, card, 0, 0 }, ((CharacterParty)GamePlayData.GetInstance().GetApiData(ApiDataType.party_card)).character_party);
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("ReturnButton")); return App.IsSceneChanging; }));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.NormalMap) && MapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.Empty(Missing);
		}

		/// <summary>The card scene's sort button opens the sort window, whose choices, tapped and sent by its own button that closes it, order
		/// the list (rarity at first) and name the chosen sort on the sort button's label: by skill level, the area skill type off (its cards
		/// gone), on again with rarity. (The gachas draw at random: the user's second card, 1005 of rarity 2 with the area skill, is bought
		/// with the medals and received from the present box by calls.)</summary>
		[Fact]
		public void TheCardSortingWindowsChoicesOrderTheCardList()
		{
			BootToNormalMap();
			Assert.True(Send(new Connections().PaymentItem(305)));
			Assert.True(Send(new Connections().PresentList__ReceiveAll(null)));
			Assert.True(Send(new Connections().FetchCards()));
			Click(GameObject.Find("CardButton"));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Card) && CardSceneManager.GetInstance().IsSceneInitialized(), 30f));
			CardSelectNode[] Nodes() { return Find<CardAreaController>().GetComponentsInChildren<CardSelectNode>(); }
			int[] Owned() { return System.Array.FindAll(System.Array.ConvertAll(Nodes(), n => n.CardId), id => id > 0); }
			// a round: the sort button, the choices tapped (an order's toggle by its name, a skill type's row by its label), the window's own button
			void Sort(params string[] choices)
			{
				Assert.True(Tap(null, "SortButton", Settled<CardSortingWindow>));
				CardSortingWindow window = Find<CardSortingWindow>();
				foreach (string choice in choices)
					Click(Part(window, choice) ?? System.Array.Find(window.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == choice).transform.parent.gameObject);
				Assert.True(Tap(window, "OnSelectMain", () => Find<CardSortingWindow>() == null));
			}
			Assert.Equal(new[] { 1005, 1001 }, Owned());
			string Label() { return GameObject.Find("SortButton").GetComponentInChildren<UnityEngine.UI.Text>()?.text; }
			Sort("SkillLevel");
			Assert.Equal(new[] { 1001, 1005 }, Owned());
			Assert.Equal("スキルレベル", Label());
			// the area skill type off: its cards, 1005 and 1010, are gone from the ten; on again, with the rarity order
			Sort("エリア");
			Assert.Equal(new[] { 1001 }, Owned());
			Assert.Equal(8, Nodes().Length);
			Sort("Rarity", "エリア");
			Assert.Equal(new[] { 1005, 1001 }, Owned());
			Assert.Equal(10, Nodes().Length);
			Assert.Equal("レア度", Label());
			Assert.Empty(Thrown);
		}

		/// <summary>
		/// On a server whose users start with the medals for twelve more 1001s (two in stock) and a 1005, 1005 chosen as the main card: the card
		/// scene's sell button opens the card trade, whose buy tab offers the owned cards for medals and whose sell tab lists them with their
		/// medal rate, its trade off until one is chosen. Two of 1001's stock and 1005's last copy chosen, the trade window shows the medals
		/// before and after; its yes makes 1001 the main card, then trades: the medals rise by the rates, the stock falls, 1005 is gone, the
		/// result shows and the sell list is rebuilt. 1005 was in the party too; after the trade the scene shows 1001 as the main
		/// card, the party view has 1005 no more, and the party button and a party edit are saved with no error.
		/// </summary>
		[Fact]
		public void TheSellButtonTradesAStockAndTheMainCardsLastCopyForMedals()
		{
			string dir = DataDir + "-server";
			System.Diagnostics.Process server = ServerStateTests.StartServer(dir, catalog => catalog["config"]["initial_items"]["40002"] = 130, out string url);
			try
			{
				UnityEngine.Networking.WebHost.Target = url;
				BootToNormalMap();
				Assert.True(Send(new Connections().PaymentItem(301, 12)));
				Assert.True(Send(new Connections().PaymentItem(305)));
				Assert.True(Send(new Connections().PresentList__ReceiveAll(null)));
				Assert.True(Send(new Connections().FetchCards()));
				Click(GameObject.Find("CardButton"));
				Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Card) && CardSceneManager.GetInstance().IsSceneInitialized(), 30f));
				// 1005 chosen and kept as the main card (the party view saves it)
				Assert.True(Tap(System.Array.Find(Find<CardAreaController>().GetComponentsInChildren<CardSelectNode>(), n => n.CardId == 1005), "Touch", () => Find<CardAreaController>().CurrentSelectedMainCardId == 1005));
				Assert.True(Tap(null, "PartyButton", () => GamePlayData.GetInstance().Player.GetMainCardId() == 1005 && Find<CardPartyViewer>() != null && !Find<CardSceneLayouter>().IsChanging));
				// and set into the party's second slot (sent on the way back)
				PartyCardSelectViewer Slot1() { return Part(Find<CardPartyViewer>(), "Party1").GetComponent<PartyCardSelectViewer>(); }
				void SetSlot1(int card)
				{
					Assert.True(Tap(Slot1(), "OnSelected", () => PartyCardSelectViewer.SelectPartyNo == 1));
					Assert.True(Tap(System.Array.Find(Find<CardAreaController>().GetComponentsInChildren<CardSelectNode>(), n => n.CardId == card), "Touch", () => Slot1().m_CardId == card));
				}
				SetSlot1(1005);
				Tap(null, "ReturnButton");

				Assert.True(Tap(null, "CardSellButton", () => Settled<CardTradeNumSelectWindow>() && Find<CardShopNode>() != null));
				CardTradeNumSelectWindow window = Find<CardTradeNumSelectWindow>();
				Assert.Equal(new[] { 1005, 1001 }, System.Array.ConvertAll(window.GetComponentsInChildren<CardShopNode>(), n => n.CardId));
				Assert.True(Tap(window, "CardChangeMode", () => Find<CardToMedalNode>() != null));
				CardToMedalNode[] rows = window.GetComponentsInChildren<CardToMedalNode>();
				Assert.Equal(new[] { "1005:10", "1001:3" }, System.Array.ConvertAll(rows, r => r.m_CardId + ":" + Part(r, "m_MedalNumText").GetComponent<NumberViewer>().CurrentNum));
				Assert.False(Part(window, "m_TradeButton").GetComponent<ExclusionButton>().IsTouchActive);
				Assert.True(Tap(rows[0], rows[0].name, () => rows[0].m_ToggleFlg));
				Assert.True(Tap(rows[1], rows[1].name, () => rows[1].m_ToggleFlg));
				Assert.True(Tap(rows[1], "m_IncButton", () => rows[1].m_CurrentMedalNum == 6));
				Assert.True(Tap(window, "m_TradeButton", Settled<CardTradeWindow>));
				string Text(Component w, string name) { return Part(w, name).GetComponent<UnityEngine.UI.Text>().text; }
				Assert.Equal(new[] { "0", "16" }, new[] { Text(Find<CardTradeWindow>(), "m_CurrentMedalNumText"), Text(Find<CardTradeWindow>(), "m_TradedMedalNumText") });
				Assert.True(Tap(Find<CardTradeWindow>(), "OnClickYes", Settled<CardTradeResultWindow>));
				Assert.Equal(16, GamePlayData.GetInstance().GetUserItemNum((int)MedalItem.Exchange));
				Assert.Equal(0, UserCardData.GetUserCardData(1001).Stock);
				Assert.True(UserCardData.GetUserCardData(1005).CardId < 0);
				Assert.Equal(1001, GamePlayData.GetInstance().Player.GetMainCardId());
				Assert.Equal("16", Text(Find<CardTradeResultWindow>(), "m_AfterMedalNumText"));
				// the result closed: the sell list of the one card left, the medals shown
				Assert.True(Tap(Find<CardTradeResultWindow>(), "OnClickClose", () => Settled<CardTradeNumSelectWindow>() && Find<CardTradeResultWindow>() == null
					&& string.Join(",", System.Array.ConvertAll(window.GetComponentsInChildren<CardToMedalNode>(), r => r.m_CardId)) == "1001"));
				Assert.Equal(16, Find<MedalShopView>().transform.Find("m_MedalNumText").GetComponent<NumberViewer>().CurrentNum);
				// closed: the scene shows 1001 as the main card; the party view has 1005 no more, and an edit of it is saved
				Assert.True(Tap(window, "OnClose", () => Find<CardTradeNumSelectWindow>() == null));
				Assert.Equal(CardMasterData.GetMasterData(1001).CharaName, Text(Find<CardMainViewer>(), "m_CharacterName"));
				Assert.True(Tap(null, "PartyButton", () => Find<CardPartyViewer>() != null && !Find<CardSceneLayouter>().IsChanging));
				Assert.Equal(0, Slot1().m_CardId);
				SetSlot1(1001);
				Assert.True(Tap(null, "ReturnButton", () => Find<CardMainViewer>() != null && SentCount("character_party_update") == 2 && !ApiDataManager.GetInstance().IsBusy));
				Assert.True(Send(new Connections().FetchCharacterParty()));
				Assert.Equal(new List<int> { 0, 1001, 0, 0 }, ((CharacterParty)GamePlayData.GetInstance().GetApiData(ApiDataType.party_card)).character_party);
				Assert.Null(Find<HttpRetryWindow>());
				Assert.True(Thrown.Count == 0, string.Join("\n", Thrown));
			}
			finally
			{
				server.Kill(true);
				server.Dispose();
			}
		}

		/// <summary>
		/// The main card 1001 is the lowest id the user owns; its last copy chosen in the sell tab and traded, the yes makes 1005, the card
		/// that the trade leaves, the main card first: 1001 is gone and the scene shows 1005 as the main card.
		/// </summary>
		[Fact]
		public void TradingTheLowestIdMainCardsLastCopyMakesTheCardLeftTheMainCard()
		{
			BootToNormalMap();
			Assert.True(Send(new Connections().PaymentItem(305)));
			Assert.True(Send(new Connections().PresentList__ReceiveAll(null)));
			Assert.True(Send(new Connections().FetchCards()));
			Assert.Equal(1001, GamePlayData.GetInstance().Player.GetMainCardId());
			Click(GameObject.Find("CardButton"));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Card) && CardSceneManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(Tap(null, "CardSellButton", () => Settled<CardTradeNumSelectWindow>() && Find<CardShopNode>() != null));
			CardTradeNumSelectWindow window = Find<CardTradeNumSelectWindow>();
			Assert.True(Tap(window, "CardChangeMode", () => Find<CardToMedalNode>() != null));
			CardToMedalNode row = System.Array.Find(window.GetComponentsInChildren<CardToMedalNode>(), r => r.m_CardId == 1001);
			Assert.True(Tap(row, row.name, () => row.m_ToggleFlg));
			Assert.True(Tap(window, "m_TradeButton", Settled<CardTradeWindow>));
			Assert.True(Tap(Find<CardTradeWindow>(), "OnClickYes", Settled<CardTradeResultWindow>));
			Assert.True(UserCardData.GetUserCardData(1001).CardId < 0);
			Assert.Equal(1005, GamePlayData.GetInstance().Player.GetMainCardId());
			Assert.True(Tap(Find<CardTradeResultWindow>(), "OnClickClose", () => Settled<CardTradeNumSelectWindow>() && Find<CardTradeResultWindow>() == null));
			Assert.True(Tap(window, "OnClose", () => Find<CardTradeNumSelectWindow>() == null));
			Assert.Equal(CardMasterData.GetMasterData(1005).CharaName, Part(Find<CardMainViewer>(), "m_CharacterName").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Thrown.Count == 0, string.Join("\n", Thrown));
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
			Assert.Contains(Find<GachaConfirmWindow>().GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "ペコスを500個使ってガチャを引きますか？");
			Assert.True(TapUntil<GachaConfirmWindow>("OnYes", Gone<GachaConfirmWindow>));
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != null, 30f));
			Assert.Equal(pecos - 500, GamePlayData.GetInstance().Player.GetPecosValue());
			Assert.Equal(gems, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>A tap on a stage icon of the IP map: the mouse pressed and released over it, seen through the map's camera.</summary>
		internal static void TapIcon(IPMapStageIcon icon)
		{
			Vector3 at = Camera.main.WorldToScreenPoint(icon.transform.position);
			Input.SetMouse(at, true);
			Engine.Frame();
			Input.SetMouse(at, false);
			Engine.Frame();
		}

		/// <summary>
		/// The IP event's button (shown while the server holds an IP event) opens the IP map: its board, sub-map change area and first sub-map
		/// with a stage icon for each of its stages. The first icon, tapped, opens its stage's detail; the stage played to its clear (the star
		/// board slides in), the clear window's button returns to the IP map, where the second icon, locked before, now opens its stage.
		/// </summary>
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
			int first = StageMasterData.GetFirstStageIdInSerialArea(AppDefine.EventType.IP, ip, 1);
			int stages = StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.IP, ip, 1) - first + 1;
			Assert.True(stages > 1);
			Assert.Equal(stages, Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>().Length);

			// the second stage's icon is locked until the first is cleared
			TapIcon(Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>()[1]);
			Engine.Run(30);
			Assert.Null(Find<StageDetailWindow>());
			Assert.True(Engine.RunUntil(() => { TapIcon(Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>()[0]); return Settled<StageDetailWindow>(); }));
			Assert.Equal(first, PuzzleStageSelectInfo.GetInstance().SelectStageId);
			Assert.True(TapUntil<StageDetailWindow>("OnStageStart", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.Puzzle), 30f));
			Assert.True(PlayUntil(() => Find<PuzzleClearWindow>() != null));
			// the stage's clear reward's window, closed by its button, before the clear window's buttons
			GameJobsTests.CloseRewardPopups();
			Assert.True(TapUntil<PuzzleClearWindow>("Buttons/ReturnStageButton", () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SceneIs(AppSystemManager.SceneId.IPMap) && IPMapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(Engine.RunUntil(() => { TapIcon(Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>()[1]); return Settled<StageDetailWindow>(); }));
			Assert.Equal(first + 1, PuzzleStageSelectInfo.GetInstance().SelectStageId);
			// the icons' stage numbers find their digits, the clear's star board slides in
			Assert.Empty(Thrown);
			Assert.Empty(Missing);
		}

		/// <summary>
		/// The button to the garden moves the camera into the custom area, which starts the custom map tutorial; its story and guide windows,
		/// the garden's and custom buttons, a swipe on the location list, the tree's row, the swing in the parts list and its apply button,
		/// the end button and the closing news page take it to its end, which the server keeps; the next launch's garden has the tutorial's
		/// part at the tree.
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
			Assert.Empty(Missing);
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized()));
			List<CustomMapLocation> garden = (List<CustomMapLocation>)GamePlayData.GetInstance().GetApiData(ApiDataType.map_location_list);
			Assert.Equal(CMT.CMT_10.BLANCO_TREE_ID, garden.Find(l => l.location_id == CMT.CMT_9.TREE_LOCATION_ID).obj_id);
		}
	}
}
