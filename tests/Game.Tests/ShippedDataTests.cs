using System.Collections.Generic;
using UnityEngine;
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
		private static PuzzleBoardManager Board { get { return SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance(); } }
		private static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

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
			MapManager.GetInstance().OnOpenStageDetail(1, false, false, null);
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 10f));
			// the detail's star button
			Find<StageDetailWindow>().OnOpenStarDetail();
			Assert.True(Engine.RunUntil(() => Find<StarDetailWindow>() != null, 10f));
			// each star's mission: its pecos, as the window's requirement rows show them
			for (int star = 1; star <= 3; star++)
			{
				List<StageMissionObjectMasterData> reward = StageMissionMasterData.GetMissionObjectsByStar((int)AppDefine.EventType.Normal, 0, 1, star);
				Assert.Equal((int)ObjKind.Pecos, Assert.Single(reward).obj_kind);
				Assert.Equal(20, reward[0].obj_value);
			}
		}

		[Fact]
		public void TheDropRankingShowsItsRowsWithTheirIcons()
		{
			// a server of its own, so that this user is the ranking's only row
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cmt-ranking-" + System.Guid.NewGuid().ToString("N"));
			using (Start.ServerProcess server = new Start.ServerProcess(dir, System.IO.Path.Combine(Resources.Folder, "Bundles")))
			{
				UnityEngine.Networking.WebHost.Target = server.Url;
				List<string> errors = new List<string>();
				Engine.Logged += (type, text) => { if (type == LogType.Exception) errors.Add(text); };
				// a user with drop event points: the drop stage picked on the map, started and finished with two stars
				BootToNormalMap();
				MapManager.GetInstance().OnOpenStageDetail(1, true, false, null);
				PuzzleStageSelectInfo stage = PuzzleStageSelectInfo.GetInstance();
				Assert.True(Send(new Connections().StartPuzzle()));
				PuzzlePlayLogInfo log = PuzzlePlayLogInfo.GetInstance();
				log.PrepareLogging(stage.SelectEventType, stage.SelectEventId, stage.SelectStageId);
				log.SetStarNum(2);
				log.SetPlayStatus(AppDefine.StagePlayStatus.Cleared);
				Assert.True(Send(new Connections().CallAPIRaw(AppDefine.ApiDefine.puzzle_finish, (data, error) => { }, PuzzleFinishRequestParam.CreateRequestParam())));
				Connections.ClearPuzzleConnectStatus();

				Click(GameObject.Find("DropRankingButton"));
				Assert.True(Engine.RunUntil(() => Find<EventRankingEndlessListItem>() != null, 30f));
				EventRankingEndlessListItem row = Find<EventRankingEndlessListItem>();
				UnityEngine.UI.Image icon = row.transform.Find("m_IconImage").GetComponent<UnityEngine.UI.Image>();
				UnityEngine.UI.Image pinbatch = row.transform.Find("m_PinbatchImage").GetComponent<UnityEngine.UI.Image>();
				// the main card's thumbnail and the badge's image (the badge table once threw here for every row)
				Assert.True(Engine.RunUntil(() => icon.sprite != null && icon.sprite.texture.name == "CardIcon1001" && pinbatch.sprite != null, 10f));
				Assert.Empty(errors);
				Engine.Reset();
			}
			try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { }
		}

		[Fact]
		public void TheFirstTutorialStageShowsItsLessonAndAllowsOnlyItsSwap()
		{
			// the tutorial stage the startup map sends a new user to, chosen as it chooses it
			Assert.True(Boot());
			PuzzleStageSelectInfo.GetInstance().SetSelectNewNormalStage();
			App.ChangeScene(AppSystemManager.SceneId.Puzzle);
			Assert.True(Engine.RunUntil(() => Find<PuzzleTutorialWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			Assert.True(PuzzleTutorialController.IsTutorialEffectPlaying);
			// the window's page: the lesson's line
			PuzzleTutorialWindowDataPack shown = System.Array.Find(Object.FindObjectsOfType<PuzzleTutorialWindowDataPack>(), p => p.transform.parent == null);
			Assert.Equal("光っているピースを入れかえて、同じ色を3つそろえよう！", shown.GetData(0)[0].m_BodyText);

			// the window closed (as its last page's button does), the board takes only the lesson's swap
			Find<PuzzleTutorialWindow>().CloseAndDestroy();
			Assert.True(Engine.RunUntil(() => Find<PuzzleTutorialWindow>() == null && !PuzzleTutorialController.IsTutorialEffectPlaying && Board.IsWaitingInputPhase(), 10f));
			BasePiece left = Board.GetPieceByIndex(85), right = Board.GetPieceByIndex(86);
			// another swap is refused: the pieces never trade places (an allowed swap with no line trades and trades back)
			Swap(85, 86);
			Assert.False(Engine.RunUntil(() => Board.GetPieceByIndex(85) == right, 1f));
			Assert.Same(left, Board.GetPieceByIndex(85));
			Assert.True(PuzzleTutorialController.IsTutorialPlaying);

			// the lesson's swap lines up three and ends the lesson with the stage cleared
			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => !PuzzleTutorialController.IsTutorialPlaying && Find<PuzzleClearWindow>() != null, 30f));
		}

		// the stand-in server's events: 101 point, 4 villains (villain 1), 5 infinity
		private const int POINT_EVENT = 101, VILLAINS_EVENT = 4, INFINITY_EVENT = 5;

		[Fact]
		public void ThePointEventsStoryPlaysAtItsPoints()
		{
			BootToNormalMap();
			// the point event's board plays the stories its total has reached
			PointAdvPlayRequest request = new PointAdvPlayer(100, POINT_EVENT).Play();
			Assert.True(request.playing);
			UnityEngine.UI.Text text = null;
			Assert.True(Engine.RunUntil(() => AdvManager.IsExist && (text = AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>().GetComponentInChildren<UnityEngine.UI.Text>()) != null && text.text.Trim() == "ポイントが100たまりました。", 30f));
			Assert.True(Engine.RunUntil(() =>
			{
				AdvTextViewer viewer = AdvManager.IsExist ? AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>() : null;
				if (viewer != null && viewer.IsWaitingTouch) Click(viewer.transform.Find("TouchArea").gameObject);
				return request.finish;
			}, 30f));
			// played once: the next board shows no story
			Assert.False(new PointAdvPlayer(100, POINT_EVENT).Play().playing);
		}

		[Fact]
		public void TheVillainsEncounterTakesItsStageAndAttacksFromTheTable()
		{
			Assert.True(Boot());
			// as the encounter and prepare windows set up the battle with the server's villain 1 at level 1
			PuzzleStageSelectInfo info = PuzzleStageSelectInfo.GetInstance();
			info.SetSelectEvent(AppDefine.EventType.Villains, VILLAINS_EVENT);
			info.SetVillains(1, 1);
			info.SetVillainsStageFileName(true);
			Assert.Equal("vstage_0001", info.SelectStageData.StageFileName);
			Assert.Equal(1010, info.VillainsData.CardId);
			// at level 1 only the first attack is open; the second opens at level 3
			Assert.True(info.VillainsData.AttackPattern[0].IsEnableAttack(1));
			Assert.False(info.VillainsData.AttackPattern[1].IsEnableAttack(1));
		}

		[Fact]
		public void TheInfinityEventsRunIsSetUpFromItsTables()
		{
			BootToNormalMapWithAllBundles();
			// the infinity top's stage load, then the run's settings (any event takes the event-0 row)
			bool loaded = false;
			StageDataLoader.GetInstance().LoadAndCacheStageData(AppDefine.EventType.Infinity, INFINITY_EVENT, ok => loaded = ok);
			Assert.True(Engine.RunUntil(() => loaded, 10f));
			StageData stage = StageDataLoader.GetInstance().GetStageData(AppDefine.EventType.Infinity, INFINITY_EVENT, 1);
			Assert.Equal(30, stage.MaxTurn);
			InfinitySettingMasterData setting = InfinitySettingMasterData.GetData(INFINITY_EVENT);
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

		/// <summary>A new user past the tutorial on the normal map, with the bundles the tutorial's end asks for (all of them).</summary>
		private static void BootToNormalMapWithAllBundles()
		{
			Assert.True(Boot());
			Assert.True(Send(new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP)));
			// as the startup map does at the tutorial's end
			PlayerPrefs.SetInt("ASSET_PACK", 1);
			PlayerPrefs.Save();
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().IsSceneInitialized(), 30f));
		}

		/// <summary>Starts a normal stage from the map (the start call, then the Puzzle scene) until the board waits for input.</summary>
		private static void StartNormalStage(int stageId)
		{
			BootToNormalMapWithAllBundles();
			PuzzleStageSelectInfo info = PuzzleStageSelectInfo.GetInstance();
			info.SetSelectEvent(AppDefine.EventType.Normal, 0);
			info.SetSelectStageId(stageId);
			Assert.True(Send(new Connections().StartPuzzle()));
			App.ChangeScene(AppSystemManager.SceneId.Puzzle);
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && Board.IsWaitingInputPhase(), 20f));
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

		// the shipped stages' boards: swapping index 11 (bottom row, x 2) with the cell above lines up three of colour 0 at 9-11
		private const int BASE = 11, ABOVE = 20;

		/// <summary>A swipe from one cell to the next, as the board's touch controller sends it.</summary>
		private static void Swap(int from, int to)
		{
			Board.OnSelectPiece(from);
			Board.DoReplacePiece(from, to, to, false);
			Board.OnReleasePiece(from);
		}

		/// <summary>Back to the map once the clear window is up and the finish calls are answered, as its button would.</summary>
		private static void ReturnToMap()
		{
			Assert.True(Engine.RunUntil(() => !ApiDataManager.GetInstance().IsBusy, 10f));
			App.ChangeScene(AppSystemManager.SceneId.NormalMap);
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging, 30f));
		}

		/// <summary>Normal stages 2-4 (grass to break, a worm to collect, colour-0 pieces to order): the swap that meets the condition clears the stage.</summary>
		[Theory]
		[InlineData(2, PuzzleSetting.ClearCondition.DeleteObject)]
		[InlineData(3, PuzzleSetting.ClearCondition.DropObject)]
		[InlineData(4, PuzzleSetting.ClearCondition.Order)]
		public void AStageOfEachClearConditionClearsWhenItIsMet(int stageId, PuzzleSetting.ClearCondition condition)
		{
			StartNormalStage(stageId);
			Assert.Equal(condition, MissionView.CurrentMission);
			Assert.Null(Find<PuzzleClearWindow>());

			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => Find<PuzzleClearWindow>() != null, 30f));
			// the condition's targets are gone from the board
			Assert.Empty(Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Warm));
			Assert.Null(Board.GetGimicOnBoard(9, BaseGimic.Kind.Grass));
			Assert.Null(Board.GetGimicOnBoard(10, BaseGimic.Kind.Grass));
			ReturnToMap();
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
		public void AQuestionBoxBreaksOnlyByAMatchOfItsColourNextToIt()
		{
			// normal stage 10: a colour-0 box right of the line (index 12), a colour-1 box above its left end (18)
			StartNormalStage(10);
			Assert.NotNull(Board.GetGimicOnBoard(12, BaseGimic.Kind.QuestionBox));

			Swap(BASE, ABOVE);
			Assert.True(Engine.RunUntil(() => Board.GetGimicOnBoard(12, BaseGimic.Kind.QuestionBox) == null, 10f));
			Assert.NotNull(Board.GetGimicOnBoard(18, BaseGimic.Kind.QuestionBox));
		}
	}
}
