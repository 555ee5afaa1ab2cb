using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>What the log-in and the map fetch and open, from the program's start.</summary>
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

		/// <summary>The open window of exactly the class T, if any.</summary>
		private static new T Find<T>() where T : PopupWindowBase { return Object.FindObjectsOfType<T>().FirstOrDefault(w => w.GetType() == typeof(T)); }

		private static bool MapIsIdle()
		{
			return !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized() && !PopupWindowManager.GetInstance().IsExistAnyWindow() && !AdvManager.IsExist;
		}

		/// <summary>The map's new-stage button and its stage detail's start, until the board waits for input.</summary>
		private static void PlayTheNewStage()
		{
			Assert.True(Engine.RunUntil(MapIsIdle, 30f));
			Click(GameObject.Find("NewStagePlayButton"));
			Assert.True(TapUntil(() => Find<StageDetailWindow>()?.transform.Find("OnStageStart"), () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<PuzzleBoardManager>.IsExist && PuzzleBoardManager.GetInstance().IsWaitingInputPhase(), 30f));
		}

		[Fact]
		public void ANewUsersMainCardIsTheirFirstCardAndThePuzzlePlaysItsSkill()
		{
			BootToNormalMap();
			Assert.Equal(1001, GamePlayData.GetInstance().Player.GetMainCardId());
			// the stage detail the map pools stays hidden until it is opened
			Assert.Null(Object.FindObjectOfType<StageDetailWindow>());
			// the news' banner (category 30), fetched by the map, stands under it
			Assert.Single(GameObject.Find("MapBannerViewer").GetComponentsInChildren<MapBannerNode>());

			PlayTheNewStage();
			CharaDataPack chara = PuzzleCharaManager.GetInstance().ViewCharaData;
			Assert.Equal(1001, chara.CharaId);
			Assert.Equal(CardMasterData.GetMasterData(1001).SkillId, chara.SkillId);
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

			PlayTheNewStage();
			Assert.Equal(1, PuzzleStageSelectInfo.GetInstance().SelectStageId);
			Assert.Equal(25, PuzzleUIManager.GetInstance().GetMove());
		}

		[Fact]
		public void TheIPMapOpensOnTheShopDataFetchedAtLogIn()
		{
			BootToNormalMap();
			// the IP event's button, which chooses the event's stage as it goes
			Assert.True(Engine.RunUntil(MapIsIdle, 30f));
			Click(GameObject.Find("IPPlayButton"));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.IPMap && !App.IsSceneChanging && IPMapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.NotEmpty(((ShopData)GamePlayData.GetInstance().GetApiData(ApiDataType.item_shop_data)).FetchShopItems(ShopID.NormalShop));
		}

		/// <summary>
		/// A card of the pecos ten draw, chosen in the card scene (its node, then the return that saves the main card), is the puzzle's
		/// character with its skill. (The catalog's gachas draw at random: the card is one drawn other than the first card 1001.)
		/// </summary>
		[Fact]
		public void ACardChosenAsMainInTheCardSceneIsThePuzzlesCharacterWithItsSkill()
		{
			BootToNormalMap();
			Assert.True(Engine.RunUntil(MapIsIdle, 30f));
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Gacha && !App.IsSceneChanging && GachaSceneManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(TapUntil(() => GameObject.Find("FlowerTab").transform, () => GameObject.Find("FlowerSelected") != null));
			Assert.True(TapUntil(() => GameObject.Find("MulchButton").transform, () => Find<GachaConfirmWindow>() != null));
			Assert.True(TapUntil(() => Find<GachaConfirmWindow>()?.transform.Find("OnYes"), () => Find<GachaConfirmWindow>() == null || Find<GachaConfirmWindow>().IsClosing()));
			Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != null, 30f));
			int card = ((GashaDo[])GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do)).Select(d => d.chara_id).First(id => id != 1001);
			// the draw's effect skipped to its result, then back
			GameObject skip = GachaEffectManager.GetInstance().transform.Find("SkipButton").gameObject;
			Assert.True(TapUntil(() => skip.activeSelf ? skip.transform : null, () => Object.FindObjectOfType<GachaResultList>() != null && Object.FindObjectOfType<GachaResultList>().isEndCardLoad));
			// the gacha result's growth check: a card drawn again grows its skill, whose first time the guide tells of
			Assert.True(Engine.RunUntil(() => Find<TutorialGuideWindow>() != null, 10f));
			Assert.True(TapUntil(() => Find<TutorialGuideWindow>()?.transform.Find("OnClose"), () => Find<TutorialGuideWindow>() == null));
			Assert.True(TapUntil(() => GameObject.Find("ReturnButton")?.transform, () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(Engine.RunUntil(MapIsIdle, 30f));
			Assert.True(TapUntil(() => GameObject.Find("CardButton").transform, () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Card && !App.IsSceneChanging && CardSceneManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.True(TapUntil(() => Object.FindObjectsOfType<CardSelectNode>().Single(n => n.CardId == card).transform.Find("Touch"), () => CardAreaController.GetInstance().CurrentSelectedMainCardId == card));
			Assert.True(TapUntil(() => GameObject.Find("ReturnButton").transform, () => App.IsSceneChanging));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.NormalMap && !App.IsSceneChanging && MapManager.GetInstance().IsSceneInitialized(), 30f));
			Assert.Equal(card, GamePlayData.GetInstance().Player.GetMainCardId());

			PlayTheNewStage();
			CharaDataPack chara = PuzzleCharaManager.GetInstance().ViewCharaData;
			Assert.Equal(card, chara.CharaId);
			Assert.Equal(CardMasterData.GetMasterData(card).SkillId, chara.SkillId);
		}
	}
}
