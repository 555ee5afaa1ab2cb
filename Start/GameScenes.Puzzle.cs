using System;
using UnityEngine;

namespace Start
{
	/// <summary>The Puzzle scene (Puzzle, VillainsPuzzle, InfinityPuzzle): the managers, the views they look up, the factories and their blank prefabs.</summary>
	public static partial class GameScenes
	{
		/// <summary>The prefabs the puzzle scene loads by path.</summary>
		private static void RegisterPuzzlePrefabs()
		{
			// the mission boards (MissionBoardLoader: Prefabs/Mission/<class>)
			foreach (Type t in typeof(MissionBoard).Assembly.GetTypes())
			{
				if (t.IsAbstract || !typeof(MissionBoard).IsAssignableFrom(t)) continue;
				Type board = t;
				Engine.RegisterPrefab("Prefabs/Mission/" + board.Name, () => { GameObject go = Prefab(board.Name, typeof(RectTransform)); Fill(MissionTargets((MissionBoard)go.AddComponent(board)), 2); return go; });
			}
			// the characters' resource sets (CharaResourceSet: Charactor/CharaNNNN; 1 is the main character's fallback) with blank art
			foreach (int chara in new[] { 1, 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008, 1009, 1010 })
			{
				string name = string.Format(CharaResourceSet.PREFAB_NAME, chara);
				Engine.RegisterPrefab("Charactor/" + name, () =>
				{
					GameObject go = Prefab(name);
					CharaResourceSet set = go.AddComponent<CharaResourceSet>();
					// the skill's effect on each target: it runs the skill on the targets part way through
					GameObject exec = Node("SkillExec", go.transform);
					Fill(exec.AddComponent<SkillEffectAnimator>(), 1);
					Set(set, "m_SkillExecSrcPrefab", exec);
					return go;
				});
			}
			// the skill piece's look, which each character's skill piece takes its icon into
			Engine.RegisterPrefab("Prefabs/SkillPiece/SkillPieceBase", () => { GameObject go = Prefab("SkillPieceBase", typeof(SpriteRenderer)); Fill(go.AddComponent<SkillPieceRenderer>(), 1); return go; });
			const string dir = "Prefabs/PopupWindow/";
			// the clear windows (the non-event one under its own name): reward rows, texts, numbers and the retry, next and map buttons
			foreach (string name in new[] { "PuzzleClearWindow", "PuzzleClearNonEventWindow" })
			{
				string prefab = name;
				Engine.RegisterPrefab(dir + prefab, () => ClearWindow(prefab, typeof(PuzzleClearWindow)));
			}
			// the drop and point stages' clear window: the clear window's parts and its own (DropClearParts)
			Engine.RegisterPrefab(dir + "PuzzleDropClearWindow", () => ClearWindow("PuzzleDropClearWindow", typeof(PuzzleDropClearWindow)));
			// the start window: the stage's name, mission and target score texts and the mission board's place
			Engine.RegisterPrefab(dir + "PuzzleStartWindow", () => { GameObject go = PopupWindow(typeof(PuzzleStartWindow)); Fill(go.GetComponent<PuzzleStartWindow>(), 1); return go; });
			// the pause: its retry and map buttons (through the button checker), resume and the star conditions
			Engine.RegisterPrefab(dir + "PuzzlePause", () =>
			{
				GameObject go = PopupWindow(typeof(PuzzlePauseWindow), "PuzzlePause");
				PuzzlePauseWindow window = go.GetComponent<PuzzlePauseWindow>();
				Set(window, "m_ButtonViewChecker", ButtonChecker(window, "OnRetryStage", null, "OnBackStageSelect"));
				WindowButton(window, "OnContinue");
				WindowButton(window, "OnOpenStarDetail");
				Set(window, "m_HighScoreNumber", Number("HighScore", go.transform));
				Fill(window, 1, "m_SoundSetting");
				return go;
			});
			Engine.RegisterPrefab(dir + "PuzzleRetireWindow", () => { GameObject go = PopupWindow(typeof(PuzzleRetireWindow)); WindowButton(go.GetComponent<PuzzleRetireWindow>(), "OnRetireStage"); WindowButton(go.GetComponent<PuzzleRetireWindow>(), "OnNo"); return go; });
			Engine.RegisterPrefab(dir + "PuzzleRetryWindow", () => RetryWindow(typeof(PuzzleRetryWindow)));
			// the map's start with no life left: the retry window's parts, whose yes opens the shop
			Engine.RegisterPrefab(dir + "PuzzleHeartsShortageWindow", () => RetryWindow(typeof(PuzzleHeartsShortageWindow)));
			// the game over: its retry (hidden with no life to spend) and shop buttons, the coin gifts' group with its present button,
			// retire, and the main and suggested cards' parts with their buttons (Window)
			Engine.RegisterPrefab(dir + "PuzzleGameOverWindow", () => Window(typeof(PuzzleGameOverWindow), null, window =>
			{
				Set(window, "_retryButton", Clicks(Node("RetryStageButton", window.transform, typeof(RectTransform)), window, "OnRetryStage", null).gameObject);
				Set(window, "_shopButton", Clicks(Node("OpenShopButton", window.transform, typeof(RectTransform)), window, "OnOpenShop", null).gameObject);
				GameObject gifts = Node("GroupCenter", window.transform, typeof(RectTransform));
				Set(window, "_groupCenter", gifts);
				Clicks(Node("OpenPresentButton", gifts.transform, typeof(RectTransform)), window, "OnOpenPresent", null);
			}));
			// the suggested card that the user has not got (StageDetailWindow): its card and name, and close
			Engine.RegisterPrefab(dir + "RecomendWindow", () =>
			{
				GameObject go = PopupWindow(typeof(RecommendWindow), "RecomendWindow");
				RecommendWindow window = go.GetComponent<RecommendWindow>();
				Set(window, "m_CardRenderer", Node("Card", go.transform, typeof(RectTransform)).AddComponent<CardRenderer>());
				Set(window, "m_CharaName", Node("Name", go.transform, typeof(RectTransform)).AddComponent<UnityEngine.UI.Text>());
				WindowButton(window, "OnClose");
				return go;
			});
			// the continue window with its mission board place, messages, texts and buttons
			Engine.RegisterPrefab("Prefabs/PopupWindow/PuzzleContinueWindow", () => ContinueWindow(Prefab("PuzzleContinueWindow").AddComponent<PuzzleContinueWindow>()));
			// the infinity puzzle's one continue: its score texts, its body's note (the text under it) and the same parts
			Engine.RegisterPrefab(dir + "InfinityPuzzleContinueWindow", () => { GameObject go = PopupWindow(typeof(InfinityPuzzleContinueWindow));
				Node("Note", go.transform.Find("Body"), typeof(RectTransform)).AddComponent<UnityEngine.UI.Text>();
				return ContinueWindow(go.GetComponent<InfinityPuzzleContinueWindow>());
			});
		}

