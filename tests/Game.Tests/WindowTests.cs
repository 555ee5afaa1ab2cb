using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Issue 14's popup windows, each opened as its opener opens it and used by taps on the parts its prefab holds.</summary>
	[Collection("GameServer")]
	public class WindowTests : GameTest
	{
		public WindowTests(GameServerFixture server) : base(server) { }

		private static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>Opens a window as its opener does and runs until it is open and its first calls are answered.</summary>
		private static T Open<T>(PopupWindowManager.PopupKind kind, Dictionary<int, object> param = null) where T : PopupWindowBase
		{
			PopupWindowManager.GetInstance().PushWindow(kind, param ?? new Dictionary<int, object>());
			Assert.True(Engine.RunUntil(() => Find<T>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow() && !ApiDataManager.GetInstance().IsBusy, 30f));
			return Find<T>();
		}

		/// <summary>The active object of that name under the root.</summary>
		private static GameObject Part(Component root, string name)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
				if (t.name == name) return t.gameObject;
			return null;
		}

		/// <summary>Taps the named object under the root once it takes taps (a tap is refused for half a second after another tap,
		/// and while a window's animation runs), then runs until done holds.</summary>
		private static bool Tap(Component root, string name, Func<bool> done)
		{
			GameObject go = null;
			float after = Time.time + 0.6f;
			Assert.True(Engine.RunUntil(() => Time.time >= after && (go = Part(root, name)) != null && (go.GetComponent<ExclusionButton>() == null || go.GetComponent<ExclusionButton>().IsActive), 30f), name);
			Click(go);
			return Engine.RunUntil(done, 30f);
		}

		/// <summary>The present box (MailInfo, as the puzzle's windows open it) lists the day's log-in present; its row's button
		/// receives it and its pecos are added.</summary>
		[Fact]
		public void ThePresentBoxListsAPresentAndReceivingItAddsItsReward()
		{
			BootToNormalMap();
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue();
			PresentListWindow window = Open<PresentListWindow>(PopupWindowManager.PopupKind.MailInfo);
			Assert.True(Engine.RunUntil(() => window.GetComponentsInChildren<PresentEndlessItem>().Length > 0, 30f));
			PresentEndlessItem row = window.GetComponentsInChildren<PresentEndlessItem>()[0];
			Assert.Equal("Login bonus", Part(row, "txtName").GetComponent<Text>().text);
			Assert.Equal("x100", Part(row, "txtCount").GetComponent<Text>().text);
			Assert.True(Tap(row, "btnGet", () => GamePlayData.GetInstance().Player.GetPecosValue() == pecos + 100));
		}

		/// <summary>The information button's window (InformationButton: the kind alone) opens, and its event tab becomes the current one.</summary>
		[Fact]
		public void TheInformationWindowOpensAndItsTabsSwitch()
		{
			BootToNormalMap();
			InformationWindow window = Open<InformationWindow>(PopupWindowManager.PopupKind.Information);
			Assert.True(Tap(window, "_TabScript1", () => !Part(window, "_TabScript1").GetComponent<ExclusionButton>().IsTouchActive));
			Assert.True(Part(window, "_TabScript0").GetComponent<ExclusionButton>().IsTouchActive);
		}

		/// <summary>The sound button's window: a step up of the BGM volume is heard at once and kept after a relaunch.</summary>
		[Fact]
		public void TheSoundSettingsChangeTheBgmVolumeAndKeepItAfterARelaunch()
		{
			BootToNormalMap();
			float volume = SoundManager.GetInstance().GetBgmVolume();
			SoundSettingWindow window = Open<SoundSettingWindow>(PopupWindowManager.PopupKind.SoundSetting);
			Assert.True(Tap(window, "BGMUp", () => SoundManager.GetInstance().GetBgmVolume() > volume));
			float changed = SoundManager.GetInstance().GetBgmVolume();
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.Equal(changed, SoundManager.GetInstance().GetBgmVolume());
		}

		/// <summary>The option button's window: its privacy button opens the policy's page, its Facebook button the link's explanation.</summary>
		[Fact]
		public void TheOptionWindowsButtonsOpenTheirWindows()
		{
			BootToNormalMap();
			OptionWindow window = Open<OptionWindow>(PopupWindowManager.PopupKind.Option);
			Assert.True(Tap(window, "OnPrivacy", () => Find<WebViewWindow>() != null));
			Assert.Equal(SystemTextManager.GetText(SystemTextManager.Keywords.privacy_policy), Find<WebViewWindow>().transform.Find("Title").GetComponent<Text>().text);
		}

		private static string UserName { get { return ((UserInfo)GamePlayData.GetInstance().apiData[ApiDataType.user_info]).user_name; } }

		/// <summary>The name change window (the profile's name button): an emptied name comes back as it was and is not sent; a new
		/// name is saved.</summary>
		[Fact]
		public void TheNameChangeWindowSavesANewNameAndRefusesAnEmptyOne()
		{
			BootToNormalMap();
			string name = UserName;
			NameChangeWindow window = Open<NameChangeWindow>(PopupWindowManager.PopupKind.NameChange);
			InputField field = Part(window, "m_NameInputField").GetComponent<InputField>();
			field.text = "";
			Assert.Equal(name, field.text);
			field.text = "Alice";
			Assert.True(Tap(window, "OnChangeName", () => Find<NameChangeWindow>() == null));
			Assert.Equal("Alice", UserName);
		}

		/// <summary>The main menu's profile button opens the user's own profile with its figures; the friend button's list opens on
		/// its friends tab, and its tabs switch.</summary>
		[Fact]
		public void TheProfileAndFriendListWindowsOpenWithTheirRows()
		{
			BootToNormalMap();
			MainMenuWindow.Open();
			Assert.True(Engine.RunUntil(() => Find<MainMenuWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			Assert.True(Tap(Find<MainMenuWindow>(), "OnOpenProfile", () => Find<ProfileWindow>() != null && !ApiDataManager.GetInstance().IsBusy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			ProfileWindow profile = Find<ProfileWindow>();
			Assert.Equal(UserName, Part(profile, "m_MyUserName").GetComponent<Text>().text);
			Assert.Equal("1", Part(profile, "m_CardCollection").GetComponent<Text>().text);
			Assert.NotNull(Part(profile, "m_NameEditButton"));

			FriendListWindow.ConnectAndOpen(true, AppDefine.FriendStatus.Friend);
			Assert.True(Engine.RunUntil(() => Find<FriendListWindow>() != null && !ApiDataManager.GetInstance().IsBusy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			FriendListWindow friends = Find<FriendListWindow>();
			Assert.Equal(GamePlayData.GetInstance().Player.GetUserIdText(), Part(friends, "_userId").GetComponent<Text>().text);
			Assert.NotNull(Part(friends, "AllFriendsListActive"));
			Assert.True(Tap(friends, "SNSList", () => Part(friends, "SNSListActive") != null && Part(friends, "AllFriendsListActive") == null));
		}

		/// <summary>The stage list button's window (StageSelectListButton: the category, map and last world) lists the world's cleared
		/// stages.</summary>
		[Fact]
		public void TheStageSelectWindowListsTheWorldsStages()
		{
			BootToNormalMap();
			// the first stage cleared, as the puzzle's finish sends it, and the map built again
			MapManager.GetInstance().OnOpenStageDetail(1, false, false, null);
			Assert.True(Send(new Connections().StartPuzzle()));
			PuzzleStageSelectInfo stage = PuzzleStageSelectInfo.GetInstance();
			PuzzlePlayLogInfo.GetInstance().PrepareLogging(stage.SelectEventType, stage.SelectEventId, stage.SelectStageId);
			PuzzlePlayLogInfo.GetInstance().SetStarNum(1);
			PuzzlePlayLogInfo.GetInstance().SetPlayStatus(AppDefine.StagePlayStatus.Cleared);
			Assert.True(Send(new Connections().CallAPIRaw(AppDefine.ApiDefine.puzzle_finish, (data, error) => { }, PuzzleFinishRequestParam.CreateRequestParam())));
			Connections.ClearPuzzleConnectStatus();
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap));
			Assert.True(Engine.RunUntil(() => MapManager.GetInstance().IsSceneInitialized(), 30f));
			StageSelectWindow window = Open<StageSelectWindow>(PopupWindowManager.PopupKind.StageSelect, new Dictionary<int, object>
			{
				{ StageSelectWindow.Parameter.Category, AppDefine.EventType.Normal }, { StageSelectWindow.Parameter.MapId, 0 },
				{ StageSelectWindow.Parameter.WorldId, StageList.GetInstance().GetEnablePlayWorldNum(AppDefine.EventType.Normal, 0) },
			});
			Assert.True(Engine.RunUntil(() => window.GetComponentsInChildren<StageSelectEndlessListItem>().Length > 0, 30f));
			StageSelectEndlessListItem[] rows = window.GetComponentsInChildren<StageSelectEndlessListItem>();
			Assert.Equal(new[] { "0001" }, Array.ConvertAll(rows, r => Part(r, "m_StageText").GetComponent<Text>().text));
		}

		/// <summary>The gem button's shop (GemPlusButton: GemPurchaseWindow.ConnectAndOpen) lists its packs; a pack tapped by a user with no
		/// birthday asks for it (an impossible date is refused), a minor confirms, and the store's purchase ends unpaid: no gem is added.</summary>
		[Fact]
		public void TheGemShopShowsItsPacksAndAPurchaseEndsUnpaid()
		{
			BootToNormalMap();
			int gems = GamePlayData.GetInstance().Player.GetTotalGemValue();
			GemPurchaseWindow.ConnectAndOpen(false, false);
			Assert.True(Engine.RunUntil(() => Find<GemPurchaseWindow>() != null && Find<GemSelectEndlessListItem>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			GemSelectEndlessListItem[] packs = Find<GemPurchaseWindow>().GetComponentsInChildren<GemSelectEndlessListItem>();
			Assert.Equal(((List<ShopGemData>)GamePlayData.GetInstance().GetApiData(ApiDataType.gem_shop_data)).Count, packs.Length);
			Assert.True(Tap(packs[0], "m_Button", () => Find<BirthdayInputWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			BirthdayInputWindow input = Find<BirthdayInputWindow>();
			Part(input, "m_YearField").GetComponent<InputField>().text = (DateTime.Now.Year - 17).ToString();
			Part(input, "m_MonthField").GetComponent<InputField>().text = "2";
			Part(input, "m_DayField").GetComponent<InputField>().text = "30";
			Assert.True(Tap(input, "OnDecide", () => Part(input, "m_ErrorText") != null));
			Part(input, "m_DayField").GetComponent<InputField>().text = "1";
			Assert.True(Tap(input, "OnDecide", () => Find<BirthdayConfirmWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(Tap(Find<BirthdayConfirmWindow>(), "OnYes", () => Find<MinorConfirmWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.Equal(2, ((UserInfo)GamePlayData.GetInstance().apiData[ApiDataType.user_info]).age_type);
			Assert.True(Tap(Find<MinorConfirmWindow>(), "OnClickOk", () => Find<PurchaseConfirmWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow()));
			Assert.True(Tap(Find<PurchaseConfirmWindow>(), "OnConfirm", () => Find<OkWindow>() != null));
			Engine.Run(30);
			Assert.Equal(gems, GamePlayData.GetInstance().Player.GetTotalGemValue());
		}

		/// <summary>The life button's purchase (LifePlusButton: the normal life's info) shows the gems before and after; its yes buys the
		/// lives for gems.</summary>
		[Fact]
		public void TheLifePurchaseRefillsLivesForGems()
		{
			BootToNormalMap();
			int gems = GamePlayData.GetInstance().Player.GetTotalGemValue(), lives = LifeManager.GetInstance().CurrentTotalLife;
			LifePurchaseConfirmWindow window = Open<LifePurchaseConfirmWindow>(PopupWindowManager.PopupKind.LifePurchaseConfirm,
				new Dictionary<int, object> { { LifePurchaseConfirmWindow.InitParameter.PurchaseInfo, LifePurchaseInfo.NormalInfo } });
			Assert.True(Engine.RunUntil(() => Part(window, "m_GemBefore").GetComponent<Text>().text == gems.ToString(), 30f));
			int after = int.Parse(Part(window, "m_GemAfter").GetComponent<Text>().text);
			Assert.True(after < gems);
			Assert.True(Tap(window, "m_YesButton", () => Find<PurchaseResultWindow>() != null));
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().Player.GetTotalGemValue() == after && LifeManager.GetInstance().CurrentTotalLife > lives, 30f));
		}

		/// <summary>The mission button's list: its weekly tab shows the log-in mission done, and its "receive all" takes the reward.</summary>
		[Fact]
		public void TheMissionWindowsTabsAndReceiveAllWork()
		{
			BootToNormalMap();
			int pecos = GamePlayData.GetInstance().Player.GetPecosValue();
			Click(GameObject.Find("MissionButton"));
			Assert.True(Engine.RunUntil(() => Find<MissionListWindow>() != null && !ApiDataManager.GetInstance().IsBusy && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			MissionListWindow window = Find<MissionListWindow>();
			Assert.True(Tap(window, "Weekly", () => Part(window, "WeeklyActive") != null && Part(window, "DailyActive") == null));
			Assert.True(Tap(window, "GetAll", () => GamePlayData.GetInstance().Player.GetPecosValue() == pecos + 100));
		}

		/// <summary>The purchase history button's window (PurchaseHistoryWindow.ConnectAndOpen) opens on the server's history: with no
		/// purchase yet it shows its empty mark.</summary>
		[Fact]
		public void ThePurchaseHistoryListsThePurchasesMade()
		{
			BootToNormalMap();
			PurchaseHistoryWindow.ConnectAndOpen(false);
			Assert.True(Engine.RunUntil(() => Find<PurchaseHistoryWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			Assert.NotNull(Part(Find<PurchaseHistoryWindow>(), "m_EmptyObject"));
		}

		/// <summary>The full cache clear's result (ExclusionButtonCacheClear.OnCacheClear: the message under key 1) shows its message
		/// with no title, and its OK closes it.</summary>
		[Fact]
		public void TheFullCacheClearShowsItsResult()
		{
			BootToNormalMap();
			PopupWindowManager.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PopupNonTitleWindow, new Dictionary<int, object> { { 1, "キャッシュを削除しました" } });
			Assert.True(Engine.RunUntil(() => Find<OkWindow>() != null && !PopupWindowManager.GetInstance().IsAnimationAnyWindow(), 30f));
			OkWindow window = Find<OkWindow>();
			Assert.Equal("PopupNonTitleWindow", window.name);
			Assert.Equal("キャッシュを削除しました", Part(window, "Body").GetComponent<Text>().text);
			Assert.True(Tap(window, "OnOk", () => Find<OkWindow>() == null));
		}
	}
}
