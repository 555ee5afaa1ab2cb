using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Start;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
	/// <summary>Issue 15: the server stand-in's answers from each user's stored state, read back through the game's own calls and data.</summary>
	[Collection("GameServer")]
	public class ServerStateTests : GameTest
	{
		public ServerStateTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			Connections.ClearPuzzleConnectStatus();
			// the encounter flag is static, as it lives for one launch of the app
			VillainsEncounter.IsVillainsEncounting = false;
			VillainsEncountTimer.Stop();
			base.Dispose();
			foreach (string dir in new[] { DataDir + "-2", DataDir + "-server" })
				try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		private static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

		private static UserInfo User { get { return (UserInfo)GamePlayData.GetInstance().GetApiData(ApiDataType.user_info); } }

		/// <summary>The normal map's first stage picked (as its stage button does), started and cleared with the stars; the finish is sent and unpacked as Connections.FinishPuzzle does (the puzzle scene is not driven here).</summary>
		private static void ClearFirstStage(int stars)
		{
			MapManager.GetInstance().OnOpenStageDetail(1, false, false, null);
			ClearSelectedStage(stars);
		}

		private static void ClearSelectedStage(int stars)
		{
			Assert.True(Send(new Connections().StartPuzzle()));
			PuzzleStageSelectInfo stage = PuzzleStageSelectInfo.GetInstance();
			PuzzlePlayLogInfo log = PuzzlePlayLogInfo.GetInstance();
			log.PrepareLogging(stage.SelectEventType, stage.SelectEventId, stage.SelectStageId);
			log.SetStarNum(stars);
			log.SetScore(1000 * stars, 0);
			log.SetPlayStatus(AppDefine.StagePlayStatus.Cleared);
			Assert.True(Send(ApiDataManager.GetInstance().FetchApi(new IDictionary[] { PuzzleFinishRequestParam.CreateRequestParam() }, (req, packet) =>
			{
				if (req == HTTP_REQUEST_EVENT.COMPLETE) ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_finish, packet);
			}, AppDefine.ApiDefine.puzzle_finish)));
			Connections.ClearPuzzleConnectStatus();
		}

		/// <summary>Back to the normal map, as the puzzle's end changes to it.</summary>
		private static void BackToTheMap()
		{
			App.ChangeScene(AppSystemManager.SceneId.NormalMap);
			Assert.True(Engine.RunUntil(() => !App.IsSceneChanging && MapManager.GetInstance() != null && MapManager.GetInstance().IsSceneInitialized(), 30f));
		}

		/// <summary>Sends a call with a callback and runs frames until the callback has its answer.</summary>
		private static T Call<T>(System.Func<CallbackReceiveOneData<T>, int> send)
		{
			T answer = default(T);
			bool done = false;
			send((data, isError) => { Assert.False(isError); answer = data; done = true; });
			Assert.True(Engine.RunUntil(() => done, 30f));
			return answer;
		}

		private static List<T> CallList<T>(System.Func<CallbackReceiveList<T>, int> send)
		{
			List<T> answer = null;
			bool done = false;
			send((list, isError) => { Assert.False(isError); answer = list ?? new List<T>(); done = true; });
			Assert.True(Engine.RunUntil(() => done, 30f));
			return answer;
		}

		/// <summary>Another launch, on the device whose data folder is given.</summary>
		private void LaunchOn(string dataDir)
		{
			Engine.Reset();
			Application.SetPersistentDataPath(dataDir);
			CryptographicProtection.CleraLocalMemoryUUId();
			Assert.True(Boot());
		}

		[Fact]
		public void AfterClearingStageOneTheMapOffersStageTwo()
		{
			BootToNormalMap();
			ClearFirstStage(3);
			BackToTheMap();
			// the released stages reach past stage 1, so the next stage to play is 2, listed unplayed
			Assert.Equal(2, StageList.GetInstance().GetNewPlayStageId(AppDefine.EventType.Normal, 0));
			Assert.Equal(Stage.STATUS_UNCLEAR, StageList.GetInstance().GetStageStatus(AppDefine.EventType.Normal, 0, 2).status);
		}

		/// <summary>With no life left the shop's heart offer opens the life purchase; "yes" pays 10 gems for the offer's lives.</summary>
		[Fact]
		public void ALifePurchaseForTenGemsRefillsTheLives()
		{
			BootToNormalMap();
			MapManager.GetInstance().OnOpenStageDetail(1, false, false, null);
			for (int i = 0; i < 5; i++)
			{
				Assert.True(Send(new Connections().StartPuzzle()));
				Connections.ClearPuzzleConnectStatus();
			}
			Assert.Equal(0, LifeManager.GetInstance().CurrentTotalLife);
			int gems = GamePlayData.GetInstance().Player.GetTotalGemValue();

			Click(GameObject.Find("ShopButton"));
			Assert.True(Engine.RunUntil(() => Find<ItemShopView>() != null && !ApiDataManager.GetInstance().IsBusy, 30f));
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("heartButton")); return Find<LifePurchaseConfirmWindow>() != null; }, 10f));
			Assert.Null(Find<LackGemWindow>());
			// "yes" once the window has its offer; the confirmation closes before the result opens
			Assert.True(Engine.RunUntil(() => { Find<LifePurchaseConfirmWindow>()?.OnYes(); return Find<PurchaseResultWindow>() != null; }, 30f));
			Assert.Equal(5, LifeManager.GetInstance().CurrentTotalLife);
			Assert.Equal(gems - 10, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>The pecos gacha's page holds its single and its ten draw; the ten draw's button and "yes" pay its price once for ten cards.</summary>
		[Fact]
		public void ATenDrawCostsItsPriceAndGivesTenCards()
		{
			BootToNormalMap();
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Gacha && !App.IsSceneChanging && GachaSceneManager.GetInstance().IsSceneInitialized(), 30f));
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue();
			// the type tabs are not built yet: the pecos tab's handler
			GachaExchangeWindow.GetInstance().OnClickGachaType((int)GachaExchangeWindow.GachaType.Flower);
			Click(GameObject.Find("MulchButton"));
			Assert.True(Engine.RunUntil(() => Find<GachaConfirmWindow>() != null));
			Find<GachaConfirmWindow>().OnYes();
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != null, 30f));

			GashaDo[] cards = (GashaDo[])GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do);
			GashaList ten = ((List<GashaList>)GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_list)).Single(g => g.num == 10);
			Assert.Equal(10, cards.Length);
			Assert.Equal(pecos - ten.payment_num, GamePlayData.GetInstance().Player.GetPecosValue());
		}

		/// <summary>
		/// Two users on one server: the second finds the first by the id the friend window shows, sends a request; the first sees it
		/// among the requests and accepts; then each has the other in the friend list and the friend ranking.
		/// </summary>
		[Fact]
		public void TwoUsersBecomeFriendsByIdAndSeeEachOtherInTheListAndTheRanking()
		{
			Assert.True(Boot());
			UserInfo first = User;
			LaunchOn(DataDir + "-2");
			UserInfo second = User;

			FriendSearchInfo found = Call<FriendSearchInfo>(cb => new Connections().Friend_Search(first.crypted_user_id, cb));
			Assert.Equal(first.user_id, found.friends.Single().user_id.ToString());
			Assert.True(Call<bool>(cb => new Connections().FriendList_Request(found.friends[0].user_id, cb)));

			LaunchOn(DataDir);
			List<FriendInfoSer> asking = CallList<FriendInfoSer>(cb => new Connections().FriendList_Request_ReceiveList(cb));
			Assert.Equal(second.user_id, asking.Single().user_id.ToString());
			Assert.True(Call<bool>(cb => new Connections().FriendList_Request_Auth(asking[0].user_id, true, cb)));
			System.Action<UserInfo, UserInfo> seesTheOther = (me, other) =>
			{
				Assert.Equal(other.user_id, CallList<FriendInfoSer>(cb => new Connections().FriendList_GetAllFriend(cb)).Single().user_id.ToString());
				List<RankingInfo> ranking = CallList<RankingInfo>(cb => new Connections().CallAPI(AppDefine.ApiDefine.ranking_friend, cb));
				Assert.Equal(new[] { me.user_id, other.user_id }.OrderBy(id => id), ranking.Select(r => r.user_id.ToString()).OrderBy(id => id));
			};
			seesTheOther(first, second);

			LaunchOn(DataDir + "-2");
			seesTheOther(second, first);
			Assert.Empty(CallList<FriendInfoSer>(cb => new Connections().FriendList_Request_SendList(cb)));
		}

		[Fact]
		public void ThePurchaseHistoryListsThePurchasesMade()
		{
			BootToNormalMap();
			Assert.True(Send(new Connections().PaymentItem(101)));
			Assert.True(Send(new Connections().PaymentItem(103)));
			// what the purchase history window is opened with
			List<PurchaseInfo> history = CallList<PurchaseInfo>(cb => new Connections().PurchaseListFetch(cb));
			Assert.Equal(new[] { 10001, 10003 }, history.Select(p => p.obj_id));
			Assert.All(history, p => Assert.Equal((int)ObjKind.Item, p.obj_kind));
		}

		/// <summary>The IP, villains and infinity events are open on the map; a cleared stage meets the villain, whose popup opens back on the map.</summary>
		[Fact]
		public void TheVillainsInfinityAndIPEventsAppearOnTheMap()
		{
			BootToNormalMap();
			foreach (EventInfo.Type type in new[] { EventInfo.Type.IP, EventInfo.Type.Villains, EventInfo.Type.Infinity })
				Assert.NotNull(EventInfoManager.GetInstance().GetActiveEventInfo(type));

			ClearFirstStage(1);
			// what the villains play button shows by
			Assert.NotNull(VillainsEncounter.GetEncountVillains());
			Assert.True(VillainsEncountTimer.RemainingSeconds() > 0);
			BackToTheMap();
			Assert.True(Engine.RunUntil(() => Find<VillainsEncountWindow>() != null, 10f));
		}

		/// <summary>The point event's first stage cleared with three stars (150 points) the given times.</summary>
		private static int ClearPointStage(int times)
		{
			int id = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Point).id;
			for (int i = 0; i < times; i++)
			{
				PuzzleStageSelectInfo.GetInstance().SetSelectEvent(AppDefine.EventType.Point, id);
				PuzzleStageSelectInfo.GetInstance().SetSelectStageId(1);
				ClearSelectedStage(3);
			}
			return id;
		}

		/// <summary>450 points reach the 100 and 300 point rewards: the clear's reward call presents both once; the received pin badge is listed.</summary>
		[Fact]
		public void TheEventRewardsReachedArePresentedOnceAndTheirPinBadgeIsKept()
		{
			BootToNormalMap();
			int id = ClearPointStage(3);
			Assert.True(Send(new Connections().ReceiveEventReward(id)));
			Assert.Equal(new[] { 100, 300 }, PuzzlePlayLogInfo.GetInstance().EventRewardInfo.single_point);
			Assert.True(Send(new Connections().ReceiveEventReward(id)));
			Assert.Empty(PuzzlePlayLogInfo.GetInstance().EventRewardInfo.single);

			CallList<PresentReceive>(cb => new Connections().PresentList__ReceiveAll(cb));
			Assert.Equal(1, ((List<UserPinbatch>)GamePlayData.GetInstance().GetApiData(ApiDataType.pinbatch)).Single().id);
		}

		/// <summary>The point exchange shop's 200 point offer is paid from the event's points (the ranking's total stays); with too few left it is refused.</summary>
		[Fact]
		public void TheExchangeShopSpendsEventPointsAndRefusesWhenTooFewAreLeft()
		{
			BootToNormalMap();
			int id = ClearPointStage(2);
			Assert.True(Send(new Connections().FetchEventPoint(id, id)));
			ShopItemData offer = ((ShopData)GamePlayData.GetInstance().GetApiData(ApiDataType.item_shop_data)).FetchEventShopItems(id).Single();
			int rods = GamePlayData.GetInstance().GetUserItemNum(offer.obj_id);
			Assert.True(Send(new Connections().PaymentPointItem(offer, id)));
			Assert.Equal(100, EventInfoManager.GetInstance().GetEventPoint(id).event_point);
			Assert.Equal(300, EventInfoManager.GetInstance().GetEventPoint(id).total_point);
			Assert.Equal(rods + 1, GamePlayData.GetInstance().GetUserItemNum(offer.obj_id));

			int packet = new Connections().PaymentPointItem(offer, id);
			Assert.True(Engine.RunUntil(() => Find<HttpRetryWindow>() != null));
			Find<HttpRetryWindow>().OnNo();
			Assert.False(Send(packet));
			Assert.Equal(rods + 1, GamePlayData.GetInstance().GetUserItemNum(offer.obj_id));
		}

		/// <summary>On a server whose presents last no time, a cleared stage's reward present is past its limit: not listed, and a receive takes nothing.</summary>
		[Fact]
		public void APresentPastItsLimitCannotBeReceived()
		{
			string dir = DataDir + "-server";
			JsonObject catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "catalog.json"))).AsObject();
			catalog["config"]["present_days"] = -1;
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "catalog.json"), catalog.ToJsonString());
			Process server = StartServer(dir, out string url);
			try
			{
				WebHost.Target = url;
				BootToNormalMap();
				ClearFirstStage(3);
				// the clear window's reward call
				Assert.True(Send(new Connections().FetchPuzzleStageReward()));
				PresentInfo reward = PuzzlePlayLogInfo.GetInstance().RewardInfo.reward_list.Single();
				int pecos = GamePlayData.GetInstance().Player.GetPecosValue();

				Assert.Empty(CallList<PresentInfo>(cb => new Connections().PresentList_GetList(cb)));
				Assert.Empty(CallList<PresentReceive>(cb => new Connections().PresentList__Receive(reward.id, reward.kind, cb)));
				Assert.Equal(pecos, GamePlayData.GetInstance().Player.GetPecosValue());
			}
			finally
			{
				server.Kill(true);
				server.Dispose();
			}
		}

		/// <summary>The server stand-in as ServerProcess starts it, on its own data folder and that folder's catalog.</summary>
		private static Process StartServer(string dir, out string url)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(System.AppContext.BaseDirectory, "GameServer.dll"), "--port", "0", "--data", dir, "--catalog", Path.Combine(dir, "catalog.json"),
				"--bundles", Path.Combine(Resources.Folder, "Bundles"), "--quiet", "1" })
				info.ArgumentList.Add(a);
			Process server = Process.Start(info);
			url = server.StandardOutput.ReadLine().Substring("listening ".Length).TrimEnd('/');
			return server;
		}
	}
}