		/// <summary>A continue window's failure effects ([0] moves extended, [1] unused, [2] bomb extended: each the amount its continue adds),
		/// its other parts and buttons.</summary>
		private static GameObject ContinueWindow(PopupWindowBase window)
		{
			Func<string, AppDefine.ContinueKind, GameObject> recover = (name, kind) =>
			{
				RecoverFailStatusView view = Node(name, window.transform, typeof(RectTransform)).AddComponent<RecoverFailStatusView>();
				Set(view, "m_ContinueId", kind);
				Set(view, "m_RecoverValue", Node("RecoverValue", view.transform, typeof(RectTransform)).AddComponent<UnityEngine.UI.Text>());
				return view.gameObject;
			};
			Set(window, "m_FaileContinueObjects", new[] { recover("TurnFx", AppDefine.ContinueKind.Turn0), Node("Fx1", window.transform), recover("BombFx", AppDefine.ContinueKind.Bomb) });
			Fill(window, 1);
			foreach (string handler in new[] { "OnYes", "OnNo", "OnCheckPuzzle", "OnTransaction" }) WindowButton(window, handler);
			return window.gameObject;
		}

		/// <summary>The puzzle scene; the infinity puzzle's also holds its rules' controller and the obstacle gauge they fill.</summary>
		private static void BuildPuzzle(bool infinity)
		{
			GameObject root = Inactive("Puzzle", null);
			// the board's camera: 100 pixels a unit (the pieces sit at their board position / 100), the board's middle at the screen's
			Camera camera = Node("Main Camera", root.transform).AddComponent<Camera>();
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			camera.orthographicSize = Screen.height / 200f;
			// prefabs the scene's tables point at, kept inactive under the scene
			Transform prefabs = Inactive("Prefabs", root.transform).transform;

			// the board: factories with one prefab (or class) per board bit
			BoardFactory boards = Node("BoardFactory", root.transform).AddComponent<BoardFactory>();
			System.Collections.Generic.List<FactoryActivateData> boardTable = new System.Collections.Generic.List<FactoryActivateData>();
			System.Collections.Generic.List<FactoryObjectData> pieceTable = new System.Collections.Generic.List<FactoryObjectData>();
			foreach (PuzzleSetting.BoardBitType bit in Enum.GetValues(typeof(PuzzleSetting.BoardBitType)))
			{
				Type board = typeof(BaseBoard).Assembly.GetType(bit + "Board");
				if (board != null && typeof(BaseBoard).IsAssignableFrom(board))
				{
					FactoryActivateData data = new FactoryActivateData();
					Set(data, "m_ClassTypeName", board.Name);
					Set(data, "m_BoardBit", bit);
					Set(data, "m_SrcPrefab", Node(board.Name, prefabs));
					boardTable.Add(data);
				}
				// pieces: bit name without its number + "Piece" (Drop1 -> DropPiece)
				Type piece = typeof(BasePiece).Assembly.GetType(bit.ToString().TrimEnd('1', '2') + "Piece");
				if (piece != null && typeof(BasePiece).IsAssignableFrom(piece) && !piece.IsAbstract)
				{
					pieceTable.Add(BoardObjectPrefab(bit, piece, prefabs));
				}
			}
			Set(boards, "m_prefabTable", boardTable.ToArray());
			// gimmicks: bit name without its number + "Gimic" (Grass1 -> GrassGimic; a statue's floor is its child gimmick; the honey pot's
			// Big1-4 and a honeycomb's second cell: StageParts). FreezePond and the piece Mystery have no class of this version and no stage of it uses them.
			System.Collections.Generic.List<FactoryObjectData> gimicTable = new System.Collections.Generic.List<FactoryObjectData>();
			foreach (PuzzleSetting.BoardBitType bit in Enum.GetValues(typeof(PuzzleSetting.BoardBitType)))
			{
				if ((int)bit < PuzzleSetting.BOARD_CATEGORY_GIMIC || (int)bit >= PuzzleSetting.BOARD_CATEGORY_BOARD) continue;
				Type gimic = typeof(BaseGimic).Assembly.GetType(bit.ToString().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '_').Replace("StatueFloor", "StatueChild") + "Gimic");
				if (gimic == null || !typeof(BaseGimic).IsAssignableFrom(gimic) || gimic.IsAbstract) continue;
				gimicTable.Add(BoardObjectPrefab(bit, gimic, prefabs));
			}
			Set(Inactive("GimicFactory", root.transform).AddComponent<GimicFactory>(), "m_prefabTable", gimicTable.ToArray());
			Set(Inactive("PieceFactory", root.transform).AddComponent<PieceFactory>(), "m_prefabTable", pieceTable.ToArray());

