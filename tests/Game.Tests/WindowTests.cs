using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The popup windows, each opened as its opener opens it and used by taps on the parts its prefab holds.</summary>
	[Collection("GameServer")]
	public class WindowTests : GameTest
	{
		public WindowTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			Connections.ClearPuzzleConnectStatus();
			// a cleared stage meets the villains event's villain: a flag of one launch
			VillainsEncounter.IsVillainsEncounting = false;
			base.Dispose();
			try { System.IO.Directory.Delete(DataDir + "-2", true); } catch (System.IO.IOException) { }
		}

		private static string TextOf(Component root, string name) { return Part(root, name).GetComponent<Text>().text; }

		private static UserInfo User { get { return (UserInfo)GamePlayData.GetInstance().apiData[ApiDataType.user_info]; } }

		/// <summary>Normal stage 1 cleared with one star, as the puzzle's finish sends it.</summary>
		private static void ClearStageOne()
		{
			MapManager.GetInstance().OnOpenStageDetail(1, false, false, null);
			Assert.True(Send(new Connections().StartPuzzle()));
			PuzzleStageSelectInfo stage = PuzzleStageSelectInfo.GetInstance();
			PuzzlePlayLogInfo.GetInstance().PrepareLogging(stage.SelectEventType, stage.SelectEventId, stage.SelectStageId);
			PuzzlePlayLogInfo.GetInstance().SetStarNum(1);
			PuzzlePlayLogInfo.GetInstance().SetPlayStatus(AppDefine.StagePlayStatus.Cleared);
			Assert.True(Send(ApiDataManager.GetInstance().FetchApi(new System.Collections.IDictionary[] { PuzzleFinishRequestParam.CreateRequestParam() }, (req, packet) =>
			{
				if (req == HTTP_REQUEST_EVENT.COMPLETE) ApiDataManager.GetInstance().ResponseUnpack(AppDefine.ApiDefine.puzzle_finish, packet);
			}, AppDefine.ApiDefine.puzzle_finish)));
		}

		/// <summary>The present button's box lists the stage clear's reward present; its row's button receives it: its pecos are
		/// added and the received present's window opens.</summary>
		[Fact]
		public void ThePresentBoxListsAPresentAndReceivingItAddsItsReward()
		{
			BootToNormalMap();
			ClearStageOne();
			// the clear window's reward call: the stage's clear reward (60 pecos), sent to the present box
			Assert.True(Send(new Connections().FetchPuzzleStageReward()));
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue();
			Assert.True(Tap(null, "PresentButton", () => Settled<PresentListWindow>() && Find<PresentEndlessItem>() != null));
			PresentEndlessItem row = Find<PresentEndlessItem>();
			Assert.Equal("Stage reward", TextOf(row, "txtName"));
			Assert.Equal("x60", TextOf(row, "txtCount"));
			Assert.Equal("報酬", TextOf(row, "userName"));
			Assert.True(Tap(row, "btnGet", () => Find<PresentGetWindow>() != null));
			Assert.Contains(Find<PresentGetWindow>().GetComponentsInChildren<Text>(), t => t.text == "ペコスを60個受け取りました");
			Assert.Equal(pecos + 60, GamePlayData.GetInstance().Player.GetPecosValue());
		}

		/// <summary>The information button's window lists the server's news; its maintenance tab has none and says so.</summary>
		[Fact]
		public void TheInformationWindowListsTheNewsAndItsTabsSwitch()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "InformationButton", Settled<InformationWindow>));
			InformationWindow window = Find<InformationWindow>();
			Assert.Equal(new[] { "Events" }, Array.ConvertAll(window.GetComponentsInChildren<InformationNode>(), n => TextOf(n, "_title")));
			Assert.True(Tap(window, "_TabScript2", () => window.GetComponentsInChildren<InformationNode>().Length == 0));
			Assert.NotNull(Part(window, "_noContentObj"));
		}

		/// <summary>The sound button's window (one settings panel) opens with the volumes as they were; a step up of the BGM volume
		/// (a tenth) is heard at once, the SE slider set to 0.3 keeps 0.3, and both are kept after a relaunch.</summary>
		[Fact]
		public void TheSoundSettingsChangeTheBgmVolumeAndKeepItAfterARelaunch()
		{
			BootToNormalMap();
			float volume = SoundManager.GetInstance().GetBgmVolume(), se = SoundManager.GetInstance().GetSeVolume();
			Assert.True(Tap(null, "SoundButton", Settled<SoundSettingWindow>));
			SoundSettingWindow window = Find<SoundSettingWindow>();
			Assert.Single(window.GetComponentsInChildren<SoundSetting>());
			Assert.Equal(volume, SoundManager.GetInstance().GetBgmVolume());
			Assert.Equal(se, SoundManager.GetInstance().GetSeVolume());
			Assert.True(Tap(window, "BGMUp", () => SoundManager.GetInstance().GetBgmVolume() > volume));
			float changed = SoundManager.GetInstance().GetBgmVolume();
			Assert.Equal(volume + 0.1f, changed, 3);
			Part(window, "m_SeSlider").GetComponent<Slider>().value = 0.3f;
			Assert.Equal(0.3f, SoundManager.GetInstance().GetSeVolume(), 3);
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.Equal(changed, SoundManager.GetInstance().GetBgmVolume());
			Assert.Equal(0.3f, SoundManager.GetInstance().GetSeVolume(), 3);
		}

		/// <summary>The option button's window: its privacy button opens the policy's page.</summary>
		[Fact]
		public void TheOptionWindowsButtonsOpenTheirWindows()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "OptionButton", Settled<OptionWindow>));
			Assert.True(Tap(Find<OptionWindow>(), "OnPrivacy", () => Find<WebViewWindow>() != null));
			Assert.Equal(SystemTextManager.GetText(SystemTextManager.Keywords.privacy_policy), TextOf(Find<WebViewWindow>(), "Title"));
		}

		/// <summary>The option window's link buttons go through their confirm page: the ID link's "next" opens the ID's page; the
		/// Facebook "log in" starts the sign-in, which the stand-in refuses, and the failure is shown.</summary>
		[Fact]
		public void TheOptionWindowsLinkButtonsReachTheirActionsThroughTheConfirmPage()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "OptionButton", Settled<OptionWindow>));
			Assert.True(Tap(Find<OptionWindow>(), "m_BNIDButton", Settled<ConfirmWebViewWindow>));
			Assert.True(Tap(Find<ConfirmWebViewWindow>(), "OnClickPositive", () => Find<ConfirmWebViewWindow>() == null
				&& Array.Exists(UnityEngine.Object.FindObjectsOfType<WebViewWindow>(), w => w.Url == UrlHelper.DefaultBind(UrlMasterData.Data.bnid))));

			Assert.True(Tap(null, "OptionButton", Settled<OptionWindow>));
			Assert.True(Tap(Find<OptionWindow>(), "m_FacebookButton", Settled<ConfirmWebViewWindow>));
			string failed = SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed);
			Assert.True(Tap(Find<ConfirmWebViewWindow>(), "OnClickPositive", () => Array.Exists(UnityEngine.Object.FindObjectsOfType<OkWindow>(), w => TextOf(w, "Title") == failed)));
		}

		/// <summary>The name change window (the profile's name button): an emptied name comes back as it was and is not sent; a new
		/// name is saved.</summary>
		[Fact]
		public void TheNameChangeWindowSavesANewNameAndRefusesAnEmptyOne()
		{
			BootToNormalMap();
			string name = User.user_name;
			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "OnOpenProfile", Settled<ProfileWindow>));
			Assert.True(Tap(Find<ProfileWindow>(), "m_NameEditButton", Settled<NameChangeWindow>));
			NameChangeWindow window = Find<NameChangeWindow>();
			InputField field = Part(window, "m_NameInputField").GetComponent<InputField>();
			field.text = "";
			Assert.Equal(name, field.text);
			field.text = "Alice";
			Assert.True(Tap(window, "OnChangeName", () => Find<NameChangeWindow>() == null));
			Assert.Equal("Alice", User.user_name);
		}

		/// <summary>The main menu's profile button opens the user's own profile with its figures; its friend button's list shows the
		/// friend (a second user on the server, whose request was accepted), and its tabs switch.</summary>
		[Fact]
		public void TheProfileAndFriendListWindowsOpenWithTheirRows()
		{
			BootToNormalMap();
			UserInfo me = User;
			// a second user on the same server asks the first for friendship, which the first accepts
			Relaunch();
			Application.SetPersistentDataPath(DataDir + "-2");
			Assert.True(Boot());
			UserInfo friend = User;
			Assert.True(Send(new Connections().FriendList_Request(int.Parse(me.user_id), (ok, error) => { })));
			Relaunch();
			Application.SetPersistentDataPath(DataDir);
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized()));
			Assert.True(Send(new Connections().FriendList_Request_Auth(int.Parse(friend.user_id), true, (ok, error) => { })));

			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "OnOpenProfile", Settled<ProfileWindow>));
			ProfileWindow profile = Find<ProfileWindow>();
			Assert.Equal(me.user_name, TextOf(profile, "m_MyUserName"));
			Assert.Equal("1", TextOf(profile, "m_CardCollection"));

			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "FriendButton", () => Settled<FriendListWindow>() && Find<FriendEndlessListItem>() != null));
			FriendListWindow friends = Find<FriendListWindow>();
			Assert.Equal(string.Format(FriendInfo.ID_FORMAT, friend.crypted_user_id), TextOf(Find<FriendEndlessListItem>(), "txtID"));
			Assert.True(Tap(friends, "SNSList", () => Part(friends, "SNSListActive") != null && Part(friends, "AllFriendsListActive") == null));
		}

		/// <summary>The stage list button's window lists the world's cleared stages.</summary>
		[Fact]
		public void TheStageSelectWindowListsTheWorldsStages()
		{
			BootToNormalMap();
			// the button is pressable only once the map is built with a cleared stage
			Assert.False(GameObject.Find("StageSelectListButton").GetComponent<StageSelectListButton>().IsTouchActive);
			GameJobsTests.ClearTheNewStage();
			Assert.True(Tap(null, "StageSelectListButton", () => Settled<StageSelectWindow>() && Find<StageSelectEndlessListItem>() != null));
			StageSelectEndlessListItem[] rows = Find<StageSelectWindow>().GetComponentsInChildren<StageSelectEndlessListItem>();
			Assert.Equal(new[] { "0001" }, Array.ConvertAll(rows, r => TextOf(r, "m_StageText")));
		}

		/// <summary>The login bonus window on the day's first log-in shows the day's gift, and its button closes it; the second log-in shows none.</summary>
		[Fact]
		public void TheLoginBonusWindowShowsTheDaysGiftAndClosesByItsButton()
		{
			// a new user past the tutorial: the startup map sends them on to the normal map, which shows what the log-in got
			Assert.True(Boot());
			Assert.True(Send(new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP)));
			App.ChangeScene(AppSystemManager.SceneId.StartupMap);
			Assert.True(Engine.RunUntil(Settled<LoginBonusWindow>, 60f));
			LoginBonusWindow window = Find<LoginBonusWindow>();
			Assert.Equal("100", TextOf(window, "count"));
			Assert.True(Tap(window, "OnClick_Close", () => Find<LoginBonusWindow>() == null));

			// the same day's second log-in: the map has shown what it got (nothing)
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized() && GamePlayData.GetInstance().GetApiData(ApiDataType.login_bonus) == null));
			Assert.Null(Find<LoginBonusWindow>());
		}

		/// <summary>The drop event's reward button opens the event's reward list with the server's rewards: all players' (10 drops)
		/// and, on the other tab, the player's own (5 drops).</summary>
		[Fact]
		public void TheDropEventsRewardButtonListsItsRewards()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "DropRewardButton", () => Settled<EventRewardWindow>() && Find<EventRewardEndlessListItem>() != null));
			Assert.Equal("10", TextOf(Find<EventRewardEndlessListItem>(), "m_NeedNum"));
			Assert.True(Tap(Find<EventRewardWindow>(), "Tab1", () => TextOf(Find<EventRewardEndlessListItem>(), "m_NeedNum") == "5"));
		}

		/// <summary>The drop event's button shows the event's help first; closed, the event's window opens with its dates, its detail and
		/// its reward board.</summary>
		[Fact]
		public void TheDropEventsWindowOpensWithItsDatesDetailAndBoard()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "DropPlayButton", Settled<WebViewWindow>));
			Assert.True(Tap(Find<WebViewWindow>(), "OnClose", Settled<DropEventPrepareWindow>));
			DropEventPrepareWindow window = Find<DropEventPrepareWindow>();
			Assert.Equal(EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop).GetActiveDateText(), TextOf(window, "m_DateText"));
			Assert.NotEmpty(TextOf(window, "m_DetailText"));
			// its board's info: the user's drops and rank (none yet)
			DropInfoBoard board = window.GetComponentInChildren<DropEventBoard>().GetComponentInChildren<DropInfoBoard>();
			Assert.Equal("0", TextOf(board, "m_NumberText"));
			Assert.Equal("0", TextOf(board, "m_RankText"));
		}

		/// <summary>The drop ranking's sort window: each toggle, closed by its button, shows its view; the ranking closes by its close button.</summary>
		[Fact]
		public void EachRankingSortToggleShowsItsView()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "DropRankingButton", Settled<EventRankingWindow>));
			EventRankingWindow ranking = Find<EventRankingWindow>();
			for (int view = 1; view < (int)EventRankingWindow.ViewType.Max; view++)
			{
				Assert.True(Tap(ranking, "OnOpenSortingWindow", Settled<EventRankingSortingWindow>));
				EventRankingSortingWindow sorting = Find<EventRankingSortingWindow>();
				Assert.True(Tap(sorting, "m_Toggles" + view, () => Part(sorting, "m_Toggles" + view).GetComponent<Toggle>().isOn));
				Assert.True(Tap(sorting, "OnSortingClose", () => Find<EventRankingSortingWindow>() == null && Settled<EventRankingWindow>()));
				string title = ranking.SortingTitle[view];
				Assert.True(Engine.RunUntil(() => TextOf(ranking, "m_SortingText") == title, 10f));
			}
			Assert.True(Tap(ranking, "OnClieckdCloseAndDestroy", () => Find<EventRankingWindow>() == null));
		}

		/// <summary>The point event's button opens its top, whose reward button opens the point incentive window with its rewards; each
		/// closes by its close button.</summary>
		[Fact]
		public void ThePointEventsIncentiveWindowOpens()
		{
			BootToNormalMap();
			Assert.True(TapUntil(() => GameObject.Find("PointPlayButton")?.transform, () => Settled<PointEventTop>()));
			Assert.True(Tap(Find<PointEventTop>(), "_InsentiveViewBtn", Settled<PointInsentiveWindow>));
			// a row for each of the user's rewards (the catalog's three)
			Assert.True(Engine.RunUntil(() => Find<PointInsentiveWindow>().GetComponentsInChildren<NextInsentiveObjectGain>().Length == 3, 10f));
			// each closes by its close button
			Assert.True(Tap(Find<PointInsentiveWindow>(), "OnClieckdCloseAndDestroy", () => Find<PointInsentiveWindow>() == null && Settled<PointEventTop>()));
			Assert.True(Tap(Find<PointEventTop>(), "OnClieckdCloseAndDestroy", () => Find<PointEventTop>() == null));
			Assert.True(Thrown.Count == 0, string.Join("\n", Thrown));
		}

		/// <summary>The stage detail's main card, once loaded, opens the card's detail with its stock.</summary>
		[Fact]
		public void TheStageDetailsMainCardOpensItsDetail()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "NewStagePlayButton", Settled<StageDetailWindow>));
			Assert.True(TapUntil(() => Part(Find<StageDetailWindow>(), "OnMainCardDetail")?.transform, Settled<CardDetailWindow>));
			int main = GamePlayData.GetInstance().Player.GetMainCardId();
			Assert.Equal(UserCardData.GetUserCardData(main).Stock + "枚", TextOf(Find<CardDetailWindow>(), "m_Stock"));
		}

		/// <summary>Stage 1 played to its clear: the new stage button's stage 2 (a break stage) shows no score target; its back, then the stage
		/// list's row of stage 1 opens stage 1's detail (the pooled one), which shows its target, a score stage's mission board alone and
		/// one friends' high score view; its back, then stage 2's detail again (a drop stage's) leaves the point board out.</summary>
		[Fact]
		public void StageOnesDetailShowsItsTargetAfterTheBreakStagesDetail()
		{
			BootToNormalMap();
			GameJobsTests.ClearTheNewStage();
			// the villain met greets the user back on the map: "not now" closes it
			Assert.True(Engine.RunUntil(Settled<VillainsEncountWindow>, 20f));
			Assert.True(Tap(Find<VillainsEncountWindow>(), "OnNegative", () => Find<VillainsEncountWindow>() == null));
			Assert.True(Tap(null, "NewStagePlayButton", () => Settled<StageDetailWindow>() && Find<StageDetailWindow>().GetComponentInChildren<BreakMissionBoard>() != null));
			Assert.Null(Part(Find<StageDetailWindow>(), "m_TargetScoreText"));
			Assert.True(Tap(Find<StageDetailWindow>(), "OnBackStageSelect", () => Find<StageDetailWindow>() == null && Settled<MapManager>()));
			GameJobsTests.OpenStageOneFromTheList();
			// its target, in its area active in the hierarchy (Part finds only what is)
			Assert.True(Engine.RunUntil(() => Part(Find<StageDetailWindow>(), "m_TargetScoreText")?.GetComponent<Text>().text == "1000", 10f));
			Assert.True(Engine.RunUntil(() => Find<StageDetailWindow>().GetComponentsInChildren<MissionBoard>() is MissionBoard[] boards && boards.Length == 1 && boards[0] is ScoreMissionBoard, 10f));
			// its init's later steps done (its card's after half a second): the friends' view of this init alone
			Engine.Run(60);
			Assert.Single(Find<StageDetailWindow>().GetComponentsInChildren<FriendHighScoreView>());
			// its back, then the new stage button's stage 2 again (the drop event's): the point stage's board, out since the back, stays out
			PointEventBoard point = Find<PointEventBoard>();
			Assert.True(Tap(Find<StageDetailWindow>(), "OnBackStageSelect", () => Find<StageDetailWindow>() == null && Settled<MapManager>()));
			Assert.True(Tap(null, "NewStagePlayButton", () => Settled<StageDetailWindow>() && Find<StageDetailWindow>().GetComponentInChildren<BreakMissionBoard>() != null));
			Engine.Run(120);
			Assert.True(Part(point, "m_Transform").GetComponent<RectTransform>().anchoredPosition.x > 0);
		}

		/// <summary>The shop's item tab shows its offers' counts and prices; its gem tab lists its packs; a pack tapped by a user with no birthday asks for it (an impossible date is refused),
		/// a minor confirms, and the store's purchase ends unpaid: no gem is added.</summary>
		[Fact]
		public void TheGemShopShowsItsPacksAndAPurchaseEndsUnpaid()
		{
			BootToNormalMap();
			int gems = GamePlayData.GetInstance().Player.GetTotalGemValue();
			Assert.True(Tap(null, "ShopButton", Settled<ShopMainWindow>));
			// the item tab: each offer's count and price (catalog: a shovel and a pickel for 5 gems, 5 hearts for 10)
			ItemShopView items = Find<ItemShopView>();
			Assert.Equal(new[] { "×1", "×1", "×5" }, Array.ConvertAll(new[] { "shovelNumber", "pickelNumber", "heartNumber" }, n => TextOf(items, n)));
			Assert.Equal(new[] { 5, 5, 10 }, Array.ConvertAll(new[] { "shovelValue", "pickelValue", "heartValue" }, n => Part(items, n).GetComponent<NumberViewer>().CurrentNum));
			Assert.True(Tap(Find<ShopMainWindow>(), "m_TabButtons1", () => Settled<ShopMainWindow>() && Find<GemSelectEndlessListItem>() != null));
			GemSelectEndlessListItem[] packs = Find<ShopMainWindow>().GetComponentsInChildren<GemSelectEndlessListItem>();
			Assert.Equal(((List<ShopGemData>)GamePlayData.GetInstance().GetApiData(ApiDataType.gem_shop_data)).Count, packs.Length);
			Assert.True(Tap(packs[0], "m_Button", () => Settled<BirthdayInputWindow>()));
			BirthdayInputWindow input = Find<BirthdayInputWindow>();
			Part(input, "m_YearField").GetComponent<InputField>().text = (DateTime.Now.Year - 17).ToString();
			Part(input, "m_MonthField").GetComponent<InputField>().text = "2";
			Part(input, "m_DayField").GetComponent<InputField>().text = "30";
			Assert.True(Tap(input, "OnDecide", () => Part(input, "m_ErrorText") != null));
			Part(input, "m_DayField").GetComponent<InputField>().text = "1";
			Assert.True(Tap(input, "OnDecide", () => Settled<BirthdayConfirmWindow>()));
			Assert.True(Tap(Find<BirthdayConfirmWindow>(), "OnYes", () => Settled<MinorConfirmWindow>()));
			Assert.Equal(2, User.age_type);
			Assert.True(Tap(Find<MinorConfirmWindow>(), "OnClickOk", () => Settled<PurchaseConfirmWindow>()));
			Assert.True(Tap(Find<PurchaseConfirmWindow>(), "OnConfirm", () => Find<OkWindow>() != null));
			Assert.Contains("state:" + AltaviaBillingManager.CODE_NOT_PURCHASED, Part(Find<OkWindow>(), "Body").GetComponent<Text>().text);
			Engine.Run(30);
			Assert.DoesNotContain(Sent, s => s.Contains("payment_google"));
			Assert.Equal(gems, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>The mission button's list: its weekly tab shows the log-in mission done, and its "receive all" takes the reward.</summary>
		[Fact]
		public void TheMissionWindowsTabsAndReceiveAllWork()
		{
			BootToNormalMap();
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue();
			Assert.True(Tap(null, "MissionButton", Settled<MissionListWindow>));
			MissionListWindow window = Find<MissionListWindow>();
			Assert.True(Tap(window, "Weekly", () => Part(window, "WeeklyActive") != null && Part(window, "DailyActive") == null));
			Assert.True(Tap(window, "GetAll", () => GamePlayData.GetInstance().Player.GetPecosValue() == pecos + 100));
		}

		/// <summary>The mission list's switch to the solved missions loads the list again, each mission once.</summary>
		[Fact]
		public void TheMissionWindowsSolvedSwitchListsEachMissionOnce()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "MissionButton", Settled<MissionListWindow>));
			MissionListWindow window = Find<MissionListWindow>();
			MissionEndlessList list = window.GetComponentInChildren<MissionEndlessList>(true);
			Assert.True(Engine.RunUntil(() => list.enabled && list.Datas.Count > 0));
			int rows = list.Datas.Count;
			Assert.True(Tap(window, "UnsolvedAndResolved", () => list.enabled && !ApiDataManager.GetInstance().IsBusy));
			Assert.Equal(rows, list.Datas.Count);
		}

		/// <summary>The main menu's support window: its help, inquiry and terms buttons each open their page, whose close comes back to the
		/// support window; its cache clear button (ExclusionButtonCacheClear.OnCacheClear) shows the full clear's result with no title, and
		/// its OK closes it.</summary>
		[Fact]
		public void TheSupportWindowsPagesOpenAndItsFullCacheClearShowsItsResult()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Func<bool> support = () => PopupWindowManager.GetInstance().CurrentWindow?.name == "SupportWindow" && !PopupWindowManager.GetInstance().IsAnimationAnyWindow();
			Assert.True(Tap(Find<MainMenuWindow>(), "SupportButton", support));
			foreach ((string button, SystemTextManager.Keywords title) in new[] { ("SupportHelpButton", SystemTextManager.Keywords.help),
				("InquiryButton", SystemTextManager.Keywords.inquirty), ("TermsButton", SystemTextManager.Keywords.terms) })
			{
				Assert.True(Tap(null, button, Settled<WebViewWindow>));
				Assert.Equal(SystemTextManager.GetText(title), TextOf(Find<WebViewWindow>(), "Title"));
				Assert.True(Tap(Find<WebViewWindow>(), "OnClose", () => Find<WebViewWindow>() == null && support()));
			}
			Assert.True(Tap(null, "CacheClearButton", Settled<OkWindow>));
			OkWindow window = Find<OkWindow>();
			Assert.Equal("PopupNonTitleWindow", window.name);
			Assert.Equal("キャッシュを削除しました", Part(window, "Body").GetComponent<Text>().text);
			Assert.True(Tap(window, "OnOk", () => Find<OkWindow>() == null));
		}

		/// <summary>With the server stopped, a tap's call shows the retry popup; the back key answers it (as its OK: a retry), and with the
		/// server restarted on its port and state, the call goes through: the mission button's list opens.</summary>
		[Fact]
		public void TheBackKeyAnswersTheRetryPopup()
		{
			string dir = DataDir + "-server", bundles = System.IO.Path.Combine(Resources.Folder, "Bundles");
			Start.ServerProcess server = new Start.ServerProcess(dir, bundles);
			try
			{
				UnityEngine.Networking.WebHost.Target = server.Url;
				BootToNormalMap();
				server.Dispose();
				Assert.True(Tap(null, "MissionButton", () => Find<HttpRetryWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
				Input.SetKey(KeyCode.Escape, true);
				Engine.Frame();
				Input.SetKey(KeyCode.Escape, false);
				server = new Start.ServerProcess(dir, bundles, new Uri(server.Url).Port);
				Assert.True(Engine.RunUntil(() => Find<HttpRetryWindow>() == null && !ApiDataManager.GetInstance().IsBusy, 30f));
				Assert.True(Tap(null, "MissionButton", Settled<MissionListWindow>));
			}
			finally
			{
				server.Dispose();
				try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { }
			}
		}

		/// <summary>A new user with no friend (another user is on the server): stage 1 played by taps to its clear meets the villain; the
		/// villains button's prepare window lists support members, one is chosen, and the villain stage starts with it in the party, where the
		/// party's first card (the server's party: the card scene never opened) plays its skill pieces.</summary>
		[Fact]
		public void ASupportMemberChosenInTheVillainsPrepareWindowJoinsTheVillainStage()
		{
			Application.SetPersistentDataPath(DataDir + "-2");
			Assert.True(Boot());
			Relaunch();
			Application.SetPersistentDataPath(DataDir);
			BootToNormalMap();
			Assert.True(Tap(null, "NewStagePlayButton", Settled<StageDetailWindow>));
			Assert.True(Tap(Find<StageDetailWindow>(), "OnStageStart", () => App.CurrentScene == AppSystemManager.SceneId.Puzzle && !App.IsSceneChanging));
			Assert.True(SceneTests.PlayUntil(() => Find<PuzzleClearWindow>() != null));
			GameJobsTests.CloseRewardPopups();
			Assert.True(TapUntil(() => Find<PuzzleClearWindow>()?.transform.Find("Buttons/ReturnStageButton"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
			// the villain met: its challenge (the event's first help before it) opens the prepare window
			Assert.True(Tap(Find<VillainsEncountWindow>(), "OnPositive", () => Settled<VillainsPrepareWindow>() || Settled<WebViewWindow>()));
			if (Find<WebViewWindow>() != null) Assert.True(Tap(Find<WebViewWindow>(), "OnClose", Settled<VillainsPrepareWindow>));
			Assert.True(Engine.RunUntil(() => Find<SupportMemberNode>() != null, 10f));
			SupportMemberNode member = Find<SupportMemberNode>();
			string name = TextOf(member, "m_NameText");
			// the member's row is its button; the party confirm shows the member chosen
			Assert.True(Tap(member.transform.parent, member.name, () => Settled<VillainsPrepareWindow>() && Find<PartyConfirmView>() != null));
			Assert.True(Engine.RunUntil(() => TextOf(Find<PartyConfirmView>(), "m_NameText") == name, 10f));
			Assert.True(Tap(Find<VillainsPrepareWindow>(), "m_PositiveButton", () => App.CurrentScene == AppSystemManager.SceneId.VillainsPuzzle && !App.IsSceneChanging));
			Assert.Equal(name, PuzzleStageSelectInfo.GetInstance().GetPartyCard(4).m_FriendInfo.name);
			// a skill piece from play runs the party's first card's skill (the new user's card 1001: its row deleted), and a second one, of
			// the skill-max item (the card's one piece a stage made), too
			for (int n = 0; n < 2; n++)
			{
				if (n == 1) Assert.True(TapUntil(() => Find<SkillMaxUsedButton>().transform, () => SkillGauge.IsSkillFull));
				SkillPiece skill = null;
				Assert.True(SceneTests.PlayUntil(() => (skill = (SkillPiece)Board.GetPiecesByKind(PuzzleSetting.BoardBitType.Skill).Find(p => !((SkillPiece)p).IsLock)) != null && Board.Inputtable && Board.IsWaitingInputPhase()));
				int index = skill.GetIndex, score = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();
				List<BasePiece> row = new List<BasePiece>();
				for (int i = index - index % 9; i < index - index % 9 + 9; i++) if (i != index) row.Add(Board.GetPieceByIndex(i));
				Tap(index);
				Assert.True(PuzzleTests.AllDeleted(row));
				Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore() > score, 10f));
			}
		}

		/// <summary>The infinity event's button opens its top (its first help before it), whose start plays the infinity puzzle by taps to
		/// its end by the event's rules (InfinitySettingMasterData): the first run shows the stage's help, whose close starts play, the
		/// board starts with the setting's bombs, and as the score passes the setting's values come the turn-plus pieces (one taken adds
		/// turns), the obstacles and more colours; out of turns the one continue is offered and refused. The result shows the rank and
		/// scores the server answers (its effects' tap area and a reward's close taken), and its next button leaves for the map, where
		/// the event's top opens (after the villain the clear met). It is played again, with no help, until a run starts with its total
		/// past the last total score reward, whose result shows the same way.</summary>
		[Fact]
		public void TheInfinityResultShowsItsRankAndScoreAndReturnsToItsTop()
		{
			BootToNormalMap();
			Assert.True(TapUntil(() => GameObject.Find("InfinityPlayButton")?.transform, () => Settled<InfinityPuzzleTopBase>() || Settled<WebViewWindow>()));
			if (Find<WebViewWindow>() != null) Assert.True(Tap(Find<WebViewWindow>(), "OnClose", Settled<InfinityPuzzleTopBase>));
			for (int run = 0; ; run++)
			{
				Assert.True(Tap(Find<InfinityPuzzleTopBase>(), "OnStartPuzzle", () => App.CurrentScene == AppSystemManager.SceneId.InfinityPuzzle && !App.IsSceneChanging));
				InfinitySettingMasterData setting = InfinitySettingMasterData.GetData(PuzzleStageSelectInfo.GetInstance().SelectEventId);
				// the first run's help holds the board until it is closed; a later run starts without it
				bool help = false;
				Assert.True(Engine.RunUntil(() => (help |= Find<WebViewWindow>() != null) && Settled<WebViewWindow>() || Board != null && Board.Inputtable && Board.IsWaitingInputPhase(), 30f));
				Assert.Equal(run == 0, help);
				if (help) Assert.True(Tap(Find<WebViewWindow>(), "OnClose", () => Find<WebViewWindow>() == null && Board.Inputtable && Board.IsWaitingInputPhase()));
				for (int i = 0; i < setting.init_arrangement_bom_bit_types.Count; i++)
					Assert.Equal(setting.init_arrangement_bom_nums[i], Board.GetPiecesByKind((PuzzleSetting.BoardBitType)setting.init_arrangement_bom_bit_types[i]).Count);
				Assert.Equal(setting.color_nums[0], BasePiece.GetMaxColorNum());
				// played out of turns, the colours counted up by the score's steps, the turn-plus pieces, the turns they add and the obstacles seen
				int score = 0, ready = 0, moves = MoveView.GetInstance().Get(), turnPlus = 0, added = 0, obstacles = 0, offers = 0;
				Func<int, int> colours = at => setting.color_nums[Math.Min(setting.color_change_score_values.FindAll(v => v <= at).Count, setting.color_nums.Count - 1)];
				InfinityPuzzleContinueWindow offer = null;
				Assert.True(SceneTests.PlayUntil(() =>
				{
					if (Find<InfinityPuzzleContinueWindow>() is InfinityPuzzleContinueWindow w && w != offer) { offer = w; offers++; }
					if (!SingletonMonoBehaviour<PuzzleBoardManager>.IsExist) return false;
					score = ScoreView.GetInstance().GetCurrentScore();
					turnPlus = Math.Max(turnPlus, Board.GetPiecesByKind(PuzzleSetting.BoardBitType.TurnPlus).Count);
					if (MoveView.GetInstance().Get() > moves) added++;
					moves = MoveView.GetInstance().Get();
					int gimics = 0;
					for (int i = 0; i < Board.BoardsLength(); i++) if (Board.GetBoardByIndex(i) is BaseBoard b && b.ExistGimic()) gimics++;
					obstacles = Math.Max(obstacles, gimics);
					// waiting for input the board has checked the score it had when it last waited: its colours are the step reached
					if (Board.Inputtable && Board.IsWaitingInputPhase())
					{
						Assert.InRange(BasePiece.GetMaxColorNum(), colours(ready), colours(score));
						ready = score;
					}
					return Settled<InfinityPuzzleContinueWindow>();
				}));
				Assert.Equal(0, moves);
				// (the pieces and obstacles come once the board waits past their scores, a turn-plus piece once the gauge shows full)
				if (ready >= setting.score_plus_timing_table[setting.score_plus_timing_table.Count - 1]) Assert.True(turnPlus > 0 && added > 0, "turn-plus " + turnPlus + " added " + added + " at " + ready);
				if (ready >= setting.obstacle_plus_timing_table[0]) Assert.True(obstacles > 0, "no obstacle at " + ready);
				Assert.True(Tap(offer, "NoButton", () => Find<InfinityPuzzleResult>() != null));
				InfinityPuzzleResult result = Find<InfinityPuzzleResult>();
				Assert.True(Engine.RunUntil(() =>
				{
					if (Find<InfinityPuzzleContinueWindow>() is InfinityPuzzleContinueWindow again && again != offer) offers++;
					// the tap area of its rank-up and high score effects, the close of a total score reward reached
					GameObject tapArea = Part(result, "_pointerEventBridge"), reward = Find<DropTotalRewardWindow>() is DropTotalRewardWindow w ? Part(w, "OnClose") : null;
					if (tapArea != null) Click(tapArea);
					if (reward != null && reward.GetComponent<ExclusionButton>().IsActive) Click(reward);
					return Part(result, "_buttonNext") != null;
				}, 60f), "run " + run + ": " + string.Join("\n", Thrown));
				Assert.Equal(1, offers);
				PuzzleFinishInfo finish = PuzzlePlayLogInfo.GetInstance().FinishInfo;
				Assert.True(finish.score >= score);
				int rank = finish.after_rank[1];
				Assert.True(rank >= 1 && finish.score > 0);
				if (rank > 3) Assert.Equal(rank, Part(result, "_numRank").GetComponent<NumberViewer>().CurrentNum);
				Assert.Equal(finish.score, Part(result, "_textNumScore").GetComponent<TextNumberViewer>().CurrentNum);
				Assert.Equal(finish.event_after_high_score, Part(result, "_numHighScore").GetComponent<NumberViewer>().CurrentNum);
				Assert.True(finish.event_after_high_score >= finish.score);
				// its total counted up (a later run's past the last total score reward, which its top read as none left)
				Assert.Equal(InfinityPuzzleTopBase.eventScore.total_score + finish.score, Part(result, "_numTotalScore").GetComponent<NumberViewer>().CurrentNum);
				bool past = InfinityPuzzleTopBase.eventNextRewardScore.total_score_single.reward == null;
				Assert.True(run > 0 || !past);
				// its next button leaves for the map, asking it for the event's top: shown once the villain that the clear met is let go
				Assert.True(Tap(result, "_buttonNext", () => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized()));
				Assert.True(TapUntil(() => Find<VillainsEncountWindow>()?.transform.Find("OnNegative"), () => Settled<InfinityPuzzleTopBase>()));
				if (past) break;
				Assert.True(run < 3, "no total past the last reward");
			}
			Assert.True(Thrown.Count == 0, string.Join("\n", Thrown));
		}

		private static UserProfile Profile { get { return (UserProfile)GamePlayData.GetInstance().GetApiData(ApiDataType.user_profile); } }

		/// <summary>The main menu's profile, once its figures are in.</summary>
		private static ProfileWindow OpenProfile()
		{
			Assert.True(Tap(null, "MainMenuButton", Settled<MainMenuWindow>));
			Assert.True(Tap(Find<MainMenuWindow>(), "OnOpenProfile", Settled<ProfileWindow>));
			return Find<ProfileWindow>();
		}

		/// <summary>The first log-in's achievement gives a pin badge; after a relaunch the profile's pin list shows it, its detail's set
		/// button puts it on the profile (kept after another relaunch) and the list's close button closes it.</summary>
		[Fact]
		public void APinBadgeReceivedIsSetFromItsDetailAndShownOnTheProfile()
		{
			BootToNormalMap();
			Assert.True(Tap(null, "MissionButton", Settled<MissionListWindow>));
			MissionListWindow missions = Find<MissionListWindow>();
			Assert.True(Tap(missions, "Achievement", () => Part(missions, "AchievementActive") != null));
			// received once the list is reloaded and takes taps again
			Assert.True(Tap(missions, "GetAll", () => SentCount("mission_reward") == 1 && Part(missions, "Daily").GetComponent<ExclusionButton>().IsActive));
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized()));
			ProfileWindow profile = OpenProfile();
			Assert.False(profile.transform.Find("m_MyPinbatchIcon").gameObject.activeSelf);
			Assert.True(Tap(profile, "OnChangePinbatch", () => Settled<PinbatchListWindow>() && Find<PinbatchNode>() != null));
			PinbatchListWindow list = Find<PinbatchListWindow>();
			Assert.True(Tap(Part(list, "m_ScrollContent").GetComponentInChildren<PinbatchNode>(), "OnClick", Settled<PinbatchDetailWindow>));
			Assert.True(Tap(Find<PinbatchDetailWindow>(), "m_PinbatchSetBtn", () => Find<PinbatchDetailWindow>() == null && Settled<PinbatchListWindow>()));
			Assert.Equal(1, Profile.pinbatch_master_id);
			Assert.True(Tap(list, "CloseButton", () => Find<PinbatchListWindow>() == null));
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized()));
			Assert.True(Engine.RunUntil(() => OpenProfile().transform.Find("m_MyPinbatchIcon").gameObject.activeSelf, 10f));
		}
	}
}
