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
	/// <summary>The server stand-in's answers from each user's stored state, read back through the game's own calls and data.</summary>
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

		private static UserInfo User { get { return (UserInfo)GamePlayData.GetInstance().GetApiData(ApiDataType.user_info); } }

		/// <summary>The normal map's first stage picked (as a stage list node does; the map's new stage button picks the drop
		/// event's stage while it runs), started and cleared with the stars; the finish is sent and unpacked as Connections.FinishPuzzle does (the puzzle scene is not driven here).</summary>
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
		private static List<T> CallList<T>(System.Func<CallbackReceiveList<T>, int> send)
		{
			List<T> answer = null;
			bool done = false;
			send((list, isError) => { Assert.False(isError); answer = list ?? new List<T>(); done = true; });
			Assert.True(Engine.RunUntil(() => done, 30f));
			return answer;
		}

		/// <summary>Another launch to the normal map, on the device whose data folder is given (a new device's user is first taken past the tutorial).</summary>
		private static void LaunchOn(string dataDir)
		{
			Engine.Reset();
			bool known = Directory.Exists(dataDir);
			Application.SetPersistentDataPath(dataDir);
			CryptographicProtection.CleraLocalMemoryUUId();
			if (!known)
			{
				BootToNormalMap();
				return;
			}
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().IsSceneInitialized(), 30f));
		}

		/// <summary>The gacha scene's pecos tab holds its single and its ten draw on one page; the ten draw's button and "yes" pay its price once for ten cards.</summary>
		[Fact]
		public void ATenDrawCostsItsPriceAndGivesTenCards()
		{
			BootToNormalMap();
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Gacha && !App.IsSceneChanging && GachaSceneManager.GetInstance().IsSceneInitialized(), 30f));
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue();
			Assert.True(Engine.RunUntil(() => { Click(GameObject.Find("FlowerTab")); return GameObject.Find("FlowerSelected") != null; }));
			Click(GameObject.Find("MulchButton"));
			Assert.True(Engine.RunUntil(() => Settled<GachaConfirmWindow>()));
			Assert.True(Tap(Find<GachaConfirmWindow>(), "OnYes", () => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != null));

			GashaDo[] cards = (GashaDo[])GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do);
			GashaList ten = ((List<GashaList>)GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_list)).Single(g => g.num == 10);
			Assert.Equal(10, cards.Length);
			Assert.Equal(pecos - ten.payment_num, GamePlayData.GetInstance().Player.GetPecosValue());
		}

		/// <summary>The friend list window from the map's main menu and its friend button (on its friends tab), its calls answered.</summary>
		private static FriendListWindow OpenFriends()
		{
			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "FriendButton", Settled<FriendListWindow>));
			return Find<FriendListWindow>();
		}

		private static FriendEndlessListItem[] FriendRows(FriendListWindow window) { return window.GetComponentsInChildren<FriendEndlessListItem>(); }

		private static string IdText(UserInfo user) { return string.Format(FriendInfo.ID_FORMAT, user.crypted_user_id); }

		/// <summary>
		/// Two users on one server: the second searches the first's id in the friend window and sends the request window's "yes"; the
		/// first accepts it by the row's button on the received requests tab and the request window's "yes"; then each has the other on
		/// the friends tab and in the friend ranking window that the friend window opens, and no request is left pending.
		/// </summary>
		[Fact]
		public void TwoUsersBecomeFriendsByIdAndSeeEachOtherInTheListAndTheRanking()
		{
			BootToNormalMap();
			UserInfo first = User;
			LaunchOn(DataDir + "-2");
			UserInfo second = User;
			FriendListWindow window = OpenFriends();
			Part(window, "m_SearchIdField").GetComponent<UnityEngine.UI.InputField>().text = first.crypted_user_id;
			Assert.True(Tap(window, "OnSearchFriend", Settled<FriendRequestWindow>));
			Assert.Equal(IdText(first), Part(Find<FriendRequestWindow>(), "txtID").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Tap(Find<FriendRequestWindow>(), "OnYes", Settled<OkWindow>));

			LaunchOn(DataDir);
			window = OpenFriends();
			Assert.True(Tap(window, "WaitList", () => !ApiDataManager.GetInstance().IsBusy && FriendRows(window).Length == 1));
			Assert.Equal(IdText(second), Part(FriendRows(window)[0], "txtID").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Tap(FriendRows(window)[0], "positiveBtn", Settled<FriendRequestWindow>));
			Assert.True(Tap(Find<FriendRequestWindow>(), "OnYes", Settled<OkWindow>));
			Assert.Contains(Find<OkWindow>().GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "フレンド申請を承認しました");
			System.Action<UserInfo, UserInfo> seesTheOther = (me, other) =>
			{
				window = OpenFriends();
				Assert.Equal(new[] { IdText(other) }, FriendRows(window).Select(r => Part(r, "txtID").GetComponent<UnityEngine.UI.Text>().text));
				Assert.True(Tap(window, "InApplyList", () => !ApiDataManager.GetInstance().IsBusy && Part(window, "_noContentObj") != null));
				Assert.Empty(FriendRows(window));
				Assert.True(Tap(window, "OnOpenFriendRankingWindww", () => Settled<RankingFriendListWindow>() && Find<FriendRankingEndlessListItem>() != null));
				Assert.Equal(new[] { me.user_id, other.user_id }.OrderBy(id => id),
					Find<RankingFriendListWindow>().GetComponentsInChildren<FriendRankingEndlessListItem>().Select(r => r.userID.ToString()).OrderBy(id => id));
			};
			seesTheOther(first, second);
			LaunchOn(DataDir + "-2");
			seesTheOther(second, first);
		}

		/// <summary>A shovel and a pickel bought in the shop are both listed by the main menu's purchase history button.</summary>
		[Fact]
		public void ThePurchaseHistoryListsThePurchasesMade()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "ShopButton", () => Settled<ShopMainWindow>() && Find<ItemShopView>() != null));
			foreach (string offer in new[] { "shovelButton", "pickelButton" })
			{
				Assert.True(Tap(null, offer, Settled<PurchaseConfirmWindow>));
				Assert.True(Tap(Find<PurchaseConfirmWindow>(), "OnConfirm", Settled<PurchaseResultWindow>));
				Assert.True(Tap(Find<PurchaseResultWindow>(), "OnClose", () => Find<PurchaseResultWindow>() == null));
			}
			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "PurchaseHistoryButton", Settled<PurchaseHistoryWindow>));
			// each row names its item (the shop's shovel offer is item 10001, the rod; its pickel 10002, the shovel)
			foreach (string row in new[] { "マジカルロッド ×1", "マジカルシャベル ×1" })
				Assert.Single(Find<PurchaseHistoryWindow>().GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text.EndsWith(row));
		}

		/// <summary>The IP and infinity events' buttons are shown on the map; the villains event's shows once a cleared stage meets its
		/// villain, whose popup opens back on the map. Its challenge shows the event's help by itself the first time; after that, the
		/// map's villains help button opens it.</summary>
		[Fact]
		public void TheVillainsInfinityAndIPEventsAppearOnTheMap()
		{
			BootToNormalMap();
			Assert.NotNull(GameObject.Find("IPPlayButton"));
			Assert.NotNull(GameObject.Find("InfinityPlayButton"));
			Assert.Null(GameObject.Find("VillainsPlayButton"));

			GameJobsTests.ClearTheNewStage();
			Assert.True(Engine.RunUntil(() => Find<VillainsEncountWindow>() != null, 10f));
			Assert.NotNull(GameObject.Find("VillainsPlayButton"));

			Assert.True(Tap(Find<VillainsEncountWindow>(), "OnPositive", Settled<WebViewWindow>));
			Assert.True(Tap(Find<WebViewWindow>(), "OnClose", Settled<VillainsPrepareWindow>));
			Assert.True(Tap(Find<VillainsPrepareWindow>(), "m_NegativeButton", () => !PopupWindowManager.GetInstance().IsExistAnyWindow()));
			string help = UrlHelper.DefaultBindWithId(UrlMasterData.Data.event_help, EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Villains).id);
			Assert.True(Tap(null, "VillainsHelpButton", () => Settled<WebViewWindow>() && Find<WebViewWindow>().Url == help));
		}

		/// <summary>A villain met after a stage clear is kept on the device: the next launch's map still shows its button.</summary>
		[Fact]
		public void AVillainMetBeforeARelaunchIsStillOnTheMap()
		{
			BootToNormalMap();
			ClearFirstStage(1);
			Assert.NotNull(VillainsEncounter.GetEncountVillains());
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.NotNull(GameObject.Find("VillainsPlayButton"));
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

		/// <summary>450 points reach the 100 and 300 point rewards: the clear's reward call presents both once; the pin badge received by the present box's "receive all" is kept.</summary>
		[Fact]
		public void TheEventRewardsReachedArePresentedOnceAndTheirPinBadgeIsKept()
		{
			BootToNormalMap();
			int id = ClearPointStage(3);
			Assert.True(Send(new Connections().ReceiveEventReward(id)));
			Assert.Equal(new[] { 100, 300 }, PuzzlePlayLogInfo.GetInstance().EventRewardInfo.single_point);
			Assert.True(Send(new Connections().ReceiveEventReward(id)));
			Assert.Empty(PuzzlePlayLogInfo.GetInstance().EventRewardInfo.single);

			Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
			Assert.True(Tap(Find<PresentListWindow>(), "btnGetAllPresent", Settled<PresentGetWindow>));
			Assert.Contains(Find<PresentGetWindow>().GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text.Contains("ペコスを100個受け取りました"));
			Assert.Equal(1, ((List<UserPinbatch>)GamePlayData.GetInstance().GetApiData(ApiDataType.pinbatch)).Single().id);
		}

		/// <summary>
		/// The map's first load registers the point event's exchange shop and fetches its offer; after two clears the point event's window
		/// opens the shop, whose 200 point offer is paid by its button and the confirmation (whose close button pays nothing) from the event's points (the ranking's total
		/// stays); with too few left its button is hidden, and the server refuses the exchange.
		/// </summary>
		[Fact]
		public void TheExchangeShopSpendsEventPointsAndRefusesWhenTooFewAreLeft()
		{
			BootToNormalMap();
			int shop = ActiveEventInfo.GetActiveEventInfo(EventInfo.Type.Point).GetShopId();
			ShopItemData offer = ((ShopData)GamePlayData.GetInstance().GetApiData(ApiDataType.item_shop_data)).FetchEventShopItems(shop).Single();
			int id = ClearPointStage(2);
			BackToTheMap();
			int rods = GamePlayData.GetInstance().GetUserItemNum(offer.obj_id);
			Assert.True(Tap(null, "PointPlayButton", Settled<PointEventTop>));
			// the story of 100 points reached plays first, tapped through
			Assert.True(Engine.RunUntil(() =>
			{
				AdvTextViewer viewer = AdvManager.IsExist ? AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>() : null;
				if (viewer != null && viewer.IsWaitingTouch) Click(viewer.transform.Find("TouchArea").gameObject);
				return Part(Find<PointEventTop>(), "OnExchangeShop").GetComponent<ExclusionButton>().IsActive;
			}, 30f));
			Assert.True(Tap(Find<PointEventTop>(), "OnExchangeShop", () => Settled<PointExchangeShopWindow>() && Find<PointExchangeItem>() != null));
			PointExchangeShopWindow window = Find<PointExchangeShopWindow>();
			Assert.Equal("300", Part(window, "_CurrentPoint").GetComponent<UnityEngine.UI.Text>().text);
			// the confirm's close button exchanges nothing
			Assert.True(Tap(Find<PointExchangeItem>(), "_BtnExchange", Settled<PointItemExchangeConfirmWindow>));
			Assert.True(Tap(Find<PointItemExchangeConfirmWindow>(), "OnClieckdCloseAndDestroy", () => Find<PointItemExchangeConfirmWindow>() == null && Settled<PointExchangeShopWindow>()));
			Assert.Equal("300", Part(window, "_CurrentPoint").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(rods, GamePlayData.GetInstance().GetUserItemNum(offer.obj_id));
			Assert.True(Tap(Find<PointExchangeItem>(), "_BtnExchange", Settled<PointItemExchangeConfirmWindow>));
			Assert.True(Tap(Find<PointItemExchangeConfirmWindow>(), "OnConfirm", () => Find<OkWindow>() != null));
			Assert.Equal("100", Part(window, "_CurrentPoint").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(300, EventInfoManager.GetInstance().GetEventPoint(id).total_point);
			Assert.Equal(rods + 1, GamePlayData.GetInstance().GetUserItemNum(offer.obj_id));
			Assert.Null(Part(Find<PointExchangeItem>(), "_BtnExchange"));

			int packet = new Connections().PaymentPointItem(offer, id);
			Assert.True(Engine.RunUntil(() => Find<HttpRetryWindow>() != null));
			Assert.True(Tap(Find<HttpRetryWindow>(), "m_OkButton", () => Find<HttpRetryWindow>() == null));
			Assert.False(Send(packet));
			Assert.Equal(rods + 1, GamePlayData.GetInstance().GetUserItemNum(offer.obj_id));
		}

		/// <summary>On a server whose presents last no time, a cleared stage's reward present is past its limit: the present button's
		/// box shows no row for it, and a receive takes nothing.</summary>
		[Fact]
		public void APresentPastItsLimitCannotBeReceived()
		{
			string dir = DataDir + "-server";
			Process server = StartServer(dir, catalog => catalog["config"]["present_days"] = -1, out string url);
			try
			{
				WebHost.Target = url;
				BootToNormalMap();
				ClearFirstStage(3);
				// the clear window's reward call
				Assert.True(Send(new Connections().FetchPuzzleStageReward()));
				PresentInfo reward = PuzzlePlayLogInfo.GetInstance().RewardInfo.reward_list.Single();
				int pecos = GamePlayData.GetInstance().Player.GetPecosValue();

				Click(GameObject.Find("PresentButton"));
				// the received list's button takes taps once both lists are in
				Assert.True(Engine.RunUntil(() => Settled<PresentListWindow>() && Part(Find<PresentListWindow>(), "btnHistoryList").GetComponent<ExclusionButton>().IsTouchActive, 30f));
				Assert.Empty(Find<PresentListWindow>().GetComponentsInChildren<PresentEndlessItem>());
				Assert.NotNull(Part(Find<PresentListWindow>(), "NotReceivedText"));
				Assert.Empty(CallList<PresentReceive>(cb => new Connections().PresentList__Receive(reward.id, reward.kind, cb)));
				Assert.Equal(pecos, GamePlayData.GetInstance().Player.GetPecosValue());
			}
			finally
			{
				server.Kill(true);
				server.Dispose();
			}
		}

		/// <summary>
		/// The map's banner shows the news' image, kept in the image cache; its tap opens the shop on the card tab that it names, whose medal
		/// offer for the user's card is exchanged by its button and "yes": the medals are paid and the card is in the present box. The result's
		/// OK closes it, and the offer tapped again, its medals now too few, is refused.
		/// </summary>
		[Fact]
		public void TheBannerShowsItsImageAndOpensTheMedalExchangeWhereACardIsExchanged()
		{
			BootToNormalMap();
			MapBannerNode banner = null;
			Assert.True(Engine.RunUntil(() => (banner = Find<MapBannerViewer>().GetComponentInChildren<MapBannerNode>()) != null && banner.GetComponent<UnityEngine.UI.Image>().enabled, 30f));
			Assert.Equal(600, banner.GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
			Assert.True(File.Exists(Path.Combine(DataDir, ImageDownloader.ImageLocalCache.IMAGE_DOWN_LOADER_FOLDER_NAME, "banner", "banner_1.png")));
			int medals = GamePlayData.GetInstance().GetUserItemNum((int)MedalItem.Exchange), presents = (int)GamePlayData.GetInstance().GetApiData(ApiDataType.present_count);

			Click(banner.gameObject);
			Assert.True(Engine.RunUntil(() => Settled<ShopMainWindow>() && Find<CardShopNode>() != null, 30f));
			CardShopNode offer = Assert.Single(Find<ShopMainWindow>().GetComponentsInChildren<CardShopNode>());
			Assert.Equal(GamePlayData.GetInstance().Player.GetMainCardId(), offer.CardId);
			Assert.True(Tap(offer, "m_ExchangeButton", Settled<CardPurchaseWindow>));
			Assert.True(Tap(Find<CardPurchaseWindow>(), "OnClickYes", () => Settled<OkWindow>() && (int)GamePlayData.GetInstance().GetApiData(ApiDataType.present_count) == presents + 1));
			Assert.Equal(medals - 10, GamePlayData.GetInstance().GetUserItemNum((int)MedalItem.Exchange));
			Assert.True(Tap(Find<OkWindow>(), "OnOk", () => Find<OkWindow>() == null && Settled<ShopMainWindow>()));
			Assert.True(Tap(offer, "m_ExchangeButton", Settled<OkWindow>));
			Assert.Equal("メダルが不足しています。", Part(Find<OkWindow>(), "Body").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Null(Find<CardPurchaseWindow>());
			Assert.True(Thrown.Count == 0, string.Join("\n", Thrown));
		}

		/// <summary>
		/// A Twitter link, as the sign-in's success registers it (the sign-in stand-in never succeeds), shows on the header's option window's Twitter button (its linked image):
		/// its Twitter button opens the link's removal page, whose "remove" takes the link off; the button then offers the link again.
		/// </summary>
		[Fact]
		public void ALinkShowsInTheOptionWindowUntilItIsRemoved()
		{
			BootToNormalMap();
			Assert.True(Send(new Connections().RegisterSNS((int)AppDefine.SNSType.Twitter, "token", "secret", null, "777", "name")));
			Assert.True(Tap(null, "OptionButton", () => Settled<OptionWindow>() && Find<OptionWindow>().IsPrepared));
			Assert.True(Part(Find<OptionWindow>(), "m_TwitterButton").transform.Find("_subImages0").gameObject.activeSelf);
			Assert.True(Tap(Find<OptionWindow>(), "m_TwitterButton", Settled<ConfirmWebViewWindow>));
			Assert.Equal(UrlHelper.DefaultBind(UrlMasterData.Data.link_remove), Find<ConfirmWebViewWindow>().Url);
			Assert.True(Tap(Find<ConfirmWebViewWindow>(), "OnClickPositive", () => Find<ConfirmWebViewWindow>() == null && !ApiDataManager.GetInstance().IsBusy));
			Assert.False(Part(Find<OptionWindow>(), "m_TwitterButton").transform.Find("_subImages0").gameObject.activeSelf);
			Assert.True(Tap(Find<OptionWindow>(), "m_TwitterButton", Settled<ConfirmWebViewWindow>));
			Assert.Equal(UrlHelper.DefaultBind(UrlMasterData.Data.link_twitter), Find<ConfirmWebViewWindow>().Url);
		}

		/// <summary>The server stand-in as ServerProcess starts it, on its own data folder and that folder's catalog: the shipped catalog as edit changes it.</summary>
		internal static Process StartServer(string dir, System.Action<JsonObject> edit, out string url)
		{
			JsonObject catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "catalog.json"))).AsObject();
			edit(catalog);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "catalog.json"), catalog.ToJsonString());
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