			// the item buttons in PuzzleItemView.ItemType order: rod, shovel, skill max
			GameObject itemView = Node("PuzzleItemView", root.transform);
			PuzzleItemButton[] itemButtons = { Node("WandButton", itemView.transform, typeof(UnityEngine.UI.Image)).AddComponent<WandUsedButton>(),
				Node("RemoveButton", itemView.transform, typeof(UnityEngine.UI.Image)).AddComponent<RemoveUsedButton>(), Node("SkillMaxButton", itemView.transform, typeof(UnityEngine.UI.Image)).AddComponent<SkillMaxUsedButton>() };
			foreach (PuzzleItemButton button in itemButtons) { Fill(button, 1); Clicks(button, button.OnClickForItemUsed); }
			Set(itemView.AddComponent<PuzzleItemView>(), "m_ItemButtons", itemButtons);
			foreach (Type t in new[] { typeof(PuzzleAnimeDataList), typeof(BoardFrameCreator), typeof(HintView), typeof(ScoreView), typeof(MoveView), typeof(ComboView),
				typeof(MissionView), typeof(ScoreUpView), typeof(SkillFadeImage), typeof(SkillGauge) })
				Fill(Node(t.Name, root.transform).AddComponent(t), 2);

			// the effects the board creates by id: a blank prefab of the animator class its code takes from it (the line sweep with
			// its blank line, the colour bomb with its blast's animation). The plain piece deletes are left out: their end comes from
			// their art's animation events, and without them the piece's own timed delete runs.
			PuzzleAnimeDataList animeData = root.transform.Find("PuzzleAnimeDataList").GetComponent<PuzzleAnimeDataList>();
			System.Collections.Generic.List<PieceEffectPrefabList.EffectPrefabData> effects = new System.Collections.Generic.List<PieceEffectPrefabList.EffectPrefabData>();
			foreach (var effect in new (PieceEffectPrefabList.Ids id, Type type)[] {
				(PieceEffectPrefabList.Ids.LineDelete, typeof(LinePieceDeleteAnimator)), (PieceEffectPrefabList.Ids.WrapDelete, typeof(AreaPieceDeleteAnimator)),
				(PieceEffectPrefabList.Ids.WrapLargeDelete, typeof(AreaLargePieceAnimator)), (PieceEffectPrefabList.Ids.ColorBombDelete, typeof(ColorBombPieceDeleteAnimator)),
				(PieceEffectPrefabList.Ids.ColorBombLine, typeof(ColorBombLineAnimator)), (PieceEffectPrefabList.Ids.CrossDelete, typeof(CrossDeleteAnimator)),
				(PieceEffectPrefabList.Ids.CrossLargeDelete, typeof(CrossLargeDeleteAnimator)), (PieceEffectPrefabList.Ids.LineColorDelete, typeof(ColorLineDeleteAnimator)),
				(PieceEffectPrefabList.Ids.WrapColorDelete, typeof(ColorWrapDeleteAnimator)), (PieceEffectPrefabList.Ids.ColorSynthDelete, typeof(AllDeleteAnimator)),
				(PieceEffectPrefabList.Ids.ButterFlyDelete, typeof(ButterFlyDeleteAnimator)), (PieceEffectPrefabList.Ids.WarmDelete, typeof(WarmPieceDeleteAnimator)),
				(PieceEffectPrefabList.Ids.TurnPlusDelete, typeof(TurnPlusDeleteAnimator)), (PieceEffectPrefabList.Ids.WoodenBoxDelete, typeof(PieceDeleteAnimator)),
				(PieceEffectPrefabList.Ids.GrassDelete, typeof(GrassGimicDeleteAnimator)), (PieceEffectPrefabList.Ids.StoneDelete, typeof(StoneGimicDeleteAnimator)),
				(PieceEffectPrefabList.Ids.StonePlateDelete, typeof(StonePlateGimicDeleteAnimator)), (PieceEffectPrefabList.Ids.RockDelete, typeof(GimicDeleteAnimator)),
				(PieceEffectPrefabList.Ids.WaterDelete, typeof(WaterGimicDeleteAnimator)), (PieceEffectPrefabList.Ids.QuestionBoxDelete, typeof(QuestionDeleteAnimator)),
				(PieceEffectPrefabList.Ids.StatueFloorDelete, typeof(GimicDeleteAnimator)), (PieceEffectPrefabList.Ids.CrystalSDelete, typeof(StatueGimicDeleteAnimator)),
				(PieceEffectPrefabList.Ids.CrystalMDelete, typeof(StatueGimicDeleteAnimator)), (PieceEffectPrefabList.Ids.CrystalLDelete, typeof(StatueGimicDeleteAnimator)),
				(PieceEffectPrefabList.Ids.InfinitePuzzleAttack, typeof(PieceGenerateAnime)), (PieceEffectPrefabList.Ids.ColorBombGenerate, typeof(Animator)),
				(PieceEffectPrefabList.Ids.SkillPieceGenerate, typeof(SkillPieceCreateAnimator)), (PieceEffectPrefabList.Ids.GetBonusScore, typeof(InfinitPuzzleSkillBonusEffect)),
				(PieceEffectPrefabList.Ids.GetTurnPlus, typeof(MoveGetEffect)) })
			{
				GameObject prefab = Node(effect.id.ToString(), prefabs);
				Component animator = prefab.AddComponent(effect.type);
				if (!(animator is Animator)) Fill(animator, 1);
				if (animator is LinePieceDeleteAnimator) Set(animator, "m_SrcEffectPrefab", Node("Line", prefabs));
				// the colour bomb's blast sends its lines from its animation's event
				if (animator is ColorBombPieceDeleteAnimator)
				{
					AnimationClip blast = new AnimationClip { name = "ColorBombDelete", length = 0.5f };
					blast.AddEvent(new AnimationEvent { functionName = "OnDeletePieceByColor", time = 0.25f });
					prefab.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(blast);
				}
				// the infinity skill's bonus score is added by its art's event
				if (animator is InfinitPuzzleSkillBonusEffect)
				{
					AnimationClip bonus = new AnimationClip { name = "GetBonusScore", length = 0.5f };
					bonus.AddEvent(new AnimationEvent { functionName = "AddScore", time = 0.25f });
					Animator art = prefab.AddComponent<Animator>();
					art.runtimeAnimatorController = new RuntimeAnimatorController(bonus);
					Set(animator, "m_Animator", art);
				}
				effects.Add(new PieceEffectPrefabList.EffectPrefabData { m_Id = effect.id, m_Prefab = prefab });
			}
			Set(Get(animeData, "m_EffectPrefabList"), "m_PrefabList", effects.ToArray());
			StageParts(root.transform, prefabs, effects);

