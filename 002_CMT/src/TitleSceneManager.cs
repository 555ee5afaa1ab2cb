/*
 * Runs the title scene as one coroutine started from OnStartScene. It waits for the scene change
 * and the splash, then logs in, creating a user first on a fresh device. Next it reads user info
 * and the tutorial step, prepares asset bundles, and fetches cards, character info and shop items.
 * Last, it changes scene according to the tutorial step. Every request goes through WaitPacket,
 * which waits for ApiDataManager to go idle and leaves the outcome in m_LastPacket and
 * m_IsLastSucceeded. Each step checks that outcome before the next request is sent, and on failure
 * it stops through OnLoginFailed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// タイトルシーンの管理: オープニング、ログイン (ログインボーナス)、ユーザー情報とチュートリアル状態の取得、
/// アセットバンドルとマスターデータの準備、ゲーム全体が読むカードとショップの取得をして、チュートリアルの段階に合ったマップへ移る。
/// </summary>
public class TitleSceneManager : SingletonMonoBehaviour<TitleSceneManager>, IAppSceneSystemEventListener
{
	/// <summary>この段階からは通常マップ (MapUtils.BackMapScene と同じ境目)</summary>
	public const int TUTORIAL_END_STEP = 4;

	/// <summary>新規ユーザーの初期キャラクター (0 はサーバーの既定)</summary>
	private const int INITIAL_CHARA_ID = 0;

	[SerializeField] private TitleOpeningObject m_OpeningObject = null;

	private bool m_IsInitialized = false;
	private int m_LastPacket = -1;
	private bool m_IsLastSucceeded = false;

	public void OnStartScene()
	{
		// タイトルに着いたので、タイトルへ戻すエラーの印を消す
		HTTP.GetInstance().ClearTitleReturnFlag();
		// Set before the coroutine starts, so IsSceneInitialized reports true while the login
		// sequence is still running.
		m_IsInitialized = true;
		StartCoroutine(OnTitle());
	}

	public bool IsSceneInitialized()
	{
		return m_IsInitialized;
	}

	public void OnQuitScene() { }
	public void OnSuspend() { }
	public void OnResume() { }

	public bool OnClickBackButton()
	{
		return false;
	}

	private IEnumerator OnTitle()
	{
		AppSystemManager app = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
		// タイトルへの切り替えが終わるまで (終わる前の ChangeScene は捨てられる)
		while (app.IsSceneChanging)
		{
			yield return null;
		}

		// 起動して最初のタイトルだけオープニングを流す
		if (m_OpeningObject != null)
		{
			bool isOpeningEnd = false;
			m_OpeningObject.PlaySplash(() => { isOpeningEnd = true; });
			while (!isOpeningEnd)
			{
				yield return null;
			}
		}

		// ログイン: 端末にユーザーが無ければ作る
		Connections connection = new Connections();
		if (!CryptographicProtection.HasUser)
		{
			yield return StartCoroutine(WaitPacket(connection.CreateUser(INITIAL_CHARA_ID)));
			if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }
		}
		yield return StartCoroutine(WaitPacket(connection.RequestGrecoAppBoot()));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }
		// その日はじめてのログインならログインボーナスを受け取る (見せるのは通常マップ。受け取った分はユーザー情報に入る)
		yield return StartCoroutine(WaitPacket(connection.FetchLoginBonusAndRewards()));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }
		yield return StartCoroutine(WaitPacket(connection.FetchUserInfo()));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }
		yield return StartCoroutine(WaitPacket(connection.FetchUserTutorialState()));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }

		UserTutorial tutorial = (UserTutorial)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.tutorial_step);
		// Missing tutorial data counts as step 0, which leads to the startup map.
		int step = tutorial != null ? tutorial.step : 0;
		// チュートリアルを終えたユーザーが新しいデータフォルダーで起動した (データ引き継ぎ・再インストール):
		// スタートアップマップがチュートリアルの終わりに用意するのと同じパックにする
		if (step >= TUTORIAL_END_STEP && SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().PackState == AssetPack.INIT)
		{
			// Example: at step 5 with the pack still INIT, ALL is stored under ASSET_PACK and the
			// asset version is overridden before the bundles are prepared below. A step-2 user
			// keeps INIT.
			PlayerPrefs.SetInt("ASSET_PACK", (int)AssetPack.ALL);
			AssetBundleProcessor.OverrideAssetVersion("0.0.0");
		}

		// アセットバンドル、続いてマスターデータ
		bool isPrepared = false;
		SingletonDontDestroyMonoBehaviour<ApiConnectManager>.GetInstance().PrepareAssetBundles(() => { isPrepared = true; });
		while (!isPrepared)
		{
			yield return null;
		}

		// ゲーム全体が読む情報: 持っているカード、図鑑・メインカード・パーティ、ショップの品 (shop_id 0 で全ショップ)
		yield return StartCoroutine(WaitPacket(connection.FetchCards()));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }
		yield return StartCoroutine(WaitPacket(connection.FetchCharacterInfo()));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }
		yield return StartCoroutine(WaitPacket(connection.FetchShopItems(0, null)));
		if (!m_IsLastSucceeded) { OnLoginFailed(); yield break; }

		// Example: step 3 goes to StartupMap; step 4 or higher goes to NormalMap.
		app.ChangeScene(step < TUTORIAL_END_STEP ? AppSystemManager.SceneId.StartupMap : AppSystemManager.SceneId.NormalMap);
	}

	/// <summary>通信の終わりを待つ (結果は m_LastPacket / m_IsLastSucceeded)</summary>
	private IEnumerator WaitPacket(int packetNumber)
	{
		m_LastPacket = packetNumber;
		// The request was already sent when the caller built the argument, so this only waits for
		// the manager to go idle and then records the outcome for the calling step.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return null;
		}
		m_IsLastSucceeded = HTTP.PacketSuccession(packetNumber);
	}

	/// <summary>
	/// ログインできなかった: 強制終了ならエラーのポップアップがタイトルへ戻すので任せ、
	/// 再試行を断られたときはタイトルからやり直す
	/// </summary>
	private void OnLoginFailed()
	{
		// m_LastPacket names the request that failed. If it was canceled, or a title-return error
		// is already pending, nothing more is done here.
		if (HTTP.PacketCanceled(m_LastPacket) || HTTP.IsReturnTitleError()) return;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ForceGoToTitle();
	}
}
