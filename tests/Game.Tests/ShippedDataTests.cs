using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shipped data (master tables, bundles, stages, lessons) as the booted game reads it.</summary>
	[Collection("GameServer")]
	public class ShippedDataTests : GameTest
	{
		public ShippedDataTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			Connections.ClearPuzzleConnectStatus();
			base.Dispose();
		}

		private static SoundManager Sound { get { return SingletonMonoBehaviour<SoundManager>.GetInstance(); } }
		/// <summary>The tracks now playing, by their sound id.</summary>
		private static List<SoundFileSettingMasterData.SoundFileIds> Playing()
		{
			List<SoundFileSettingMasterData.SoundFileIds> ids = new List<SoundFileSettingMasterData.SoundFileIds>();
			foreach (AppSoundTrack track in Sound.GetComponentsInChildren<AppSoundTrack>())
				if (track.IsPlaying() && track.TrackAudioSource.clip != null) ids.Add(track.PlaySoundId);
			return ids;
		}

		[Fact]
		public void TheMapsBgmAndATappedButtonsSePlay()
		{
			BootToNormalMap();
			Assert.True(Engine.RunUntil(() => Playing().Contains(SoundFileSettingMasterData.SoundFileIds.BGM_Map), 10f));
			Assert.Equal(SoundFileSettingMasterData.SoundFileIds.BGM_Map, Sound.GetCurrentBgmId());

			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => Playing().Contains(SoundFileSettingMasterData.SoundFileIds.SE_BtnSelect), 10f));
		}

		[Fact]
		public void TheStarDetailShowsTheStagesMissions()
		{
			BootToNormalMap();
			Click(GameObject.Find("NewStagePlayButton"));
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 10f));
			// the detail's star button
			Assert.True(Tap(Find<StageDetailWindow>(), "OnOpenStarDetail", () => Find<StarDetailWindow>() != null));
			// each star's row shows its mission's pecos
			StarDetailRequirement[] rows = Find<StarDetailWindow>().GetComponentsInChildren<StarDetailRequirement>();
			Assert.Equal(3, rows.Length);
			foreach (StarDetailRequirement row in rows)
				Assert.Contains(row.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "×20");
			// its 獲得物: the stage's clear reward (pecos, its amount), the others hidden
			Assert.Equal(new[] { "ペコス 60" }, System.Array.ConvertAll(Find<StarDetailWindow>().GetComponentsInChildren<ResultGetItem>(), item => Part(item, "m_ItemName").GetComponent<UnityEngine.UI.Text>().text + " " + item.CurrentNum));
		}

		[Fact]
		public void TheDropRankingShowsItsRowsWithTheirIcons()
		{
			// a server of its own, so that this user is the ranking's only row
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cmt-ranking-" + System.Guid.NewGuid().ToString("N"));
			using (Start.ServerProcess server = new Start.ServerProcess(dir, System.IO.Path.Combine(Resources.Folder, "Bundles")))
			{
				UnityEngine.Networking.WebHost.Target = server.Url;
				Thrown.Clear();
				// a user with drop event points (preparation: the drop stage picked as the new stage button picks it, started and finished with two stars)
				BootToNormalMap();
				MapManager.GetInstance().OnOpenStageDetail(1, true, false, null);
				PuzzleStageSelectInfo stage = PuzzleStageSelectInfo.GetInstance();
				FinishStage(stage.SelectEventType, stage.SelectEventId, stage.SelectStageId, 2);

				Click(GameObject.Find("DropRankingButton"));
				Assert.True(Engine.RunUntil(() => Find<EventRankingEndlessListItem>() != null, 30f));
				EventRankingEndlessListItem row = Find<EventRankingEndlessListItem>();
				UnityEngine.UI.Image icon = row.transform.Find("m_IconImage").GetComponent<UnityEngine.UI.Image>();
				UnityEngine.UI.Image pinbatch = row.transform.Find("m_PinbatchImage").GetComponent<UnityEngine.UI.Image>();
				// the main card's thumbnail and the badge's image (the badge table once threw here for every row)
				Assert.True(Engine.RunUntil(() => icon.sprite != null && icon.sprite.texture.name == "CardIcon1001" && pinbatch.sprite != null, 10f));
				Assert.Empty(Thrown);
				Engine.Reset();
			}
			try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { }
		}

		/// <summary>A stage played to its end as the puzzle reports it: the start call, then the finish with the stars won.</summary>
		private static void FinishStage(AppDefine.EventType type, int eventId, int stageId, int stars)
		{
			PuzzleStageSelectInfo.GetInstance().SetSelectEvent(type, eventId);
			PuzzleStageSelectInfo.GetInstance().SetSelectStageId(stageId);
			Assert.True(Send(new Connections().StartPuzzle()));
			PuzzlePlayLogInfo log = PuzzlePlayLogInfo.GetInstance();
			log.PrepareLogging(type, eventId, stageId);
			log.SetStarNum(stars);
			log.SetPlayStatus(AppDefine.StagePlayStatus.Cleared);
			// its answer read as the puzzle reads it (the points, a villain met)
			Assert.True(Send(ApiDataManager.GetInstance().FetchApi(new[] { PuzzleFinishRequestParam.CreateRequestParam() },
				(req, packet) => ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_finish, packet), AppDefine.ApiDefine.puzzle_finish)));
			Connections.ClearPuzzleConnectStatus();
		}

		// the stand-in server's events: 101 point
		private const int POINT_EVENT = 101;

		[Fact]
		public void ThePointEventOpensWithTheStoryItsPointsReached()
		{
			// a user with 100 points of the point event (a stage of it cleared with one star)
			BootToNormalMap(() => FinishStage(AppDefine.EventType.Point, POINT_EVENT, 1, 1));
			Click(GameObject.Find("PointPlayButton"));
			Assert.True(Engine.RunUntil(() => Find<PointEventTop>() != null, 10f));
			// the event's board plays the story its total has reached, once
			UnityEngine.UI.Text text = null;
			Assert.True(Engine.RunUntil(() => AdvManager.IsExist && (text = AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>().GetComponentInChildren<UnityEngine.UI.Text>()) != null && text.text.Trim() == "ポイントが100たまりました。", 30f));
			Assert.True(Engine.RunUntil(() =>
			{
				AdvTextViewer viewer = AdvManager.IsExist ? AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>() : null;
				if (viewer != null && viewer.IsWaitingTouch) Click(viewer.transform.Find("TouchArea").gameObject);
				return !AdvManager.IsExist;
			}, 30f));
			Assert.False(new PointAdvPlayer(100, POINT_EVENT).Play().playing);
		}

		/// <summary>The villains stage played plainly (the highest line each move, its skill piece never tapped) runs out of moves short of
		/// its first star: the continue offer's no returns to the map with the encounter lost once, which a normal stage's clear then keeps;
		/// played again with its skill piece and the lowest lines (pieces falling into new lines) it clears and the encounter ends.</summary>
		[Fact]
		public void TheVillainsEventOpensWithItsVillainsStageAndAttacks()
		{
			// another user on the server: the support member the stage's start asks for
			Application.SetPersistentDataPath(DataDir + "-2");
			Assert.True(Boot());
			Relaunch();
			Application.SetPersistentDataPath(DataDir);
			// a user back on the map after a stage whose clear met villain 1 (level 1): the map shows the villains button
			BootToNormalMap(null);
			GameJobsTests.ClearTheNewStage();
			// the villain met greets the user back on the map: "not now" closes it
			Assert.True(Engine.RunUntil(() => Find<VillainsEncountWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 20f));
			Assert.True(Tap(Find<VillainsEncountWindow>(), "OnNegative", () => Find<VillainsEncountWindow>() == null));
			// the button opens the prepare window for the villain (the event's help first, the first time: its OK goes on)
			Assert.True(Tap(null, "VillainsPlayButton", () => Find<WebViewWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(Tap(Find<WebViewWindow>(), "OnClickPositive", () => Find<VillainsPrepareWindow>() != null));
			// its first view (the support select, under the key after its base's callback) asks for the support members
			Assert.True(Engine.RunUntil(() => SentCount("puzzle_support_list") == 1, 10f));
			PuzzleStageSelectInfo info = PuzzleStageSelectInfo.GetInstance();
			Assert.Equal(1010, info.VillainsData.CardId);
			// the villain's stage, loaded after a relaunch on the normal map too
			Assert.Equal("vstage_0001", info.SelectStageData.StageFileName);
			Assert.Equal(20, info.SelectStageData.MaxTurn);
			// at level 1 only the first attack is open; the second opens at level 3
			Assert.True(info.VillainsData.AttackPattern[0].IsEnableAttack(1));
			Assert.False(info.VillainsData.AttackPattern[1].IsEnableAttack(1));

			// the support member chosen, the stage started (on the same boards and refills each run)
			System.Action start = () =>
			{
				Assert.True(Engine.RunUntil(() => Find<SupportMemberNode>() != null, 10f));
				SupportMemberNode member = Find<SupportMemberNode>();
				Assert.True(Tap(member.transform.parent, member.name, () => Settled<VillainsPrepareWindow>() && Find<PartyConfirmView>() != null));
				Random.InitState(1);
				Assert.True(Tap(Find<VillainsPrepareWindow>(), "m_PositiveButton", () => App.CurrentScene == AppSystemManager.SceneId.VillainsPuzzle && !App.IsSceneChanging));
			};
			start();
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleContinueWindow>() != null || Find<PuzzleClearWindow>() != null, true));
			Assert.Null(Find<PuzzleClearWindow>());
			Assert.True(TapUntil(() => Find<PuzzleContinueWindow>()?.transform.Find("NoButton"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
			System.Func<int> lost = () => (int)typeof(VillainsEncounter).GetField("VillainsLoseCounter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			Assert.Equal(1, lost());
			VillainsEncounter met = VillainsEncounter.GetEncountVillains();
			Assert.NotNull(met);
			// a normal stage cleared next meets no new villain: the same encounter stays, its loss counted
			GameJobsTests.ClearTheNewStage();
			Assert.False(Engine.RunUntil(() => Find<VillainsEncountWindow>() != null, 3f));
			Assert.Same(met, VillainsEncounter.GetEncountVillains());
			Assert.Equal(1, lost());
			// the button's second challenge
			Assert.True(TapUntil(() => GameObject.Find("VillainsPlayButton")?.transform, () => Settled<VillainsPrepareWindow>() || Settled<WebViewWindow>()));
			if (Find<WebViewWindow>() != null) Assert.True(Tap(Find<WebViewWindow>(), "OnClickPositive", Settled<VillainsPrepareWindow>));
			start();
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleClearWindow>() != null));
			Assert.Null(VillainsEncounter.GetEncountVillains());
		}

		[Fact]
		public void TheInfinityEventOpensWithItsStageAndSettings()
		{
			BootToNormalMap(null);
			Click(GameObject.Find("InfinityPlayButton"));
			Assert.True(Engine.RunUntil(() => Find<InfinityPuzzleTop>() != null, 10f));
			// the top loads the event's stages; the run's settings come from the event-0 rows
			EventInfo info = EventInfoManager.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
			Assert.True(Engine.RunUntil(() => StageDataLoader.GetInstance().GetStageData(AppDefine.EventType.Infinity, info.id, 1).MaxTurn == 30, 10f));
			InfinitySettingMasterData setting = InfinitySettingMasterData.GetData(info.id);
			Assert.Equal(new[] { 4, 5, 6 }, setting.color_nums);
			List<InfinityObstacleGroupData> obstacles = InfinityObstacleGroupMasterData.GetData(setting.obstacle_group_id_list[0]).ObstacleGroupData;
			Assert.Equal(new[] { PuzzleSetting.BoardBitType.StonePlate1, PuzzleSetting.BoardBitType.StonePlate1, PuzzleSetting.BoardBitType.Stone, PuzzleSetting.BoardBitType.Rock },
				obstacles.ConvertAll(o => o.gimic_type));
			// the bomb bonus: below the first band's score, one piece from the first group (a line or a bomb)
			BomeBonusSpown bonus = new BomeBonusSpown();
			bonus.Init();
			PuzzleSetting.BoardBitType piece = Assert.Single(bonus.SpownPiece());
			Assert.Contains(piece, new[] { PuzzleSetting.BoardBitType.Stripe, PuzzleSetting.BoardBitType.Wrapping });
		}

		/// <summary>A new user taken past the tutorial (with the bundles its end asks for: all of them), launched again onto the normal map;
		/// before runs ahead of the relaunch.</summary>
		private static void BootToNormalMap(System.Action before)
		{
			Assert.True(Boot());
			Assert.True(Send(new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP)));
			// as the startup map does at the tutorial's end
			PlayerPrefs.SetInt("ASSET_PACK", 1);
			PlayerPrefs.Save();
			before?.Invoke();
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().IsSceneInitialized(), 30f));
		}

		/// <summary>Starts a normal stage by taps until the board waits for input: the stages before it cleared on the server first (a new user's
		/// long way to it, sent as the puzzle's end sends it), then the map's new stage button (the drop event's stage: the next normal
		/// stage) and the detail's start.</summary>
		internal static void StartNormalStage(int stageId)
		{
			BootToNormalMap(() =>
			{
				for (int i = 1; i < stageId; i++)
				{
					// five lives, a life a start: hearts bought as the way would have them recover
					if (i % 5 == 0) Assert.True(Send(new Connections().PaymentItem(104, 1, true)));
					FinishStage(AppDefine.EventType.Normal, 0, i, 1);
				}
			});
			Click(GameObject.Find("NewStagePlayButton"));
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 10f));
			Assert.Equal(stageId, PuzzleStageSelectInfo.GetInstance().SelectStageId);
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => !App.IsSceneChanging && SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board.IsWaitingInputPhase(), 20f));
			Assert.True(Settle());
		}

		/// <summary>Runs frames until the board has waited for input with every piece at rest for half a second.</summary>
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

		// the shipped stages' boards: swapping index 11 (bottom row, x 2) with the cell above lines up three of colour 0 at 9-11;
		// on stages 2-6 swapping 15 (x 6) with the cell above lines up three of colour 3 at 15-17
		private const int BASE = 11, ABOVE = 20, RIGHT = 15, RIGHT_ABOVE = 24;

		/// <summary>Normal stages 2-6 (grass to break, a worm to collect, colour-0 pieces to order, a statue to free, and both of the
		/// first and third): a turn that misses the condition leaves the stage on, the swap that meets it clears the stage.</summary>
		[Theory]
		[InlineData(2, PuzzleSetting.ClearCondition.DeleteObject)]
		[InlineData(3, PuzzleSetting.ClearCondition.DropObject)]
		[InlineData(4, PuzzleSetting.ClearCondition.Order)]
		[InlineData(5, PuzzleSetting.ClearCondition.Statue)]
		[InlineData(6, PuzzleSetting.ClearCondition.Multi)]
		public void AStageOfEachClearConditionClearsWhenItIsMetAndNotBefore(int stageId, PuzzleSetting.ClearCondition condition)
		{
			StartNormalStage(stageId);
			Assert.Equal(condition, MissionView.CurrentMission);

			// a fixed refill after the first line (a random line of colour 0 would meet the order)
			Random.InitState(stageId);
			Swap(RIGHT, RIGHT_ABOVE);
			Assert.True(Settle());
			Assert.Null(Find<PuzzleClearWindow>());

			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => Find<PuzzleClearWindow>() != null, 30f));
		}

		[Fact]
		public void AStoneLosesALayerToEachMatchOfItsPieceAndBreaksWithTheLast()
		{
			// normal stage 7: a two-layer stone on index 9, a one-layer stone on 10
			StartNormalStage(7);
			BasePiece bound = Board.GetPieceByIndex(9);
			Assert.Equal(2, Board.GetGimicOnBoard(9, BaseGimic.Kind.Stone).Life);

			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Equal(1, Board.GetGimicOnBoard(9, BaseGimic.Kind.Stone).Life);
			// the stone keeps its piece; the broken stone's piece went with the line
			Assert.Same(bound, Board.GetPieceByIndex(9));
			Assert.Null(Board.GetGimicOnBoard(10, BaseGimic.Kind.Stone));
		}

		[Fact]
		public void AHoneyPotLosesALayerToAMatchNextToIt()
		{
			// normal stage 9: a honey pot on 12-13 and 21-22, right of the line, with no honeycomb (this version makes no bee, so
			// nothing would break a comb, nor the pot while one stood)
			StartNormalStage(9);
			BaseGimic pot = Board.GetGimicOnBoard(12, BaseGimic.Kind.Big);
			Assert.IsType<HoneyPotGimic>(pot);
			Assert.Equal(3, pot.Life);

			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Equal(2, pot.Life);
		}

		[Fact]
		public void AQuestionBoxBreaksOnlyByAMatchOfItsColourNextToItAndGivesItsContents()
		{
			// normal stage 10: a colour-0 box right of the line (index 12), a colour-1 box above its left end (18); a box holds a line piece
			StartNormalStage(10);
			Assert.NotNull(Board.GetGimicOnBoard(12, BaseGimic.Kind.QuestionBox));
			Assert.Empty(Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Stripe));

			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Null(Board.GetGimicOnBoard(12, BaseGimic.Kind.QuestionBox));
			Assert.NotNull(Board.GetGimicOnBoard(18, BaseGimic.Kind.QuestionBox));
			// its contents flew to a piece and made it a line piece
			Assert.Single(Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Stripe));
		}

		/// <summary>Normal stages 11-13 (dry leaves, a pond next to the line, wooden boxes next to it): a turn plays out.</summary>
		[Theory]
		[InlineData(11)]
		[InlineData(12)]
		[InlineData(13)]
		public void AGimmickStagePlaysATurn(int stageId)
		{
			Thrown.Clear();
			StartNormalStage(stageId);
			Swap(BASE, ABOVE);
			Assert.True(Settle());
			Assert.Empty(Thrown);
			Assert.True(Board.Inputtable);
		}
	}
}
