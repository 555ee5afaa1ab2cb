/*
 * Drives the event map scene. It fetches shop and event data, caches stage data, and loads the
 * reward board, the sub-map switch buttons and one sub-map prefab at a time. Touch and back-key
 * input stay blocked until the entry effects finish. Start runs the setup in a fixed order and
 * waits on OnNeedConnecting, which OnStartScene launches. Sub-map loads and switches go through
 * LoadSubMap, and callbacks from the loaded IPSubMap decide what follows: a stage-clear adventure,
 * a move to the next unlocked sub-map, or the header UI fade-in. The flags m_IsNotProduction,
 * m_IsPlayAdv and m_IsNewMapAdvCheck carry that decision from one callback to the next.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene singleton that also receives scene lifecycle events; IsSceneInitialized reports readiness
/// only once both the network step and Start have finished.
/// </summary>
public class IPMapManager : SingletonMonoBehaviour<IPMapManager>, IAppSceneSystemEventListener
{
    /// <summary>
    /// Set at the very end of Start; combined with m_IsNeedConnected in IsSceneInitialized.
    /// </summary>
    private bool m_IsInitialized;
    /// <summary>
    /// Set by OnNeedConnecting after its three fetches end; Start blocks on it before it touches
    /// stage data.
    /// </summary>
    private bool m_IsNeedConnected;

    /// <summary>
    /// Loaded once by InitSubMapChangeArea; stays null if the loader hands back null, and every use
    /// checks for that.
    /// </summary>
    private IPSubMapChangeArea subMapSwButtons;
    /// <summary>
    /// The sub-map currently shown; OnClick_SubMapChange destroys its object before the next one is
    /// loaded.
    /// </summary>
    private IPSubMap nowSubMap;
    /// <summary>
    /// Read from the scene change parameters in OnStartScene and consumed by CheckInitViewMode,
    /// which resets it to None once it acts.
    /// </summary>
    private MapManager.ViewMode m_InitViewMode = MapManager.ViewMode.None;


    [SerializeField]
    private IPMapTouchInput m_MapTouchEvent = null;
    [SerializeField]
    private Transform m_SubMapParent = null;

    /// <summary>
    /// Filled by the loader callback in InitCompBoard; once it is non-null, later calls skip
    /// loading.
    /// </summary>
    private IPCompBoard m_IPCompBoard;

    // 新マップが解放されたかどうかチェックする
    private bool m_IsNewMapAdvCheck = false;

    // 演出中かどうかチェックするフラグ
    private bool m_IsNotProduction = false;

    // シーンロード後にパラメータチェックqを行いたいのでフラグを持つ
    private bool m_IsPlayAdv = false;

    /// <summary>
    /// False from the start of each LoadSubMap until the sub-map reports that its init and effect
    /// have finished; Update ignores slides while it is false.
    /// </summary>
    private bool m_IsEndInitSubMap = false;
    /// <summary>
    /// True once no entry or clear effect is running; Update and OnClickBackButton refuse input
    /// while it is false.
    /// </summary>
    public bool IsNotProduction { get { return m_IsNotProduction; } }

    public bool IsEndInitSubMap { get { return m_IsEndInitSubMap; } }

    // Android用
    [SerializeField]
    [Header("android:バックキー操作にあたるボタン登録")]
    private ExclusionButton m_BackKeyButton = null;

    // ハートセールUIオブジェクト
    [SerializeField]
    private GameObject m_HeartSaleBase = null;

    // ジェムセールUIオブジェクト
    [SerializeField]
    private GameObject m_GemSaleBase = null;

    // UIフェード中表示用ジェムセールテキスト
    [SerializeField]
    private GameObject m_GemSaleText = null;

    // UIフェード中表示用おまけテキスト
    [SerializeField]
    private GameObject m_GemExtraText = null;

    // UIフェード中かどうか
    private bool m_IsUIFading = false;

    // UIフェードイン終了したかどうか
    private bool m_IsEndFadeIn = false;

        #region UI parts
    [SerializeField]
    MecanimAnimation m_PlayerInfoUIAnimation = null;
    [SerializeField]
    MecanimAnimation m_SubMapInfoUIAnimation = null;
    [SerializeField]
    Transform m_SubMapInfoParent = null;
    [SerializeField]
    MecanimAnimation m_IPCompInfoUIAnimation = null;
    [SerializeField]
    Transform m_IPCompInfoParent = null;
    [SerializeField]
    MecanimAnimation m_IPFooterInfoUIAnimation = null;
    #endregion

    #region Touch Slide Info
    // タッチよるスライド量
    private float m_SlideDistance = 0f;

    /// <summary>
    /// True while a slide is being accumulated, so a release only triggers a page change after at
    /// least one frame with non-zero input.
    /// </summary>
    private bool m_IsCheckSlideMap = false;
    #endregion

    // FirstMap init info
    private bool m_IsInitSubMap = false;
    private bool m_IsInitLastClearedStage = false;  // true if the last played stage was cleared
    /// <summary>
    /// Written only when the last play was a clear; otherwise it keeps its default of 0.
    /// </summary>
    private int m_InitLastClearStageId = 0;

    // ファーストアドベンチャー再生ステップ
    private int m_FirstAdvPlayStep = 0;

    /// <summary>
    /// Values for m_FirstAdvPlayStep. 0 means no first adventure, PlayFirstAdv sets 1, each pause
    /// callback adds one, and EndFirstAdv jumps to 100. Example: the first pause moves the step
    /// from 1 to 2 and waits for the fade; the second moves it from 2 to 3 and restarts at once.
    /// </summary>
    private const int FIRST_ADV_PLAY_START = 1;     // ファーストアドベンチャー再生開始後
    private const int FIRST_ADV_PLAY_PAUSE = 2;     // OnPause呼び出し後
    private const int FIRST_ADV_PLAY_ENDSTEP = 100; // ファーストアドベンチャー再生終了

    #region Mono Events

    /// <summary>
    /// Prepares the touch input before any Update polls it and clears m_IsEndInitSubMap, so slides
    /// stay blocked until the first sub-map is ready.
    /// </summary>
    protected override void Initialize()
    {
        // モバイルでフリーズしないようにスレッドのプライオリティ下げる
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        if (m_MapTouchEvent != null)
        {
            m_MapTouchEvent.Init();
        }

        m_IsEndInitSubMap = false;
    }

    protected override void Release()
    {
    }


    /// <summary>
    /// Runs the scene setup as a coroutine in strict order: gem shop fetch, wait for
    /// OnNeedConnecting, stage data cache, BGM, reward board, switch buttons, play-log read, first
    /// sub-map, and finally the sale displays. The play log is read before its Release call because
    /// LoadSubMap and the sub-map callbacks consult the copied fields afterwards.
    /// </summary>
    IEnumerator Start()
    {
        yield return StartCoroutine(FetchShopGems());
        // Polls at each frame end. Nothing shown here sets this flag except the coroutine that
        // OnStartScene starts, so Start holds here until that coroutine has finished its fetches.
        while (m_IsNeedConnected == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Set by the loader callback whether or not the load succeeded; the success value is not
        // read.
        bool isCacheStageEnd = false;

        // ここでステージキャッシュして、 load end callback 飛ばします
        StageDataLoader.GetInstance().LoadAndCacheStageData(AppDefine.EventType.IP, PuzzleStageSelectInfo.GetInstance().SelectEventId, (success) => { isCacheStageEnd = true; });

        while (isCacheStageEnd == false)
        {
            yield return null;
        }
        PlayBgm();

        // 成果物ボードのイニット & サブマップ切り替えエリアイニット
        yield return StartCoroutine(InitCompBoard());
        yield return StartCoroutine(InitSubMapChangeArea());
        
        // last cleared stage info
        this.m_IsInitLastClearedStage = PuzzlePlayLogInfo.GetInstance().PlayStatus == AppDefine.StagePlayStatus.Cleared;
        // Captured here because PuzzlePlayLogInfo is released right after the first sub-map
        // finishes loading; the stage id is kept only when the last play ended in a clear.
        if (this.m_IsInitLastClearedStage)
        {
            this.m_InitLastClearStageId = PuzzlePlayLogInfo.GetInstance().StageId;
        }


        // サブマップ初期化
        this.InitSubMap();

        // InitSubMap sets this from LoadSubMap's completion callback, after the button setup and
        // the optional first adventure start.
        while (this.m_IsInitSubMap == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // StageClearで設定したので破棄するためにリリース
        PuzzlePlayLogInfo.GetInstance().Release();

        // Skipped when no NewStagePlayButton instance exists; otherwise it is initialized with the
        // same event id as the map.
        if (NewStagePlayButton.Instance != null)
        {
            NewStagePlayButton.Instance.Init(AppDefine.EventType.IP, PuzzleStageSelectInfo.GetInstance().SelectEventId);
        }

        // ファーストアドベンチャーの一時停止まで待機
        if (m_FirstAdvPlayStep != 0)
        {
            // Only when PlayFirstAdv has started the adventure (step 1) does Start hold here,
            // until the first pause callback raises the step to 2. The sale banners and
            // m_IsInitialized wait for that point.
            while (m_FirstAdvPlayStep < FIRST_ADV_PLAY_PAUSE)
            {
                yield return null;
            }
        }

        // The sale banners read the shop data that FetchShopGems requested at the start of this
        // coroutine.
        this.SetHeartSaleDisplay();
        this.SetGemSaleDisplay();

        this.m_IsInitialized = true;
    }

    /// <summary>
    /// Slide input is discarded in any frame where a scene fade, a sub-map init, a running effect,
    /// an adventure or a popup is active. The accumulated distance is also cleared, so a slide
    /// cannot carry over once input resumes.
    /// </summary>
    void Update()
    {
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsSceneFade() ||
            IsEndInitSubMap == false ||
            IsNotProduction == false ||
            AdvManager.IsExist ||
            PopupWindowManager.GetInstance().IsExistAnyWindow())
        {
            CancelSlideMap();
            return;
        }

        CheckSlideMap();
    }

    /// <summary>
    /// Called at scene start. It stores the requested view mode, pre-pools the stage detail window,
    /// and launches the fetches that Start waits for.
    /// </summary>
    public void OnStartScene()
    {
        //------------------------------------
        // シーン遷移時のパラメータ
        //------------------------------------

        // ビュー初期化用パラメータ
        this.m_InitViewMode = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance()
                                   .GetSceneChangeParam<MapManager.ViewMode>(0, MapManager.ViewMode.None);

        // ウィンドウにプールしておかないと、ウィンドウをsetActiveでOnにする時にPoolFetchのためにWindow情報が必要になり、
        // getがなくPoolFetchでcomponentが取得できなくなる。
        // その為、ここでwindow情報のcacheだけはしておく。
        PopupWindowManager.GetInstance().PoolWindow(PopupWindowManager.PopupKind.StageDetail);

        // 接続に必要なイベントの通信を行う
        this.m_IsNeedConnected = false;
        // The flag is cleared first because OnNeedConnecting exits at once when it is already
        // true, and Start waits for it to turn true again.
        this.StartCoroutine(this.OnNeedConnecting());
    }

    public void PlayBgm()
    {
        if (SoundManager.IsExist)
        {
            SoundManager.GetInstance().PlayBgm(SoundFileSettingMasterData.SoundFileIds.BGM_IPMap);
        }
    }

    #region Slide Check

    /// <summary>
    /// Clears both slide values; called on release and whenever input is blocked.
    /// </summary>
    private void CancelSlideMap()
    {
        // スライドチェックのキャンセル
        m_SlideDistance = 0;
        m_IsCheckSlideMap = false;
    }

    /// <summary>
    /// Adds the touch input to a running total on each frame a touch is held, and decides on a page
    /// change at release. Example: inputs of 0.2, 0.2 and 0.15 sum to 0.55, which reaches 0.5, so
    /// the release calls Prev. A sum of -0.6 calls Next, and -0.3 changes nothing.
    /// </summary>
    private void CheckSlideMap()
    {
        // m_MapTouchEvent が未登録の場合はなにもしない
        if (m_MapTouchEvent == null)
        {
            return;
        }

        // Refreshes the touch state before InputValue and IsTouchOn are read below.
        m_MapTouchEvent.TouchUpdate();

        // UIに触れていたらスライドしない
        if (Helper.IsTouchUI())
        {
            CancelSlideMap();
            return;
        }

        float inputValue = m_MapTouchEvent.InputValue;

        // スライド終了の場合、どっち方向にどれだけ移動したかチェック
        if (inputValue == 0 || m_MapTouchEvent.IsTouchOn == false)
        {
            // スライド判定
            if (m_IsCheckSlideMap)
            {
                Log.i("Slide Distance " + m_SlideDistance);

                // Slides whose absolute sum is below 0.5 are dropped in either direction; both
                // page calls pass true.
                if (Mathf.Abs(m_SlideDistance) >= 0.5f)
                {
                    if (m_SlideDistance > 0)
                    {
                        if (subMapSwButtons != null)
                        {
                            subMapSwButtons.Prev(true);
                        }
                    }
                    else
                    {
                        if (subMapSwButtons != null)
                        {
                            subMapSwButtons.Next(true);
                        }
                    }
                }
            }

            // スライド終了処理
            CancelSlideMap();
            return;
        }

        // スライド中フラグ
        m_IsCheckSlideMap = true;
        // The sum grows across frames and is reset only by CancelSlideMap.
        m_SlideDistance += inputValue;
    }

    #endregion Slide Check

    #region Connection
    /// <summary>
    /// Runs three fetches one after another. Each request starts only after the previous busy flag
    /// has cleared, and m_IsNeedConnected is set only after all three have finished.
    /// </summary>
    private IEnumerator OnNeedConnecting()
    {      
        if (m_IsNeedConnected)
        {
            yield break;
        }

        EventInfoManager.GetInstance().FetchIPEventStageMissionList(PuzzleStageSelectInfo.GetInstance().SelectEventId);
        // IsConnection is polled once per frame; the reward list request is sent only after it
        // reads false.
        while (EventInfoManager.GetInstance().IsConnection)
        {
            yield return null;
        }

        EventInfoManager.GetInstance().FetchIPStageRewardList(PuzzleStageSelectInfo.GetInstance().SelectEventId);
        while (EventInfoManager.GetInstance().IsConnection)
        {
            yield return null;
        }

        NoticeNumBadgeInfo.GetInstance().FetchAnyNoticeNum();
        while (NoticeNumBadgeInfo.GetInstance().IsFetchConnectiong)
        {
            yield return null;
        }

        m_IsNeedConnected = true;
    }
    #endregion Connection

    /// <summary>
    /// Selects the stage first, then opens the detail window. With isPush it is pushed onto the
    /// window stack; otherwise it opens without clearing the window log.
    /// </summary>
    public void OnOpenStageDetail(int stageId, bool isPush)
    {
        PuzzleStageSelectInfo.GetInstance().SetSelectStageId(stageId);

        // ポップアップ
        if (isPush)
        {
            PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.StageDetail);
            return;
        }

        PopupWindowManager.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.StageDetail);
        return;
    }

    #region event
    /// <summary>
    /// Clears the static singleton reference when the scene is left.
    /// </summary>
    public void OnQuitScene()
    {
        SingletonMonoBehaviour<IPMapManager>.instance = null;
    }

    /// <summary>
    /// The scene counts as ready only when both the network fetches and Start's setup are complete.
    /// </summary>
    public bool IsSceneInitialized()
    {
        return m_IsNeedConnected && m_IsInitialized;
    }

    public void OnSuspend()
    {
    }

    public void OnResume()
    {
    }

    // Android バックキー押下時の処理
    public bool OnClickBackButton()
    {
        // Returns false, leaving the key unhandled, when a popup is open, an effect is running, or
        // the registered button is missing or inactive. Otherwise it fires that button and reports
        // the key as handled.
        if (PopupWindowManager.GetInstance().IsExistAnyWindow())
        {
            return false;
        }

        // 演出中は操作させない
        if (!m_IsNotProduction)
        {
            return false;
        }

        if (m_BackKeyButton == null || !m_BackKeyButton.IsActive)
        {
            return false;
        }

        m_BackKeyButton.OnForcedClickEvent();
        return true;
    }
    #endregion

    #endregion Mono Events

    #region Comp Board
    /// <summary>
    /// Loads the reward board at most once and waits for the loader callback. It then fills the
    /// board with the event's reward list and the total star count; a null board skips InitView.
    /// </summary>
    private IEnumerator InitCompBoard()
    {
        if (this.m_IPCompBoard != null)
        {
            yield break;
        }

        // Cleared by the loader callback, which also stores the board.
        bool isLoading = true;
        IPResourceLoadUtils.LoadCompBoard(PuzzleStageSelectInfo.GetInstance().SelectEventId, this.m_IPCompInfoParent, (compBoard) =>
        { 
            this.m_IPCompBoard = compBoard;
            isLoading = false;
        });

        while (isLoading)
        {
            yield return null;
        }
        
        if (this.m_IPCompBoard != null)
        {
            this.m_IPCompBoard.InitView(
                EventInfoManager.GetInstance().GetEventRewardList(AppDefine.EventType.IP, 0),
                StageList.GetInstance().GetTotalStarNum(AppDefine.EventType.IP, PuzzleStageSelectInfo.GetInstance().SelectEventId),
                true
                );
        }
    }
    #endregion Comp Board

    #region SubMap
    /// <summary>
    /// Loads the sub-map switch buttons once; their click handler is wired later in InitSubMap,
    /// after the first sub-map has loaded.
    /// </summary>
    private IEnumerator InitSubMapChangeArea()
    {
        // 既に読み込まれてたら処理しない
        if (this.subMapSwButtons != null)
        {
            yield break;
        }
        
        // なんらかの理由で読み込めない場合は何もしない
        bool isLoading = true;

        // サブマップ切り替えボタン
        IPResourceLoadUtils.LoadSubMapChangeArea(PuzzleStageSelectInfo.GetInstance().SelectEventId, m_SubMapInfoParent, (changeArea) =>
        { 
            this.subMapSwButtons = changeArea;
            isLoading = false;
        });

        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Read by InitSubMap and LoadSubMap to decide whether unlock handling and the clear-effect
    /// callback apply.
    /// </summary>
    public bool IsInitLastClearedStage
    {
        get { return m_IsInitLastClearedStage; }
    }

    /// <summary>
    /// Stage id taken from the play log; 0 unless the last play was a clear.
    /// </summary>
    public int InitLastClearStageId
    {
        get { return m_InitLastClearStageId; }
    }

    /// <summary>
    /// 開始時、表示されている最高のサブマップを読み込む
    /// </summary>
    private void InitSubMap()
    {
        // リセット残
        m_IsInitSubMap = false;

        // base info
        int ipEventId = PuzzleStageSelectInfo.GetInstance().SelectEventId;
        // Stage progress decides the starting sub-map. isFirstClear is true while that stage's map
        // object status is still None; PlayStageClearAdv sets it to Normal when it plays the
        // stage's adventure.
        int lastClearStageID = StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.IP, ipEventId);
        bool isFirstClear = StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.IP, ipEventId, lastClearStageID) == AppDefine.MapObjectGetStatus.None;
        // Example with MaxSubMapID 3: a last cleared stage that ends area 1 gives
        // canPlayMaxSubMapID 2, because isLastUp counts the next sub-map as open.
        int canPlayMaxSubMapID = ToSubMapID(ipEventId, lastClearStageID, true);
        int initSubMapID = canPlayMaxSubMapID;

        // これから新マップ開放演出があるなら、現在地域をひとつ戻す
        if (isFirstClear && this.IsInitLastClearedStage && IsLastStageInSubMap(ipEventId, lastClearStageID, ToSubMapID(ipEventId, lastClearStageID, false)))
        {
            // The unlock of the new sub-map plays later. The map therefore starts one step back,
            // on 1 instead of 2, and OnClearEffectOver moves it to 2 after the clear effect.
            initSubMapID = canPlayMaxSubMapID - 1;
        }

        Debug.Log("IP Map Log :  lastClearStageID : " + lastClearStageID + "----------------------------------\n" +
                     "   | canPlayMaxSubMapID : " + canPlayMaxSubMapID + "\n" +
                     "   | initSubMapID : " + initSubMapID + "\n" + 
                     "   | NowSelectSubMapID : " + initSubMapID + "\n" +
                     "   | PlayStatus : " + PuzzlePlayLogInfo.GetInstance().PlayStatus + "\n" + 
                     "   | OldStarNum : " + PuzzlePlayLogInfo.GetInstance().OldStarNum + "\n" + 
                     "   | StarNum : " + PuzzlePlayLogInfo.GetInstance().StarNum + "\n" + 
                     "   | SelectStageId : " + PuzzleStageSelectInfo.GetInstance().SelectStageId + "\n" + 
                     "   | SelectEventId : " + PuzzleStageSelectInfo.GetInstance().SelectEventId + "\n");


        // Once the sub-map has loaded, the buttons receive the highest playable and the current
        // sub-map ids. A player with no cleared stage gets the first adventure, and then
        // m_IsInitSubMap releases Start.
        StartCoroutine(LoadSubMap(initSubMapID, ipEventId, lastClearStageID, isFirstClear, true, () =>
        {
            // ボタンのイニット
            if (subMapSwButtons != null)
            {
                subMapSwButtons.Init(canPlayMaxSubMapID, initSubMapID, this.OnClick_SubMapChange);
            }

            // ファーストアドベンチャー演出再生
            if (lastClearStageID == 0)
            {
                PlayFirstAdv();
            }

            m_IsInitSubMap = true;
        }));
    }

    /*
     * 「ファーストアドベンチャー」が必ず再生されるかどうかをチェックする
     */
    private bool IsPlayFirstAdv()
    {
        //------------------------------------
        // 「ファーストアドベンチャー」再生条件チェック
        //------------------------------------

        // ファーストアドベンチャーは、出現条件が揃った場所で必ず再生しないといけない。
        // 同じ場所で、再生されるべきファーストアドベンチャーを何回も再生してはいけない。
        // そういうことになるので再生しないとき用の対処を下記のように実装

        {
            // チュートリアルマップ以外では再生されない
            int ipEventId = PuzzleStageSelectInfo.GetInstance().SelectEventId;
            // Only a player with no cleared stage in this event qualifies.
            int lastClearStageID = StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.IP, ipEventId);

            if (lastClearStageID != 0)
            {
                return false;
            }
        }

        // ファーストアドベンチャー仕様条件のチェック
        {
            int ipEventId = PuzzleStageSelectInfo.GetInstance().SelectEventId;
            EventPointInfo eventPointInfo = EventInfoManager.GetInstance().GetEventPoint(ipEventId);

            // A missing event point record or a step above 0 means the first adventure is not due;
            // PlayFirstAdv uses the same check.
            if (eventPointInfo == null ||
                eventPointInfo.step > 0)
            {
                // 再生を行わないための対応
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Loads one sub-map prefab, parents and positions it, hooks its callbacks and starts its Init.
    /// Touch and the stage icons stay disabled until OnEndInitAndEffectSubmap turns them back on.
    /// The completion callback runs once the loader responds, even when it returned null; in that
    /// case nowSubMap keeps its previous value.
    /// </summary>
    private IEnumerator LoadSubMap(int subMapID, int ipEventID, int lastClearStageID, bool isFirstClear, bool isPlayAppearAnim, Action callback)
    {
        // 新マップ開放のシーンの場合は、OnEndInitでアドベンチャー再生セットするのでフラグかける。
        if (m_IsNewMapAdvCheck)
        {
            // m_IsNewMapAdvCheck marks a switch made for a new sub-map unlock. Setting m_IsPlayAdv
            // makes the coming init callback skip its own fade-in, so the adventure path handles
            // it.
            m_IsPlayAdv = true;
        }

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOff();
        IPMapStageIcon.SetEnableButton(false);
        m_IsEndInitSubMap = false;

        bool loading = true;

        // サブマップを読み込む
        IPResourceLoadUtils.LoadSubMap(PuzzleStageSelectInfo.GetInstance().SelectEventId, subMapID, (data) =>
        {
            if (data != null)
            {
                // Unity appends (Clone) to instantiated object names; stripping it makes the
                // object name match the prefab name.
                var subMapObj = data;

                // (Clone)を削除する
                subMapObj.name = subMapObj.name.Replace("(Clone)", string.Empty);

                if (subMapObj != null && m_SubMapParent != null)
                {
                    subMapObj.transform.SetParent(m_SubMapParent, false);
                }

                // サブマップが収納された状態で初期化が始くまでは壁紙の外になるように配置
                subMapObj.transform.position = new Vector3(0f, 6f, 0f);

                // The handlers below are attached before Init is called, so events raised from
                // within Init already reach this manager.
                nowSubMap = subMapObj.GetComponent<IPSubMap>();

                // ステージクリア後の場合はクリア演出終了時のコールバックを登録
                if (IsInitLastClearedStage)
                {
                    // Registered only when the last play was a clear, so OnClearEffectOver runs
                    // only for a sub-map loaded after a cleared stage.
                    nowSubMap.OnClearEffectOver += this.OnClearEffectOver;      // クリアエフェクトが終了した時のコールバック
                }
                nowSubMap.OnEndInitAndEffect += this.OnEndInitAndEffectSubmap;
                nowSubMap.Init(subMapID, ipEventID, lastClearStageID, isFirstClear, isPlayAppearAnim);
            }

            loading = false;
        });

        while (loading)
        {
            yield return new WaitForEndOfFrame();
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Switches sub-maps behind a one-second fade-out. The old object is destroyed and the new one
    /// loaded with isFirstClear passed as false. Then the buttons refresh, and the fade-in starts
    /// after a 0.2-second delay.
    /// </summary>
    private void OnClick_SubMapChange(int newSubMapID)
    {
        // 現在のサブマップを取得処理
        int ipEventID = PuzzleStageSelectInfo.GetInstance().SelectEventId;
        // Progress is read now, before the fade starts, and passed unchanged to LoadSubMap.
        int lastClearStageID = StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.IP, ipEventID);

        SingletonMonoBehaviour<FadeManager>.GetInstance().FadeOut(1f, () =>
        {
            if (nowSubMap != null && nowSubMap.gameObject != null)
            {
                UnityEngine.Object.Destroy(nowSubMap.gameObject);
            }

            StartCoroutine(LoadSubMap(
                newSubMapID,
                ipEventID,
                lastClearStageID,
                false,
                true,
                () =>
                {
                    if (subMapSwButtons != null)
                    {
                        subMapSwButtons.UpdateButtonSprite(newSubMapID);
                    }

                    StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(0.2f, () => {
                        SingletonMonoBehaviour<FadeManager>.GetInstance().FadeIn(1f);
                        // For an unlock switch, the clear adventure waits until the fade-in has
                        // ended. The flag is then cleared so that later manual switches do not
                        // replay the adventure.
                        if (m_IsNewMapAdvCheck)
                        {
                            StartCoroutine(OnWaitFadeEndForAdv());
                            m_IsNewMapAdvCheck = false;
                        }
                    });
                }));
        });
    }

    // サブマップObjectから呼び出される
    private void OnClearEffectOver()
    {
        // Marks that an adventure will follow, so the sub-map's init callback skips its fade-in.
        // On the last sub-map (3) there is no later map, so the adventure plays here.
        m_IsPlayAdv = true;
        // 最後のサブマップの場合はそのまま演出を再生する
        if (nowSubMap.SubMapID >= MaxSubMapID)
        {
            PlayStageClearAdv();
            return;
        }

        int ipEventID = PuzzleStageSelectInfo.GetInstance().SelectEventId;
        // Example: the selected stage ends sub-map 1 and is now the last cleared stage. This calls
        // OnClick_SubMapChange(2) and defers the adventure until the fade-in ends. Any other stage
        // plays its adventure in place.
        int lastClearStageId = StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.IP, ipEventID);

        // 本当にいま開放されたステージか
        if (lastClearStageId == PuzzleStageSelectInfo.GetInstance().SelectStageId && IsLastStageInSubMap(ipEventID, lastClearStageId, nowSubMap.SubMapID))
        {
            // 新マップ開放時は次のサブマップへ移動してから演出を再生する
            m_IsNewMapAdvCheck = true;
            this.OnClick_SubMapChange(nowSubMap.SubMapID + 1);
        }
        else
        {
            PlayStageClearAdv();
        }
    }

    // サブマップ初期化終了時に呼ばれる
    private void OnEndInitAndEffectSubmap()
    {
        // Turns back on what LoadSubMap disabled. If an adventure is pending, the flag is consumed
        // and the fade-in is left to the adventure path. Otherwise m_IsNotProduction is set unless
        // a first adventure is due, and the header fades in before the view mode check.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOn();
        IPMapStageIcon.SetEnableButton(true);
        m_IsEndInitSubMap = true;
        if (m_IsPlayAdv)
        {
            m_IsPlayAdv = false;
            return;
        }

        // ファーストアドベンチャーが再生されないで、通常のUIフェードインを行う状態を検出するための表示フラグ
        if (this.IsPlayFirstAdv() == false)
        {
            this.m_IsNotProduction = true;
        }

        this.StartCoroutine(PlayHeaderUIFadeInAnimation(() =>
        {
            // プレイヤーがマップを操作できるようになったタイミングでステージ画面呼び出しチェック
            this.OnPlayerFreeToControl();
        }));
    }
    #endregion SubMap

    #region Region by SubMap ID
    //-------------------------------------------------------------
    /// <summary>
    /// ステージIDをサブマップIDに変換する
    /// </summary>
    /// <returns>サブマップID</returns>
    /// <param name="ipEventID">Ip event I.</param>
    /// <param name="stageID">Stage I.</param>
    /// <param name="isLastUp">touch the end true = 語尾上げ</param>
    private static int ToSubMapID(int ipEventID, int stageID, bool isLastUp)
    {
        // クリア状態のチェックで、
        // 語尾上げを行う場合は、一つ増やしたりするが、
        // そのままサブマップIDを登録するだけでは、
        // チュートリアルマップはサブマップID 0 になってしまう

        // サブマップIDを計算
        int initSubMapID = StageMasterData.GetAreaId(AppDefine.EventType.IP, ipEventID, stageID, true);

        // 最終ステージの場合は語尾上げ
        if (isLastUp && StageMasterData.IsLastStageIdInArea(AppDefine.EventType.IP, ipEventID, stageID))
        {
            // Example: a stage that ends area 2 gives 3 when isLastUp is true. The clamp keeps
            // every result within 1 to 3: area id 0 becomes 1, and the last stage of area 3 gives
            // 4, clamped back to 3.
            initSubMapID++;
        }

        // チュートリアルマップとかも次ステージ開放時にこの関数で計算するから1よりひくくならないように対策しないといけん。
        initSubMapID = Mathf.Clamp(initSubMapID, 1, MaxSubMapID);

        return initSubMapID;
    }

    /// <summary>
    /// 特定のステージがサブマップ内での最後のステージかどうか確認する
    /// </summary>
    private static bool IsLastStageInSubMap(int ipEventID, int stageID, int submapID)
    {
        // Sub-map 3 has no next map to unlock, so its stages never count. Otherwise the stage must
        // equal the id that StageMasterData returns for that area.
        if (submapID == MaxSubMapID)
        {
            return false;
        }

        var nextSubmapLastStageID = StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.IP, ipEventID, submapID);
        return nextSubmapLastStageID == stageID;
    }
    #endregion Region by SubMap ID

    #region FirstAdvWindow
    /*
     * ファーストアドベンチャーを再生する
     */
    private void PlayFirstAdv()
    {
        // Reset first, so an early return leaves the step at 0 and Start does not wait for a
        // pause.
        m_FirstAdvPlayStep = 0;

        // ファーストアドベンチャー仕様条件のチェック
        {
            int ipEventId = PuzzleStageSelectInfo.GetInstance().SelectEventId;
            EventPointInfo eventPointInfo = EventInfoManager.GetInstance().GetEventPoint(ipEventId);

            if (eventPointInfo == null ||
                eventPointInfo.step > 0)
            {
                // 再生を行わないための対応
                return;
            }
        }

        // 再生開始
        m_FirstAdvPlayStep = FIRST_ADV_PLAY_START;    // フラグはあくまで演出再生の開始だけしか格納しない
        // The first adventure goes through the shared clear-adventure path; with no cleared stage,
        // stageId becomes 0 there.
        this.PlayStageClearAdv();
    }

    /*
     * ファーストアドベンチャー再生時のポーズ処理
     */
    private void OnFirstAdvSystemPause()
    {
        // Called by the adventure each time it pauses itself. Once EndFirstAdv has run, or from
        // the third pause on, it restarts the adventure at once. Only the pause that brings the
        // step to 2 first waits for any screen fade to finish.
        if (m_FirstAdvPlayStep >= FIRST_ADV_PLAY_ENDSTEP)
        {
            // 演出再開
            if (!AdvManager.IsExist)
            {
                return;
            }

            AdvManager.GetInstance().SystemRestart();
            return;
        }
        else
        {
            m_FirstAdvPlayStep++;
            if (m_FirstAdvPlayStep == FIRST_ADV_PLAY_PAUSE)
            {
                // フェードアウト後に演出再開
                this.StartCoroutine(this.OnWaitFadeEndForAdvSystemPause());
            }
            else
            {
                // 演出再開
                if (!AdvManager.IsExist)
                {
                    return;
                }

                AdvManager.GetInstance().SystemRestart();
            }
        }
    }


    /*
     * ファーストアドベンチャーの演出再生フラグを変更する必要がある場合はここを通す
     */
    private void EndFirstAdv()
    {
        // The value 100 also satisfies Start's wait for step 2 and makes later pauses restart
        // immediately.
        m_FirstAdvPlayStep = FIRST_ADV_PLAY_ENDSTEP;
    }
    #endregion FirstAdvWindoow

    #region Adventure
    /// <summary>
    /// ステージクリアー時に再生すべき演出を導き出して表示する
    /// </summary>
    private void PlayStageClearAdv()
    {
        // EventIDとStageIDを取得
        int ipEventId = PuzzleStageSelectInfo.GetInstance().SelectEventId;
        // Decides which adventure to play and records that it played, so it is not repeated.
        // Example: stage 5 plays adventure 6 and sets that stage's map object status to Normal. A
        // player with no clear gets stageId 0 and adventure 1, guarded by the event progress step
        // instead.
        int stageId = PuzzleStageSelectInfo.GetInstance().SelectStageId;

        // 初クリア時はテーブルインデックスの参照が2になってるからstageId = 0を入れてテーブルインデックスの参照を1に調整する
        if (StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.IP, ipEventId) == 0)
        {
            stageId = 0;
        }

        if (stageId == 0)
        {
            // チュートリアルの場合は演出が終了しているかチェック
            int step = EventInfoManager.GetInstance().GetEventProgressStep(ipEventId);
            // A step above 0 means the first adventure was already shown; only m_IsNotProduction
            // is set and nothing plays.
            if (step > 0)
            {
                // 演出終了済み
                m_IsNotProduction = true;
                return;
            }

            // 初回演出終了
            EventInfoManager.GetInstance().UpdateEventProgressStep(ipEventId, 1);
        }
        else
        {
            // 演出終了済みの場合は演出を行わない
            if (StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.IP, ipEventId, stageId) != AppDefine.MapObjectGetStatus.None)
            {
                m_IsNotProduction = true;
                return;
            }

            // プレイしたステージを記録する
            Connections connection = new Connections();
            // The status is written before the adventure starts, so a repeat visit takes the early
            // return above.
            connection.UpdateStageList(AppDefine.EventType.IP, ipEventId, stageId, AppDefine.MapObjectGetStatus.Normal);
        }

        // 演出を表示してからヘルプを表示する
        if (EventInfoManager.GetInstance().IsViewFirstHelp(ipEventId))
        {
            // ファーストヘルプを見ていない場合
            AdvManager.PlayIPEventAdvAsync(
                ipEventId,
                (stageId + 1),
                null,
                () =>
                {
                    // After the adventure and the fade-in, input is freed and the first adventure
                    // is marked as ended. The help coroutine is registered with AppSystemManager
                    // rather than started on this object. This branch is the only one that passes
                    // the pause handler.
                    this.StartCoroutine(this.PlayHeaderUIFadeInAnimation(() =>
                    {
                        this.m_IsNotProduction = true;
                        this.EndFirstAdv();
                        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnOpenFirstHelpWindow(() =>
                        {
                            // プレイヤーがマップを操作できるようになったタイミングでステージ画面呼び出しチェック
                            this.OnPlayerFreeToControl();
                        }));
                    }));
                },
                 this.OnFirstAdvSystemPause);
        }
        else
        {
            // ファーストヘルプを見ている場合
            AdvManager.PlayIPEventAdvAsync(
                ipEventId,
                (stageId + 1),
                null,
                () =>
                {
                    // 見た時の実装
                    this.StartCoroutine(this.PlayHeaderUIFadeInAnimation(() =>
                    {
                        // Input is freed only after the header fade-in finishes; no pause handler
                        // is passed, so the first-adventure step does not advance on this path.
                        this.m_IsNotProduction = true;

                        // プレイヤーがマップを操作できるようになったタイミングでステージ画面呼び出しチェック
                        this.OnPlayerFreeToControl();
                    }));
                },
                null);
        }
    }

    /*
     * プレイヤーが操作できるようになったタイミングでの処理
      */
    private void OnPlayerFreeToControl()
    {
        // Common hand-off after every path in this class that gives control back to the player.
        this.CheckInitViewMode();
    }

    /*
     * サブメニューから遷移してステージ画面やマップ画面を表示するかどうかを確認する
     */
    private void CheckInitViewMode()
    {
        // ヴィランズポップアップ確認
        var showingVillainPopup = VillainsEncounter.CheckVillainsEncountPopup();
        // The villain popup takes priority; when it shows, the view mode stays set for a later
        // call.
        if (showingVillainPopup)
        {
            return;
        }

        // ポップアップが表示されている場合はスキップ
        if (PopupWindowManager.GetInstance().IsExistAnyWindow())
        {
            return;
        }

        // NONEの場合は処理しない
        if (this.m_InitViewMode == MapManager.ViewMode.None)
        {
            return;
        }


        // Only SelectStageDetail acts, opening the stage chosen in the card scene as a pushed
        // window; any mode that reaches this point is reset, so it acts once.
        switch (this.m_InitViewMode)
        {
            // ステージカードはMap画面の動作
            case MapManager.ViewMode.SelectStageDetail:
                var id = PuzzleStageSelectInfo.GetInstance().SelectStageIdFromCardScene;
                this.OnOpenStageDetail(id, true);
                break;
        }
        this.m_InitViewMode = MapManager.ViewMode.None;
    }

    /*
     * フェードが終了するまで待機する
     */
    private IEnumerator OnWaitFadeEndForAdv()
    {
        // Polls every frame until the fade manager reports no fade in progress.
        while (SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.None)
        {
            yield return null;
        }

        this.PlayStageClearAdv();
    }

    /*
     * フェードが終了したらシステム再始動
     */
    private IEnumerator OnWaitFadeEndForAdvSystemPause()
    {
        // Used only for the pause that raises the step to 2; later pauses restart without waiting.
        while (SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.None)
        {
            yield return null;
        }

        // 演出再開
        if (!AdvManager.IsExist)
        {
            yield break;
        }

        AdvManager.GetInstance().SystemRestart();
    }

    /*
     * ファーストヘルプを開く
     */
    private IEnumerator OnOpenFirstHelpWindow(System.Action endCallback = null)
    {
        // ファーストヘルプを見たと言う情報を通知する
        int ipEventid = PuzzleStageSelectInfo.GetInstance().SelectEventId;
        // The help is marked as seen before it opens; the coroutine then polls until no popup of
        // any kind remains open.
        EventInfoManager.GetInstance().DoneFirstHelp(ipEventid);

        // ヘルプを表示
        EventInfoManager.GetInstance().OpenHelp(ipEventid, false, false);
        
        // ヘルプが終了するのを待つ
        while (PopupWindowManager.GetInstance().IsExistAnyWindow())
        {
            yield return null;
        }
        if (endCallback != null)
        {
            endCallback();
        }
    }
    #endregion Adventure

    #region UI

    // 通販商品取得
    private IEnumerator FetchShopGems()
    {
        // Starts the gem shop request and polls ApiDataManager's busy flag every CONNECTION_WAIT
        // seconds. The packet result only decides an early exit, and SetGemSaleDisplay later
        // checks for itself whether the data exists.
        Connections connection = new Connections();
        int packetNumber = connection.FetchGemsShop();

        while (ApiDataManager.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();
        connection = null;

        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield break;
        }
    }

    #region SaleDisplay
    /*
     * セール表示を設定する
     */
    private void SetHeartSaleDisplay()
    {
        // Hides the heart banner first so every early return leaves it hidden; only the Sale type
        // shows it.
        if (this.m_HeartSaleBase != null)
        {
            this.m_HeartSaleBase.SetActive(false);
        }

        ShopData shop = (ShopData)GamePlayData.GetInstance().apiData[ApiDataType.item_shop_data];
        if(shop == null)
        {
            return;
        }

        // アイテム欄のハートを抽出する
        var shopItemInfo = shop.FetchShopItems(ShopID.NormalShop);
        // Keeps shop items whose obj_id is 2, then takes the one with the smallest id; its
        // sale_type selects the banner state.
        var shopItemHeart = shopItemInfo.FindAll((ShopItemData t) => t.obj_id == 2);

        if(shopItemHeart == null || shopItemHeart.Count <= 0)
        {
            return;
        }

        // 最安値のハートを抽出する
        var minId = shopItemHeart.Min((ShopItemData t) => t.id);
        var heartPrice = shopItemHeart.Find((ShopItemData t) => t.id == minId);
        if (heartPrice == null)
        {
            // 見つからなかったら中断
            return;
        }


        switch ((AppDefine.SALETYPE)heartPrice.sale_type)
        {
            case AppDefine.SALETYPE.None:
                // セールなし
                break;
            case AppDefine.SALETYPE.Sale:
                // 通常セール中
                if (this.m_HeartSaleBase != null)
                {
                    this.m_HeartSaleBase.SetActive(true);
                }
                break;
            case AppDefine.SALETYPE.Extra:
                // おまけ中
                break;
            default:
                break;
        }
    }

    /*
     * ジェムセールの設定
     */
    private void SetGemSaleDisplay()
    {
        // 最初にリセットしとく
        if (this.m_GemSaleBase != null)
        {
            this.m_GemSaleBase.SetActive(false);
        }
        if (this.m_GemSaleText != null)
        {
            this.m_GemSaleText.SetActive(false);
        }
        if (this.m_GemExtraText != null)
        {
            this.m_GemExtraText.SetActive(false);
        }

        //------------------------------------
        // shopにある品が揃っていないパターンに対応するため確認しながら処理する
        //------------------------------------

        // データが確保できていない場合は処理を行わない
        if (!GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.gem_shop_data))
        {
            return;
        }

        // The first entry with a non-zero sale_type decides the state; with none, saleType stays
        // None and all three objects stay hidden. Sale shows the base with the sale text; Extra
        // shows the base with the extra text.
        List<ShopGemData> shopGemData = (List<ShopGemData>)GamePlayData.GetInstance().apiData[ApiDataType.gem_shop_data];
        if (shopGemData == null)
        {
            return;
        }

        ShopGemData saleData = shopGemData.Find((_data) => _data.sale_type != 0);
        AppDefine.SALETYPE saleType = AppDefine.SALETYPE.None;
        if (saleData != null)
        {
            saleType = (AppDefine.SALETYPE)saleData.sale_type;
        }

        switch (saleType)
        {
            case AppDefine.SALETYPE.None:
                // セールなし
                break;
            case AppDefine.SALETYPE.Sale:
                // 通常セール中
                if (this.m_GemSaleBase != null)
                {
                    this.m_GemSaleBase.SetActive(true);
                }
                if (this.m_GemSaleText != null)
                {
                    this.m_GemSaleText.SetActive(true);
                }
                break;
            case AppDefine.SALETYPE.Extra:
                // おまけ中
                if (this.m_GemSaleBase != null)
                {
                    this.m_GemSaleBase.SetActive(true);
                }
                if (this.m_GemExtraText != null)
                {
                    this.m_GemExtraText.SetActive(true);
                }
                break;
            default:
                break;
        }

        return;
    }
    #endregion SaleDisplay

    /*
     * IPMapにあるUIのフェードインアニメーションを再生する
     */
    public IEnumerator PlayHeaderUIFadeInAnimation(Action endCallback)
    {
        // Marks fading for the duration of the run. The Animators are switched on only for the
        // fade and off again once every animation has stopped. endCallback runs before
        // m_IsUIFading is cleared.
        if (this.m_IsUIFading)
        {
            yield return null;
        }
        this.m_IsUIFading = true;

        // All four animations start before any wait, and the waits then run in turn, so the total
        // wait is roughly that of the longest animation.
        if (m_PlayerInfoUIAnimation != null)
        {
            var a = m_PlayerInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;

                // PlayerInfoUIは 0 が フェードインアニメーションなので0を指定
                m_PlayerInfoUIAnimation.Play(0);
            }
        }

        if (m_SubMapInfoUIAnimation != null)
        {
            var a = m_SubMapInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;

                // PlayerInfoUIは 0 が フェードインアニメーションなので0を指定
                m_SubMapInfoUIAnimation.Play(0);
            }
        }

        if (m_IPCompInfoUIAnimation != null)
        {
            var a = m_IPCompInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;

                // PlayerInfoUIは 0 が フェードインアニメーションなので0を指定
                m_IPCompInfoUIAnimation.Play(0);
            }
        }

        if (m_IPFooterInfoUIAnimation != null)
        {
            var a = m_IPFooterInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;
                // PlayerInfoUIは 0 が フェードインアニメーションなので0を指定
                m_IPFooterInfoUIAnimation.Play(0);
            }
        }

        // アニメーション終了待ち
        if (m_PlayerInfoUIAnimation != null)
        {
            while (m_PlayerInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }
        if (m_SubMapInfoUIAnimation != null)
        {
            while (m_SubMapInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_IPCompInfoUIAnimation != null)
        {
            while (m_IPCompInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_IPFooterInfoUIAnimation != null)
        {
            while (m_IPFooterInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        // アニメFBX不具合対応で、
        // フェードインからエクスポートなしのアニメーションへ遷移する時に
        // 下の無駄なエクスポートが行われる事があるので、
        // アニメーションが終了したらアニメータ側を切る
        if (m_PlayerInfoUIAnimation != null)
        {
            var a = m_PlayerInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = false;
            }
        }

        if (m_SubMapInfoUIAnimation != null)
        {
            var a = m_SubMapInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = false;
            }
        }

        if (m_IPCompInfoUIAnimation != null)
        {
            var a = m_IPCompInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = false;
            }
        }

        if (m_IPFooterInfoUIAnimation != null)
        {
            var a = m_IPFooterInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = false;
            }
        }

        // アニメーション終了
        if (endCallback != null)
        {
            endCallback();
        }


        this.m_IsUIFading = false;
    }

    /*
     * IPMapにあるUIのフェードアウトアニメーションを再生する
     */
    public IEnumerator PlayHeaderUIFadeOutAnimation()
    {
        // Unlike the fade-in, this returns at once without playing anything when a fade is already
        // running, and it leaves the Animators enabled afterwards.
        if (this.m_IsUIFading)
        {
            yield break;
        }
        this.m_IsUIFading = true;

        if (m_PlayerInfoUIAnimation != null)
        {
            var a = m_PlayerInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;

                // 1 が フェードアウトアニメーションなので1を指定
                m_PlayerInfoUIAnimation.Play(1);
            }
        }

        if (m_SubMapInfoUIAnimation != null)
        {
            var a = m_SubMapInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;

                // 1 が フェードアウトアニメーションなので1を指定
                m_SubMapInfoUIAnimation.Play(1);
            }
        }


        if (m_IPCompInfoUIAnimation != null)
        {
            var a = m_IPCompInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;

                // 1 が フェードアウトアニメーションなので1を指定
                m_IPCompInfoUIAnimation.Play(1);
            }
        }


        if (m_IPFooterInfoUIAnimation != null)
        {
            var a = m_IPFooterInfoUIAnimation.GetComponent<Animator>();
            if (a != null)
            {
                a.enabled = true;
                // 1 が フェードアウトアニメーションなので1を指定
                m_IPFooterInfoUIAnimation.Play(1);
            }
        }

        // アニメーション終了待ち
        if (m_PlayerInfoUIAnimation != null)
        {
            while (m_PlayerInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }
        if (m_SubMapInfoUIAnimation != null)
        {
            while (m_SubMapInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_IPCompInfoUIAnimation != null)
        {
            while (m_IPCompInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_IPFooterInfoUIAnimation != null)
        {
            while (m_IPFooterInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        this.m_IsUIFading = false;
    }
    #endregion UI

    #region Properties and Field etc
    // サブマップIDの最大値
    static readonly int MaxSubMapID = 3;
    #endregion Properties and Field etc
}
