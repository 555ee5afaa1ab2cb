/*
 * Sends real calls through Connections, either to the shared game server or to a LocalHttpServer
 * that returns fixed answers, and checks what HTTP, ApiDataManager, the popups and the scene flow
 * do with them. Answer builds those fixed bodies. Each test that uses one first points
 * WebHost.Target at the local server, then counts the /v1/ requests it received to prove whether a
 * call was sent again. Popups are read through TextOf and answered with Tap on a named button, and
 * each Engine.RunUntil check waits for the stated condition before the next assertion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Start;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Server calls through Connections, the response rules of ResponseHandler as HTTP acts on them, and master data.</summary>
	[Collection("GameServer")]
	public class ServerApiTests : GameTest
	{
		public ServerApiTests(GameServerFixture server) : base(server) { }

		/// <summary>An answer as the server writes it (maintenance_text[1] is the maintenance detail).</summary>
		private static byte[] Answer(long errorCode = 10000, int retry = 0, bool enableVersion = true, string maintenance = "000000", string message = "", string apiReturn = "{}")
		{
			// The fields are joined into JSON without escaping, so message must be valid inside a
			// JSON string and apiReturn must be a JSON value. With the defaults the body has
			// error_code 10000, retry 0 and maintenance "000000", which these tests treat as plain
			// success. Answer(errorCode: 50000, retry: 1) changes just those two fields.
			return Encoding.UTF8.GetBytes("{\"error_code\":" + errorCode + ",\"error_message\":\"" + message + "\",\"retry\":" + retry +
				",\"is_enable_version\":" + (enableVersion ? "true" : "false") + ",\"bundle_version\":\"0.0.0\",\"maintenance\":\"" + maintenance +
				"\",\"maintenance_text\":[\"\",\"12:00まで\",\"\",\"\",\"\",\"\"],\"server_date_time\":\"2017-05-25 20:23:59\",\"api_return\":" + apiReturn + "}");
		}

		private static string TextOf(PopupWindowBase window, string child)
		{
			// Transform.Find takes a child name or path such as "Body". A missing child gives
			// null, so the GetComponent call then throws.
			return window.transform.Find(child).GetComponent<Text>().text;
		}

		private static string SystemText(SystemTextManager.Keywords keyword) { return SystemTextManager.GetText(keyword); }


		[Fact]
		public void AShopListCallIsUnpackedIntoTheGameData()
		{
			Assert.True(Boot());
			// The returned packet number is the handle later passed to HTTP.PacketSuccession or
			// HTTP.PacketCanceled for this one call.
			int packet = new Connections().FetchShopItems();
			// The call is over once ApiDataManager is no longer busy, whether it succeeded or not.
			Assert.True(Engine.RunUntil(() => !ApiDataManager.GetInstance().IsBusy));
			Assert.True(HTTP.PacketSuccession(packet));

			ShopData shop = (ShopData)GamePlayData.GetInstance().GetApiData(ApiDataType.item_shop_data);
			List<ShopItemData> items = shop.FetchShopItems(ShopID.NormalShop);
			// The five normal-shop items come back in this id order from the shared server's data.
			Assert.Equal(new[] { 101, 102, 103, 104, 105 }, items.Select(i => i.id));
			Assert.Equal(10001, items[0].obj_id);
			Assert.Equal(5, items[0].purchase_value);
			Assert.Equal(3, items[4].limit);
		}

		[Fact]
		public void MasterDataLoadsTheSystemTextsAtLaunchAndEveryTableAfterTheLogIn()
		{
			// clear what an earlier test loaded into the static tables and the stage cache
			SystemTextManager.UpdateMasterData(new Dictionary<string, object> { { "http_error", "" } });
			// Empty record lists make the stage and config lookups start from nothing, so any
			// value seen later must come from this test's own load.
			StageMasterData.SetMasterRecords(new List<StageMasterData>());
			ConfigMasterData.SetMasterRecords(new List<ConfigMasterData>());
			StageDataLoader.GetInstance().Release();

			LoadTitle();
			// the title listener starts only after the prepare load (system texts from Resources)
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<TitleSceneManager>() != null && Object.FindObjectOfType<TitleSceneManager>().IsSceneInitialized()));
			// System texts are readable at the title before any log-in.
			Assert.Equal("通信エラー", SystemText(SystemTextManager.Keywords.http_error));
			// The stage table is still empty here, so the tutorial stage has no file name yet.
			Assert.Null(StageMasterData.GetData(AppDefine.EventType.Tutorial, 0, 1).stage_file_name);

			// after the log-in and the asset bundles, MasterLoad reads every table (no master bundle: the Resources copy)
			Assert.True(Engine.RunUntil(() => ApiConnectManager.IsPrepared, 60f));
			Assert.True(SingletonBase<MasterDataManager>.GetInstance().IsReady);
			StageMasterData stage = StageMasterData.GetData(AppDefine.EventType.Tutorial, 0, 1);
			Assert.Equal("tstage_0001_1", stage.stage_file_name);
			Assert.Equal("はじめてのパズル", stage.quest_name);
			Assert.Equal(1800, ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.USER_HEART_RECOVERY_INTERVAL));

			// the startup map reads the tutorial stage from the stagedata bundle that the server serves
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.StartupMap && !App.IsSceneChanging, 60f));
			// The stage file name read from master data selects which stage in the bundle is
			// loaded.
			StageData data = StageDataLoader.GetInstance().GetTutorialStageData(AppDefine.EventType.Tutorial, 0, stage.stage_file_name);
			Assert.Equal(20, data.MaxTurn);
			Assert.NotEmpty(data.BoardInfos);
		}

		[Fact]
		public void MaintenanceAtLogInShowsTheMaintenanceWindowWithItsDetail()
		{
			using (LocalHttpServer server = new LocalHttpServer())
			{
				// A maintenance value other than the default "000000" makes the log-in answer a
				// maintenance answer.
				server.Serve("/v1/init/exec", Answer(maintenance: "010000"));
				WebHost.Target = server.BaseUrl.TrimEnd('/');
				LoadTitle();
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<MaintenanceWindow>() != null));
				// The window body is maintenance_text[1] from Answer, the maintenance detail.
				Assert.Equal("12:00まで", TextOf(Object.FindObjectOfType<MaintenanceWindow>(), "Body"));
				Assert.True(HTTP.GetInstance().MaintenanceMode);
				// After 30 more frames the game is still on Title, so maintenance stops the boot
				// rather than delaying it.
				Engine.Run(30);
				Assert.Equal(AppSystemManager.SceneId.Title, App.CurrentScene);
				// No user is stored, because the log-in never succeeded.
				Assert.False(CryptographicProtection.HasUser);
				// Exactly one /v1/ request, the user_init call: nothing is resent or called after
				// the maintenance answer.
				Assert.Equal(new[] { "/v1/init/exec?api0=user_init" }, server.Requests.Where(r => r.StartsWith("/v1/")));
			}
		}

		/// <summary>Answers that end the call and send the player back to the title after an OK popup.</summary>
		[Theory]
		[InlineData("010000", true, 0, "msg_maintenance_to_title")]
		[InlineData("000000", false, 0, "msg_app_update_to_title")]
		[InlineData("000000", true, 3, "msg_to_title")]
		[InlineData("000000", true, 5, "")]
		public void AnAnswerThatEndsTheCallGoesBackToTheTitle(string maintenance, bool enableVersion, int retry, string keyword)
		{
			Assert.True(Boot());
			using (LocalHttpServer server = new LocalHttpServer())
			{
				// The maintenance and version rows keep error_code 10000, so the answer itself
				// ends the call. The retry 3 and 5 rows need a failing code of 50000.
				server.Serve("/v1/init/exec", Answer(errorCode: retry == 0 ? 10000 : 50000, retry: retry, enableVersion: enableVersion, maintenance: maintenance, message: "日付が変わりました"));
				WebHost.Target = server.BaseUrl.TrimEnd('/');
				bool? failed = null;
				// The nullable flag tells "callback not run yet" (null) apart from the isError
				// value the callback received.
				int packet = new Connections().RequestEmpty((ok, isError) => failed = isError);
				Assert.True(Engine.RunUntil(() => failed != null));
				Assert.True(failed.Value);
				// An answer that ends the call marks its packet as canceled, unlike a refusal
				// answered No below.
				Assert.True(HTTP.PacketCanceled(packet));
				Assert.True(HTTP.IsReturnTitleError());

				OkWindow popup = Object.FindObjectOfType<OkWindow>();
				// An empty keyword means the server's own error_message is shown as is. Otherwise
				// the keyword names a SystemTextManager text.
				string expected = keyword == "" ? "日付が変わりました" : SystemText((SystemTextManager.Keywords)System.Enum.Parse(typeof(SystemTextManager.Keywords), keyword));
				Assert.Equal(expected, TextOf(popup, "Body"));
				// The call was not sent again.
				Assert.Single(server.Requests.Where(r => r.StartsWith("/v1/")));

				// WebHost.Target goes back to the shared server before OK is tapped, so whatever
				// the return to the title sends reaches a running server.
				WebHost.Target = Server.Url;
				Tap(Object.FindObjectOfType<OkWindow>, "OnOk");
				Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Title));
			}
		}

		/// <summary>A refused call (retry 2, or an error_code other than 10000) asks, and No (OK where no retry is offered) gives the failure
		/// to the caller without a resend.</summary>
		[Theory]
		[InlineData(50000, 2, "busy", "busy", "m_OkButton")]
		[InlineData(40000, 0, "", "予期せぬエラーが発生しました\n再試行しますか？", "m_NoButton")]
		public void AFailedCallAnsweredNoReachesTheCallerAsAFailure(long errorCode, int retry, string message, string body, string no)
		{
			Assert.True(Boot());
			using (LocalHttpServer server = new LocalHttpServer())
			{
				// The first row (retry 2) offers only OK and shows the server message. The second
				// row (retry 0, error_code 40000, no message) shows the default text with a retry
				// question and a No button.
				server.Serve("/v1/init/exec", Answer(errorCode: errorCode, retry: retry, message: message));
				WebHost.Target = server.BaseUrl.TrimEnd('/');
				bool? failed = null;
				int packet = new Connections().RequestEmpty((ok, isError) => failed = isError);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<HttpRetryWindow>() != null));
				HttpRetryWindow popup = Object.FindObjectOfType<HttpRetryWindow>();
				// The title joins the http_error text and the error code, for example the
				// http_error text followed by ":50000".
				Assert.Equal(SystemText(SystemTextManager.Keywords.http_error) + ":" + errorCode, TextOf(popup, "Title"));
				Assert.Equal(body, TextOf(popup, "Body"));
				// The caller is not told anything while the popup waits for an answer.
				Assert.Null(failed);

				Tap(Object.FindObjectOfType<HttpRetryWindow>, no);
				Assert.True(Engine.RunUntil(() => failed != null));
				Assert.True(failed.Value);
				// Unlike an answer that ends the call, a refusal answered No leaves the packet not
				// canceled.
				Assert.False(HTTP.PacketCanceled(packet));
				Assert.Single(server.Requests.Where(r => r.StartsWith("/v1/")));
			}
		}

		[Fact]
		public void ARetryableCallAnsweredYesIsSentAgainAndSucceeds()
		{
			Assert.True(Boot());
			using (LocalHttpServer server = new LocalHttpServer())
			{
				// With retry 1 the popup offers Yes, and its body is the server message followed
				// by the msg_retry text.
				server.Serve("/v1/api/exec", Answer(errorCode: 50000, retry: 1, message: "busy"));
				WebHost.Target = server.BaseUrl.TrimEnd('/');
				int packet = new Connections().UpdateUserTutorial(2);
				Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<HttpRetryWindow>() != null));
				HttpRetryWindow popup = Object.FindObjectOfType<HttpRetryWindow>();
				Assert.Equal("busy\n" + SystemText(SystemTextManager.Keywords.msg_retry), TextOf(popup, "Body"));
				// The call stays busy while the popup waits.
				Assert.True(ApiDataManager.GetInstance().IsBusy);

				// The success answer replaces the failing one before Yes is tapped, so the resend
				// receives it.
				server.Serve("/v1/api/exec", Answer(apiReturn: "{\"user_tutorial\":{\"step\":2}}"));
				Tap(Object.FindObjectOfType<HttpRetryWindow>, "m_YesButton");
				Assert.True(Engine.RunUntil(() => !ApiDataManager.GetInstance().IsBusy));
				Assert.True(HTTP.PacketSuccession(packet));
				// The step from api_return is stored in the game data as the tutorial step.
				Assert.Equal(2, ((UserTutorial)GamePlayData.GetInstance().GetApiData(ApiDataType.tutorial_step)).step);
				// the same request again
				Assert.Equal(new[] { "/v1/api/exec?api0=user_tutorial", "/v1/api/exec?api0=user_tutorial" }, server.Requests.Where(r => r.StartsWith("/v1/")));
			}
		}
	}
}