			// the skill-ready glows the UI manager instantiates
			SkillAnimeData skill = (SkillAnimeData)Get(animeData, "m_SkillAnimeData");
			foreach (string name in new[] { "m_SkillReadySideSrcPrefab", "m_SkillReadyOnCardSrcPrefab" })
				Set(skill, name, Node(name, prefabs, typeof(Animator), typeof(SkillReadyAnimator)));

			ScoreView scoreView = root.transform.Find("ScoreView").GetComponent<ScoreView>();
			NumberViewer scoreNumber = Node("Number", scoreView.transform).AddComponent<NumberViewer>();
			Fill(scoreNumber, 1);
			Set(scoreView, "m_Number", scoreNumber);
			ScoreGauge gauge = scoreView.GetComponentInChildren<ScoreGauge>(true);
			Set(gauge, "m_Targets", new[] { Node("Target0", gauge.transform).AddComponent<UnityEngine.UI.Image>(), Node("Target1", gauge.transform).AddComponent<UnityEngine.UI.Image>(), Node("Target2", gauge.transform).AddComponent<UnityEngine.UI.Image>() });

			GameObject uiNode = Node("PuzzleUIManager", root.transform);
			PuzzleUIManager ui = uiNode.AddComponent<PuzzleUIManager>();
			// the board's background, drawn once into a texture through its own camera
			Set(ui, "m_HideObject", new GameObject[0]);
			Set(ui, "m_Back2DSynthObject", Node("Back2DSynth", uiNode.transform, typeof(RectTransform), typeof(UnityEngine.UI.RawImage)));
			Set(ui, "m_BackImageCamera", Node("BackImageCamera", uiNode.transform).AddComponent<Camera>());
			Fill(ui, 1, "m_PartyView", "m_CharaViewArea", "m_CardTouchButton", "m_OptionButton", "obstacleGauge");
			if (infinity)
			{
				// the infinity rules (a scene object) and the gauge of the score to their next turn-plus piece, with its image
				Node("InfinitySettingController", root.transform).AddComponent<InfinitySettingController>();
				ObstacleSpownGauge obstacle = Node("ObstacleSpownGauge", uiNode.transform, typeof(RectTransform)).AddComponent<ObstacleSpownGauge>();
				Fill(obstacle, 2);
				Set(ui, "obstacleGauge", obstacle);
			}

