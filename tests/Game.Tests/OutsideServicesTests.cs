using Start;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>What the game's own code does with the answers of the outside services (local push, SNS sign-in; the billing's unpaid answer: WindowTests' gem shop).</summary>
	[Collection("GameServer")]
	public class OutsideServicesTests : GameTest
	{
		public OutsideServicesTests(GameServerFixture server) : base(server)
		{
			AltaviaBillingManager.TestPurchaseHook = null;
			LocalNotificationUtil.Scheduled.Clear();
		}

		public override void Dispose()
		{
			Connections.ClearPuzzleConnectStatus();
			base.Dispose();
		}

		private static UserInfo User { get { return (UserInfo)GamePlayData.GetInstance().GetApiData(ApiDataType.user_info); } }

		/// <summary>Sends one server call and waits for its answer.</summary>
		private static void Call(System.Func<Connections, int> send)
		{
			int packet = send(new Connections());
			Assert.True(Engine.RunUntil(() => !ApiDataManager.GetInstance().IsBusy));
			Assert.True(HTTP.PacketSuccession(packet));
		}

		/// <summary>The ok box on top, with the title and text that the code gave it.</summary>
		private static OkWindow OkBox(string title)
		{
			foreach (OkWindow w in Object.FindObjectsOfType<OkWindow>())
				if (w.transform.Find("Title").GetComponent<Text>().text == title) return w;
			return null;
		}

		private static string Body(Component window) { return window.transform.Find("Body").GetComponent<Text>().text; }

		[Fact]
		public void ThePauseSchedulesTheLifeRecoveryPushOnlyWhenALifeIsMissingAndTheResumeCancelsIt()
		{
			// a user past the tutorial, on the normal map
			Assert.True(Boot());
			Call(c => c.UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP));
			Engine.Reset();
			CryptographicProtection.CleraLocalMemoryUUId();
			// the map chooses the next normal stage
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => PuzzleStageSelectInfo.GetInstance().IsNormalStage));

			// full lives: nothing to tell
			Engine.SendApplicationPause(true);
			Assert.Empty(LocalNotificationUtil.Scheduled);
			Engine.SendApplicationPause(false);

			// a puzzle started spends a life, and its recovery starts
			Call(c => c.StartPuzzle());
			Assert.Equal(LifeManager.LIFE_MAX - 1, User.life);
			Assert.True(LifeManager.GetInstance().IsRecover);

			Engine.SendApplicationPause(true);
			LocalNotificationUtil.ScheduledNotification push = Assert.Single(LocalNotificationUtil.Scheduled);
			Assert.Equal((int)LocalPushManager.PushType.LifeNotification, push.ID);
			Assert.Contains("ハートが全回復したよ", push.Info.message);
			// one life missing: the push comes when the running recovery ends
			Assert.InRange(push.Setting.delaySecond, LifeManager.LIFE_RECOVER_SECONDS - 5, LifeManager.LIFE_RECOVER_SECONDS);

			Engine.SendApplicationPause(false);
			Assert.Empty(LocalNotificationUtil.Scheduled);
		}


		/// <summary>The SNS popup as the user opens it (the main menu's profile, its help), once it has the user's links.</summary>
		private static SNSLinkSettingWindow OpenSnsWindow()
		{
			Tap(null, "MainMenuButton");
			Tap(Object.FindObjectOfType<MainMenuWindow>, "OnOpenProfile");
			Tap(Object.FindObjectOfType<ProfileWindow>, "OnClickHelp");
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<SNSLinkSettingWindow>() != null && Object.FindObjectOfType<SNSLinkSettingWindow>().IsPrepared));
			return Object.FindObjectOfType<SNSLinkSettingWindow>();
		}

		[Fact]
		public void ASignInThatFailsInTheSnsLinkWindowShowsTheFailureAndLinksNothing()
		{
			BootToNormalMap();
			SNSLinkSettingWindow window = OpenSnsWindow();
			Assert.Equal(SystemTextManager.GetText(SystemTextManager.Keywords.btn_transfer), window.transform.Find("FacebookButton").GetComponentInChildren<Text>().text);
			string failed = SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed);

			// Facebook: the explanation page, its log-in button, the sign-in fails
			Tap(Object.FindObjectOfType<SNSLinkSettingWindow>, "FacebookButton");
			Tap(Object.FindObjectOfType<WebViewWindow>, "OnClickPositive");
			Assert.True(Engine.RunUntil(() => OkBox(failed) != null));
			Assert.Equal(SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed_text), Body(OkBox(failed)));
			// its ok; then Twitter
			Tap(() => OkBox(failed), "OnOk");
			Assert.True(Engine.RunUntil(() => OkBox(failed) == null));
			Tap(Object.FindObjectOfType<SNSLinkSettingWindow>, "TwitterButton");
			Tap(Object.FindObjectOfType<WebViewWindow>, "OnClickPositive");
			Assert.True(Engine.RunUntil(() => OkBox(failed) != null));

			Engine.Run(30);
			Assert.DoesNotContain(Sent, s => s.Contains("sns_register"));
			Call(c => c.FetchUserInfo());
			Assert.False(UserInfo.LinkedFacebook);
			Assert.False(UserInfo.LinkedTwitter);
		}
	}
}
