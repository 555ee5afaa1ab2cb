/*
 * Runs the normal map scene from load to free play. OnStartScene reads the requested screen and
 * starts OnNeedConnecting, which fetches the needed data in order and then sets m_IsNeedConnected.
 * Start waits for that flag, caches stage data and builds the stage list. It then sets up camera,
 * map objects, clouds and garden from one progress snapshot, marks the scene initialized and,
 * after the fade, plays the productions that end in free control. Camera callbacks track whether
 * the garden is in view, and the custom mode methods switch garden editing and part fitting on and
 * off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CMT;

/// <summary>
/// 通常マップ（NormalMap シーン）のシーンマネージャー。
/// OnStartScene でマップに要る情報を取りに行き、Start でステージリスト・カメラ・マップオブジェクト・雲・お庭を組み立てる。
/// シーンが見えてからクリア演出・ストーリー・遷移元から頼まれた画面（ViewMode）を順に出す。
/// </summary>
public class MapManager : SingletonMonoBehaviour<MapManager>, IAppSceneSystemEventListener
{
	/// <summary>シーン（NormalMap の値はシーン切り替えパラメータの ViewMode の位置を兼ねる）</summary>
	public enum Scene
	{
		NormalMap = 0,	// 通常マップ
		CustomMap,		// お庭（カスタムエリア）を見ている
	}

	/// <summary>遷移元のシーンから頼まれる、マップに戻った時に開く画面</summary>
	public enum ViewMode
	{
		None = -1,
		SelectStageDetail,	// カード画面で選んだステージの詳細
		DropInfo,			// ドロップイベント
		PointInfo,			// ポイントイベント
		InfinityPuzzleTop,	// インフィニティパズル
		VillainsParty,		// ヴィランズ（パーティ確認）
		VillainsSupport,	// ヴィランズ（サポート選択）
	}

	/// <summary>ViewMode を受け取るシーン切り替えパラメータの位置</summary>
	private const int VIEW_MODE_PARAM_INDEX = (int)Scene.NormalMap;

	/// <summary>お庭チュートリアルの tutorial_guide の ID</summary>
	private const int CUSTOM_MAP_TUTORIAL_ID = 3;

	[SerializeField] private MapControl.MapCameraController m_CameraController = null;
	[SerializeField] private Camera m_ViewSizeCamera = null;
	[SerializeField] private TextMesh m_Copyright = null;
	[SerializeField] private NewMapObjectManager m_MapObjectManager = null;
	[SerializeField] private MapAreaParent[] m_AreaParents = null;
	[SerializeField] private CloudGenerator m_CloudGenerator = null;
	[SerializeField] private int m_CloudColumnNum = 0;
	[SerializeField] private int m_CloudRowNum = 0;

	#region UI parts
	[SerializeField] private MecanimAnimation m_PlayerInfoUIAnimation = null;
	[SerializeField] private MecanimAnimation m_FooterUIAnimation = null;
	/// <summary>お庭を見ている間に出すUI（カスタムボタンなど）</summary>
	[SerializeField] private GameObject m_CustomAreaUI = null;
	/// <summary>カスタム（編集）中に出す場所リスト</summary>
	[SerializeField] private CustomLocationList m_CustomLocationList = null;
	#endregion

	#region Custom map
	[SerializeField] private Transform m_CustomMapParent = null;
	/// <summary>試着の映像を RenderTexture に描くカメラ</summary>
	[SerializeField] private Camera m_FittingCamera = null;
	/// <summary>
	/// Null when the config keeps the garden closed or the garden failed to load; every garden
	/// method checks for this.
	/// </summary>
	private CustomMap m_CustomMap = null;
	/// <summary>
	/// The location holding a trial part, or -1 when there is none.
	/// </summary>
	private int m_FittingLocationId = -1;
	#endregion

	private bool m_IsInitialized = false;
	/// <summary>
	/// Set only after every fetch in OnNeedConnecting has finished. Start waits on it and
	/// IsSceneInitialized requires it.
	/// </summary>
	private bool m_IsNeedConnected = false;
	/// <summary>
	/// Set by WaitPacket when a packet was canceled. Both the fetch sequence and Start's wait stop
	/// on it.
	/// </summary>
	private bool m_IsCanceled = false;
	/// <summary>
	/// Turns true only after the productions and the header fade. It gates camera input, the back
	/// button and the garden tutorial.
	/// </summary>
	private bool m_IsFreeToControl = false;
	/// <summary>
	/// Editing mode, separate from m_CurrentScene, which only says whether the garden is in view.
	/// </summary>
	private bool m_IsCustomMode = false;
	private bool m_IsUIFading = false;
	private Scene m_CurrentScene = Scene.NormalMap;
	/// <summary>
	/// Consumed once by CheckInitViewMode.
	/// </summary>
	private ViewMode m_InitViewMode = ViewMode.None;
	/// <summary>
	/// Stays null when no camera controller is set, which keeps Update from running.
	/// </summary>
	private CameraViewSize m_CameraViewSize = null;

	/// <summary>ドロップイベントのボード情報の接続が最後まで終わったか（パズルへ行く時に落とす）</summary>
	public bool BoardConnectionDone { get; set; }

	/// <summary>お庭を編集中か</summary>
	public bool IsCustomMode { get { return m_IsCustomMode; } }

	public Scene CurrentScene { get { return m_CurrentScene; } }

	#region Mono Events

	protected override void Initialize()
	{
		m_IsInitialized = false;
		m_IsNeedConnected = false;
		m_IsFreeToControl = false;
		BoardConnectionDone = false;
		if (m_CustomAreaUI != null)
		{
			m_CustomAreaUI.SetActive(false);
		}
		if (m_CustomLocationList != null)
		{
			m_CustomLocationList.gameObject.SetActive(false);
		}
		if (m_FittingCamera != null)
		{
			// The fitting camera renders only while a part is being tried on.
			m_FittingCamera.enabled = false;
		}
	}

	protected override void Release()
	{
		// The tutorial callbacks are static and point at this instance, so they are cleared when
		// it goes away.
		CustomMapTutorial.OnTutorialEnd = null;
		CustomMapTutorial.OnTutorialSkip = null;
	}

	/// <summary>
	/// OnStartScene が始めた通信の終わりを待ってから、ステージ・カメラ・マップ・お庭を順に準備する。
	/// 準備ができたらシーンの表示を待ち、演出を出す。
	/// </summary>
	IEnumerator Start()
	{
		// Ends without setting up the map if the fetch sequence was canceled.
		while (!m_IsNeedConnected)
		{
			if (m_IsCanceled)
			{
				yield break;
			}
			yield return null;
		}

		bool isCacheStageEnd = false;
		// the tutorial loader's stages (event 0), where the puzzle looks up the villains stages, as the startup map caches them
		SingletonBase<StageDataLoader>.GetInstance().LoadAndCacheStageData(AppDefine.EventType.Tutorial, 0, null);
		// Only the normal stage cache is awaited; the tutorial one loads alongside it.
		SingletonBase<StageDataLoader>.GetInstance().LoadAndCacheStageData(AppDefine.EventType.Normal, 0, (bool success) =>
		{
			isCacheStageEnd = true;
		});
		while (!isCacheStageEnd)
		{
			yield return null;
		}

		BuildStageList();
		MapTester.Instance.Init();
		CheckCustomMapTutorialStep();

		// One progress snapshot is used for the camera, the objects, the garden and the
		// productions.
		StageProgressInfo msi = StageProgressInfo.GetMapStageInfo();
		InitCamera(msi);
		InitMapObjects(msi);
		yield return StartCoroutine(InitCustomMap(msi));

		if (NewStagePlayButton.Instance != null)
		{
			NewStagePlayButton.Instance.Init(AppDefine.EventType.Normal, 0);
		}
		// ステージリストボタンは Awake でクリア済みのステージを見るので、取ったステージリストで見直す
		StageSelectListButton listButton = FindObjectOfType<StageSelectListButton>();
		// The button can be touched only after at least one stage has been cleared.
		if (listButton != null) listButton.SetTouchActive(StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.Normal, 0) > 0);
		// イベントのボタンは開催中のものだけ出す
		if (DropPlayButton.Instance != null) DropPlayButton.Instance.CheckShow();
		if (PointPlayButton.Instance != null) PointPlayButton.Instance.CheckShow();
		if (VillainsPlayButton.Instance != null) VillainsPlayButton.Instance.CheckShow();
		if (InfinityPlayButton.Instance != null) InfinityPlayButton.Instance.CheckShow();
		if (IPPlayButton.Instance != null) IPPlayButton.Instance.CheckShow();
		if (SingletonMonoBehaviour<MapBannerViewer>.IsExist)
		{
			SingletonMonoBehaviour<MapBannerViewer>.GetInstance().PrepareBannerView();
		}

		PlayBgm();
		// From here Update drives the camera, but input stays off until the productions finish.
		m_IsInitialized = true;

		// フェードが明けてから演出を始める
		while (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsSceneFade())
		{
			yield return null;
		}
		yield return StartCoroutine(PlayMapProduction(msi));
	}

	void Update()
	{
		if (!m_IsInitialized || m_CameraViewSize == null)
		{
			return;
		}
		// 演出やストーリーの間はプレイヤーの操作を止める（スクリプトによる移動は続く）
		m_CameraController.IsActive = m_IsFreeToControl && !SingletonMonoBehaviour<AdvManager>.IsExist;
		m_CameraViewSize.Update();
		m_CameraController.MCCUpdate();
	}

	#endregion

	#region IAppSceneSystemEventListener

	public void OnStartScene()
	{
		// Falls back to None when the previous scene passed no view mode.
		m_InitViewMode = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance()
			.GetSceneChangeParam<ViewMode>(VIEW_MODE_PARAM_INDEX, ViewMode.None);

		// ステージ詳細はプールしておく（SetActive で開く時に情報が要るため）
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PoolWindow(PopupWindowManager.PopupKind.StageDetail);

		// Both flags are reset, so a new scene start waits for its own fetches.
		m_IsNeedConnected = false;
		m_IsCanceled = false;
		StartCoroutine(OnNeedConnecting());
	}

	public void OnQuitScene()
	{
		CustomMapTutorial.OnTutorialEnd = null;
		CustomMapTutorial.OnTutorialSkip = null;
		// Clears the singleton reference, so nothing reaches this manager after the scene ends.
		SingletonMonoBehaviour<MapManager>.instance = null;
	}

	public bool IsSceneInitialized()
	{
		// True only after the fetches and the whole Start setup; the productions may still be
		// running.
		return m_IsNeedConnected && m_IsInitialized;
	}

	public void OnSuspend()
	{
	}

	public void OnResume()
	{
	}

	/// <summary>
	/// 端末の戻るボタン。ポップアップはそちらで処理し、編集中なら編集を終え、それ以外はアプリ終了の確認を出す
	/// </summary>
	public bool OnClickBackButton()
	{
		// Returns false, leaving the press unhandled here, while a popup is open or during the
		// productions.
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow() || !m_IsFreeToControl)
		{
			return false;
		}
		if (m_IsCustomMode)
		{
			if (CustomMapTutorial.IsDone)
			{
				ForceFinishCustomEnd();
			}
			// While editing, the press is always consumed, but editing ends only once the garden
			// tutorial is done.
			return true;
		}
		return AppSystemManager.OnClickBackButton();
	}

	#endregion

	#region Connection

	/// <summary>
	/// マップに要る情報を順に取る（イベント・プレゼント・フレンド、ショップ、シーン情報・ミッション、お知らせ・バナー、ステージリスト、お庭、持ち物、チュートリアル）
	/// </summary>
	private IEnumerator OnNeedConnecting()
	{
		Connections connection = new Connections();

		yield return StartCoroutine(WaitPacket(connection.FetchMapNeedInfo(0)));
		// Each step stops the sequence on cancel, leaving m_IsNeedConnected false.
		if (m_IsCanceled) yield break;
		// イベントの交換ショップ (payment_shop_event) はイベントの登録が読むので先に取る
		yield return StartCoroutine(WaitPacket(connection.FetchMapNeedShopInfo()));
		if (m_IsCanceled) yield break;
		// 開催中のイベントを登録し、その情報を取る（ドロップのステージ選択やランキングが読む）
		bool isEventReady = false;
		// The event registration has no cancel check, so this loop waits until its callback runs.
		SingletonBase<EventInfoManager>.GetInstance().OnFetchEventInfoList(() => isEventReady = true);
		while (!isEventReady) yield return null;

		yield return StartCoroutine(WaitPacket(connection.FetchMapNeedInfo2(0)));
		if (m_IsCanceled) yield break;
		// シーン情報で解放済みのステージ数が決まる
		StageMasterData.SetReleaseNormalStageLimit();

		// お知らせ（マップのバナーもここから）
		yield return StartCoroutine(WaitPacket(connection.FetchNews()));
		if (m_IsCanceled) yield break;

		yield return StartCoroutine(WaitPacket(connection.FetchStageList(AppDefine.EventType.Normal, 0, 0, 0)));
		if (m_IsCanceled) yield break;

		// Garden data is fetched only when the config opens the garden.
		if (IsCustomMapOpen())
		{
			yield return StartCoroutine(WaitPacket(connection.FetchCustomMapInfo(CustomMap.DEFAULT_ID)));
			if (m_IsCanceled) yield break;
		}

		// 持ち物（ショップの購入確認などが所持数を読む）・ピンバッジ・プロフィール（プレゼント受け取りが読む）は起動後まだ取っていなければ取る
		// （チュートリアル中に持ち物だけ取っていることがあるので、プロフィールで見る）
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.user_profile) == null)
		{
			yield return StartCoroutine(WaitPacket(connection.FetchUserGeneralInfo()));
			if (m_IsCanceled) yield break;
		}

		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.tutorial_guide) == null)
		{
			yield return StartCoroutine(WaitPacket(connection.FetchTutorialGuide()));
			if (m_IsCanceled) yield break;
		}

		m_IsNeedConnected = true;
	}

	/// <summary>
	/// 通信が終わるまで待つ。キャンセルされたら（タイトルへ戻る時など）m_IsCanceled を立てる。
	/// 失敗しても取れた分だけで先へ進む
	/// </summary>
	private IEnumerator WaitPacket(int packetNumber)
	{
		// A negative packet number is treated as nothing to wait for.
		if (packetNumber < 0)
		{
			yield break;
		}
		// Polls every CONNECTION_WAIT seconds while the manager is busy, then waits for the end of
		// the frame before reading the packet's state.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();

		if (HTTP.PacketCanceled(packetNumber))
		{
			m_IsCanceled = true;
		}
		else if (!HTTP.PacketSuccession(packetNumber))
		{
			// A failure is only logged, so the sequence continues with whatever data arrived.
			Debug.LogWarning("MapManager: packet " + packetNumber + " failed");
		}
	}

	#endregion

	#region Stage list

	/// <summary>
	/// サーバーの stage_list に無い、次に遊べるところまでのステージを、マスターデータから未クリアとして足す
	/// </summary>
	private void BuildStageList()
	{
		StageList stageList = StageList.GetInstance();
		int lastClearStageId = stageList.GetLastClearStageId(AppDefine.EventType.Normal, 0);
		int lastEnableStageId = StageMasterData.GetLastEnablePlayStageId(AppDefine.EventType.Normal, 0);
		// For example, last clear 12 and last playable 30 give 13, which adds the next stage to
		// play. Last playable 10 caps it at 10, and no clears give only stage 1.
		int maxStageId = Mathf.Min(lastClearStageId + 1, lastEnableStageId);

		for (int stageId = 1; stageId <= maxStageId; ++stageId)
		{
			// Stages the server already returned are kept as they are.
			if (stageList.GetStageStatus(AppDefine.EventType.Normal, 0, stageId) != null)
			{
				continue;
			}
			StageMasterData master = StageMasterData.GetData(AppDefine.EventType.Normal, 0, stageId);
			// Skips ids for which the master lookup does not return that stage.
			if (master.stage_id != stageId)
			{
				continue;
			}
			StageStatus status = new StageStatus();
			status.category = (int)AppDefine.EventType.Normal;
			status.event_id = 0;
			status.world_id = master.world_id;
			status.area_id = master.area_id;
			status.stage_id = stageId;
			status.status = Stage.STATUS_UNCLEAR;
			stageList.UpdateStageList(status);
		}

		SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
	}

	#endregion

	#region Map

	private void InitCamera(StageProgressInfo msi)
	{
		if (m_CameraController == null)
		{
			return;
		}
		// Falls back to the controller's own camera when no separate view camera is set.
		Camera viewCamera = m_ViewSizeCamera != null ? m_ViewSizeCamera : m_CameraController.GetComponent<Camera>();
		m_CameraViewSize = new CameraViewSize(viewCamera, OnCustomAreaIn, OnCustomAreaOut);
		m_CameraViewSize.Update();
		m_CameraController.Init(m_CameraViewSize, m_Copyright);
		m_CameraController.IsActive = false;

		// 最終クリアステージ（未クリアなら最初）のエリアの中央から始める
		int stageId = Mathf.Max(1, msi.LastPlayStage.StageId);
		// The id above is at least 1, so without a played stage the camera starts at stage 1's
		// area. An area serial id of 0 or less leaves the camera where it is.
		MapAreaMasterData area = MapAreaMasterData.GetMasterData(MapStageMasterData.GetMasterData(stageId).SerialAreaId);
		if (area.SerialAreaId > 0)
		{
			m_CameraController.ForceMoveToImmediate(area.CenterWorldPos);
			m_CameraViewSize.Update();
			// Clamping after the move keeps the start inside the allowed camera area.
			m_CameraViewSize.Clamp(m_CameraController);
		}
	}

	/// <summary>
	/// マップオブジェクトをクリア状況に合わせて並べ、雲を敷いて開いたエリアの雲を消す
	/// </summary>
	private void InitMapObjects(StageProgressInfo msi)
	{
		if (m_MapObjectManager != null && m_CameraController != null && m_AreaParents != null)
		{
			// Map objects are laid out only when the manager, the camera and the area parents are
			// all set.
			m_MapObjectManager.Init(m_CameraController, m_AreaParents);
			m_MapObjectManager.ShowOldObjects(msi);
		}

		if (m_CloudGenerator != null)
		{
			m_CloudGenerator.Init();
			if (m_CloudColumnNum > 0 && m_CloudRowNum > 0)
			{
				// Clouds are laid only when both grid sizes are positive.
				m_CloudGenerator.LoadAllCloud(m_CloudColumnNum, m_CloudRowNum);
			}

			// 演出待ちのクリアがあれば、その演出で次のエリアを開く
			int stageId = msi.IsNeedPlayClearEffect ? msi.LastClearStage.StageId
				: StageList.GetInstance().GetNewPlayStageId(AppDefine.EventType.Normal, 0);
			// With a pending clear, the last cleared stage's area is the limit, so the next area
			// stays clouded until the production calls CheckNextAreaCloud. Otherwise the stage to
			// play next sets the limit.
			int openedSerialAreaId = MapStageMasterData.GetMasterData(stageId).SerialAreaId;
			List<MapAreaData> openedAreas = new List<MapAreaData>();
			// Every area from 1 up to that serial id is opened; e.g. an id of 4 clears the clouds
			// over areas 1 to 4. Ids without area data are skipped.
			for (int serialAreaId = 1; serialAreaId <= openedSerialAreaId; ++serialAreaId)
			{
				MapAreaData area = MapTester.Instance.GetMapAreaData(serialAreaId);
				if (area != null)
				{
					openedAreas.Add(area);
				}
			}
			m_CloudGenerator.HideCloud(openedAreas);
		}

		UpdateCharacters(msi);
	}

	/// <summary>エリアを全クリアしていればその配置、それ以外は最終クリアステージの配置</summary>
	private void UpdateCharacters(StageProgressInfo msi)
	{
		if (!SingletonMonoBehaviour<CharacterManager>.IsExist)
		{
			return;
		}
		CharacterManager cm = SingletonMonoBehaviour<CharacterManager>.GetInstance();
		if (msi.LastPlayArea.IsCompleted)
		{
			cm.UpdatePerfectCharaPos(msi.LastPlayArea.WorldId, msi.LastPlayArea.AreaId, msi.LastPlayStage.StageId);
		}
		else
		{
			cm.UpdateCharaPos(msi.LastClearStage.StageId);
		}
	}

	/// <summary>
	/// クリア演出・エリア完成演出とストーリーを出し、操作できるようにしてから遷移元に頼まれた画面を開く
	/// </summary>
	private IEnumerator PlayMapProduction(StageProgressInfo msi)
	{
		int clearStageId = msi.LastClearStage.StageId;

		if (msi.IsNeedPlayClearEffect && m_MapObjectManager != null)
		{
			// The order matters: object effect, then the server status update, then the story, and
			// only after these the next area's clouds.
			yield return StartCoroutine(WaitCallback(done => m_MapObjectManager.PlayNewObjEffect(msi, () => done())));
			yield return StartCoroutine(UpdateObjectStatus(msi.LastPlayStage.StageId, AppDefine.MapObjectGetStatus.Normal));
			yield return StartCoroutine(WaitCallback(done => AdvManager.PlayAdvAsync(msi.LastPlayStage.StageId, null, done)));

			if (m_CloudGenerator != null)
			{
				m_CloudGenerator.CheckNextAreaCloud(clearStageId);
			}
		}

		if (msi.LastPlayArea.IsNeedPlayCompletedEffect && m_MapObjectManager != null)
		{
			yield return StartCoroutine(WaitCallback(done => m_MapObjectManager.ShowCompleteObjsAndPlayEffect(msi, () => done())));
			yield return StartCoroutine(UpdateObjectStatus(msi.LastPlayArea.LastStageIdInArea, AppDefine.MapObjectGetStatus.Complete));
			yield return StartCoroutine(WaitCallback(done => AdvManager.PlayMapCompleteAdvAsync(msi.LastPlayArea.WorldId, msi.LastPlayArea.AreaId, null, done, null)));
			// After the completion production, the area state is rechecked and the characters are
			// placed for the new state.
			msi.LastPlayArea.CheckAreaCompletedState();
			UpdateCharacters(msi);
		}

		// 演出で使ったプレイ記録を捨てる
		SingletonBase<PuzzlePlayLogInfo>.GetInstance().Release();

		// The header fades in before control is enabled, so input starts only once the UI is
		// shown.
		yield return StartCoroutine(PlayHeaderUIFadeInAnimation(null));
		m_IsFreeToControl = true;
		// Login bonuses come before the requested screen.
		yield return StartCoroutine(OpenLoginBonusWindows());
		CheckInitViewMode();
		// The garden tutorial is held back if any window was opened above.
		if (!SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
		{
			TryStartCustomMapTutorial();
		}
	}

	/// <summary>
	/// ログインで受け取ったその日のログインボーナスを1件ずつ見せる（見せた分は捨てるので、マップに戻るたびには出さない）
	/// </summary>
	private IEnumerator OpenLoginBonusWindows()
	{
		List<LoginBonusInfo> bonuses = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.login_bonus) as List<LoginBonusInfo>;
		// Cleared before the null check, so the bonuses are shown at most once.
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.login_bonus, null);
		if (bonuses == null)
		{
			yield break;
		}
		// Each window must report done before the next one opens.
		foreach (LoginBonusInfo bonus in bonuses)
		{
			LoginBonusWindow window = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.LoginBonus) as LoginBonusWindow;
			yield return StartCoroutine(WaitCallback(done => window.SetData(bonus, () => done())));
		}
	}

	/// <summary>start に渡した完了通知が呼ばれるまで待つ</summary>
	private IEnumerator WaitCallback(Action<Action> start)
	{
		bool isEnd = false;
		// start must call the given action at some point, or this waits forever.
		start(() => { isEnd = true; });
		while (!isEnd)
		{
			yield return null;
		}
	}

	private IEnumerator UpdateObjectStatus(int stageId, AppDefine.MapObjectGetStatus status)
	{
		Connections connection = new Connections();
		yield return StartCoroutine(WaitPacket(connection.UpdateStageList(AppDefine.EventType.Normal, 0, stageId, status)));
	}

	/// <summary>
	/// 遷移元のシーンから頼まれた画面を開く（ヴィランズの遭遇が優先で、ポップアップが出ていれば何もしない）
	/// </summary>
	private void CheckInitViewMode()
	{
		if (VillainsEncounter.CheckVillainsEncountPopup())
		{
			// ヴィランの登場が先。求められた表示は、そのウィンドウが閉じてから見直す
			StartCoroutine(CheckInitViewModeAfterWindows());
			return;
		}
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
		{
			return;
		}

		ViewMode mode = m_InitViewMode;
		// Cleared before opening, so the requested screen opens at most once. An open popup
		// returns earlier and keeps the mode.
		m_InitViewMode = ViewMode.None;
		switch (mode)
		{
		case ViewMode.SelectStageDetail:
			OnOpenStageDetail(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageIdFromCardScene, false, false, null);
			break;
		case ViewMode.DropInfo:
			DropEventPrepareWindow.ConnectAndOpen();
			break;
		case ViewMode.PointInfo:
			{
				ActiveEventInfo info = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
				if (info != null)
				{
					// TempInitParam is shared, so it is cleared before each use.
					PopupWindowManager.TempInitParam.Clear();
					PopupWindowManager.TempInitParam.Add(999, info);
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PointEventTop, PopupWindowManager.TempInitParam);
				}
			}
			break;
		case ViewMode.InfinityPuzzleTop:
			InfinityPlayButton.OpenPopup(null);
			break;
		case ViewMode.VillainsParty:
			VillainsPrepareWindow.ConnectAndOpen(false, VillainsPrepareWindow.Mode.PartyConfirm);
			break;
		case ViewMode.VillainsSupport:
			VillainsPrepareWindow.ConnectAndOpen(false, VillainsPrepareWindow.Mode.SupportSelect);
			break;
		}
	}

	private IEnumerator CheckInitViewModeAfterWindows()
	{
		while (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
		{
			yield return null;
		}
		// Runs the check again once every window is closed.
		CheckInitViewMode();
	}

	/// <summary>
	/// ストーリーから呼ばれる：マップオブジェクトを出す演出（連動オブジェクトは消す）
	/// </summary>
	public void PlayScenarioNewObjEffect(string mapObjName, int animId, string linkageMapObjName, Action onEffectOver)
	{
		if (m_MapObjectManager == null)
		{
			// Without an object manager the callback still runs, so the story is not left waiting.
			if (onEffectOver != null) onEffectOver();
			return;
		}
		m_MapObjectManager.PlayScenarioNewObjEffect(mapObjName, animId, linkageMapObjName, () =>
		{
			if (onEffectOver != null) onEffectOver();
		});
	}

	public void PlayBgm()
	{
		if (SoundManager.IsExist)
		{
			SoundManager.GetInstance().PlayBgm(SoundFileSettingMasterData.SoundFileIds.BGM_Map);
		}
	}

	#endregion

	#region Popups

	/// <summary>
	/// ステージ詳細を開く。isDropStage なら開催中のドロップイベントのステージとして選ぶ。
	/// それ以外はノーマルのステージで、ポイントイベントの開催中はそのイベントのステージとして遊ぶ
	/// </summary>
	public void OnOpenStageDetail(int stageId, bool isDropStage, bool isPush, Action callback)
	{
		PuzzleStageSelectInfo selectInfo = SingletonBase<PuzzleStageSelectInfo>.GetInstance();
		// A drop event is looked up only when asked for. If none is active, the stage falls back
		// to the point event or to normal.
		EventInfo dropEvent = isDropStage ? SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop) : null;
		EventInfo pointEvent = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Point);
		if (dropEvent != null)
		{
			selectInfo.SetSelectEvent(AppDefine.EventType.Drop, dropEvent.id);
			// In the drop branch the stage id passed in is not used; the drop stage is set from
			// the event.
			selectInfo.SetDropStage(dropEvent.id);
		}
		else
		{
			selectInfo.SetSelectEvent(pointEvent != null ? AppDefine.EventType.Point : AppDefine.EventType.Normal, pointEvent != null ? pointEvent.id : 0);
			selectInfo.SetSelectStageId(stageId);
		}

		PopupWindowManager.TempInitParam.Clear();
		if (callback != null)
		{
			// The callback is passed to the detail window only when one is given.
			PopupWindowManager.TempInitParam.Add(StageDetailWindow.InitParameter.CallBack, callback);
		}
		// Push keeps the current window under the detail; otherwise the detail opens without
		// clearing the window log.
		if (isPush)
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.StageDetail, PopupWindowManager.TempInitParam);
		}
		else
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.StageDetail, PopupWindowManager.TempInitParam);
		}
	}

	/// <summary>ヴィランズ遭遇ウィンドウから：閉じてサポート選択を開く</summary>
	public void OnOpenVillainsPrepare()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
		VillainsPrepareWindow.ConnectAndOpen(false, VillainsPrepareWindow.Mode.SupportSelect);
	}

	/// <summary>プレゼントを受け取った後：達成したミッションを取り直し、あれば達成ウィンドウを出す</summary>
	public void OpenMissionClearListWindow()
	{
		StartCoroutine(OnOpenMissionClearListWindow());
	}

	private IEnumerator OnOpenMissionClearListWindow()
	{
		Connections connection = new Connections();
		yield return StartCoroutine(WaitPacket(connection.FetchMapNeedInfo3(0)));

		List<MissionNoticeClear> list = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.mission_notice_clear) as List<MissionNoticeClear>;
		// Opens nothing when the refetched list is null or empty.
		if (list == null || list.Count <= 0)
		{
			yield break;
		}
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(MissionClearListWindow.InitParameter.Last, true);
		PopupWindowManager.TempInitParam.Add(MissionClearListWindow.InitParameter.ListInfo, list);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.MissionClear, PopupWindowManager.TempInitParam);
	}

	#endregion

	#region Header UI

	/// <summary>ヘッダーとフッターのフェードイン（0番）。終わったら形を保つためアニメーターを切る</summary>
	public IEnumerator PlayHeaderUIFadeInAnimation(Action endCallback)
	{
		yield return StartCoroutine(PlayHeaderUIAnimation(0, true));
		// The animators are disabled after the fade so the faded-in state stays.
		SetHeaderAnimatorEnabled(false);
		if (endCallback != null)
		{
			endCallback();
		}
	}

	/// <summary>ヘッダーとフッターを隠す（1番）。isWaitEnd なら再生が終わるまで待つ</summary>
	public IEnumerator PlayHeaderUIFadeOutAnimation(bool isWaitEnd)
	{
		// The animators disabled by a fade-in must be enabled again before another state can play.
		SetHeaderAnimatorEnabled(true);
		yield return StartCoroutine(PlayHeaderUIAnimation(1, isWaitEnd));
	}

	private IEnumerator PlayHeaderUIAnimation(int stateIndex, bool isWaitEnd)
	{
		// 別のフェード中なら1フレーム待つだけで再生する（IPMap と同じ）
		if (m_IsUIFading)
		{
			yield return null;
		}
		m_IsUIFading = true;
		MecanimAnimation[] anims = new MecanimAnimation[] { m_PlayerInfoUIAnimation, m_FooterUIAnimation };
		foreach (MecanimAnimation anim in anims)
		{
			if (anim != null)
			{
				anim.Play(stateIndex);
			}
		}
		if (isWaitEnd)
		{
			// Waits for each animation in turn, so the loop ends when both have finished.
			foreach (MecanimAnimation anim in anims)
			{
				while (anim != null && anim.IsPlaying)
				{
					yield return null;
				}
			}
		}
		m_IsUIFading = false;
	}

	private void SetHeaderAnimatorEnabled(bool isEnabled)
	{
		foreach (MecanimAnimation anim in new MecanimAnimation[] { m_PlayerInfoUIAnimation, m_FooterUIAnimation })
		{
			Animator animator = anim != null ? anim.GetComponent<Animator>() : null;
			if (animator != null)
			{
				animator.enabled = isEnabled;
			}
		}
	}

	#endregion

	#region Custom map

	private static bool IsCustomMapOpen()
	{
		// A config value above 0 opens the garden.
		return ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_OPEN_FLAG) > 0;
	}

	private IEnumerator InitCustomMap(StageProgressInfo msi)
	{
		if (!IsCustomMapOpen())
		{
			yield break;
		}

		bool isLoading = true;
		CustomMap.Create((CustomMap map, bool result) =>
		{
			// A failed load leaves m_CustomMap null, which turns off all garden features.
			m_CustomMap = result ? map : null;
			isLoading = false;
		});
		while (isLoading)
		{
			yield return null;
		}
		if (m_CustomMap == null)
		{
			yield break;
		}

		if (m_CustomMapParent != null)
		{
			// Parented without keeping the world position, so the map's local placement applies
			// under the parent.
			m_CustomMap.transform.SetParent(m_CustomMapParent, false);
		}
		bool isInitEnd = false;
		m_CustomMap.Init(CustomMap.DEFAULT_ID, m_CameraController, msi, () => { isInitEnd = true; });
		// Start waits here, so the garden is ready before the scene is marked initialized.
		while (!isInitEnd)
		{
			yield return null;
		}
	}

	/// <summary>tutorial_guide からお庭チュートリアルを終えているかを読む（途中からは始めない）</summary>
	private void CheckCustomMapTutorialStep()
	{
		List<TutorialGuide> guides = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.tutorial_guide) as List<TutorialGuide>;
		TutorialGuide guide = guides != null ? guides.Find(t => t.tutorial_id == CUSTOM_MAP_TUTORIAL_ID) : null;
		bool isDone = guide != null && (guide.tutorial_check_flag || guide.step >= (int)CustomMapTutorial.STEP.MAX);
		// Any other state, including a partly done tutorial, resets to NONE so that it starts
		// again from the beginning.
		CustomMapTutorial.SetStep(isDone ? CustomMapTutorial.STEP.MAX : CustomMapTutorial.STEP.NONE);
	}

	/// <summary>お庭の方へカメラを動かす</summary>
	public void GoToCustomMap()
	{
		if (!IsCustomMapOpen() || m_CameraController == null || m_CameraController.CustomAreaRect == null)
		{
			return;
		}
		// Targets the rectangle's position, which MapRect treats as its centre.
		Rect rect = m_CameraController.CustomAreaRect.RectRange;
		// 着いたらドラッグの後と同じくお庭に入ったかを見る
		m_CameraController.ForceMoveTo(new CameraTarget(new Vector3(rect.x, rect.y, 0f)), 0f, 0.2f, () => m_CameraViewSize.Clamp(m_CameraController));
	}

	/// <summary>カメラがお庭に入った</summary>
	private void OnCustomAreaIn()
	{
		m_CurrentScene = Scene.CustomMap;
		if (m_CustomAreaUI != null && !m_IsCustomMode)
		{
			// While editing, the garden UI stays hidden even on entering the garden.
			m_CustomAreaUI.SetActive(true);
		}
		// Entering the garden is one of two triggers; the end of the map production is the other.
		TryStartCustomMapTutorial();
	}

	/// <summary>操作できる状態ではじめてお庭に来たら、お庭チュートリアルを始める</summary>
	private void TryStartCustomMapTutorial()
	{
		// Starts only with free control, a loaded garden in view and no tutorial step recorded
		// yet.
		if (!m_IsFreeToControl || m_CustomMap == null || m_CurrentScene != Scene.CustomMap
			|| CustomMapTutorial.Step != CustomMapTutorial.STEP.NONE)
		{
			return;
		}
		// Set here and cleared on release or quit.
		CustomMapTutorial.OnTutorialEnd = OnCustomMapTutorialEnd;
		CustomMapTutorial.SetStep(CustomMapTutorial.STEP.INTRO_LOUGE_ADV);
		CustomMapTutorial.Execute();
	}

	/// <summary>カメラがお庭から出た</summary>
	private void OnCustomAreaOut()
	{
		m_CurrentScene = Scene.NormalMap;
		if (m_CustomAreaUI != null)
		{
			m_CustomAreaUI.SetActive(false);
		}
	}

	private void OnCustomMapTutorialEnd()
	{
		// After the tutorial, the garden UI returns only if the camera is still in the garden and
		// not editing.
		if (m_CurrentScene == Scene.CustomMap && m_CustomAreaUI != null && !m_IsCustomMode)
		{
			m_CustomAreaUI.SetActive(true);
		}
	}

	/// <summary>カスタムボタン：お庭の編集を始める</summary>
	public void OnClickCustomButton()
	{
		if (m_IsCustomMode || m_CustomMap == null || m_CameraViewSize == null)
		{
			return;
		}
		m_IsCustomMode = true;
		m_CameraViewSize.SaveByCustomArea = true;
		if (m_CustomAreaUI != null)
		{
			m_CustomAreaUI.SetActive(false);
		}
		// With a location list, the list drives the map's edit mode; otherwise the map is told
		// directly. ForceFinishCustomEnd makes the same choice.
		if (m_CustomLocationList != null)
		{
			// The list is given ForceFinishCustomEnd so it can end editing itself.
			m_CustomLocationList.gameObject.SetActive(true);
			m_CustomLocationList.Init(m_CustomMap, ForceFinishCustomEnd);
			m_CustomLocationList.OnBeginCustomMode();
		}
		else
		{
			m_CustomMap.OnBeginCustomMode();
		}
	}

	/// <summary>お庭の編集を終える（終了ボタン・チュートリアル・戻るボタン）</summary>
	public void ForceFinishCustomEnd()
	{
		// Does nothing outside editing, so calling it twice ends editing only once.
		if (!m_IsCustomMode)
		{
			return;
		}
		// Any trial part is removed before editing ends.
		RemoveFitting();
		if (m_CustomLocationList != null)
		{
			m_CustomLocationList.OnReleaseCustomMode();
			m_CustomLocationList.gameObject.SetActive(false);
		}
		else if (m_CustomMap != null)
		{
			m_CustomMap.OnEndCustomMode();
		}
		if (m_CameraViewSize != null)
		{
			m_CameraViewSize.SaveByCustomArea = false;
		}
		m_IsCustomMode = false;
		// The garden UI comes back only if the garden is still in view.
		if (m_CurrentScene == Scene.CustomMap && m_CustomAreaUI != null)
		{
			m_CustomAreaUI.SetActive(true);
		}
	}

	/// <summary>お庭のUIを隠す（編集の状態は変えない）</summary>
	public void HideCustomModeUI()
	{
		// Unlike ForceFinishCustomEnd, this keeps m_IsCustomMode and any trial part.
		if (m_CustomAreaUI != null)
		{
			m_CustomAreaUI.SetActive(false);
		}
		if (m_CustomLocationList != null)
		{
			m_CustomLocationList.gameObject.SetActive(false);
		}
	}

	/// <summary>お庭チュートリアルを飛ばした時：チュートリアルで置くはずのブランコとキャラクターを置く</summary>
	public void CMTSkip()
	{
		if (m_CustomMap != null)
		{
			m_CustomMap.InitTutorialLocationBySkip();
		}
		// Also restores the garden UI, as at the normal end of the tutorial.
		OnCustomMapTutorialEnd();
	}

	/// <summary>試着：パーツを仮に置き、その場所を試着カメラで RenderTexture に描く</summary>
	public void FittingCustomParts(MapLocationObjectMasterData data, RenderTexture renderTexture)
	{
		if (m_CustomMap == null || data == null)
		{
			return;
		}
		MapLocationMasterData locationMaster = MapLocationMasterData.GetMasterDataByType(data.Type);
		if (locationMaster == null)
		{
			return;
		}
		// Only one location holds a trial part at a time, so the previous one is removed first.
		RemoveFitting();
		m_FittingLocationId = locationMaster.LocationId;
		m_CustomMap.FittingParts(m_FittingLocationId, data.Id);

		CustomMapObjectLocation location = m_CustomMap.GetLocation(m_FittingLocationId);
		// Without a camera, texture or location, the part stays placed but nothing is rendered.
		if (m_FittingCamera == null || renderTexture == null || location == null)
		{
			return;
		}
		CameraTarget target = location.CameraTarget;
		Vector3 pos = m_FittingCamera.transform.position;
		// Keeps the camera's z and moves it over the location's target. A size of 0 or less keeps
		// the current zoom.
		m_FittingCamera.transform.position = new Vector3(target.Pos.x, target.Pos.y, pos.z);
		if (target.Size > 0f)
		{
			m_FittingCamera.orthographicSize = target.Size;
		}
		// Renders into the given texture until RemoveFitting clears it.
		m_FittingCamera.targetTexture = renderTexture;
		m_FittingCamera.enabled = true;
	}

	/// <summary>試着をやめてパーツを元に戻す</summary>
	public void RemoveFitting()
	{
		// Can be called with nothing placed; it then only resets the id and the camera.
		if (m_FittingLocationId >= 0 && m_CustomMap != null)
		{
			m_CustomMap.RemoveFitting(m_FittingLocationId);
		}
		m_FittingLocationId = -1;
		if (m_FittingCamera != null)
		{
			m_FittingCamera.targetTexture = null;
			m_FittingCamera.enabled = false;
		}
	}

	#endregion
}
