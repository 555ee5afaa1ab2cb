/*
 * Runs the app's scene lifecycle for the whole session from one persistent singleton. Start and
 * ChangeScene both launch the OnChangeScene coroutine. It fades out, tells the old scene's
 * IAppSceneSystemEventListener to quit, waits for network and popups, loads the scene named after
 * the SceneId, and then starts and awaits the new listener before fading in. Update runs timers
 * every frame, but it skips back-button and memory-refresh handling while m_IsSceneChanging is
 * set. Shared state also includes a 16-slot parameter array for passing data between scenes and a
 * counter that nests touch-input disabling on the current EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;


public class AppSystemManager : SingletonDontDestroyMonoBehaviour<AppSystemManager>
{
    /// <summary>
    /// Target frame rate per scene, indexed by the SceneId's integer value, so entries must stay in
    /// enum order. For example, IPMap is 3, so it gets HIGH. None (-1) or any index past the end
    /// falls back to MEDIUM in OnChangeScene.
    /// </summary>
    private static readonly FPS_RATE[] SceneFPSTable = new FPS_RATE[] {
        FPS_RATE.MEDIUM,    // Title
        FPS_RATE.MEDIUM,    // StartupMap
        FPS_RATE.MEDIUM,    // NormalMap
        FPS_RATE.HIGH,      // IPMap
        FPS_RATE.HIGH,      // Puzzle
        FPS_RATE.MEDIUM,    // VillainsPuzzle.
        FPS_RATE.HIGH,      // InfinityPuzzle.
        FPS_RATE.MEDIUM,    // Card
        FPS_RATE.HIGH,      // Gacha.
    };

    public enum SceneId
    {
        /// <summary>
        /// None marks that no scene is known yet. OnChangeScene uses it to choose the first-launch
        /// branch, and it is the reset value for m_NextSceneId.
        /// </summary>
        None            = -1,
        /// <summary>
        /// OnChangeScene loads scenes by passing these member names to SceneManager, so each name
        /// must match a scene in the build. The initial branch also parses the active scene's name
        /// back into this enum.
        /// </summary>
        Title           = 0,    // タイトル.
        StartupMap      = 1,    // スタートアップマップ.
        NormalMap       = 2,    // 通常マップ.
        IPMap           = 3,    // IPマップ.
        Puzzle          = 4,    // パズル.
        VillainsPuzzle  = 5,    // VillainsPuzzle.
        InfinityPuzzle  = 6,    // INFINITYパズル.
        Card            = 7,    // カード図鑑.
        Gacha           = 8,    // ガチャ.
        /// <summary>
        /// Count of real scenes; it equals the length of SceneFPSTable.
        /// </summary>
        Max,                    // 終端.
    }

    public SceneId CurrentScene { get { return m_CurrentSceneId; } }

    /// <summary>
    /// True from the start of OnChangeScene until its final step, and ChangeScene ignores requests
    /// while it is set. ForceGoToTitle clears it by hand after stopping the coroutine.
    /// </summary>
    bool m_IsSceneChanging = false;

    [SerializeField]
    GameObject m_SceneFadeObject = null;
    /// <summary>
    /// Component on the instance that CheckSceneFadeObject creates from m_SceneFadeObject. It stays
    /// null when no prefab is assigned, and every fade path checks for that.
    /// </summary>
    SceneFadeAnimation m_SceneFadeAnimation = null;
    
    private SceneId m_CurrentSceneId = SceneId.None;
    private SceneId m_NextSceneId = SceneId.None;

    /// <summary>
    /// Cached by SearchSceneListener. OnChangeScene nulls it after loading, so the next search
    /// finds the new scene's listener instead of the one from the unloaded scene.
    /// </summary>
    private IAppSceneSystemEventListener    m_CurrentSceneListener  = null;
    private EventSystem                     m_CurrentEventSystem    = null;
    private int                             m_EventSystemOffCounter = 0;
    private bool                            m_IsApplicationQuit     = false;
    private IEnumerator                     m_ChangeSceneEnumerator = null;

    public bool IsSceneChanging { get { return m_IsSceneChanging; } } 

    /// <summary>
    /// 指定 SceneId がパズルシーンかどうかチェック.
    ///
    /// <param name="current">m_CurrentSceneId か、SceneManager.GetActiveScene().buildIndex を SceneId に変換した値.</param>
    /// </summary>
    public bool IsPuzzleScene()
    {
        return IsPuzzleScene( CurrentScene );
    }
    public bool IsPuzzleScene( SceneId current )
    {
        return ( current == SceneId.Puzzle || current == SceneId.VillainsPuzzle || current == SceneId.InfinityPuzzle );
    }

    public bool IsPuzzleSceneBuildIndex(int buildIndex)
    {
        // Compares a raw build index with the enum values. The result is correct only while the
        // build settings list scenes in the same order as SceneId.
        return (buildIndex == (int)SceneId.Puzzle || buildIndex == (int)SceneId.VillainsPuzzle || buildIndex == (int)SceneId.InfinityPuzzle);
    }

    public bool IsSceneFade()
    {
        // Two fade sources count: the scene-transition animation hiding the screen, or FadeManager
        // being in any state other than None.
        if( m_SceneFadeAnimation != null && m_SceneFadeAnimation.IsSceneHide )
            return true;
        // Any FadeManager status other than None counts as faded. A transition waits for Idle
        // after its fade-out and for None after its fade-in.
        return !( SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() == FadeManager.FadeStatus.None );
    }
    
    /// <summary>
    /// Narrower than IsSceneFade: true only while a fade is moving. That means the transition
    /// animation is playing or FadeManager is in In or Out, not resting in Idle.
    /// </summary>
    public bool IsPlaySceneFade()
    {
        if( m_SceneFadeAnimation != null && m_SceneFadeAnimation.IsPlaying )
            return true;
        FadeManager.FadeStatus eStat = SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus();
        return ( eStat == FadeManager.FadeStatus.In || eStat == FadeManager.FadeStatus.Out );
    }  

    public bool IsCurrentScene(SceneId sceneId) {
        return this.m_CurrentSceneId == sceneId;
    }

    // アプリケーションが終了されたか
	public bool IsApplicationQuit { get { return m_IsApplicationQuit; } }

	public bool     IsTitle { get {return ( CurrentScene == SceneId.Title ); } }

    //================================================================
    /// <summary>
    ///  起動.
    /// </summary>
    //================================================================
    void Start()
    {
        // START時はフェードアウトするようにフラグ追加
        SingletonMonoBehaviour<FadeManager>.GetInstance().FadeOut(100f);

        // First launch starts OnChangeScene with m_CurrentSceneId still None, so it takes the
        // master-data branch rather than loading a scene.
        m_IsApplicationQuit = false;
        m_CurrentSceneListener = null;
        m_CurrentEventSystem = null;
        // 端末に保存したゲーム情報 (遭遇中のヴィランズ) の読み込み
        SingletonMonoBehaviour<GamePlayData>.GetInstance().LocalDataLoad();
        m_ChangeSceneEnumerator = OnChangeScene();
        StartCoroutine(m_ChangeSceneEnumerator);
    }


    //================================================================
    /// <summary>
    ///  毎フレーム更新.
    /// </summary>
    //================================================================
	void Update() {

        // Exclusion buttons and the graphics manager use scaled delta time, while the timer uses
        // real time since startup. All three update even during a scene change, before the early
        // return below.
        float tmDeltaTime = Time.deltaTime;

        // 除外ボタンシステムの時間を更新.
        ExclusionButton.UpdateExclusionState(tmDeltaTime);

        // タイマー更新
        TimerSetting.GetInstance().Execute(Time.realtimeSinceStartup);

        // グラフィクスマネージャの更新.
        GraphicsManager.Update(tmDeltaTime);

        // シーン切り替え中は何もしない.
        if (m_IsSceneChanging)
            return;

        // 端末の「戻る」ボタンのチェック.
        if (CheckBackButton())
        {
            // A consumed back press ends the frame here, so a memory refresh waits until a later
            // frame.
            return;
        }

        // メモリリフレッシュ
        UpdateMemoryRefresh();
    }


    //================================================================
    /// <summary>
    ///  アプリケーションの状態が変わった場合に呼び出される.
    /// </summary>
    //================================================================
    void OnApplicationPause(bool pauseStatus)
    {
        // Order is mirrored between the two cases. On pause the scene listener is told first and
        // the timer and local push are suspended after. On resume the timer resumes before the
        // listener hears about it.
        if(pauseStatus)
        {
            // ポーズ.
            if(SearchSceneListener())
            {
				m_CurrentSceneListener.OnSuspend();
            }
            TimerSetting.GetInstance().AppSuspend();
            LocalPushManager.GetInstance().OnSuspend();
        }
        else
        {
            // リジューム.
            TimerSetting.GetInstance().AppResume();
            if(SearchSceneListener())
            {
				m_CurrentSceneListener.OnResume();
            }
			LocalPushManager.GetInstance().OnResume();
	    }
    }

    //================================================================
    /// <summary>
    ///  アプリケーション終了時.
    /// </summary>
    //================================================================
    protected override void OnApplicationQuit()
    {
		// The base singleton runs its quit handling first; IsApplicationQuit then lets other code
		// tell shutdown apart from normal teardown.
		base.OnApplicationQuit();
        m_IsApplicationQuit = true;
    }

    
    //================================================================
    /// <summary>
    /// 各シーンで端末の「戻る」ボタンを押下されたか検出する為に通知する.
    /// </summary>
    //================================================================
    private static PopupWindowBase popupwindow = null;
    /// <summary>
    /// Shows the quit confirmation once. The static popupwindow reference blocks a second window
    /// while one is open, and the method returns true either way so the key press counts as
    /// handled.
    /// </summary>
    static public bool OnClickBackButton()
    {
        // ダブルコール対策
        if (popupwindow == null)
        {
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_Title, "確認");
            PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_Text, "アプリを\n終了しますか？");
            // Yes quits through OnAppEnd. No goes through OnCloseWindow, which clears popupwindow
            // so the dialog can appear again.
            PopupWindowManager.TempInitParam.Add(YesNoWindow.InitParameter.CbYes, (Action)OnAppEnd);
            PopupWindowManager.TempInitParam.Add(YesNoWindow.InitParameter.CbNo, (Action)OnCloseWindow);
            popupwindow = PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.YesNo, PopupWindowManager.TempInitParam);
        }

        return true;
    }

    static private void OnAppEnd()
    {
        // アプリケーション終了.
        Application.Quit();
    }

    static private void OnCloseWindow()
    {
        popupwindow = null;
        PopupWindowManager.GetInstance().PopWindow();
    }

    /// <summary>
    /// Gives the Android back key to the first handler that wants it, in this order. When the
    /// app-end flag is set, the quit dialog comes first. Then come the opening movie skip, open
    /// popups, AdvManager if it exists, and finally the current scene's listener. A false result
    /// means nobody handled the key.
    /// </summary>
    private bool CheckBackButton()
    {
        // アンドロイド端末以外は以降処理無し.
        if (Application.platform != RuntimePlatform.Android )
            return false;
        
        // 「戻る」ボタンの押下判定.
        if (!Input.GetKeyDown(KeyCode.Escape))
            return false;

        // アプリ終了時は以降処理無し.
        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().IsAppEnd)
        {
			// Once the app-end flag is set, every back press goes to the quit dialog and none of
			// the later handlers run.
			return OnClickBackButton();
        }
		
        // テンプレートOPムービー
		if( TitleOpeningObject.instance != null ){
			TitleOpeningObject.instance.MovieSkip();
			return true;
		}
		
		// ポップアップ
        if (PopupWindowManager.GetInstance().OnPressBackKey() == true)
        {
            return true;
        }

		if( SingletonMonoBehaviour<AdvManager>.IsExist && SingletonMonoBehaviour<AdvManager>.GetInstance().OnPressBackKey()){
			return true;
		}
        
        // シーンごとの処理へ移る.
        if(SearchSceneListener())
        {
			return m_CurrentSceneListener.OnClickBackButton();
        }

        return false;
    }


    //================================================================
    /// <summary>
    /// シーン切り替え用パラメータを設定.
    /// </summary>
    //================================================================
    private const int SCENE_CHG_PARAM_LENGTH = 16;

    /// <summary>
    /// シーン切り替え用パラメータの番号 (呼び出し側の取り決め)。0: 行き先の表示モード、1: 戻り先シーン、2: 戻り先の表示モード。
    /// </summary>
    public enum SceneChangeParam
    {
        Scene_SubId             = 0,    // 行き先シーンの表示モード (マップの ViewMode、カードの ViewMode、ガチャ種類).
        Scene_TargetId          = 1,    // 戻り先シーン.
        ViewMode                = 2,    // 戻り先マップの表示モード.
        /// <summary>
        /// Aliases sharing the slots of Scene_TargetId (1) and ViewMode (2), so writing through
        /// either name overwrites the other.
        /// </summary>
        BEFORE_SCENE_KIND       = Scene_TargetId,
        BEFORE_MAP_VIEW_MODE    = ViewMode,
    }
    /// <summary>
    /// Filled by callers before ChangeScene. OnChangeScene clears it only after the new scene's
    /// listener reports that it is initialized, so the new scene must read its values during
    /// startup.
    /// </summary>
    object[] m_SceneChangeParam = new object[SCENE_CHG_PARAM_LENGTH];
    public void SetSceneChangeParam(int index, object param)
    {
        // An out-of-range index is ignored without any log.
        if(index < 0 || index >= SCENE_CHG_PARAM_LENGTH)
        {
            return;
        }
        m_SceneChangeParam[index] = param;
    }

    //================================================================
    /// <summary>
    /// シーン切り替え用パラメータを取得.
    /// </summary>
    //================================================================
    public T GetSceneChangeParam<T>(int index, T errCode)
    {
        // Returns errCode in three cases: an out-of-range index, an empty slot, or a cast that
        // fails. For example, an int stored as object cannot be unboxed as long. That throws
        // InvalidCastException, which is logged here and turns into errCode.
        if (index < 0 || index >= SCENE_CHG_PARAM_LENGTH)
        {
            return errCode;
        }

        if (m_SceneChangeParam[index] == null)
        {
            return errCode;
        }

        try
        {
            return (T)m_SceneChangeParam[index];
        }
        catch (Exception e)
        {
            Log.e("GetSceneParam [" + index + "] Error : " + e.ToString());
            return errCode;
        }
    }

    //================================================================
    /// <summary>
    /// シーン切り替え用パラメータをクリア.
    /// </summary>
    //================================================================
    private void ClearSceneChangeParam()
    {
        for (int i = 0; i < SCENE_CHG_PARAM_LENGTH; ++i)
        {
            m_SceneChangeParam[i] = null;
        }
    }
    
    //================================================================
    /// <summary>
    /// シーン切り替え.
    /// </summary>
    //================================================================
    public void ChangeScene(SceneId sceneId)
    {
        // A request made during a transition is dropped, not queued.
        if (m_IsSceneChanging)
        {
            return;
        }

        // LW-930 [BuyID=1] [GashaMain]メンテナンス中でもリロードすると遷移できてしまう対策
        if (HTTP.GetInstance().GashaMaintenanceMode && sceneId == SceneId.Gacha)
        {
            string gashaMaintenanceDetail = HTTP.GetInstance().GashaMaintenanceDetail;
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(MaintenanceWindow.InitParameter.MaintenanceDetail, gashaMaintenanceDetail);
            PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam);
            return;
        }

        Log.i("@@ ChangeScene:" + sceneId);
        m_NextSceneId = sceneId;

        // The enumerator is kept so ForceGoToTitle can stop this exact coroutine instance.
        m_ChangeSceneEnumerator = OnChangeScene();
        StartCoroutine(m_ChangeSceneEnumerator);
    }


    //================================================================
    /// <summary>
    /// シーンフェード参照または、オブジェクト生成.
    /// </summary>
    //================================================================
    private void CheckSceneFadeObject()
    {
        // Creates the transition-fade object at most once. It returns early when the object
        // already exists or no prefab is assigned, and it stops the new animation at once so
        // nothing plays until a transition asks for it.
        if (m_SceneFadeAnimation != null)
            return;

        if (m_SceneFadeObject == null)
            return;

        // オブジェクト生成
        GameObject go = UnityEngine.Object.Instantiate(m_SceneFadeObject);
        // Parented under FadeManager's GameObject with local transform values kept.
        go.transform.SetParent(FadeManager.GetInstance().gameObject.transform, false);

        m_SceneFadeAnimation = go.GetComponent<SceneFadeAnimation>();
        m_SceneFadeAnimation.Stop();
    }

    //================================================================
    /// <summary>
    /// シーン切り替え(コルーチン).
    /// </summary>
    //================================================================
    private IEnumerator OnChangeScene()
    {
        // One WaitForEndOfFrame instance is reused for every wait in this coroutine.
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        m_IsSceneChanging = true;

        // With a current scene, this is a normal transition. With None, it is first launch, where
        // the active scene is only identified, not loaded.
        if (m_CurrentSceneId != SceneId.None)
        {
            // シーン切り替え前のシーンがある場合、そのシーンを終了させる.
            Log.i("@@ Start SceneChange: " + m_CurrentSceneId + "=>" + m_NextSceneId);

            // フェードの参照を保持する.
            CheckSceneFadeObject();

            // IsSceneFadeOn stays true from here until the new scene's fade-in animation ends
            // further down.
            SingletonMonoBehaviour<FadeManager>.GetInstance().IsSceneFadeOn = true;

            //----------------------------------------------------------------
            // フェード
            if (m_SceneFadeAnimation != null && m_SceneFadeAnimation.CheckSceneChange(m_CurrentSceneId, m_NextSceneId))
            {
                // シーン転移フェード開始
                m_SceneFadeAnimation.Play(false);

                // フェードが終了するまで待機
                while (m_SceneFadeAnimation.IsPlaying)
                {
                    yield return wait;
                }

                // シーン転移中のフェードアウト無効
                SingletonMonoBehaviour<FadeManager>.GetInstance().FadeOut(1000.0f);
            }
            else
            {
                // 通常白フェードアウト
                SingletonMonoBehaviour<FadeManager>.GetInstance().FadeOut(1.0f);
            }

            // フェードが暗転するまで待機
            while (SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.Idle)
            {
                // FadeManager reaching Idle is what marks the fade-out as finished, so the old
                // scene is hidden before it is told to quit.
                yield return wait;
            }

            if (SearchSceneListener())
            {
                // The listener cached from the outgoing scene is told to quit.
                m_CurrentSceneListener.OnQuitScene();
            }

            // 通信が終わるまで待つ.
            while (ApiConnectManager.IsBusy)
            {
                // Loading waits until no API request is in flight, then clears the busy blocker so
                // the new scene starts unblocked.
                yield return wait;
            }
			// シーンが切り替わるごとに通信処理ブロッカーをリセットする
            ApiDataManager.GetInstance().ResetBusy();

            // タイトルへ戻る通信エラーがあった場合はシーン切替を行わずリターン
            if (HTTP.IsReturnTitleError()) yield break;

            LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);

            // ウィンドウ処理が終わるまで待つ.
            while (PopupWindowManager.GetInstance().IsAnimationAnyWindow())
            {
                yield return wait;
            }

            // SchemeのスタックウィンドウをクリアするのはLoadingCanvasとPopupWindow処理の影響を受けないここでやる
            PopupWindowManager.GetInstance().StackWindowInfo.Clear();

            // Letterboxing is switched on for every target scene except Title.
            UICanvasLetterBox.IsOn = !(m_NextSceneId == SceneId.Title);   // タイトル画面はレターボックスを表示しないよう指定

            // Loading
            yield return SceneManager.LoadSceneAsync(m_NextSceneId.ToString(), LoadSceneMode.Single);

            // This only raises the request flag. Update skips UpdateMemoryRefresh while a scene
            // change is running, so the actual refresh happens after this coroutine finishes.
            MemoryRefresh();

            // 移行先シーンをカレントシーンとする.
            m_CurrentSceneId = m_NextSceneId;

            // SEとかの音声をリロードする.
            yield return SoundManager.GetInstance().ReloadSound(m_CurrentSceneId.ToString());
            // Requested again after the sound reload; both requests collapse into one refresh
            // because the flag is a single bool.
            MemoryRefresh();
        }
        else
        {
            // First-launch path: shows the loading view and polls every frame until master data is
            // prepared.
            yield return wait;

            LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);

            // 初回はマスターデータの準備から(GameStart.mainは暗転スルー中なので、ローディング表示してます 次のローディングでマスターデータ同期呼び出しを入れたい）
            SingletonBase<MasterDataManager>.GetInstance().PrepareMasterLoad();
            while (!SingletonBase<MasterDataManager>.GetInstance().IsPrepared)
            {
                yield return null;
            }

            // 現在アクティブなシーンから割り出す
            try
            {
                // Enum.Parse throws for a scene name with no matching SceneId. The catch logs it
                // and leaves None, which then gets the MEDIUM frame rate and no scene-specific
                // header animation.
                m_CurrentSceneId = (SceneId)Enum.Parse(typeof(SceneId), SceneManager.GetActiveScene().name);
            }
            catch (Exception e)
            {
                Log.e(" @@ OnChangeScene(" + e.ToString() + ")");
                m_CurrentSceneId = SceneId.None;
            }
        }

        //-------------------------------------------------------------------------------------
        // FPS切り替え予定を確認.
        FPS_RATE eFpsRate = FPS_RATE.MEDIUM;
        // For example, Puzzle is 4, which selects HIGH.
        int iFpsIdx = (int)m_CurrentSceneId;
        if (iFpsIdx >= 0 && iFpsIdx < SceneFPSTable.Length)
            eFpsRate = SceneFPSTable[iFpsIdx];
        FpsSetting.GetInstance().ChangeFPS(eFpsRate);

        // 次シーンを空にしておく.
        m_NextSceneId = SceneId.None;

        // シーンリスナーを初期化.
        m_CurrentSceneListener = null;

        // シーンリスナーの確認
        if (SearchSceneListener())
        {
            // リスナーに対し、シーンレディ通知.
            m_CurrentSceneListener.OnStartScene();

            // 初期化が完了するまで待つ
            while (!m_CurrentSceneListener.IsSceneInitialized())
            {
                yield return wait;
            }
        }

        // シーン指定パラメータをリセットしておく.
        ClearSceneChangeParam();

        LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);

        // 自動遷移の場合、一気に表示
        if (m_CurrentSceneId == SceneId.NormalMap && MapManager.instance != null) {
            MapManager.instance.HideCustomModeUI();
            yield return StartCoroutine(MapManager.instance.PlayHeaderUIFadeOutAnimation(true));
        }
        if (m_CurrentSceneId == SceneId.StartupMap && StartupMapSceneManager.GetInstance() != null) {
            yield return StartCoroutine(StartupMapSceneManager.GetInstance().PlayHeaderUIFadeOutAnimation());
        }
        if (m_CurrentSceneId == SceneId.IPMap && IPMapManager.GetInstance() != null) {
            yield return StartCoroutine(IPMapManager.GetInstance().PlayHeaderUIFadeOutAnimation());
        }

        // フェードイン.
        SingletonMonoBehaviour<FadeManager>.GetInstance().FadeIn(1.0f);

        // シーンフェード開始
        if (m_SceneFadeAnimation != null)
        {
            m_SceneFadeAnimation.Play(true);
            while (m_SceneFadeAnimation.IsPlaying)
            {
                yield return wait;
            }
        }

        // シーンフェード終了
        SingletonMonoBehaviour<FadeManager>.GetInstance().IsSceneFadeOn = false;

        // フェードインが終わるまで待つ (FadeIn は None で終わる).
        while (SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.None)
        {
            yield return wait;
        }
        // The puzzle-check flag is reset only after a transition completes.
        MapUtils.isCheckGoToPuzzle = false;

        // 切り替えフラグを false へ.
        m_IsSceneChanging = false;

        // Cleared so a later ForceGoToTitle has nothing to stop.
        m_ChangeSceneEnumerator = null;
        yield break;
    }

    //================================================================
    /// <summary>
    /// シーンリスナーが見えているかをチェックする
    /// </summary>
    //================================================================
    private bool SearchSceneListener()
    {
        // A cached listener is returned without checking whether its scene is still loaded;
        // clearing it is left to OnChangeScene.
        if (m_CurrentSceneListener != null)
        {
            return true;
        }

        // Searches loaded objects for the first one implementing the interface; a scene with no
        // such object reports false.
        m_CurrentSceneListener = AppUtils.FindObjectOfInterface<IAppSceneSystemEventListener>();
        if (m_CurrentSceneListener == null)
        {
            return false;
        }

        return true;
    }

    //================================================================
    /// <summary>
    /// 強制的にタイトルへ戻る.
    /// </summary>
    //================================================================
    public void ForceGoToTitle()
    {
        Log.i("@@ ForceGoToTitle");

        // The order matters: the running transition is stopped and the flag cleared first, so the
        // guard in ChangeScene lets the Title request through even in the middle of a transition.
        PopupWindowManager.GetInstance().CloseWindow();
        ApiDataManager.GetInstance().ResetBusy();

        if (m_ChangeSceneEnumerator != null)
        {
            StopCoroutine(m_ChangeSceneEnumerator);
        }

        m_ChangeSceneEnumerator = null;
        m_IsSceneChanging = false;
        
        ChangeScene(SceneId.Title);
    }


    //================================================================
    /// <summary>
    /// 現在の EventSystem を確認.
    /// </summary>
    //================================================================
    private void CheckCurrentEventSystem()
    {
        // FindObjectOfType returns whichever EventSystem is present now, which can be a different
        // object after a scene load.
        EventSystem currentEventSystem = UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        if (currentEventSystem == m_CurrentEventSystem)
            return;

        m_CurrentEventSystem = currentEventSystem;

        // EventSystem が差し替わった場合、カウンターはリセットしておく.
        m_EventSystemOffCounter = 0;
    }

    //================================================================
    /// <summary>
    /// タッチ入力できるようにする.
    /// </summary>
    //================================================================
    public void TouchEventOn()
    {
        // Off and On calls nest like a counter. For example, Off, Off, On leaves the count at 1
        // and input disabled; only a second On brings it to 0 and enables it. Extra On calls never
        // push the count below 0.
        CheckCurrentEventSystem();

        if (m_EventSystemOffCounter > 0)
        {
            --m_EventSystemOffCounter;
        }

        // 操作可能なときは EventSystem を有効にする.
        if (m_CurrentEventSystem != null)
            m_CurrentEventSystem.enabled = (m_EventSystemOffCounter == 0);
    }

    //================================================================
    /// <summary>
    /// タッチ入力を無効にする.
    /// </summary>
    //================================================================
    public void TouchEventOff()
    {
        CheckCurrentEventSystem();

        // Every Off call disables input immediately, whatever the count was before.
        ++m_EventSystemOffCounter;
        
        // 基本的に EventSystem は常に無効化する.
        if (m_CurrentEventSystem != null)
            m_CurrentEventSystem.enabled = false;
    }



    //================================================================
    /// <summary>
    /// コルーチンの登録.
    /// </summary>
    //================================================================
    public Coroutine RegisterCoroutine(IEnumerator routine)
    {
        // Lets code without its own MonoBehaviour run coroutines on this persistent object; a null
        // routine yields null and starts nothing.
        if (routine == null)
            return null;
        return StartCoroutine(routine);
    }
    //================================================================
    /// <summary>
    /// コルーチンの登録解除.
    /// </summary>
    //================================================================
    public void UnRegisterCoroutine(IEnumerator routine)
    {
        if (routine == null)
            return;
        // StopCoroutine with an IEnumerator stops only a coroutine started with that same
        // enumerator instance.
        StopCoroutine(routine);
    }


    ////////////////////////////////////////////////////////
    /// メモリリフレッシュ要求が発生しているかどうか
    static private bool m_IsExecMemoryRefresh = false;

	/// <summary>
	/// メモリリフレッシュリクエスト
	/// </summary>
	static public void MemoryRefresh()
	{
		// Only raises a static flag, so any number of requests in one frame lead to a single
		// refresh on the next Update that gets past the scene-change and back-button checks.
		m_IsExecMemoryRefresh = true;
	}

	/// <summary>
	/// メモリリフレッシュを実行する
	/// </summary>
	private void UpdateMemoryRefresh()
	{
		// The resource manager refreshes first, then a full .NET collection runs, and the flag is
		// cleared last.
		if (m_IsExecMemoryRefresh == false)
		{
			return;
		}

		// リソースを解放
		ResourceManager.GetInstance().Refresh();
        // .NETガベージコレクション
        System.GC.Collect();

		m_IsExecMemoryRefresh = false;
	}


    //================================================================
    /// <summary>
    /// アプリのフェード.
    /// </summary>
    //================================================================
    // 黒いフェード
    public void FadeIn(NoParameterDel callback)
    {
        // Both wrappers start FadeCoroutine on this object and return immediately; the callback
        // runs when the animation ends.
        StartCoroutine(FadeCoroutine(true, callback));
    }
    public void FadeOut(NoParameterDel callback)
    {
        StartCoroutine(FadeCoroutine(false, callback));
    }

    //================================================================
    /// <summary>
    /// 黒だけのフェードアウト.
    /// </summary>
    //================================================================
    private IEnumerator FadeCoroutine(bool isFadeOut, NoParameterDel callback)
    {
        // Unlike a scene transition, this fade runs only the SceneFadeAnimation and not
        // FadeManager. Without a fade prefab it logs an error and ends without calling the
        // callback.
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        CheckSceneFadeObject();

        if (m_SceneFadeAnimation == null)
        {
            Debug.LogError("m_SceneFadeAnimation is not exist.");
            yield break;
        }

        // The scene-fade flag is raised before a false-argument animation plays and lowered after
        // a true-argument one finishes, so callers are expected to pair the two to set and clear
        // it.
        if (!isFadeOut) SingletonMonoBehaviour<FadeManager>.GetInstance().IsSceneFadeOn = true;
        m_SceneFadeAnimation.Play(isFadeOut);
        while (m_SceneFadeAnimation.IsPlaying)
        {
            yield return wait;
        }
        if (isFadeOut) SingletonMonoBehaviour<FadeManager>.GetInstance().IsSceneFadeOn = false;

        // フェードを呼び出し元で止める
        if (callback != null)
            callback();
    }
}
