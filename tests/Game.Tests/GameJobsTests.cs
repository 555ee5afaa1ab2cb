using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Start;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's jobs, each through its own entry: the normal map, the story player, the gacha, the shop, cards, missions, rankings.</summary>
	[Collection("GameServer")]
	public class GameJobsTests : GameTest
	{
		public GameJobsTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			Connections.ClearPuzzleConnectStatus();
			// a cleared stage meets the villains event's villain: a flag and timer of one launch
			VillainsEncounter.IsVillainsEncounting = false;
			VillainsEncountTimer.Stop();
			base.Dispose();
			foreach (string dir in new[] { DataDir + "-2", DataDir + "-server" })
				try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		[Fact]
		public void NormalMapBuildsTheStageListFromMasterDataAndTheServersList()
		{
			BootToNormalMap();
			StageList list = StageList.GetInstance();
			StageStatus first = list.GetStageStatus(AppDefine.EventType.Normal, 0, 1);
			// a new user's server list is empty: master data adds the first stage, unplayed, and no stage past it
			Assert.NotNull(first);
			Assert.Equal(Stage.STATUS_UNCLEAR, first.status);
			Assert.Equal(StageMasterData.GetData(AppDefine.EventType.Normal, 0, 1).area_id, first.area_id);
			Assert.Null(list.GetStageStatus(AppDefine.EventType.Normal, 0, 2));
			Assert.Equal(1, list.GetNewPlayStageId(AppDefine.EventType.Normal, 0));
		}

		private static string AdvText { get { return AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>().GetComponentInChildren<Text>().text.Trim(); } }

		/// <summary>Taps the story's text window, whenever it waits for a tap, until the condition holds.</summary>
		private static bool TapUntil(System.Func<bool> done)
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				AdvTextViewer viewer = AdvManager.IsExist ? AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>() : null;
				if (viewer != null && viewer.IsWaitingTouch) Click(viewer.transform.Find("TouchArea").gameObject);
				return false;
			}, 30f);
		}

		[Fact]
		public void TheStartupMapsFirstStoryRunsToItsEndThroughAChoice()
		{
			Assert.True(Boot());
			Assert.True(Engine.RunUntil(() => AdvManager.IsExist && AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>().IsWaitingTouch, 30f));
			Assert.True(TapUntil(() => AdvManager.GetInstance().GetComponentsInChildren<AdvSelectNode>().Length == 2));
			AdvSelectNode[] choices = AdvManager.GetInstance().GetComponentsInChildren<AdvSelectNode>();
			Assert.Equal(new[] { "はい", "まだ" }, System.Array.ConvertAll(choices, c => c.GetComponentInChildren<Text>().text));
			Click(choices[0].gameObject);
			// "はい" jumps to its label's line, then the story ends and the startup map sends tutorial step 1
			Assert.True(TapUntil(() => AdvText == "では、はじめましょう。"));
			Assert.True(TapUntil(() => !AdvManager.IsExist && ((UserTutorial)GamePlayData.GetInstance().GetApiData(ApiDataType.tutorial_step)).step == 1));
		}


		/// <summary>The normal map's gacha button, the single draw of the first gacha, "yes" in its confirmation, the effect skipped to the result.</summary>
		private void DrawFromTheMap()
		{
			BootToNormalMap();
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Gacha && !App.IsSceneChanging && GachaSceneManager.GetInstance().IsSceneInitialized(), 30f));
			Click(GameObject.Find("SingleButton"));
			Tap(Find<GachaConfirmWindow>, "OnYes");
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != null, 30f));
			// the effect's skip button leads to the result view, which shows the cards
			GameObject skip = GachaEffectManager.GetInstance().transform.Find("SkipButton").gameObject;
			Assert.True(Engine.RunUntil(() => skip.activeSelf, 30f));
			Click(skip);
			Assert.True(Engine.RunUntil(() => Find<GachaResultList>() != null && Find<GachaResultList>().isEndCardLoad, 30f));
		}

		[Fact]
		public void TheGachaButtonLeadsToADrawWhoseCardIsStored()
		{
			DrawFromTheMap();
			GashaDo[] result = (GashaDo[])GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do);
			Assert.Single(result);
			Assert.Contains(result[0].chara_id, ((CharacterCollection)GamePlayData.GetInstance().GetApiData(ApiDataType.card_collection)).character_collection);
			// a new user's gasha ticket pays for the single draw
			Assert.Equal(0, GamePlayData.GetInstance().Player.GetGashaTicketsValue());
			Assert.Equal(50, GamePlayData.GetInstance().Player.GetTotalGemValue());
			// the result's card opens its detail
			Tap(Find<GachaResultList>, "Card");
			Assert.True(Engine.RunUntil(() => Find<CardDetailWindow>() != null, 10f));
		}

		/// <summary>The result's "draw again" uses the ticket only while one is held; without it the draw costs the gacha's gems.</summary>
		[Fact]
		public void DrawAgainWithoutATicketIsPaidWithGems()
		{
			DrawFromTheMap();
			object first = GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do);
			Assert.True(Engine.RunUntil(() => Find<GachaConfirmWindow>() == null));
			Tap(null, "RetryGachaButton");
			Assert.True(Engine.RunUntil(() => Find<GachaConfirmWindow>() != null && System.Array.Exists(Find<GachaConfirmWindow>().GetComponentsInChildren<Text>(), t => t.text == "ジェムを30個使ってガチャを引きますか？")));
			Tap(Find<GachaConfirmWindow>, "OnYes");
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != first, 30f));
			Assert.Equal(20, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>The shop button opens the shop; its shovel offer (5 gems) is bought through the confirmation.</summary>
		[Fact]
		public void TheShopButtonsShopBuysAnItemWithGems()
		{
			BootToNormalMap();
			int gems = GamePlayData.GetInstance().Player.GetTotalGemValue(), shovels = GamePlayData.GetInstance().GetUserItemNum(10001);
			Click(GameObject.Find("ShopButton"));
			Assert.True(Engine.RunUntil(() => Find<ShopMainWindow>() != null && Find<ItemShopView>() != null && !ApiDataManager.GetInstance().IsBusy, 30f));
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("shovelButton")); return Find<PurchaseConfirmWindow>() != null; }, 10f));
			Tap(Find<PurchaseConfirmWindow>, "OnConfirm");
			Assert.True(Engine.RunUntil(() => Find<PurchaseResultWindow>() != null, 30f));
			Assert.Equal(gems - 5, GamePlayData.GetInstance().Player.GetTotalGemValue());
			Assert.Equal(shovels + 1, GamePlayData.GetInstance().GetUserItemNum(10001));
		}

		/// <summary>With too few gems the shop opens the gem shortage window instead of the confirmation (its "yes" the gem shop), and the server refuses the payment (30001).</summary>
		[Fact]
		public void ABuyWithTooFewGemsIsRefusedByTheShopAndByTheServer()
		{
			BootToNormalMap();
			// five SkillMax at 10 gems spend the 50 gems a new user has
			for (int i = 0; i < 5; i++) Assert.True(Send(new Connections().PaymentItem(103)));
			Assert.Equal(0, GamePlayData.GetInstance().Player.GetTotalGemValue());
			int shovels = GamePlayData.GetInstance().GetUserItemNum(10001);

			Click(GameObject.Find("ShopButton"));
			Assert.True(Engine.RunUntil(() => Find<ShopMainWindow>() != null && Find<ItemShopView>() != null && !ApiDataManager.GetInstance().IsBusy, 30f));
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("shovelButton")); return Find<LackGemWindow>() != null; }, 10f));
			Assert.Null(Find<PurchaseConfirmWindow>());
			// its "yes" opens the gem shop with its packs
			Tap(Find<LackGemWindow>, "OnYes");
			Assert.True(Engine.RunUntil(() => Find<GemPurchaseWindow>() != null && Find<GemPurchaseWindow>().GetComponentInChildren<GemSelectEndlessListItem>() != null, 30f));

			// the server's refusal comes back as the error window with its code, no retry offered: its OK gives up
			int packet = new Connections().PaymentItem(101);
			Assert.True(Engine.RunUntil(() => Find<HttpRetryWindow>() != null));
			Assert.EndsWith(":30001", Find<HttpRetryWindow>().transform.Find("Title").GetComponent<Text>().text);
			Tap(Find<HttpRetryWindow>, "m_OkButton");
			Assert.False(Send(packet));
			Assert.Equal(shovels, GamePlayData.GetInstance().GetUserItemNum(10001));
			Assert.Equal(0, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>
		/// The tutorial gacha draws five of five cards, so one is always the user's first card or a repeat: the draw's growth is
		/// merged into the user's card and the growth window plays it.
		/// </summary>
		[Fact]
		public void ARepeatCardFromADrawGrowsAndItsGrowthWindowOpens()
		{
			Assert.True(Boot());
			Assert.True(Send(new Connections().GashaDo(1, 1, 0, true)));
			GashaDo[] result = (GashaDo[])GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do);
			foreach (GashaDo card in result) CardGrowManager.GetInstance().AddGrowDataAndUpdateCardData(new CardGrowData(card));

			GashaDo grown = System.Array.FindLast(result, r => r.grow_skill_exp > 0);
			Assert.NotNull(grown);
			Assert.Equal(grown.skill_exp, UserCardData.GetUserCardData(grown.chara_id).card_grow_exp);
			Assert.True(CardGrowManager.GetInstance().PlayGrowing());
			Assert.True(Engine.RunUntil(() => Find<CardGrowWindow>() != null));
		}

		/// <summary>A user on the normal map picks the drop event's stage (the map's new stage button picks it while the event runs), starts it and finishes it with three stars and the moves left.</summary>
		private string FinishDropStage(int movesLeft)
		{
			BootToNormalMap();
			Tap(null, "NewStagePlayButton");
			PuzzleStageSelectInfo stage = PuzzleStageSelectInfo.GetInstance();
			Assert.True(stage.IsDropStage);
			Assert.True(Send(new Connections().StartPuzzle()));
			PuzzlePlayLogInfo log = PuzzlePlayLogInfo.GetInstance();
			log.PrepareLogging(stage.SelectEventType, stage.SelectEventId, stage.SelectStageId);
			log.SetStarNum(3);
			log.SetScore(3000, 0);
			log.SetCleraedRemainingTurn(movesLeft);
			log.SetPlayStatus(AppDefine.StagePlayStatus.Cleared);
			// the puzzle session (board, stage file) is not driven here: its finish call is sent with the finish's own request
			System.Collections.IDictionary finish = null;
			Assert.True(Send(new Connections().CallAPIRaw(AppDefine.ApiDefine.puzzle_finish, (data, error) => finish = data, PuzzleFinishRequestParam.CreateRequestParam())));
			Connections.ClearPuzzleConnectStatus();
			Assert.NotNull(finish["point"]);
			return ((UserInfo)GamePlayData.GetInstance().GetApiData(ApiDataType.user_info)).user_name;
		}

		/// <summary>Two users' drop stages give their moves left as event points (12, 7); the ranking button's window lists both in order, the player second.</summary>
		[Fact]
		public void TheDropRankingListsTheUsersByTheirEventPoints()
		{
			string first = FinishDropStage(12);
			// a second user, on another device
			Engine.Reset();
			Application.SetPersistentDataPath(DataDir + "-2");
			CryptographicProtection.CleraLocalMemoryUUId();
			string second = FinishDropStage(7);

			Tap(null, "DropRankingButton");
			Assert.True(Engine.RunUntil(() => Find<EventRankingWindow>() != null && Find<EventRankingEndlessListItem>() != null, 30f));
			// other tests' users on the shared server may rank too: the two users' own rows, in order of their points
			EventRankingEndlessListItem[] rows = Find<EventRankingWindow>().GetComponentsInChildren<EventRankingEndlessListItem>();
			System.Func<EventRankingEndlessListItem, string, string> text = (row, name) => row.transform.Find(name).GetComponent<Text>().text;
			EventRankingEndlessListItem a = System.Array.Find(rows, r => text(r, "m_PlayerName") == first), b = System.Array.Find(rows, r => text(r, "m_PlayerName") == second);
			Assert.Equal(new[] { "12", "7" }, new[] { text(a, "m_PointText"), text(b, "m_PointText") });
			Assert.True(int.Parse(text(a, "m_RankText")) < int.Parse(text(b, "m_RankText")));
			Assert.Equal(int.Parse(text(b, "m_RankText")), EventRankingData.GetInstance().GetMyRank(EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop).id).my.rank);
		}

		/// <summary>The drop ranking button's window stores the player's rank for the drop event; the player's own list of another event,
		/// fetched as the window fetches its own, stores the rank for that event as well, beside the drop event's.</summary>
		[Fact]
		public void TheOwnRankingOfASecondEventIsStoredBesideTheFirst()
		{
			BootToNormalMap();
			int drop = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop).id;
			Assert.True(Tap(null, "DropRankingButton", () => Settled<EventRankingWindow>() && EventRankingData.GetInstance().GetMyRank(drop) != null));
			EventInfo point = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Point);
			Assert.True(Send(new Connections().FetchEventRankingList(EventRankingWindow.ViewType.Self, point, 20, 0)));
			Assert.NotNull(EventRankingData.GetInstance().GetMyRank(point.id));
			Assert.NotNull(EventRankingData.GetInstance().GetMyRank(drop));
		}

		/// <summary>
		/// On a server of the test's own with the stand-in's catalog (the group's drops are the user's), the new stage button's drop stages,
		/// each played by swipes to its clear (stage 1's uses every move, the next ones leave 4): its drop clear window shows as drops got the
		/// moves left, and its drop board counts up from the drops before the clear to the drops after it; the clears that reach the user's 5
		/// drops and the group's 10 bring a reward popup each, showing only its drop area, its title and its reward, closed by its button; back
		/// on the map the present box holds each reward once.
		/// </summary>
		[Fact]
		public void ADropStagesClearOpensTheDropClearWindowWhoseRewardsReachThePresentBox()
		{
			System.Diagnostics.Process server = ServerStateTests.StartServer(DataDir + "-server", catalog => { }, out string url);
			try
			{
				WebHost.Target = url;
				BootToNormalMap();
				List<string> popups = new List<string>();
				for (int drops = 0, clears = 0; popups.Count < 2 && clears < 5; clears++)
				{
					// the moves left, the drops got, the board's drops as it slides in and after its count-up
					int from = 0;
					int[] seen = null;
					popups.AddRange(ClearTheNewStage(() => seen = new[] { PuzzlePlayLogInfo.GetInstance().RemainingTurn, Part(Find<PuzzleDropClearWindow>(), "HighScore").GetComponent<NumberViewer>().CurrentNum, from, Find<DropViewer>().CurrentViewNum },
						() => Find<DropViewer>() is DropViewer board && (from = board.CurrentViewNum) >= 0));
					Assert.Equal(new[] { seen[0], seen[0], drops, drops + seen[0] }, seen);
					drops += seen[0];
				}
				Assert.Equal(new[] { "m_DropArea m_TitleSelf 5 ペコス 100", "m_DropArea m_TitleFriend 10 ジェム 5" }, popups);
				Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
				Assert.Equal(new[] { "x100", "x5" }, Find<PresentListWindow>().GetComponentsInChildren<PresentEndlessItem>().Where(row => Part(row, "txtName").GetComponent<Text>().text == "Drop up reward")
					.Select(row => Part(row, "txtCount").GetComponent<Text>().text).OrderBy(count => count));
				Assert.Empty(Thrown);
			}
			finally
			{
				server.Kill(true);
				server.Dispose();
			}
		}

		/// <summary>The IP event's button: the IP map's first visit plays its first story (IPMAP0001), tapped through, then the event's first help,
		/// closed by its OK; back on the normal map by the IP map's back button, the second visit plays no story.</summary>
		[Fact]
		public void TheIPMapsFirstVisitPlaysItsFirstStoryAndTheSecondDoesNot()
		{
			BootToNormalMap();
			Click(GameObject.Find("IPPlayButton"));
			Assert.True(TapUntil(() => AdvManager.IsExist && AdvText == "ポイントが100たまりました。"));
			Assert.True(TapUntil(() => Find<WebViewWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(Tap(Find<WebViewWindow>(), "OnClickPositive", () => Find<WebViewWindow>() == null && IPMapManager.GetInstance().IsNotProduction));
			Assert.True(Tap(null, "BackButton", () => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized()));
			Click(GameObject.Find("IPPlayButton"));
			// with a story to play the map would be in production until the story's end
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.IPMap && !App.IsSceneChanging && IPMapManager.GetInstance().IsSceneInitialized() && IPMapManager.GetInstance().IsNotProduction, 30f));
			Assert.False(AdvManager.IsExist);
			Assert.Empty(Thrown);
		}

		/// <summary>
		/// The IP event's button: the IP map's star board shows the catalog's star missions, the last goal (9 stars) and a slot for each goal
		/// with its stars, unreached; its reward list button lists the two goals' rewards. The first icon's stage, played by swaps (its refills
		/// fixed) to a three-star clear, reaches the first goal: its clear window shows the stage's clear reward got and then its buttons; back on the IP map
		/// the board checks its slot. The second icon's stage, played weakly to a one-star clear, shows its clear reward and buttons too; the
		/// reward list's stage tab lists both stages' clear rewards, got, and on the normal map the present box lists the goal's reward.
		/// </summary>
		[Fact]
		public void TheIPMapsStarBoardShowsItsGoalsAndAClearThatReachesOneSendsItsRewardToThePresentBox()
		{
			BootToNormalMap();
			Click(GameObject.Find("IPPlayButton"));
			System.Func<bool> onMap = () => App.CurrentScene == AppSystemManager.SceneId.IPMap && !App.IsSceneChanging && IPMapManager.GetInstance().IsSceneInitialized();
			Assert.True(Engine.RunUntil(onMap, 30f));
			System.Func<IPCompBoardItem[]> slots = () => Find<IPCompBoard>().GetComponentsInChildren<IPCompBoardItem>();
			System.Func<IPCompBoardItem, bool> isChecked = slot => Part(slot, "m_CheckPlate").GetComponent<Image>().enabled;
			Assert.Equal(9, Part(Find<IPCompBoard>(), "StarTotal").GetComponent<NumberViewer>().CurrentNum);
			Assert.Equal(new[] { 3, 9 }, System.Array.ConvertAll(slots(), slot => slot.GetComponentInChildren<NumberViewer>().CurrentNum));
			Assert.DoesNotContain(slots(), slot => isChecked(slot));
			// the board's reward list button: the event's reward list, a row a goal (its stars, its reward's count and text)
			Assert.True(Tap(Find<IPCompBoard>(), "CompListButton", () => Settled<EventRewardWindow>() && Find<EventRewardEndlessListItem>() != null));
			Assert.Equal(new[] { "3 | 10 | IP treasure: 3 stars", "9 | 500 | IP treasure: 9 stars" }, System.Array.ConvertAll(Find<EventRewardWindow>().GetComponentsInChildren<EventRewardEndlessListItem>(),
				row => string.Join(" | ", System.Array.ConvertAll(new[] { "m_NeedNum", "m_ItemNum", "m_Text" }, part => Part(row, part).GetComponent<Text>().text))));
			Assert.True(Tap(Find<EventRewardWindow>(), "OnClose", () => Find<EventRewardWindow>() == null));

			Assert.True(Engine.RunUntil(() => { SceneTests.TapIcon(Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>()[0]); return Settled<StageDetailWindow>(); }));
			Random.InitState(3);
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(PlayWeakly(3, () => Find<PuzzleClearWindow>() != null));
			Assert.Equal(3, PuzzlePlayLogInfo.GetInstance().StarNum);
			System.Action<int> backToTheMap = stage =>
			{
				// the clear window: the stage's clear reward got (its window with its amount in its row and its item area, which shows only the IP stage's area, closed by its button), then its buttons; its map button
				Assert.True(Engine.RunUntil(() => Settled<DropTotalRewardWindow>(), 30f));
				Assert.Contains(Find<DropTotalRewardWindow>().GetComponentsInChildren<DropRewardEndlessListItem>(), row => Part(row, "m_ItemNum").GetComponent<NumberViewer>().CurrentNum == 60);
				Assert.Equal(60, Find<DropTotalRewardWindow>().GetComponentInChildren<ResultGetItem>().CurrentNum);
				Assert.Equal(new[] { "m_IpPuzzleArea " + stage + " ペコス 60" }, CloseRewardPopups());
				Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton"), () => App.IsSceneChanging));
				Assert.True(Engine.RunUntil(onMap, 30f));
			};
			backToTheMap(1);
			Assert.Equal(new[] { true, false }, System.Array.ConvertAll(slots(), slot => isChecked(slot)));

			// the second icon's stage played weakly (its refills fixed) to a one-star clear
			Assert.True(Engine.RunUntil(() => { SceneTests.TapIcon(Find<IPSubMap>().GetComponentsInChildren<IPMapStageIcon>()[1]); return Settled<StageDetailWindow>(); }));
			Random.InitState(6);
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(PlayWeakly(6, () => Find<PuzzleClearWindow>() != null));
			Assert.Equal(1, PuzzlePlayLogInfo.GetInstance().StarNum);
			backToTheMap(2);
			// the reward list's stage tab: the cleared stages' clear rewards, got
			Assert.True(Tap(Find<IPCompBoard>(), "CompListButton", Settled<EventRewardWindow>));
			Assert.True(Tap(Find<EventRewardWindow>(), "Tab1", () => Find<EventRewardEndlessListItem>() is EventRewardEndlessListItem row && Part(row, "m_NeedNum").GetComponent<Text>().text != "3"));
			Assert.Equal(new[] { "1 | 60 | ステージ1クリア | got", "2 | 60 | ステージ2クリア | got" }, System.Array.ConvertAll(Find<EventRewardWindow>().GetComponentsInChildren<EventRewardEndlessListItem>(),
				row => string.Join(" | ", System.Array.ConvertAll(new[] { "m_NeedNum", "m_ItemNum", "m_Text" }, part => Part(row, part).GetComponent<Text>().text)) + (Part(row, "m_GetMark") != null ? " | got" : "")));
			Assert.True(Tap(Find<EventRewardWindow>(), "OnClose", () => Find<EventRewardWindow>() == null));

			Assert.True(Tap(null, "BackButton", () => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized()));
			Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
			PresentEndlessItem reward = System.Array.Find(Find<PresentListWindow>().GetComponentsInChildren<PresentEndlessItem>(), row => Part(row, "txtName").GetComponent<Text>().text == "IP treasure: 3 stars");
			Assert.Equal("x10", Part(reward, "txtCount").GetComponent<Text>().text);
			Assert.Empty(Thrown);
		}

		/// <summary>Plays the puzzle weakly until done holds: whenever the board waits for input, the first swap from the board's top that lines
		/// up just three (else any line), its refills fixed by the seed and the moves left.</summary>
		private static bool PlayWeakly(int seed, System.Func<bool> done)
		{
			return Engine.RunUntil(() =>
			{
				if (done()) return true;
				if (!SingletonMonoBehaviour<PuzzleBoardManager>.IsExist || !Board.Inputtable || !Board.IsWaitingInputPhase()) return false;
				for (int n = 9; n < 180; n++)
				{
					int i = 98 - n % 90 - (n >= 90 ? 9 : 0);
					foreach (int j in new[] { i + 1, i + 9 })
					{
						if (i < 9 || j >= 90 || j % 9 == 0 || Board.GetPieceByIndex(i) == null || Board.GetPieceByIndex(j) == null || !SceneTests.MakesLine(i, j, n < 90)) continue;
						if (Board.GetPieceByIndex(i).IsBind || Board.GetPieceByIndex(j).IsBind || !Board.GetBoardByIndex(i).IsReplaceablePiece() || !Board.GetBoardByIndex(j).IsReplaceablePiece()) continue;
						Random.InitState(seed * 100 + SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().GetMove());
						Swap(i, j);
						return false;
					}
				}
				return false;
			}, 120f);
		}

		/// <summary>The new stage button's stage started from its detail and played by swaps to its clear (and until shown holds); its reward
		/// popups (CloseRewardPopups), what the test checks at the clear, then the clear window's map button.</summary>
		internal static List<string> ClearTheNewStage(System.Action atTheClear = null, System.Func<bool> shown = null)
		{
			Assert.True(Tap(null, "NewStagePlayButton", () => Find<StageDetailWindow>() != null && Find<StageDetailWindow>().gameObject.activeInHierarchy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Puzzle && !App.IsSceneChanging, 30f));
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleClearWindow>() != null && (shown == null || shown())));
			List<string> popups = CloseRewardPopups();
			atTheClear?.Invoke();
			Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
			return popups;
		}

		/// <summary>The clear window's reward popups, each read as shown (its area, the area's title, the points it was reached at, its reward's
		/// name and count) and closed by its button, until the window's buttons show.</summary>
		internal static List<string> CloseRewardPopups()
		{
			List<string> popups = new List<string>();
			DropTotalRewardWindow read = null;
			Assert.True(TapUntil(() =>
			{
				if (!Settled<DropTotalRewardWindow>()) return null;
				DropTotalRewardWindow popup = Find<DropTotalRewardWindow>();
				if (popup != read) popups.Add(string.Join(" ", popup.GetComponentsInChildren<RewardTextArea>().SelectMany(a => new[] { a.name }.Concat(a.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("m_Title")).Select(t => t.name))
						.Concat(a.GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => t.text)))
					.Concat(popup.GetComponentsInChildren<Text>().Where(t => t.text != "" && t.GetComponentInParent<RewardTextArea>() == null).Select(t => t.text))
					.Concat(popup.GetComponentsInChildren<ResultGetItem>().Select(i => i.GetComponentInChildren<NumberViewer>().CurrentNum.ToString()))));
				read = popup;
				return Part(popup, "OnClose")?.transform;
			}, () => Find<PuzzleClearWindow>().transform.Find("Buttons").gameObject.activeInHierarchy));
			return popups;
		}

		/// <summary>The map's stage list button opens the list, whose row of stage 1 opens its detail.</summary>
		internal static void OpenStageOneFromTheList()
		{
			Assert.True(Tap(null, "StageSelectListButton", () => Settled<StageSelectWindow>() && Find<StageSelectEndlessListItem>() != null));
			Assert.True(TapUntil(() => Find<StageSelectEndlessListItem>().transform, () => Settled<StageDetailWindow>() && Find<StageDetailWindow>().gameObject.activeInHierarchy));
			Assert.Equal(1, PuzzleStageSelectInfo.GetInstance().SelectStageId);
		}

		/// <summary>The stage detail's start plays its stage by swaps to its clear, whose next stage button (after its reward popups) starts stage 2,
		/// played to its clear too (its reward popups closed).</summary>
		private static void ReplayToTheNextStage()
		{
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleClearWindow>() != null));
			CloseRewardPopups();
			Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/NextStageButton"), () => Find<PuzzleClearWindow>() == null));
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleClearWindow>() != null));
			CloseRewardPopups();
			Assert.Equal(2, PuzzlePlayLogInfo.GetInstance().StageId);
		}

		/// <summary>Plays the started point stage by swaps to its clear, whose window's point board counts up ("current / total" as its count-up
		/// starts and ends) and whose point tally reads its rows; its reward popups closed and added to popups.</summary>
		private static string[] ClearThePointStage(List<string> popups)
		{
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleClearWindow>() != null));
			List<string> board = new List<string>();
			Assert.True(Engine.RunUntil(() =>
			{
				PointEventBoard shown = Find<PointEventBoard>();
				string text = shown == null ? "" : Part(shown, "_CurrentPoint").GetComponent<Text>().text + " / " + Part(shown, "_TotalPoint").GetComponent<Text>().text;
				if (text.Length > 3 && board.LastOrDefault() != text) board.Add(text);
				return Settled<DropTotalRewardWindow>() || Find<PuzzleClearWindow>().transform.Find("Buttons").gameObject.activeInHierarchy;
			}, 30f));
			popups.AddRange(CloseRewardPopups());
			return new[] { board.First(), board.Last() }.Concat(System.Array.ConvertAll(System.Enum.GetNames(typeof(PointResultBoard.TYPE)), kind => Part(Part(Find<PointResultBoard>(), kind).transform, "m_NumberText").GetComponent<Text>().text)).ToArray();
		}

		/// <summary>
		/// Stage 1 cleared from the new stage button (the drop event's), then from the map's stage list as the point event's, and its clear
		/// window's next stage button's stage 2: each point clear's tally reads its points, no special's and the same total, and its point
		/// board counts from the points before it to those after it. The point event's window shows the total and its shop exchanges 200
		/// points; on the next launch the stage list's first row's point clear counts from the points the exchange left. The clears' reward
		/// popups come as the points reach 100 and 300, each showing only the point area and its reward.
		/// </summary>
		[Fact]
		public void StagesClearedWhileThePointEventIsOpenGiveItsPointsWhichItsShopExchanges()
		{
			// a server of its own, on its own catalog: the group's points are this user's alone
			System.Diagnostics.Process server = ServerStateTests.StartServer(DataDir + "-server", catalog => { }, out string url);
			try
			{
				WebHost.Target = url;
				BootToNormalMap();
				ClearTheNewStage();
				int id = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Point).id, current = 0, total = 0;
				List<string> popups = new List<string>();
				System.Action pointClear = () =>
				{
					// base_point 100 times the stars' bonus; the tally: its points, no special's, the same; the board: from before to after
					string[] seen = ClearThePointStage(popups);
					int point = EventInfoManager.GetInstance().GetEventPoint(id).total_point - total;
					Assert.InRange(point, 100, 150);
					Assert.Equal(new[] { current + " / " + total, current + point + " / " + (total + point), point.ToString(), "0", point.ToString() }, seen);
					current += point;
					total += point;
				};
				OpenStageOneFromTheList();
				Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
				pointClear();
				Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/NextStageButton"), () => Find<PuzzleClearWindow>() == null));
				pointClear();
				Assert.Equal(2, PuzzlePlayLogInfo.GetInstance().StageId);
				Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton"), () => App.IsSceneChanging));
				Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));

				Assert.True(Tap(null, "PointPlayButton", Settled<PointEventTop>));
				// the story of 100 points reached plays first, tapped through
				Assert.True(TapUntil(() => Part(Find<PointEventTop>(), "OnExchangeShop").GetComponent<ExclusionButton>().IsActive));
				Assert.Equal(total.ToString(), Part(Find<PointEventTop>(), "_TotalPoint").GetComponent<Text>().text);
				Assert.True(Tap(Find<PointEventTop>(), "OnExchangeShop", () => Settled<PointExchangeShopWindow>() && Find<PointExchangeItem>() != null));
				Assert.True(Tap(Find<PointExchangeItem>(), "_BtnExchange", Settled<PointItemExchangeConfirmWindow>));
				Assert.True(Tap(Find<PointItemExchangeConfirmWindow>(), "OnConfirm", () => Find<OkWindow>() != null));
				// the catalog's offer costs 200 points
				current -= 200;
				Assert.Equal(current.ToString(), Part(Find<PointExchangeShopWindow>(), "_CurrentPoint").GetComponent<Text>().text);

				Relaunch();
				Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized()));
				// the stage list's first row, its detail's start
				Assert.True(Tap(null, "StageSelectListButton", () => Settled<StageSelectWindow>() && Find<StageSelectEndlessListItem>() != null));
				Assert.True(TapUntil(() => Find<StageSelectEndlessListItem>().transform, () => Settled<StageDetailWindow>() && Find<StageDetailWindow>().gameObject.activeInHierarchy));
				Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
				pointClear();
				// 300 to 450 points: the group's 1000 is not reached
				Assert.Equal(new[] { "m_PointArea 100 ペコス 100", "m_PointArea 300 ピンバッジ 1" }, popups);
				// the stage detail's point board (a point stage's), the clears, the next stage's load and the exchange threw nothing
				Assert.Empty(Thrown);
			}
			finally
			{
				server.Kill(true);
				server.Dispose();
			}
		}

		/// <summary>
		/// Stage 1 cleared from the new stage button (the drop event's stage), then replayed from the stage list (the point event's, the
		/// same normal stage): the replay is no first clear, its clear window's next stage button starts stage 2; the present box holds
		/// one clear reward a stage.
		/// </summary>
		[Fact]
		public void AStageClearedAsTheDropEventsIsClearedWhenReplayedAsThePointEvents()
		{
			BootToNormalMap();
			ClearTheNewStage();
			OpenStageOneFromTheList();
			Assert.Equal(AppDefine.EventType.Point, PuzzleStageSelectInfo.GetInstance().SelectEventType);
			ReplayToTheNextStage();
			// the present box: one clear reward a stage (1 and 2), the replay's none
			Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton"), () => App.IsSceneChanging));
			Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
			Assert.Equal(2, System.Array.FindAll(Find<PresentListWindow>().GetComponentsInChildren<PresentEndlessItem>(), row => Part(row, "txtName").GetComponent<Text>().text == "Stage reward").Length);
		}
	}
}
