using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The puzzle scene from its own start: a booted game, a stage chosen through PuzzleStageSelectInfo, then the scene change.</summary>
	[Collection("GameServer")]
	public class PuzzleTests : GameTest
	{
		// the board is 9 wide; index + 9 is the cell above, the bottom row is 9-17. The test stages tstage_09NN_1 (tutorialstageasset.init)
		// have fixed colours with no line; on 0901-0903 and 0907 swapping BASE (bottom row, x 2) with ABOVE makes a line of three at 9-11.
		private const int STAGE_ID = 99, BASE = 11, ABOVE = 20, TOP_LEFT = 85, TOP_RIGHT = 86;

		public PuzzleTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			// a normal stage left unfinished keeps the puzzle's connection state (a static) started
			Connections.ClearPuzzleConnectStatus();
			base.Dispose();
		}

		private static PuzzleUIManager UI { get { return SingletonMonoBehaviour<PuzzleUIManager>.GetInstance(); } }

		/// <summary>Boots to the startup map, selects the stage and changes to the Puzzle scene until the board waits for input.</summary>
		private static void StartStage(string stageFile)
		{
			Assert.True(Boot());
			// a stage of the tutorial stage bundle (loaded by the startup map), chosen by its file name as the startup map does
			PuzzleStageSelectInfo info = SingletonBase<PuzzleStageSelectInfo>.GetInstance();
			info.SetSelectEvent(AppDefine.EventType.Tutorial, 0);
			info.SetSelectStageId(STAGE_ID);
			info.SetSelectStageFileName(stageFile);
			App.ChangeScene(AppSystemManager.SceneId.Puzzle);
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board.IsWaitingInputPhase(), 20f));
			Assert.True(Settle());
			Assert.True(Board.Inputtable);
		}

		/// <summary>A user on the normal map starts stage 1 (a random board: items and the pause are off in the tutorial's stages) from its
		/// detail window, as the map's stage node opens it and its start button starts it.</summary>
		private static void StartNormalStage()
		{
			BootToNormalMap();
			MapManager.GetInstance().OnOpenStageDetail(1, false, false, null);
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<StageDetailWindow>() != null && !ApiDataManager.GetInstance().IsBusy, 30f));
			Click(Object.FindObjectOfType<StageDetailWindow>().transform.Find("OnStageStart").gameObject);
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board.IsWaitingInputPhase(), 40f));
			Assert.True(Settle());
		}

		/// <summary>Runs frames until each of the pieces has been deleted (they go back to the pool after, so each is seen as it goes).</summary>
		internal static bool AllDeleted(System.Collections.Generic.List<BasePiece> pieces)
		{
			System.Collections.Generic.HashSet<BasePiece> deleted = new System.Collections.Generic.HashSet<BasePiece>();
			return Engine.RunUntil(() => { deleted.UnionWith(pieces.FindAll(p => p.IsDeleted)); return deleted.Count == pieces.Count; }, 20f);
		}

		private static int Score { get { return SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore(); } }

		/// <summary>Runs frames until the turn is over: the board has waited for input with every piece at rest for half a second.</summary>
		private static bool Settle()
		{
			int still = 0;
			return Engine.RunUntil(() =>
			{
				bool rest = Board.IsWaitingInputPhase();
				for (int i = 9; i < 90 && rest; i++) rest = Board.GetPieceByIndex(i) == null || !Board.GetPieceByIndex(i).IsExecuting;
				still = rest ? still + 1 : 0;
				return still > 15;
			}, 30f);
		}

		private static BasePiece.PieceColor ColorAt(int index) { return Board.GetPieceByIndex(index).ThisPieceColor; }

		[Fact]
		public void TheBoardIsLaidOutFromTheStage()
		{
			StartStage("tstage_0901_1");
			Assert.Equal(20, UI.GetMove());
			Assert.Equal(BasePiece.PieceColor.Color_0, ColorAt(9));
			Assert.Equal(BasePiece.PieceColor.Color_0, ColorAt(10));
			Assert.Equal(BasePiece.PieceColor.Color_2, ColorAt(BASE));
			Assert.Equal(BasePiece.PieceColor.Color_0, ColorAt(ABOVE));
		}
	

		[Fact]
		public void ASwapThatMakesALineDeletesItScoresAndTheBoardRefills()
		{
			StartStage("tstage_0901_1");
			BasePiece down = Board.GetPieceByIndex(BASE), left = Board.GetPieceByIndex(18), middle = Board.GetPieceByIndex(19);

			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Equal(19, UI.GetMove());
			Assert.True(Score > 0);
			// the line is gone: the pieces above it fell into the bottom row, the one swapped up back to its cell; every cell is filled again
			Assert.Same(left, Board.GetPieceByIndex(9));
			Assert.Same(middle, Board.GetPieceByIndex(10));
			Assert.Same(down, Board.GetPieceByIndex(BASE));
			for (int i = 9; i < 90; i++) Assert.NotNull(Board.GetPieceByIndex(i));
		}
	

		[Fact]
		public void ASwapThatMakesNoLineSwapsBackAndCostsNoMove()
		{
			StartStage("tstage_0901_1");
			BasePiece left = Board.GetPieceByIndex(TOP_LEFT), right = Board.GetPieceByIndex(TOP_RIGHT);

			Swap(TOP_LEFT, TOP_RIGHT);
			Assert.True(Engine.RunUntil(() => Board.GetPieceByIndex(TOP_LEFT) == right));
			Assert.True(Settle());
			Assert.Same(left, Board.GetPieceByIndex(TOP_LEFT));
			Assert.Same(right, Board.GetPieceByIndex(TOP_RIGHT));
			Assert.Equal(20, UI.GetMove());
			Assert.Equal(0, Score);
		}

		[Fact]
		public void WhenTheMovesRunOutShortOfTheTargetAContinueGivesMoreMoves()
		{
			StartStage("tstage_0903_1");
			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PuzzleContinueWindow>() != null, 30f));
			Assert.Equal(0, UI.GetMove());

			// the window's yes button (a tutorial-bundle stage sends no continue to the server): the play goes on with the continue's moves
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzleContinueWindow>()?.transform.Find("YesButton"), () => Object.FindObjectOfType<PuzzleContinueWindow>() == null));
			Assert.True(Settle());
			Assert.Equal(5, UI.GetMove());
			Assert.True(Board.Inputtable);
		}

		[Fact]
		public void WhenTheMovesRunOutWithTheTargetScoreTheStageClears()
		{
			StartStage("tstage_0902_1");
			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PuzzleClearWindow>() != null, 30f));
			Assert.True(UI.IsClearTargetScore());
			// the window shows the stage's name and the score
			PuzzleClearWindow window = Object.FindObjectOfType<PuzzleClearWindow>();
			Assert.Equal(PuzzleStageSelectInfo.GetInstance().GetSelectStageName(), Part(window, "m_StageName").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Engine.RunUntil(() => Part(window, "ClearScoreNumber").GetComponent<NumberViewer>().CurrentNum == Score, 30f));
		}

		[Fact]
		public void FourInALineMakeALinePieceAndFiveAColorBomb()
		{
			// tstage_0904_1: the bottom row's swap lines up five; in the third row from the top, swapping x 7 (index 70) with the cell above lines up four
			StartStage("tstage_0904_1");
			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Equal(PuzzleSetting.BoardBitType.ColorBomb, Board.GetPieceByIndex(BASE).GetPieceKind);

			Swap(70, 79);
			Assert.True(Settle());
			Assert.Equal(PuzzleSetting.BoardBitType.Stripe, Board.GetPieceByIndex(70).GetPieceKind);
			Assert.Equal(18, UI.GetMove());
		}

		[Fact]
		public void AMatchDamagesTheGrassUnderItAndBreaksTheLastLayer()
		{
			// tstage_0905_1: one layer of grass under index 9, two under index 10
			StartStage("tstage_0905_1");
			BaseGimic thin = Board.GetGimicOnBoard(9, BaseGimic.Kind.Grass), thick = Board.GetGimicOnBoard(10, BaseGimic.Kind.Grass);
			Assert.Equal(1, thin.Life);
			Assert.Equal(2, thick.Life);

			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Null(Board.GetGimicOnBoard(9, BaseGimic.Kind.Grass));
			Assert.Same(thick, Board.GetGimicOnBoard(10, BaseGimic.Kind.Grass));
			Assert.Equal(1, thick.Life);
		}

		[Fact]
		public void TheShovelBreaksTheTappedPieceAtNoMoveCost()
		{
			StartNormalStage();
			int target = TOP_LEFT - 9 * 3, moves = UI.GetMove(), shovels = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalShovel);
			BasePiece tapped = Board.GetPieceByIndex(target);

			// the item button, then a tap on the cell
			Click(Object.FindObjectOfType<RemoveUsedButton>().gameObject);
			Assert.IsType<PuzzleItemRemove>(PuzzleItemBase.UsingItem);
			Tap(target);
			Assert.True(AllDeleted(new System.Collections.Generic.List<BasePiece> { tapped }));
			Assert.True(Settle());
			Assert.Null(PuzzleItemBase.UsingItem);
			Assert.Equal(moves, UI.GetMove());
			Assert.Equal(shovels - 1, SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalShovel));
		}

		[Fact]
		public void AFullSkillGaugeMakesASkillPieceWhoseTapFiresTheMainCardsSkill()
		{
			StartStage("tstage_0901_1");
			// preparation: the user's items, as the normal map fetches them on the way to a stage (the startup map does not)
			new Connections().FetchUserItems(0);
			Assert.True(Engine.RunUntil(() => !SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy));

			// the skill-max item fills the gauge; the board then puts a skill piece on it
			Click(Object.FindObjectOfType<SkillMaxUsedButton>().gameObject);
			Assert.True(SkillGauge.IsSkillFull);
			Assert.True(Engine.RunUntil(() => Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill).Count == 1, 20f));
			SkillPiece skill = (SkillPiece)Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill)[0];
			Assert.True(Engine.RunUntil(() => Board.Inputtable && Board.IsWaitingInputPhase() && !skill.IsLock, 20f));

			// a new user's main card (1001) has skill 1: it deletes the skill piece's row
			int index = skill.GetIndex;
			System.Collections.Generic.List<BasePiece> row = new System.Collections.Generic.List<BasePiece>();
			for (int i = index - index % 9; i < index - index % 9 + 9; i++) if (i != index) row.Add(Board.GetPieceByIndex(i));
			Tap(index);
			Assert.True(AllDeleted(row));
			Assert.True(Settle());
			Assert.Empty(Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill));
			Assert.False(SkillGauge.IsSkillFull);
		}

		[Fact]
		public void WithNoShovelLeftItsButtonOffersOneAndTooFewGemsRefuseTheBuy()
		{
			StartNormalStage();
			// preparation: the new user's gems spent on shop items on the server, as a user would spend them in the shop
			for (int i = 0; i < 5; i++) Assert.True(Send(new Connections().PaymentItem(103)));
			Assert.Equal(0, GamePlayData.GetInstance().Player.GetTotalGemValue());
			for (int left = GamePlayData.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalShovel); left > 0; left--)
			{
				Assert.True(TapUntil(() => Object.FindObjectOfType<RemoveUsedButton>().transform, () => PuzzleItemBase.UsingItem != null));
				Tap(TOP_LEFT - 9 * 3);
				Assert.True(Settle());
			}
			Assert.Equal(0, GamePlayData.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalShovel));
			Assert.True(TapUntil(() => Object.FindObjectOfType<RemoveUsedButton>().transform, () => Object.FindObjectOfType<PurchaseConfirmWindow>() != null));
			// the confirmation's buy button
			Assert.True(TapUntil(() => Object.FindObjectOfType<PurchaseConfirmWindow>()?.transform.Find("OnConfirm"), () => Object.FindObjectOfType<LackGemWindow>() != null));
			Assert.Equal(0, GamePlayData.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalShovel));
			Assert.Null(PuzzleItemBase.UsingItem);
		}

		[Fact]
		public void AColorBombSwappedWithAPieceDeletesEveryPieceOfItsColor()
		{
			// tstage_0904_1: the bottom row's swap lines up five and makes a colour bomb
			StartStage("tstage_0904_1");
			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Equal(PuzzleSetting.BoardBitType.ColorBomb, Board.GetPieceByIndex(BASE).GetPieceKind);

			BasePiece.PieceColor color = ColorAt(BASE + 1);
			System.Collections.Generic.List<BasePiece> same = new System.Collections.Generic.List<BasePiece>();
			for (int i = 9; i < 90; i++) if (Board.GetPieceByIndex(i).IsNormalPiece && ColorAt(i) == color) same.Add(Board.GetPieceByIndex(i));
			Swap(BASE, BASE + 1);
			Assert.True(AllDeleted(same));
			Assert.True(Settle());
		}

		[Fact]
		public void PauseThenRetireReturnsToTheMap()
		{
			StartNormalStage();
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzleOptionButton>().transform, () => Object.FindObjectOfType<PuzzlePauseWindow>() != null));
			// the pause's map button asks first; yes retires the stage
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzlePauseWindow>()?.transform.Find("Buttons/BackStageSelectButton"), () => Object.FindObjectOfType<PuzzleRetireWindow>() != null));
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzleRetireWindow>()?.transform.Find("RetireStageButton"), () => Object.FindObjectOfType<PuzzleRetireWindow>() == null));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging, 30f));
		}

		[Fact]
		public void PauseThenResumePlaysOnAndPauseThenRetryStartsTheStageAgain()
		{
			StartNormalStage();
			int moves = UI.GetMove();
			int[] swap = SwapThatLinesUp();
			Swap(swap[0], swap[1]);
			Assert.True(Settle());
			Assert.Equal(moves - 1, UI.GetMove());
			PuzzleBoardManager played = Board;
			Thrown.Clear();
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzleOptionButton>().transform, () => Object.FindObjectOfType<PuzzlePauseWindow>() != null));
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzlePauseWindow>()?.transform.Find("ContinueButton"), () => Object.FindObjectOfType<PuzzlePauseWindow>() == null));
			Assert.True(Settle());
			Assert.True(Board.Inputtable);

			// the pause's retry asks first; its yes starts the stage afresh
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzleOptionButton>().transform, () => Object.FindObjectOfType<PuzzlePauseWindow>() != null));
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzlePauseWindow>()?.transform.Find("Buttons/RetryStageButton"), () => Object.FindObjectOfType<PuzzleRetryWindow>() != null));
			Assert.True(TapUntil(() => Object.FindObjectOfType<PuzzleRetryWindow>()?.transform.Find("RetryStageButton"), () => Object.FindObjectOfType<PuzzleRetryWindow>() == null));
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board != played && Board.IsWaitingInputPhase(), 40f));
			Assert.Equal(moves, UI.GetMove());
			Assert.Empty(Thrown);
		}

		[Fact]
		public void TheRodSwapsTheChosenPieceWithItsNeighbourAtNoMoveCost()
		{
			StartNormalStage();
			int center = TOP_LEFT - 9 * 3, moves = UI.GetMove(), rods = GamePlayData.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalRod);
			BasePiece right = Board.GetPieceByIndex(center + 1);

			Click(Object.FindObjectOfType<WandUsedButton>().gameObject);
			Assert.IsType<PuzzleItemWand>(PuzzleItemBase.UsingItem);
			Swap(center, center + 1);
			Assert.True(Engine.RunUntil(() => Board.GetPieceByIndex(center) == right, 20f));
			Assert.True(Settle());
			Assert.Null(PuzzleItemBase.UsingItem);
			Assert.Equal(moves, UI.GetMove());
			Assert.Equal(rods - 1, GamePlayData.GetInstance().GetUserItemNum((int)PuzzleItem.MagicalRod));
		}

		[Fact]
		public void AnLShapedMatchMakesABombAtItsCorner()
		{
			// tstage_0906_1: moving x 3 of the third row from the bottom one cell left closes three across and three down
			// at its corner (index 29); the bomb made there falls to the bottom row as the column below it is deleted
			StartStage("tstage_0906_1");
			Swap(30, 29);
			Assert.True(Settle());
			Assert.Equal(PuzzleSetting.BoardBitType.Wrapping, Board.GetPieceByIndex(BASE).GetPieceKind);
		}

		[Fact]
		public void AScoreStageReachingItsTargetWithMovesLeftPlaysOn()
		{
			// tstage_0907_1: two moves, a target of 10 that the first line reaches
			StartStage("tstage_0907_1");
			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.True(UI.IsClearTargetScore());
			Assert.Equal(1, UI.GetMove());
			Assert.True(Board.Inputtable);
			Assert.Null(Object.FindObjectOfType<PuzzleClearWindow>());
		}

		[Fact]
		public void ABoardWithNoMoveShufflesAndPlayGoesOn()
		{
			// tstage_0908_1: the pattern of tstage_0901_1 with no swap that lines up three; the start settles once it has shuffled
			StartStage("tstage_0908_1");
			Assert.True(SingletonMonoBehaviour<HintView>.GetInstance().ExistHint);
			string file = System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.Folder, "Bundles/stagedata/tutorialstageasset.init/tstage_0908_1.json"));
			string[] laid = System.Text.RegularExpressions.Regex.Match(file, "\"Board\": \"([^\"]*)\"").Groups[1].Value.Split(',');
			// the file lists the rows from the top
			Assert.Contains(System.Linq.Enumerable.Range(0, 81), k => (int)ColorAt(9 + (8 - k / 9) * 9 + k % 9) != int.Parse(laid[k].Split('_')[0]));
			int[] swap = SwapThatLinesUp();
			Assert.NotNull(swap);
			Swap(swap[0], swap[1]);
			Assert.True(Settle());
			Assert.Equal(19, UI.GetMove());
			Assert.True(Board.Inputtable);
		}

		/// <summary>The start window that a stage's start opens shows the stage's name, its mission and target score, and a copy of its mission
		/// board: score stage 1, from the map's new stage button and the detail's start (break stage 2: the lost stage's test).</summary>
		[Fact]
		public void TheStartWindowShowsTheStagesNameMissionAndTarget()
		{
			BootToNormalMap();
			Assert.True(TapUntil(() => GameObject.Find("NewStagePlayButton")?.transform, Settled<StageDetailWindow>));
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => StartWindowShows("目標スコアを達成しよう", "1000")));
		}

		/// <summary>The start window is up with the stage's name, the mission and the target score, and the stage's mission board in it.</summary>
		private static bool StartWindowShows(string mission, string target)
		{
			PuzzleStartWindow window = Find<PuzzleStartWindow>();
			System.Func<string, string> text = name => Part(window, name)?.GetComponent<UnityEngine.UI.Text>().text;
			return window != null && text("m_StageLevelText") == PuzzleStageSelectInfo.GetInstance().GetSelectStageName() && text("m_MissionText") == mission
				&& text("m_TargetScoreText") == target && Part(window, "m_MissionBoardParent").GetComponentInChildren<MissionBoard>() != null;
		}

		/// <summary>Break stage 2 played to its clear: its mission targets got the default mission icon list, and no art was missed.</summary>
		[Fact]
		public void ABreakStagePlayedToItsClearFindsItsMissionIcons()
		{
			ShippedDataTests.StartNormalStage(2);
			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => Find<PuzzleClearWindow>() != null, 30f));
			Assert.NotNull(MissionIconList.Instance);
			Assert.Empty(Missing);
		}

		/// <summary>Normal stages 8 (rocks, one of two layers) and 10 (question boxes), score stages, played to their clear: the shovel on a
		/// rock of two layers (a match next to a rock breaks only its last), then swaps computed from the board, each lining up next to a
		/// rock or a box of its colour where one does (the shovel breaks what play left before the last move). Every one breaks; each break's
		/// effect, a cached one too, ends and frees the board.</summary>
		[Theory]
		[InlineData(8, BaseGimic.Kind.Rock)]
		[InlineData(10, BaseGimic.Kind.QuestionBox)]
		public void AGimmickStagePlayedToItsClearBreaksEveryRockAndQuestionBox(int stageId, BaseGimic.Kind kind)
		{
			// the stages before it cleared on the server first (a new user's long way to it, as ShippedDataTests takes it), then the new
			// stage button and the detail's start
			ShippedDataTests.StartNormalStage(stageId);
			Thrown.Clear();
			// a fixed refill, so that the play is the same each run
			Random.InitState(stageId);
			System.Func<int, BaseGimic> at = n => Board.GetGimicOnBoard(n, kind);
			System.Collections.Generic.List<int> cells = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(System.Linq.Enumerable.Range(9, 81), n => at(n) != null));
			Assert.NotEmpty(cells);
			System.Func<int, int, bool> near = (n, color) => at(n) is BaseGimic g && (!(g is QuestionBoxGimic box) || (int)box.GetParseColor(box.GimicBit) == color);
			System.Action<int, System.Func<bool>> shovel = (n, done) =>
			{
				Assert.True(TapUntil(() => Find<RemoveUsedButton>().transform, () => PuzzleItemBase.UsingItem != null));
				TapCell(n);
				Assert.True(Engine.RunUntil(() => PuzzleItemBase.UsingItem == null && done(), 20f));
				Assert.True(Settle());
			};
			foreach (int n in cells.FindAll(n => at(n).Life > 1)) shovel(n, () => at(n).Life == 1);
			PlayTheMovesOut(near, 1);
			// one that play left (no line of its colour came next to it: the refills vary with the frames) the shovel breaks before the last move
			foreach (int n in cells.FindAll(n => at(n) != null)) shovel(n, () => at(n) == null);
			PlayTheMovesOut(near);
			Assert.True(Engine.RunUntil(() => Find<PuzzleClearWindow>() != null, 30f));
			Assert.All(cells, n => Assert.Null(at(n)));

			GameJobsTests.CloseRewardPopups();
			// the clear window's map button, once its buttons show: on the map no puzzle window is left, nor counted as the current one
			Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton") is Transform map && map.gameObject.activeInHierarchy ? map : null, () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging, 30f));
			Assert.Null(Find<PuzzleClearWindow>());
			Assert.True(PopupWindowManager.GetInstance().CurrentWindow == null);
			Assert.Empty(Thrown);
		}

		/// <summary>Normal stage 2 lost (its moves played out by swaps that line up at the board's right, away from the grass it must break
		/// at the bottom left, then the continue window's no): the game over's retry starts it again for a life, its retire returns to
		/// the map. The lives left are spent by starting it and retiring (its detail shows its own target and no score target: the stage
		/// has none); then its start opens the hearts shortage, whose shop button opens the shop, where hearts are sold, and whose no
		/// closes it: the map takes taps again (the life button's purchase for 10 gems, then the stage's start).</summary>
		[Fact]
		public void ALostStagesGameOverRetriesAndRetiresAndWithNoLifeLeftItsStartOpensTheHeartsShortage()
		{
			// the stages before it cleared on the server first, then the new stage button and the detail's start (as ShippedDataTests)
			ShippedDataTests.StartNormalStage(2);
			Random.InitState(2);
			int lives = LifeManager.GetInstance().CurrentTotalLife;
			PlayTheMovesOut((n, color) => n % 9 >= 6);
			// the continue says the moves it gives; its board check shows the skill pieces still makeable, and its close returns to it
			Assert.True(Engine.RunUntil(Settled<PuzzleContinueWindow>, 30f));
			PuzzleContinueWindow window = Find<PuzzleContinueWindow>();
			Assert.Equal("5", window.transform.Find("TurnFx").Find("RecoverValue").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Tap(window, "CheckPuzzleButton", Settled<PuzzleBoardCheckWindow>));
			// the main card's stock of one, less a skill piece the play's full gauge made (it waits on the board untapped)
			int made = 0;
			for (int i = 9; i < 90; i++) if (Board.GetPieceByIndex(i) is SkillPiece) made++;
			Assert.Equal((1 - made).ToString(), Part(Find<PuzzleBoardCheckWindow>(), "m_SkillStorkNum").GetComponent<UnityEngine.UI.Text>().text);
			// the window's backdrop is clear while it shows the board, and the continue's half black again after its close
			AppRenderer back = System.Array.Find(Find<PuzzleBoardCheckWindow>().transform.parent.GetComponentsInChildren<AppImage>(), image => image.name.StartsWith("WindowBack"));
			Assert.Equal(0f, back.GetColor().a);
			Assert.True(Tap(Find<PuzzleBoardCheckWindow>(), "OnClieckdCloseAndDestroy", () => Find<PuzzleBoardCheckWindow>() == null && Settled<PuzzleContinueWindow>()));
			Assert.Equal(0.5f, back.GetColor().a);
			Assert.True(TapUntil(() => Find<PuzzleContinueWindow>()?.transform.Find("NoButton"), Settled<PuzzleGameOverWindow>));
			PuzzleBoardManager played = Board;
			Assert.True(TapUntil(() => Find<PuzzleGameOverWindow>()?.transform.Find("RetryStageButton"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => !App.IsSceneChanging && SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board != played && Board.IsWaitingInputPhase(), 40f));
			Assert.Equal(lives - 1, LifeManager.GetInstance().CurrentTotalLife);
			Assert.True(Settle());
			PlayTheMovesOut((n, color) => n % 9 >= 6);
			Assert.True(TapUntil(() => Find<PuzzleContinueWindow>()?.transform.Find("NoButton"), Settled<PuzzleGameOverWindow>));
			Assert.True(TapUntil(() => Find<PuzzleGameOverWindow>()?.transform.Find("OnRetireStage"), () => App.IsSceneChanging));

			for (int left = lives - 1; ; left--)
			{
				Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
				Assert.True(TapUntil(() => GameObject.Find("NewStagePlayButton")?.transform, Settled<StageDetailWindow>));
				// its own target, the grass to break, and no score target (the score text sat beside the area the stage hides)
				Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>().GetComponentInChildren<BreakMissionBoard>() != null && Part(Find<StageDetailWindow>(), "m_TargetScoreText") == null, 10f));
				if (left == 0) break;
				Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
				// the start window shows the grass to break and the stage's score target
				Assert.True(Engine.RunUntil(() => StartWindowShows("草をすべてこわそう", "10"), 40f));
				Assert.True(Engine.RunUntil(() => !App.IsSceneChanging && SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board.IsWaitingInputPhase(), 40f));
				Assert.True(TapUntil(() => Find<PuzzleOptionButton>().transform, () => Find<PuzzlePauseWindow>() != null));
				Assert.True(TapUntil(() => Find<PuzzlePauseWindow>()?.transform.Find("Buttons/BackStageSelectButton"), () => Find<PuzzleRetireWindow>() != null));
				Assert.True(TapUntil(() => Find<PuzzleRetireWindow>()?.transform.Find("RetireStageButton"), () => App.IsSceneChanging));
			}
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), Settled<PuzzleHeartsShortageWindow>));
			Assert.True(TapUntil(() => Find<PuzzleHeartsShortageWindow>()?.transform.Find("RetryStageButton"), Settled<ShopMainWindow>));
			Assert.True(TapUntil(() => Find<ShopMainWindow>()?.transform.Find("OnBack"), () => Find<ShopMainWindow>() == null && Settled<PuzzleHeartsShortageWindow>()));
			Assert.True(TapUntil(() => Find<PuzzleHeartsShortageWindow>()?.transform.Find("NoButton"), () => Find<PuzzleHeartsShortageWindow>() == null));
			// the life button's purchase shows the gems before and after its 10; its yes buys the lives for them, the stage starts again
			int gems = GamePlayData.GetInstance().Player.GetTotalGemValue();
			Assert.True(Tap(null, "LifePlusButton", Settled<LifePurchaseConfirmWindow>));
			Assert.True(Engine.RunUntil(() => Part(Find<LifePurchaseConfirmWindow>(), "m_GemBefore").GetComponent<UnityEngine.UI.Text>().text == gems.ToString()
				&& Part(Find<LifePurchaseConfirmWindow>(), "m_GemAfter").GetComponent<UnityEngine.UI.Text>().text == (gems - 10).ToString(), 30f));
			Assert.True(Tap(Find<LifePurchaseConfirmWindow>(), "m_YesButton", () => LifeManager.GetInstance().CurrentTotalLife == LifeManager.LIFE_MAX
				&& GamePlayData.GetInstance().Player.GetTotalGemValue() == gems - 10 && Settled<PurchaseResultWindow>()));
			Assert.True(Tap(Find<PurchaseResultWindow>(), "OnClose", () => Find<PurchaseResultWindow>() == null));
			Assert.True(TapUntil(() => GameObject.Find("NewStagePlayButton")?.transform, Settled<StageDetailWindow>));
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => !App.IsSceneChanging && SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board.IsWaitingInputPhase(), 40f));
		}

		/// <summary>Stage 1 (a score stage, played until its moves run out), started by the new stage button, then again from the map's
		/// stage list, each time played to its clear by the swap that lines up the most (a colour bomb with its neighbour first), swiped at
		/// once whenever the board waits for input: line pieces and colour bombs are made and fire, and at each wait no normal piece is left
		/// refused for a swap (a delete reservation kept by a piece that fell or was swapped out of a blast's reach); the swipes made while
		/// pieces still fall are refused without spending a move, and the board always comes to wait again.</summary>
		[Fact]
		public void FiredLinePiecesAndColorBombsLeaveNoPieceRefusedForASwap()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "NewStagePlayButton", Settled<StageDetailWindow>));
			for (int play = 0; play < 2; play++)
			{
				if (play > 0) GameJobsTests.OpenStageOneFromTheList();
				Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
				BasePiece refused = null;
				int least = -1, late = 0;
				Assert.True(Engine.RunUntil(() =>
				{
					if (Find<PuzzleClearWindow>() != null) return true;
					if (!SingletonMonoBehaviour<PuzzleBoardManager>.IsExist) return false;
					// a swipe while pieces still fall is refused: it spends no move, and the board comes to wait again
					if (least >= 0 && !Board.IsWaitingInputPhase() && SwapThatLinesUp(null, true) is int[] fall) { Swap(fall[0], fall[1]); late++; }
					if (!Board.Inputtable || !Board.IsWaitingInputPhase()) return false;
					for (int i = 9; i < 90; i++)
						if (Board.GetPieceByIndex(i) is BasePiece p && p.ReplaceableObject && !p.IsBind && !p.IsReplaceable()) refused = p;
					if (refused != null || UI.GetMove() < least) return true;
					least = UI.GetMove() - 1;
					int[] swap = SwapThatLinesUp(null, true);
					if (swap != null) Swap(swap[0], swap[1]);
					return false;
				}, 60f));
				Assert.Null(refused);
				Assert.True(UI.GetMove() >= least && late > 0);
				GameJobsTests.CloseRewardPopups();
				Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton"), () => App.IsSceneChanging));
				Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
			}
		}

		/// <summary>Plays the stage's moves out (down to leave), each by the swap SwapThatLinesUp computes with near.</summary>
		private static void PlayTheMovesOut(System.Func<int, int, bool> near, int leave = 0)
		{
			for (int moves = UI.GetMove(); moves > leave; moves--)
			{
				int[] swap = SwapThatLinesUp(near);
				Swap(swap[0], swap[1]);
				Assert.True(Engine.RunUntil(() => UI.GetMove() < moves, 10f));
				Assert.True(moves == 1 || Settle());
			}
		}

		/// <summary>A tap on a cell that holds no piece (a rock's), at its place among the pieces, as the event system sends one.</summary>
		private static void TapCell(int index)
		{
			PointerEventData tap = new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(Board.GetPieceByIndex(BASE).transform.parent.TransformPoint(PuzzlePointData.GetBoardPosition(index) * 0.01f)) };
			GameObject area = Find<PuzzleBoardTouchController>().gameObject;
			ExecuteEvents.Execute(area, tap, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(area, tap, ExecuteEvents.pointerUpHandler);
		}

		/// <summary>Two neighbouring cells whose swap lines up three of a colour, from the pieces' colours, or a colour bomb and its neighbour (null: none);
		/// with near, the first whose line runs next to a cell that near holds for (the cell, the line's colour), where there is one; with most,
		/// a colour bomb and its neighbour, else the swap that lines up the most.</summary>
		private static int[] SwapThatLinesUp(System.Func<int, int, bool> near = null, bool most = false)
		{
			int[] any = null, longest = null;
			int length = 0;
			for (int i = 9; i < 90; i++)
				foreach (int j in new[] { i % 9 < 8 ? i + 1 : 0, i + 9 })
					if (j >= 9 && j < 90 && Board.GetPieceByIndex(i) != null && Board.GetPieceByIndex(j) != null)
					{
						if (Board.GetPieceByIndex(i).GetPieceKind == PuzzleSetting.BoardBitType.ColorBomb && Board.GetPieceByIndex(j).MatchableObject)
						{
							if (most) return new[] { i, j };
							any = any ?? new[] { i, j };
						}
						// a skill piece, which never lines up, goes back
						if (most && !(Board.GetPieceByIndex(i).MatchableObject && Board.GetPieceByIndex(j).MatchableObject)) continue;
						foreach (int p in new[] { i, j })
							foreach (int step in new[] { 1, 9 })
							{
								// a piece that never lines up (a skill piece, an empty cell) has a colour of its own
								System.Func<int, int> color = k => { BasePiece at = Board.GetPieceByIndex(k == i ? j : k == j ? i : k); return at != null && at.MatchableObject ? (int)at.ThisPieceColor : -k; };
								int lo = p, hi = p;
								while (lo - step >= 9 && (step == 9 || (lo - step) % 9 != 8) && color(lo - step) == color(p)) lo -= step;
								while (hi + step < 90 && (step == 9 || (hi + step) % 9 != 0) && color(hi + step) == color(p)) hi += step;
								if (hi - lo < 2 * step) continue;
								any = any ?? new[] { i, j };
								if (most && (hi - lo) / step > length) { length = (hi - lo) / step; longest = new[] { i, j }; }
								for (int k = lo; k <= hi && near != null; k += step)
									foreach (int n in new[] { k - 9, k + 9, k % 9 > 0 ? k - 1 : 0, k % 9 < 8 ? k + 1 : 0 })
										if (n >= 9 && n < 90 && near(n, color(p))) return new[] { i, j };
							}
					}
			return longest ?? any;
		}
	}
}
