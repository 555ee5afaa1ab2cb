using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Issue 12: what the log-in and the map fetch and open, from the program's start.</summary>
	[Collection("GameServer")]
	public class LoginTests : GameTest
	{
		public LoginTests(GameServerFixture server) : base(server) { }

		public override void Dispose()
		{
			Connections.ClearPuzzleConnectStatus();
			base.Dispose();
			try { System.IO.Directory.Delete(DataDir + "-2", true); } catch (System.IO.IOException) { }
		}

		/// <summary>The map's selected stage started as the stage detail's start does, until the board waits for input.</summary>
		private static void PlaySelectedStage()
		{
			MapUtils.CheckGoToPuzzle(false);
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && PuzzleBoardManager.GetInstance().IsWaitingInputPhase(), 30f));
		}

		private static T Open<T>() where T : PopupWindowBase
		{
			T window = null;
			Assert.True(Engine.RunUntil(() => (window = Object.FindObjectsOfType<T>().FirstOrDefault(w => w.GetType() == typeof(T))) != null, 30f));
			return window;
		}

		[Fact]
		public void ANewUsersMainCardIsTheirFirstCardAndThePuzzlePlaysItsSkill()
		{
			BootToNormalMap();
			Assert.Equal(1001, GamePlayData.GetInstance().Player.GetMainCardId());
			// the stage detail the map pools stays hidden until it is opened
			Assert.Null(Object.FindObjectOfType<StageDetailWindow>());

			PlaySelectedStage();
			CharaDataPack chara = PuzzleCharaManager.GetInstance().ViewCharaData;
			Assert.Equal(1001, chara.CharaId);
			Assert.Equal(CardMasterData.GetMasterData(1001).SkillId, chara.SkillId);
		}

		[Fact]
		public void TheLoginBonusWindowOpensAfterTheDaysFirstLogInAndNotAfterTheSecond()
		{
			// a new user's log-in, the day's first; past the tutorial, the startup map sends them on to the normal map, which shows the bonus
			Assert.True(Boot());
			Assert.True(Send(new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP)));
			App.ChangeScene(AppSystemManager.SceneId.StartupMap);
			Open<LoginBonusWindow>();

			// the same day's second log-in: the map has shown what it got (nothing)
			Relaunch();
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized() && GamePlayData.GetInstance().GetApiData(ApiDataType.login_bonus) == null));
			Assert.Null(Object.FindObjectOfType<LoginBonusWindow>());
		}

		[Fact]
		public void AUserPastTheTutorialLaunchedOnAnEmptyDataFolderPlaysNormalStage1WithItsMoves()
		{
			Assert.True(Boot());
			Assert.True(Send(new Connections().UpdateUserTutorial(TitleSceneManager.TUTORIAL_END_STEP)));
			string id = CryptographicProtection.UserId, crypted = CryptographicProtection.CryptedUserId;

			// a new data folder that holds only the user's ids, as a data transfer leaves it (and no stage cached by an earlier test)
			Relaunch();
			StageDataLoader.GetInstance().Release();
			Application.SetPersistentDataPath(DataDir + "-2");
			CryptographicProtection.CreateUser(id, crypted);
			Assert.True(Boot(AppSystemManager.SceneId.NormalMap, () => MapManager.GetInstance().IsSceneInitialized()));

			PlaySelectedStage();
			Assert.Equal(1, PuzzleStageSelectInfo.GetInstance().SelectStageId);
			Assert.Equal(25, PuzzleUIManager.GetInstance().GetMove());
		}

		[Fact]
		public void TheIPMapOpensOnTheShopDataFetchedAtLogIn()
		{
			BootToNormalMap();
			App.ChangeScene(AppSystemManager.SceneId.IPMap);
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.IPMap && !App.IsSceneChanging && IPMapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.NotEmpty(((ShopData)GamePlayData.GetInstance().GetApiData(ApiDataType.item_shop_data)).FetchShopItems(ShopID.NormalShop));
		}

		[Fact]
		public void TheOptionWindowsLinkButtonsReachTheirActionsThroughTheConfirmPage()
		{
			Assert.True(Boot());
			OptionWindow option = Object.Instantiate(Resources.Load<GameObject>("Prefabs/PopupWindow/OptionWindow")).GetComponent<OptionWindow>();

			// the ID link: the confirm page's "next" opens the ID's page
			option.OnBNIDLink();
			Open<ConfirmWebViewWindow>().OnClickPositive();
			Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<WebViewWindow>().Any(w => w.GetType() == typeof(WebViewWindow) && w.Url == UrlHelper.DefaultBind(UrlMasterData.Data.bnid))
				&& Object.FindObjectOfType<ConfirmWebViewWindow>() == null));

			// Facebook: "log in" starts the sign-in, which the stand-in refuses, and the failure is shown
			option.OnFacebookLink();
			Open<ConfirmWebViewWindow>().OnClickPositive();
			string failed = SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed);
			Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<OkWindow>().Any(w => w.transform.Find("Title").GetComponent<Text>().text == failed)));
		}
	}
}