			PuzzleBoardManager boardManager = Node("PuzzleBoardManager", root.transform).AddComponent<PuzzleBoardManager>();
			Transform pieces = Node("Pieces", boardManager.transform).transform;
			Set(boardManager, "m_cubeParent", pieces);
			Fill(boardManager, 1, "m_DebugObjects", "_ShuffleSetting");
			// the rod's arrows around the chosen piece, among the pieces
			Fill(Node("ItemWandCursor", pieces).AddComponent<ItemWandCursor>(), 1, "m_Root");
			// the board's touch area, as large as the board, on its own canvas
			GameObject touch = Node("BoardTouchArea", Node("BoardCanvas", root.transform, typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster)).transform, typeof(TouchArea));
			((RectTransform)touch.transform).sizeDelta = new Vector2(PuzzleSetting.PUZZLE_BOARD_BASE_WIDTH, PuzzleSetting.PUZZLE_BOARD_BASE_HEIGHT);
			Set(touch.AddComponent<PuzzleBoardTouchController>(), "m_PieceParent", pieces);
			// the glow on a tapped skill piece: one half-second state the skill waits through
			Animator skillReadyStart = Node("SkillReadyStart", prefabs).AddComponent<Animator>();
			skillReadyStart.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = "SkillReadyStart", length = 0.5f });
			Set(boardManager, "_skillReadyStartAnimatorPrefab", skillReadyStart);
			Node("PuzzleCharaManager", root.transform).AddComponent<PuzzleCharaManager>();
			PuzzleManager manager = Node("PuzzleManager", root.transform).AddComponent<PuzzleManager>();
			// the option button opens the pause
			PuzzleOptionButton option = Node("OptionButton", uiNode.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.EventSystems.EventTrigger)).AddComponent<PuzzleOptionButton>();
			Clicks(option, manager.OnOpenPauseMenu);
			Set(ui, "m_OptionButton", option);
			// the clear and finish logos (blank, no animation: the result follows at once)
			Set(manager, "m_ClearLogo", Node("ClearLogo", prefabs));
			Set(manager, "m_FinishLogo", Node("FinishLogo", prefabs));
			root.transform.Find("PieceFactory").gameObject.SetActive(true);
			root.transform.Find("GimicFactory").gameObject.SetActive(true);
			root.SetActive(true);
		}

		/// <summary>The clear window (of the class, the drop clear window's with its own parts): a reward row for each reward (slot 1 for the
		/// villains'), the stage's and score texts, the stars and its buttons.</summary>
		private static GameObject ClearWindow(string name, Type type)
		{
			GameObject go = PopupWindow(type, name);
			PuzzleClearWindow window = (PuzzleClearWindow)go.GetComponent(type);
			if (window is PuzzleDropClearWindow drop) DropClearParts(drop);
			GameObject row = Prefab("ResultGetItem", typeof(RectTransform));
			ResultGetItem item = row.AddComponent<ResultGetItem>();
			Set(item, "m_Num", Number("Num", row.transform));
			Fill(item, 1);
			Set(window, "m_GetItemSrcPrefabs", new[] { row, row });
			foreach (string field in new[] { "m_ClearScoreNumber", "m_UpScoreNumber", "m_RemainingTurnNumber" }) Set(window, field, Number(field.Substring(2), go.transform));
			// the buttons show once the clear's effects are over
			PuzzleWindowButtonViewChecker buttons = ButtonChecker(window, "OnRetryStage", "OnNextStage", "OnReturnStage");
			buttons.gameObject.SetActive(false);
			Set(window, "m_ButtonViewChecker", buttons);
			Set(window, "m_SkipButton", WindowButton<PuzzleResultSkipButton>(window, "OnSkip"));
			// the stars' effect (blank) of a window without and with the event header; no player header (blank art)
			Set(window, "m_ClearStarOnPrefab", new[] { Prefab("ClearStarOn", typeof(ClearStarOnAnimation)), Prefab("ClearStarOnEvent", typeof(ClearStarOnAnimation)) });
			Fill(window, 1, "m_PlayerInfoUIAnimation");
			return go;
		}

		/// <summary>The drop clear window's own parts: the drop board it slides in (a template), the drops got, the point tally with its
		/// viewers (seven digits) in PointResultBoard.TYPE order (puzzle clear, special, total), the points' flying effect and the point board (a template).</summary>
		private static void DropClearParts(PuzzleDropClearWindow window)
		{
			Set(window, "m_DropCompBoardSrcPrefab", Parts(Prefab("DropEventBoard", typeof(RectTransform)).AddComponent<DropEventBoard>(), 2).gameObject);
			Set(window, "m_HighScoreNumber", Number("HighScore", window.transform));
			PointResultBoard tally = Node("PointResult", window.transform, typeof(RectTransform)).AddComponent<PointResultBoard>();
			Set(tally, "textViewers", Array.ConvertAll(Enum.GetNames(typeof(PointResultBoard.TYPE)), kind =>
			{
				TextNumberViewer viewer = Parts(Node(kind, tally.transform, typeof(RectTransform)).AddComponent<TextNumberViewer>(), 1);
				Set(viewer, "m_MaxDigit", 7);
				return viewer;
			}));
			tally.gameObject.SetActive(false);
			Set(window, "_PointResult", tally);
			Set(window, "_pointEffect", Prefab("PointEffect", typeof(RectTransform)));
			Set(window, "_PointEventBoardPrefab", Parts(Prefab("PointEventBoard", typeof(RectTransform)).AddComponent<PointEventBoard>(), 2).gameObject);
		}

		/// <summary>The retry window (or the hearts shortage, its subclass): its yes button (the start button whose effect leads into the
		/// stage, with the yes and shop looks), no, and the present button the coin gifts show.</summary>
		private static GameObject RetryWindow(Type type)
		{
			GameObject go = PopupWindow(type);
			PuzzleRetryWindow window = (PuzzleRetryWindow)go.GetComponent(type);
			Sprite blank = BlankSprite();
			Set(window, "m_Sprite", new[] { blank, blank });
			// the hearts shortage's yes is a plain button: its class retries with no start effect, and a start button's click would hold
			// the map's next start until an effect that never plays
			ExclusionButton yes = type == typeof(PuzzleHeartsShortageWindow) ? WindowButton(window, "OnRetryStage") : WindowButton<PuzzleStartButton>(window, "OnRetryStage");
			Set(window, "m_YesBtn", yes.gameObject);
			if (yes is PuzzleStartButton start)
			{
				Set(window, "_startButton", start);
				// the start button's effect: a flying item, then one "Play" state that the stage waits through
				GameObject fly = Node("ItemGetAnimator", start.transform);
				Fill(fly.AddComponent<ItemGetAnimator>(), 1);
				fly.SetActive(false);
				Set(start, "_itemGetAnimatorPrefab", fly.GetComponent<ItemGetAnimator>());
				Animator fx = Node("Fx", start.transform).AddComponent<Animator>();
				fx.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = "Play", length = 0.5f });
				Set(start, "_animatorFx", fx);
				Fill(start, 1);
			}
			WindowButton(window, "OnNo");
			Set(window, "m_Present", WindowButton(window, "OnOpenPresent").gameObject);
			// the hearts and the count left, placed by the code
			foreach (string field in new[] { "m_RemainingObj", "m_HeartsObj" }) Set(window, field, Node(field.Substring(2), go.transform, typeof(RectTransform)));
			Fill(window, 1, "_startButton");
			return go;
		}

		/// <summary>A window's button checker with its retry, next stage and map buttons, each wired to the window's handler (null: none).</summary>
		private static PuzzleWindowButtonViewChecker ButtonChecker(PopupWindowBase window, string retry, string next, string map)
		{
			PuzzleWindowButtonViewChecker checker = Node("Buttons", window.transform, typeof(RectTransform)).AddComponent<PuzzleWindowButtonViewChecker>();
			if (retry != null) Set(checker, "m_RetryButton", WindowButton(window, retry, checker.transform));
			if (next != null) Set(checker, "m_NextStageButton", WindowButton(window, next, checker.transform));
			if (map != null) Set(checker, "m_ReturnMapButton", WindowButton(window, map, checker.transform));
			return checker;
		}

		/// <summary>A button in a window, named after the handler it calls on the window (OnNo: "NoButton").</summary>
		private static PopupButton WindowButton(Component window, string handler, Transform parent = null)
		{
			return WindowButton<PopupButton>(window, handler, parent);
		}

		private static T WindowButton<T>(Component window, string handler, Transform parent = null) where T : ExclusionButton
		{
			T button = Node(handler.Substring(2) + "Button", parent ?? window.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.EventSystems.EventTrigger)).AddComponent<T>();
			Clicks(button, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), window, handler));
			return button;
		}

		/// <summary>A number display with its digits.</summary>
		private static NumberViewer Number(string name, Transform parent)
		{
			NumberViewer number = Node(name, parent, typeof(RectTransform)).AddComponent<NumberViewer>();
			Fill(number, 1);
			return number;
		}

		/// <summary>A factory entry: a blank sprite prefab of the piece or gimmick class for the bit.</summary>
		private static FactoryObjectData BoardObjectPrefab(PuzzleSetting.BoardBitType bit, Type type, Transform prefabs)
		{
			GameObject prefab = Node(bit.ToString(), prefabs, typeof(SpriteRenderer), typeof(AppSpriteRenderer));
			Component c = prefab.AddComponent(type);
			// the dry leaves' move effect plays a particle animation
			if (c is DryLeavesGimic) Set(c, "m_DryLeavesMoveEffect", Node("DryLeavesMoveEffect", prefabs, typeof(ParticleAnimation)));
			Fill(c, 2);
			FactoryObjectData data = new FactoryObjectData();
			Set(data, "m_SrcPrefab", prefab);
			Set(data, "m_BoardBit", bit);
			return data;
		}

		/// <summary>A scene object's empty serialized references (objects, transforms, concrete components, plain classes) get blank children, as the scene file would link them; prefab fields stay empty.</summary>
		private static void Fill(object target, int depth, params string[] skip)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (Array.IndexOf(skip, f.Name) >= 0 || (f.Name.Contains("Prefab") && f.FieldType == typeof(GameObject)) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					object value = f.GetValue(target);
					Type ft = f.FieldType;
					Transform parent = target is Component c ? c.transform : null;
					if (value is Array items && typeof(Component).IsAssignableFrom(ft.GetElementType()) && !ft.GetElementType().IsAbstract && depth > 0 && parent != null)
					{
						for (int i = 0; i < items.Length; i++)
							if ((UnityEngine.Object)items.GetValue(i) == null) items.SetValue(Node(f.Name + i, parent).AddComponent(ft.GetElementType()), i);
						continue;
					}
					if (typeof(UnityEngine.Object).IsAssignableFrom(ft) ? (UnityEngine.Object)value != null : value != null) continue;
					if (ft == typeof(GameObject)) f.SetValue(target, Node(f.Name, parent));
					else if (ft == typeof(Transform) || ft == typeof(RectTransform)) f.SetValue(target, Node(f.Name, parent, typeof(RectTransform)).transform);
					else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(target, Activator.CreateInstance(ft));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth > 0 && parent != null)
					{
						Component added = Node(f.Name, parent).AddComponent(ft);
						f.SetValue(target, added);
						Fill(added, depth - 1);
					}
				}
			}
		}

		// ---------------------------------------------------------------- the shipped stages' parts (002_CMT/Resources, normal stages 2-15)

		/// <summary>What the shipped stages need beyond the loops above: the factory's bits whose class is not named after them (a
		/// honeycomb's second cell, the honey pot's body and other cells; the factory takes the first entry of a bit), the wooden box's
		/// look for each life, the delete art of the gimmicks and pieces they place (the art's animation events take the gimmick or
		/// piece off the board, then end the effect), a mission target's count flying to its slot (MissionBoardFxFly) and the
		/// question box's contents flying to the piece they change (BomScoreTableUp).</summary>
		private static void StageParts(Transform root, Transform prefabs, System.Collections.Generic.List<PieceEffectPrefabList.EffectPrefabData> effects)
		{
			GimicFactory gimics = root.Find("GimicFactory").GetComponent<GimicFactory>();
			System.Collections.Generic.List<FactoryObjectData> table = new System.Collections.Generic.List<FactoryObjectData> {
				BoardObjectPrefab(PuzzleSetting.BoardBitType.HoneyComb2, typeof(HoneyCombChildGimic), prefabs), BoardObjectPrefab(PuzzleSetting.BoardBitType.Big1, typeof(HoneyPotGimic), prefabs) };
			foreach (PuzzleSetting.BoardBitType cell in new[] { PuzzleSetting.BoardBitType.Big2, PuzzleSetting.BoardBitType.Big3, PuzzleSetting.BoardBitType.Big4 })
				table.Add(BoardObjectPrefab(cell, typeof(PotChildGimic), prefabs));
			table.AddRange((FactoryObjectData[])Get(gimics, "m_prefabTable"));
			Set(gimics, "m_prefabTable", table.ToArray());
			Sprite blank = BlankSprite();
			Set(prefabs.Find("WoodenBox").GetComponent<WoodenBoxPiece>(), "spriteDatas", new[] { blank, blank, blank });

			foreach (PieceEffectPrefabList.EffectPrefabData effect in effects)
			{
				switch (effect.m_Id)
				{
				case PieceEffectPrefabList.Ids.StoneDelete: case PieceEffectPrefabList.Ids.StonePlateDelete: case PieceEffectPrefabList.Ids.WaterDelete:
					// the art by the life left (the last, and the others), its events sent on through its callback
					GameObject art = Node(effect.m_Id + "Art", prefabs, typeof(GimicDeleteAnimatorCallBack));
					DeleteArt(art, null, "OnCallbackGimicDelete");
					Set(effect.m_Prefab.GetComponent<GimicDeleteAnimator>(), "m_DeletePrefabs", new[] { art, art });
					break;
				case PieceEffectPrefabList.Ids.RockDelete: case PieceEffectPrefabList.Ids.StatueFloorDelete: case PieceEffectPrefabList.Ids.QuestionBoxDelete:
				case PieceEffectPrefabList.Ids.CrystalSDelete: case PieceEffectPrefabList.Ids.CrystalMDelete: case PieceEffectPrefabList.Ids.CrystalLDelete:
					// the art on a child that sends its events on to the effect (as the stone's art does), so that the effect's stop, which
					// stills its own animator, leaves the art to play again when the cached effect is used for the next break
					GameObject relay = Node(effect.m_Id + "Art", effect.m_Prefab.transform, typeof(GimicDeleteAnimatorCallBack));
					relay.GetComponent<GimicDeleteAnimatorCallBack>().TargetAnimator = effect.m_Prefab.GetComponent<GimicDeleteAnimator>();
					DeleteArt(relay, null, "OnCallbackGimicDelete");
					break;
				case PieceEffectPrefabList.Ids.WarmDelete: case PieceEffectPrefabList.Ids.WoodenBoxDelete: case PieceEffectPrefabList.Ids.TurnPlusDelete:
					// the worm's and the turn-plus piece's animators play their state by name; the turn-plus piece's art adds its turns
					Animator look = DeleteArt(effect.m_Prefab, effect.m_Id == PieceEffectPrefabList.Ids.WoodenBoxDelete ? null : "BirdDeleteFx", "OnCallbackPieceDelete");
					if (effect.m_Id == PieceEffectPrefabList.Ids.TurnPlusDelete) look.runtimeAnimatorController.animationClips[0].AddEvent(new AnimationEvent { functionName = "OnPlayPlusTurnEffect", time = 0.2f });
					Set(effect.m_Prefab.GetComponent<PieceDeleteAnimator>(), "m_Animator", look);
					break;
				}
			}
			// a mission target's count flies to its slot; the clear waits for each to land
			GameObject fly = Node("MissionBoardFxFly", prefabs);
			Fill(fly.AddComponent<MissionBoardFlyAnimator>(), 1);
			effects.Add(new PieceEffectPrefabList.EffectPrefabData { m_Id = PieceEffectPrefabList.Ids.MissionBoardFxFly, m_Prefab = fly });
			GameObject contents = Node("BomScoreTableUp", prefabs);
			Fill(contents.AddComponent<DeferredConvertPieceAnimator>(), 1);
			effects.Add(new PieceEffectPrefabList.EffectPrefabData { m_Id = PieceEffectPrefabList.Ids.BomScoreTableUp, m_Prefab = contents });
			Set(Get(root.Find("PuzzleAnimeDataList").GetComponent<PuzzleAnimeDataList>(), "m_EffectPrefabList"), "m_PrefabList", effects.ToArray());
		}

		/// <summary>A delete effect's art: an animator whose one state (named, or the default) sends the delete event, then the end.</summary>
		private static Animator DeleteArt(GameObject go, string state, string delete)
		{
			AnimationClip clip = new AnimationClip { name = state ?? "Delete", length = 0.3f };
			clip.AddEvent(new AnimationEvent { functionName = delete, time = 0.1f });
			clip.AddEvent(new AnimationEvent { functionName = "OnCallbackEnd", time = 0.3f });
			Animator animator = go.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController(clip);
			return animator;
		}

		/// <summary>A mission board's target slots, each with its icon, number and check: three of the condition's target class (the
		/// score board keeps none), or for the multi board a hidden template per condition, in condition order.</summary>
		private static MissionBoard MissionTargets(MissionBoard board)
		{
			Func<string, MissionTarget> target = name =>
			{
				MissionTarget t = (MissionTarget)Node(name, board.transform, typeof(RectTransform)).AddComponent(typeof(MissionTarget).Assembly.GetType(name));
				Set(t, "m_Number", Number("Number", t.transform));
				Fill(t, 1);
				return t;
			};
			string kind = board.GetType().Name.Replace("MissionBoard", "");
			if (board is MultiMissionBoard)
				Set(board, "m_ObjTargetPrefab", new System.Collections.Generic.List<MissionTarget>(Array.ConvertAll(new[] { "Score", "Break", "Drop", "Order", "Statue" }, k => target(k + "MissionTarget"))));
			else if (!(board is ScoreMissionBoard))
				Set(board, "m_Targets", new[] { target(kind + "MissionTarget"), target(kind + "MissionTarget"), target(kind + "MissionTarget") });
			return board;
		}
	}
}
