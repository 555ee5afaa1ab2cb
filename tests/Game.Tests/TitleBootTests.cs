/*
 * Boots the game through the Title scene against the shared game server and checks where each kind
 * of user lands. A new user gets stored credentials and reaches the startup map's first tutorial
 * story. A returning user logs in again without a new user_init call. A user past the tutorial
 * goes to the normal map. A retryable log-in error keeps the player on the title until Yes is
 * tapped. Tests that restart the game call Relaunch and then Boot again, and judge the second run
 * by its logged /v1/ calls and the stored user.
 */
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The boot as Start runs it: the Title scene, the title manager's log-in and preparation, then the map.</summary>
	[Collection("GameServer")]
	public class TitleBootTests : GameTest
	{
		public TitleBootTests(GameServerFixture server) : base(server) { }


		[Fact]
		public void NewUserBootsToTheStartupMapWhichStartsTheFirstTutorialStep()
		{
			// The fresh data folder holds no user before the first boot.
			Assert.False(CryptographicProtection.HasUser);
			Assert.True(Boot());

			Assert.True(CryptographicProtection.HasUser);
			UserTutorial tutorial = (UserTutorial)GamePlayData.GetInstance().GetApiData(ApiDataType.tutorial_step);
			// A new user starts at tutorial step 0.
			Assert.Equal(0, tutorial.step);
			// master data from the bundle (or its Resources copy), the tutorial stage from the stagedata bundle
			StageMasterData stage = StageMasterData.GetData(AppDefine.EventType.Tutorial, 0, 1);
			// The stage file name from master data selects the tutorial stage loaded from the
			// bundle, which has 20 turns.
			Assert.Equal(20, StageDataLoader.GetInstance().GetTutorialStageData(AppDefine.EventType.Tutorial, 0, stage.stage_file_name).MaxTurn);
			// the first step's story is on screen
			Assert.True(Engine.RunUntil(() => AdvManager.IsExist && AdvManager.GetInstance().GetComponentInChildren<Text>().text.Trim() == "ようこそ。"));
			// The story waits for a touch, so it does not advance on its own.
			Assert.True(AdvManager.GetInstance().GetComponentInChildren<AdvTextViewer>().IsWaitingTouch);
		}

		[Fact]
		public void AReturningUserLogsInAsTheSameUser()
		{
			Assert.True(Boot());
			string userId = CryptographicProtection.UserId;

			Relaunch();
			List<string> sent = new List<string>();
			// Logged lines that mention "/v1/" are collected as the API calls the second boot
			// sent.
			System.Action<LogType, string> onLog = (type, text) => { if (text.Contains("/v1/")) sent.Add(text); };
			Engine.Logged += onLog;
			try { Assert.True(Boot()); }
			finally { Engine.Logged -= onLog; }
			Assert.Contains(sent, s => s.Contains("greco_app_boot"));
			Assert.Equal(userId, CryptographicProtection.UserId);
			Assert.Equal(userId, ((UserInfo)GamePlayData.GetInstance().GetApiData(ApiDataType.user_info)).user_id);
			// No user_init call means the stored user was reused instead of a new one being
			// created.
			Assert.DoesNotContain(sent, s => s.Contains("user_init"));
		}

		[Fact]
		public void AUserPastTheTutorialGoesToTheNormalMap()
		{
			Assert.True(Boot());
			// The tutorial-end step is saved on the server before the relaunch, so the next boot
			// reads it back.
			int packet = new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP);
			Assert.True(Engine.RunUntil(() => !ApiDataManager.GetInstance().IsBusy));
			Assert.True(HTTP.PacketSuccession(packet));

			Relaunch();
			// The expected scene here is NormalMap instead of the startup map.
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => true));
			Assert.Equal(TitleSceneManager.TUTORIAL_END_STEP, ((UserTutorial)GamePlayData.GetInstance().GetApiData(ApiDataType.tutorial_step)).step);
		}

		[Fact]
		public void AServerErrorOnLogInOpensTheRetryPopupAndYesLogsIn()
		{
			using (LocalHttpServer failing = new LocalHttpServer())
			{
				// a server that answers every log-in call with a retryable error
				failing.Serve("/v1/init/exec", System.Text.Encoding.UTF8.GetBytes(
					"{\"error_code\":50000,\"error_message\":\"busy\",\"retry\":1,\"is_enable_version\":true,\"bundle_version\":\"0.0.0\"," +
					"\"maintenance\":\"000000\",\"maintenance_text\":[\"\",\"\",\"\",\"\",\"\",\"\"],\"server_date_time\":\"2017-05-25 20:23:59\",\"api_return\":{}}"));
				// From here every log-in call goes to the failing server.
				WebHost.Target = failing.BaseUrl.TrimEnd('/');
				LoadTitle();
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<HttpRetryWindow>() != null));
				Assert.Equal(AppSystemManager.SceneId.Title, App.CurrentScene);
				// No user is stored while the log-in keeps failing.
				Assert.False(CryptographicProtection.HasUser);
			}

			// The failing server is disposed by this point, so the target goes back to the shared
			// server before Yes resends the log-in.
			WebHost.Target = Server.Url;
			Tap(Object.FindObjectOfType<HttpRetryWindow>, "m_YesButton");
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.StartupMap && !App.IsSceneChanging, 60f));
			Assert.True(CryptographicProtection.HasUser);
		}
	}
}
