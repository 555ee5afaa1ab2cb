using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PopupWindowManager : SingletonMonoBehaviour<PopupWindowManager>
{
    /// <summary>
    /// ポップアップの種類
    /// </summary>
    public enum PopupKind
    {
        None = -1,
        YesNo = 0,
        Ok,
        UserNews,
        WebView,
        WebViewMini,
        ConfirmWebView,
        SNSBtnDescription,
        MainMenu,
        StageStartGuide,
        //------------------------------------
        PuzzleHeartsShortage, // パズル受付不可状態
        LifePurchase, // 体力購入(ポップアップではないがポップアップと共通の仕組みで開くので)
        LifePurchaseConfirm, // 体力購入確認メッセージ
        LackGem, // ジェム不足
        GemPurchase, // ジェム購入
        PurchaseConfirm,    // 購入の確認
        PurchaseResult,     // 購入結果
        GemPurchaseConfirm,    // ジェム購入の確認
        GemPurchaseResult,     // ジェム購入結果
        TransactionNotice, // 取引きに関するお知らせ
        FundSettlement,         // 決済手段
        //------------------------------------
        // カード
        CardDetail,
        CardResultDetail,
        CardGrow,
        CardSeriesChoice,
        CardSorting,
        CardTradeNumSelect,
        CardTrade,
        CardTradeResult,
        CardTradeConfirm,
        //------------------------------------
        // ショップ
        ShopMain,
        ItemsShop,
        VipShopConfirm,
        CardPurchase,
        //------------------------------------
        // Social
        Friend,
        FriendRanking,
        FriendRequest,
        Mission,            // 進捗状況
        MissionClear,       // 報酬受け取り
        MailInfo,           // メール情報窓口
        GachaTutorial,      // ガチャ確認画面
        GachaConfirm,       // ガチャ結果確認
        FlowerPot,          // 花壇成長
        DropUsed,           // ドロップ使用
        Option,             // オプション
        Profile,            // プロフィール（新）
        NameChange,         // ユーザー名変更
        NameInit,           // ユーザー名初期化
        PinbatchList,       // ピンバッチ一覧（新）
        PinbatchDetailWindow,// ピンバッチの詳細
        SoundSetting,       // サウンド設定
        NotificationSetting,// プッシュ通知設定
        BirthdayInput,      // 生年月日 入力
        BirthdayConfirm,    // 生年月日 確認
        MinorConfirm,       // 未成年確認
        MinorGemLimitCaution,// 未成年のストレージアイテム購入上限
        PaidGemLimitCaution,// 有償ジェム購買回数超過
        Support,            // サポート
        Terms,              // 利用規約
        PurchaseHistory,    // 購入履歴
        GemNum,             // 所持ジェム枚数
        //------------------------------------
        // Stage
        Information,

        StageSelect,
        StageDetail,

        StageDetailTutorial, // チュートリアル用のステージ詳細

        StarDetail,

        QuestProgress,

        QuestClear,

        WorldSelect,

        EventReward,

        EventRanking,
        EventRankingSorting,

        EventEndInfo,

        //--------
        VillainsPrepare,
        DropEventPrepare,

        TutorialGuideWindow,
        TutorialClear,

        PuzzleTutorialWindow,
        PuzzleStageClear,
        PuzzleStageClearNonEvent,
        PuzzleDropClear,
        PuzzleGameOver,
        PuzzleStageStart,       // 開始前説
        PuzzlePause,            // 一時停止
        PuzzleRetry,            // もう一度
        PuzzleRetire,           // リタイア（ステージ選択画面に戻る）
        PuzzleContinue,         // キャンディを増やしてステージをクリア
        PuzzleBoardCheck,       // ボードチェック

        StageClearCompGet,
        TotalStarCompGet,       //  星数報酬
        DropTotalReward,        //  ドロップ数報酬

        VillainsEncount,

        // カスタムパーツ一覧
        CustomPartsList,
        CustomPartsDetail,
        PossessionCustomPartsList,
        CustomPartsSeriesFilter,
        CustomPartsTypeFilter,
        CustomPartsListFilter,

        //-----------------
        // サーバーとの通信
        HttpRetry,
        HttpOk,

        //-----------------
        // プレゼント
        PresentSort,
        PresentGet,

        //-----------------
        // ログインボーナス
        LoginBonus,
        LoginBonusGetItem,

        //-----------------
        // フレンドランキング報酬
        FriendRankingBonus,

        NewsWindow,
        ReviewWindow,

        // 引き継ぎ
        DataTransfer,
        DataTransferDescription,

        // 同意確認画面(利用規約,プライバシーポリシー)
        TeamsConfirmation,
        Maintenance,
		EmergencyMaintenance,
        PuzzleStartTutorial, //パズル開始前チュートリアル

        /// ポイントイベント
        PointEventTop = 112,                    // ポイントイベント 
        PointInsentiveWindow = 113,             // ポイントインセンティブ
        PointExchangeShopWindow = 114,          // 交換ショップポップアップ
        PointItemExchangeConfirmWindow = 115,   // アイテム交換確認ポップアップ

        FittingRoom = 116,                      // 着せ替え
        skillDetail = 117,						// スキル詳細
        CustomMapTutorialWindow = 118,			// カスタマップチュートリアルウインドウ

        TotalCoordinateWindow = 119,            //コーデ一覧ポップアップ
        
        Recommend = 120,                        // おすすめステージ

        //------------------------------
        // インフィニティドロップ
        InfinityPuzzleTop = 121,                // トップ
        InfinityPuzzleCardSorting = 122,        // カードソート
        InfinityPuzzleInsentive = 123,          // インセンティブ
        InfinityPuzzleRanking = 124,            // ランキング
        InfinityPuzzleResult = 125,             // リザルト
        InfinityPuzzleResultDetail = 126,       // リザルト 獲得報酬
        InfinityPuzzleResultTotalReward = 127,  // リザルト トータルリワード
        InfinityPuzzleSlayerWindow = 128,       // 対象キャラ選択ウィンドウ
        InfinityPuzzleTopNormal = 129,          // トップ　通常
        InfinityPuzzleContinueWindow = 130, // 通常ステージ リトライ
        PuzzleSortingWindow,
        PopupNonTitleWindow,
        ExitAnnounceWindow,

        Max
    }

    /// <summary>
    /// ポップアップのPath
    /// </summary>
    public readonly string[] PopupPath = new string[]
    {
        "YesNoWindow","OkWindow","UserNewsWindow","WebViewWindow","WebViewWindowMini","ConfirmWebViewWindow","SNSBtnDescriptionWindow","MainMenuWindow",
        "StageStartGuideWindow","PuzzleHeartsShortageWindow","LifePurchaseWindow","LifePurchaseConfirmWindow",
         "LackGemWindow","GemPurchaseWindow","PurchaseConfirmWindow","PurchaseResultWindow","GemPurchaseConfirmWindow","GemPurchaseResultWindow","TransactionNoticeWindow","FundSettlementWindow",
        //------------------------------------
        "CardDetailWindow","CardResultDetailWindow","CardGrowWindow","CardSeriesChoiceWindow",
        "CardSortingWindow","CardTradeNumSelectWindow","CardTradeWindow","CardTradeResultWindow","CardTradeConfirmWindow",
        //------------------------------------
        "ShopMainWindow","ItemsShopWindow",
        "VipShopConfirmWindow","CardPurchaseWindow",
        //------------------------------------
        "FriendListWindow","RankingFriendListWindow","FriendRequestWindow","MissionListWindow","MissionClearListWindow",
        "PresentListWindow","GachaTutorialWindow","GachaConfirmWindow","FlowerPotWindow", "DropUsedWindow","OptionWindow",
        "ProfileWindow","NameChangeWindow","NameChangeProfileWindow",
        "PinbatchListWindow","PinbatchDetailWindow","SoundSettingWindow","NotificationSettingWindow",
        "BirthdayInputWindow","BirthdayConfirmWindow","MinorConfirmWindow","MinorGemLimitCautionWindow","PaidGemLimitCautionWindow",
        "SupportWindow","TermsWindow","PurchaseHistoryWindow","GemNumWindow",
        //------------------------------------
        "InformationWindow",
        //--------
        "StageSelectWindow","StageDetailWindow",
        "StageDetailTutorialWindow",
        "StarDetailWindow",
        "QuestProgressWindow",
        "QuestClearWindow",
        "WorldSelectWindow",
        "EventRewardWindow",
        "EventRankingWindow",
        "EventRankingSortingWindow",
        "EventEndInfoWindow",
        //--------
        "VillainsPrepareWindow","DropEventPrepareWindow","TutorialGuideWindow","TutorialClearWindow",
        "PuzzleTutorialWindow",
        "PuzzleClearWindow",
        "PuzzleClearNonEventWindow",
        "PuzzleDropClearWindow",
        "PuzzleGameOverWindow",
        "PuzzleStartWindow","PuzzlePause","PuzzleRetryWindow","PuzzleRetireWindow","PuzzleContinueWindow","PuzzleBoardCheckWindow",
        "StageClearCompGetWindow",
        "TotalStarCompGetWindow",
        "DropTotalRewardWindow",
        "VillainsEncountWindow",
        // カスタムパーツ一覧
        "CustomPartsListWindow", "CustomPartsDetailWindow", "PossessionCustomPartsListWindow",
        "CustomPartsSeriesFilterWindow","CustomPartsTypeFilterWindow","CustomPartsListFilterWindow",
        //-----------------
        // サーバーとの通信
        "HttpRetryWindow",
        "OkWindow",
        //-----------------
        // プレゼント
        "PresentSortWindow",
        "PresentGetWindow",
        //-----------------
        // ログインボーナス
        "LoginBonusWindow",
        "LoginBonusGetItemWindow",
        //-----------------
        // フレンドランキング報酬
        "FriendRankingBonusWindow",
        // お知らせ
        "NewsWindow",
		// レビュー
		"ReviewWindow",
        // 引き継ぎ
        "DataTransferWindow","DataTransferDescriptionWindow",
        // 利用規約同意確認画面
        "TermsConfirmationWindow",
        // メンテナンス
        "MaintenanceWindow",
		"EmergencyMaintenanceWindow",
        //パズルチュートリアル
        "PuzzleStartTutorialWindow",
        
        /// ポイントイベント
        "PointEventTop", "PointInsentiveWindow", "PointExchangeShopWindow","PointItemExchangeConfirmWindow",

        // 着替え
        "FittingRoom","skillDetailWindow",
        //カスタムマップTutorialWindow
        "CustomMapTutorialWindow",
        // コーデ一覧
        "TotalCoordinateWindow",
        // おすすめステージ
        "RecomendWindow",
        // インフィニティドロップ
        "InfinityPuzzleTop", "InfinityPuzzleCardSorting", "InfinityPuzzleInsentive","InfinityPuzzleRanking","InfinityPuzzleResult",
        "InfinityPuzzleResultDetail", "InfinityPuzzleResultTotalReward", "InfinityPuzzleSlayerWindow", "InfinityPuzzleTopNormal",
        "InfinityPuzzleContinueWindow",
        // パズルソートWindw
        "PuzzleSortingWindow",
        // タイトルWindw
        "PopupNonTitleWindow",
        // パズル終了前再確認
        "ExitAnnounceWindow",
    };

    const string POPUP_PATH_FORMAT = "Prefabs/PopupWindow/{0}";

    // 画面の背景
    public enum WindowBackMode : byte
    {
        None = 0,       // 背景なし
        Black,          // 黒で統一
        ScreenShot,     // 現在の画面での背景
    }

    // 背景プレハブの種類
    public enum WindowBackType
    {
        Default = 0,
        Continue,
        Menu = 1,       // 旧版の名前: PopWindow((int)Menu) で1枚閉じて下のメニューに戻る
    }

    // 旧版の初期化キー (番号は受け取る側のウィンドウが読むキー)
    public enum InitParamKey
    {
        GiftType = 2,       // 報酬一覧のイベント種類 (AppDefine.EventType)
        INIT_DATA = 999,    // ウィンドウ固有のパラメータ一式 (各ウィンドウの Param)
    }

    // 旧版のWebビューの初期化キー
    public enum WebParameterID
    {
        TITLE = PopupWindowBase.kInit_Param_Index_Title,
        URL = PopupWindowBase.kInit_Param_Index_URL,
        CLOSE_BUTTON_TEXT = PopupWindowBase.kInit_Param_Index_Positive_Text,
        EXCEPTION_URL_LIST = 7,     // ビューの外で開くURLの一覧 (今のWebビューは使わない)
    }

    /// <summary>
    /// 現在登録されているスタックの情報をもらう
    /// </summary>
    /// <value>The stack window information.</value>
    public StackWindow StackWindowInfo { get { return m_StackWindowInfo; } }

    // スタックの情報
    public class StackWindow
    {
        private Action m_CallBack = null;
        public List<WindowInfo> m_WindowInfoList = new List<WindowInfo>();

        public void Clear()
        {
            m_WindowInfoList.Clear();
            m_CallBack = null;
        }

        public void SetEndCallback(Action callBack)
        {
            m_CallBack = callBack;
        }

        public void PushInfo(PopupKind kind, Dictionary<int, object> info)
        {
            m_WindowInfoList.Add(new WindowInfo(kind, info));
        }

        public WindowInfo PopInfo()
        {
            if (m_WindowInfoList.Count <= 0)
            {
                return null;
            }

            WindowInfo info = m_WindowInfoList[0];
            m_WindowInfoList.RemoveAt(0);

            return info;
        }

        public void CallBackOpenWindowWithoutClearLog() {
            WindowInfo info = PopInfo();

            if( info == null )
            {
                GetInstance().PopWindow();
                if (m_CallBack != null){
                    m_CallBack();
                }
                m_CallBack = null;
                return;
            }
            
            GetInstance().OpenWindowWithoutClearLog( info.Kind , info.Info , WindowBackType.Default );
        }

        public void PushWindow()
        {
            WindowInfo info = PopInfo();

            if (info == null)
            {
                if (m_CallBack != null)
                {
                    m_CallBack();
                }
                m_CallBack = null;
                return;
            }
            GetInstance().PushWindow(info.Kind, info.Info, WindowBackType.Default);
        }

        public void OpenWithNewLayer()
        {
            WindowInfo info = PopInfo();

            if (info == null)
            {
                if (m_CallBack != null)
                {
                    m_CallBack();
                }
                m_CallBack = null;
                return;
            }
            GetInstance().OpenWithNewLayer(info.Kind, info.Info, WindowBackType.Default);
        }

        // 情報保存用
        public class WindowInfo
        {
            private PopupKind kind;
            private Dictionary<int,object> info;

            public WindowInfo(PopupKind _kind, Dictionary<int,object> _info)
            {
                kind = _kind;
                info = _info;
            }

            public PopupKind Kind
            {
                get { return kind; }
            }

            public Dictionary<int, object> Info
            {
                get { return info; }
            }
        }
    }

    private StackWindow m_StackWindowInfo = new StackWindow();

    private static Dictionary<int, object> m_TempInitParam = new Dictionary<int, object>();

    /// <summary>
    /// 一時保存用
    /// </summary>
    public static Dictionary<int, object> TempInitParam
    {
        get { return m_TempInitParam; }
    }

    /// <summary>
    /// Httpやバージョンチェック用のウィンドウも閉じてはいけない判定
    /// </summary>
    /// <param name="kind">Kind.</param>
    static private bool IsHttpWindow(PopupKind kind)
    {
        return (
            (kind == PopupKind.HttpRetry) ||
            (kind == PopupKind.HttpOk) ||
            (kind == PopupKind.Ok) ||
            (kind == PopupKind.NameInit) ||
            (kind == PopupKind.BirthdayInput) ||
            (kind == PopupKind.BirthdayConfirm) ||
            (kind == PopupKind.Terms)
        );
    }

    // 内部パーツ
    // 現在のレイヤー
    private PopupWindowBase m_CurrentWindow = null;              // 現在表示しているのは

    // レイヤー
    private List<LayerObject> m_Layer = new List<LayerObject>();
    private LayerObject CurrentLayer
    {
        get
        {
            if (m_Layer == null || m_Layer.Count <= 0)
            {
                return null;
            }

            return m_Layer[m_Layer.Count - 1];
        }
    }
    public PopupWindowBase CurrentWindow { get { return m_CurrentWindow; } }

    [SerializeField]
    private GameObject[] _windowBackPrefabs;

    public WindowBackType windowBackType
    {
        get { return _windowBackType; }
    }
    private WindowBackType _windowBackType;
    private WindowBackType SetWindowBackType( WindowBackType type )
    {
        WindowBackType previousType = _windowBackType;
        _windowBackType = type;

        return previousType;
    }

    private const string SS_WINDOW_BACK_IMAGE_NAME = "window_back_ss.png";

    private float m_WindowBackAlpha = 1.0f;

    #region ポップアップ開閉アニメーション関連

    /// <summary>
    /// ポップアップ開閉アニメーション種類
    /// </summary>
    [SerializeField, Header("ポップアップ開閉アニメーション種類")]
    private PopupAnimationSetting[] m_AnimationSettings;

    private bool m_IsAnimationWindow = false;

    /// <summary>
    /// index番目のポップアップ開閉アニメーション実体取得
    /// </summary>
    /// <returns>The animation setting.</returns>
    /// <param name="index">Index.</param>
    public PopupAnimationSetting GetAnimationSetting(int index)
    {
        if (m_AnimationSettings == null)
        {
            return null;
        }

        if (index < 0 || index >= m_AnimationSettings.Length)
        {
            return m_AnimationSettings[0];
        }

        return m_AnimationSettings[index];
    }

    /// <summary>
    /// 何らかのウィンドウがアニメーション中か設定
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    private void SetAnimationAnyWindow(bool flag)
    {
        if (m_IsAnimationWindow == flag)
        {
            return;
        }
        m_IsAnimationWindow = flag;

        // 除外ボタンのCanvasGroup設定更新
        ExclusionButton.UpdateExclusionActiveColor();
    }

    /// <summary>
    /// 何らかのウィンドウがアニメーション中かの取得
    /// </summary>
    /// <returns><c>true</c> if this instance is animation any window; otherwise, <c>false</c>.</returns>
    public bool IsAnimationAnyWindow()
    {
        return m_IsAnimationWindow;
    }

    #endregion

    /// <summary>
    /// 何かしらのウィンドウを表示しているか
    /// </summary>
    public bool IsExistAnyWindow()
    {
        return (
            (m_CurrentWindow != null) ||
            (CurrentLayer != null && CurrentLayer._windowQueue.Count > 0) ||
            IsAnimationAnyWindow() 
        );
    }

    //========= Override関数 ==========//
    protected override void Initialize()
    {
        m_CurrentWindow = null;
        m_Layer.Clear();
    }

    protected override void Release()
    {
        if (m_CurrentWindow != null)
        {
            m_CurrentWindow.IsInManager = false;
        }
        m_CurrentWindow = null;

        for (int i = m_Layer.Count - 1; i >= 0; i--)
        {
            m_Layer[i].Release();
        }
        m_Layer.Clear();
    }

    /// <summary>
    /// キューの内容を空にする
    /// </summary>
    private void ClearQueue() { 

        if (CurrentLayer == null)
        {
            return;
        }

        CurrentLayer.ClearQueue();
    }

    private PopupWindowBase CreateWindow(PopupKind kind, bool isPool = false)
    {
        int index = (int)kind;

        if (index < 0 || index >= PopupPath.Length)
        {
            return null;
        }

        // プールチェック
        if (IsPool(kind))
        {
            m_PoolDic[kind].transform.SetAsLastSibling();
            return m_PoolDic[kind];
        }

        ResourceManager rm = SingletonBase<ResourceManager>.GetInstance();
        GameObject prefab = (GameObject)rm.LoadPrefab(string.Format(POPUP_PATH_FORMAT, PopupPath[index]));
        if (prefab == null)
        {
            return null;
        }

        // 親のレイヤーに変更
        // パズルドロップキャラクター並びの関係でhttp接続中に画面が見えてしまうので対応
        if (IsHttpWindow(kind) || this.CurrentLayer == null)
        {
            if (isPool == false)
            {
                prefab.transform.SetParent(FadeManager.GetInstance().PopupParent, false);
                return prefab.GetComponent<PopupWindowBase>();
            }
        }

        if (isPool)
        {
            CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, prefab.transform, false);
        }
        else
        {
            prefab.transform.SetParent(this.CurrentLayer._layerParent.transform, false);
        }

        return prefab.GetComponent<PopupWindowBase>();
    }

    // レイヤー新規作成
    public PopupWindowBase OpenWithNewLayer(PopupKind kind, Dictionary<int, object> initParam = null, WindowBackType backType = WindowBackType.Default)
    {
        // 現在の表示中のレイヤーに最後の情報を入れておく
        if (m_CurrentWindow != null && this.CurrentLayer != null)
        {
            this.CurrentLayer._latestWindow = m_CurrentWindow;
        }

        // レイヤーチェック、新規作成
        CheckLayer();
        CreateLayer();

        m_CurrentWindow = CreateWindow(kind);
        this.CurrentLayer._latestWindow = m_CurrentWindow;

        // ウィンドウのパラメータを初期化
        if (m_CurrentWindow != null)
        {
            m_CurrentWindow.IsInManager = true;
            m_CurrentWindow.Init(initParam);
        }

        // 古いのを開放して、新しいのを開く
        StartCoroutine(OnWaitCloseAndOpenNewWindow(null, m_CurrentWindow, true, backType));

        return m_CurrentWindow;
    }

    public PopupWindowBase OpenWindow(PopupKind kind, Dictionary<int, object> initParam = null, WindowBackType backtype = WindowBackType.Default)
    {
        // レイヤーチェック、新規作成
        CheckLayer();
        if (this.CurrentLayer == null)
        {
            CreateLayer();
        }

        // 以前のキュー情報を削除する
        ClearQueue();

        return OpenWindowWithoutClearLog(kind, initParam, backtype);
    }

    public PopupWindowBase OpenWindowWithoutClearLog(PopupKind kind, Dictionary<int, object> initParam = null, WindowBackType backtype = WindowBackType.Default)
    {
        // レイヤーチェック、新規作成
        CheckLayer();
        if (this.CurrentLayer == null)
        {
            CreateLayer();
        }

        PopupWindowBase old_window = null;
        if (m_CurrentWindow != null)
        {
            old_window = m_CurrentWindow;
        }

        m_CurrentWindow = CreateWindow(kind);
        this.CurrentLayer._latestWindow = m_CurrentWindow;

        // ウィンドウのパラメータを初期化
        if (m_CurrentWindow != null)
       {
            m_CurrentWindow.IsInManager = true;
            m_CurrentWindow.Init(initParam);
        }

        // 古いのを開放して、新しいのを開く
        StartCoroutine(OnWaitCloseAndOpenNewWindow(old_window, m_CurrentWindow, true, backtype));

        return m_CurrentWindow;
    }

    public PopupWindowBase PushWindow(PopupKind kind, Dictionary<int, object> initParam = null, WindowBackType backType = WindowBackType.Default)
    {

        // レイヤーチェック、新規作成
        CheckLayer();
        if (this.CurrentLayer == null)
        {
            CreateLayer();
        }

        PopupWindowBase old_window = null;
        if (m_CurrentWindow != null)
        {
            old_window = m_CurrentWindow;
            this.CurrentLayer._windowQueue.Add(m_CurrentWindow); // 古いのを退避させる
        }

        m_CurrentWindow = CreateWindow(kind);
        this.CurrentLayer._latestWindow = m_CurrentWindow;

        // ウィンドウのパラメータを初期化
        if (m_CurrentWindow != null)
        {
            m_CurrentWindow.IsInManager = true;
            m_CurrentWindow.Init(initParam);
        }

        // 古いのを開放して、新しいのを開く
        StartCoroutine(OnWaitCloseAndOpenNewWindow(old_window, m_CurrentWindow, false, backType));

        return m_CurrentWindow;
    }

    private IEnumerator OnWaitCloseAndOpenNewWindow(PopupWindowBase closeWindow, PopupWindowBase openWindow, bool isDestroy, WindowBackType backType)
    {
        var latestLayer = this.CurrentLayer;

        SetAnimationAnyWindow(true);
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        yield return wait;

        if (closeWindow != null)
        {
            closeWindow.Close( false );
            while (closeWindow.IsClosing())
            {
                yield return wait;
            }

            if (isDestroy)
            {
                // リリースして削除
                closeWindow.CloseAndDestroyByManager();
            }

            if (openWindow != null)
            {
                yield return wait;
            }
        }

        if (openWindow != null)
        {
            SetWindowBackType(backType);
            yield return ShowBackImage( openWindow.m_isForceBackModeOn);

            while (!openWindow.IsPrepared)
            {
                yield return wait;
            }

            if (0 < openWindow.OpenDelaySeconds)
            {
                yield return new WaitForSeconds(openWindow.OpenDelaySeconds);
            }

            openWindow.Open( false );

            while (openWindow.IsOpening())
            {
                yield return wait;
            }
        }
        // 何も残っていないとき＝＞レイヤー削除
        else if(latestLayer != null && latestLayer._windowQueue.Count <= 0 && latestLayer._latestWindow == null)
        {
            RemoveLayer(latestLayer);
        }

        SetAnimationAnyWindow(false);
    }

    public void CloseWindow()
    {
        PopupWindowBase closeWindow = null;

        if (m_CurrentWindow != null)
        {
            closeWindow = m_CurrentWindow;
            m_CurrentWindow = null;

            if (this.CurrentLayer != null)
            {
                this.CurrentLayer._latestWindow = null;
            }
        }

        // キューを空にして、最後に
        ClearQueue();

        // 背景とスタック情報を除去して終端
        StartCoroutine(OnWaitDestroyAndOpenBack(closeWindow, null));
    }



    public void PopWindow(int popCount = 1)
    {
        PopupWindowBase closeWindow = null;

        if (m_CurrentWindow != null)
        {
            closeWindow = m_CurrentWindow;
            m_CurrentWindow = null;

            if (this.CurrentLayer != null)
            {
                this.CurrentLayer._latestWindow = null;
            }
        }

        if (this.CurrentLayer != null)
        {
            // 重複削除
            for (int i = 0; i < popCount - 1; i++)
            {
                int index = this.CurrentLayer._windowQueue.Count - (i + 1);
                if (index >= 0)
                {
                    this.CurrentLayer._windowQueue[index].CloseAndDestroyByManager();
                }
                else
                {
                    break;
                }
            }


            if( this.CurrentLayer._windowQueue.Count >= 1 &&
                popCount >= 1 &&
                this.CurrentLayer._windowQueue.Count >= popCount )
            {
                m_CurrentWindow = CurrentLayer._windowQueue[this.CurrentLayer._windowQueue.Count - popCount];
                this.CurrentLayer._latestWindow = m_CurrentWindow;
            }

            // キューをpop
            if (popCount > 0)
            {
                int removeCount = Mathf.Min(popCount, this.CurrentLayer._windowQueue.Count);
                int startIndex = this.CurrentLayer._windowQueue.Count - removeCount;
                this.CurrentLayer._windowQueue.RemoveRange(startIndex, removeCount);
            }
        }

        // 古いのを開放して、新しいのを開く
        StartCoroutine(OnWaitDestroyAndOpenBack(closeWindow, m_CurrentWindow));
    }

    private IEnumerator OnWaitDestroyAndOpenBack(PopupWindowBase closeWindow, PopupWindowBase openWindow , WindowBackType backType = WindowBackType.Default )
    {
        var latestLayer = this.CurrentLayer;
        SetAnimationAnyWindow(true);
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        yield return wait;

        if (closeWindow != null)
        {
            closeWindow.Close( false );
            while (closeWindow.IsClosing())
            {
                yield return wait;
            }

            // リリースして削除
            closeWindow.CloseAndDestroyByManager();

            if (openWindow != null)
            {
                yield return wait;
            }
        }

        if (openWindow != null)
        {
            SetWindowBackType(backType);

            yield return ShowBackImage( openWindow.m_isForceBackModeOn);

            while (!openWindow.IsPrepared)
            {
                yield return wait;
            }

            openWindow.Open( false );

            while (openWindow.IsOpening())
            {
                yield return wait;
            }
        }
        // 何も残っていないとき＝＞レイヤー削除
        else if(latestLayer != null && latestLayer._windowQueue.Count <= 0 && latestLayer._latestWindow == null)
        {
            RemoveLayer(latestLayer);
        }

        SetAnimationAnyWindow(false);
    }

    /// <summary>
    /// 他から破棄されたPopupWindowを参照の別から除去
    /// </summary>
    /// <param name="window">Window.</param>
    public void OnDestroyWindowByOther(PopupWindowBase window)
    {
        if (window == null)
        {
            return;
        }

        if (m_CurrentWindow == window)
        {
            m_CurrentWindow = null;
            if (this.CurrentLayer != null)
            {
                this.CurrentLayer._latestWindow = null;
            }
            PopWindow();

        }
        else if (this.CurrentLayer != null)
        {
            for (int i = 0; i < this.CurrentLayer._windowQueue.Count; ++i)
            {
                if (this.CurrentLayer._windowQueue.Contains(window))
                {
                    this.CurrentLayer._windowQueue.Remove(window);
                }
            }
        }
    }

    public bool OnPressBackKey()
    {
        if (m_CurrentWindow == null)
        {
            return false;
        }

        return m_CurrentWindow.OnPressBackKey();
    }

    // レイヤー管理用オブジェクト
    private class LayerObject
    {
        public GameObject _layerParent;
        public PopupWindowBase _latestWindow;
        public List<PopupWindowBase> _windowQueue = new List<PopupWindowBase>();
        public GameObject _windowBackObject;
        public AppRenderer _windowBackRenderer;
        public PopupWindowManager.WindowBackMode _windowBackMode;
        public Sprite _screenShotBackImage;
        public Material _screenShotMaterial;
        
        static public LayerObject Create()
        {
            LayerObject layer = new LayerObject();
            layer._layerParent = new GameObject();
            CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, layer._layerParent.transform);
            layer._layerParent.transform.localPosition = Vector3.zero;

            layer._screenShotMaterial = SingletonBase<ResourceManager>.GetInstance().LoadMaterial("Materials/ScreenShotBlur");
            return layer;
        }

        public void Release()
        {
            if (_layerParent != null)
            {
                Destroy(_layerParent);
            }
            _layerParent = null;
            _latestWindow = null;
            _windowQueue.Clear();
            _windowBackObject = null;
            _windowBackRenderer = null;
            _windowBackMode = WindowBackMode.None;
            _screenShotBackImage = null;
            _screenShotMaterial = null;
        }

        public void ClearQueue()
        {
            if (_windowQueue.Count <= 0)
            {
                return;
            }
            
            for (int i = _windowQueue.Count - 1; i >= 0; i--)
            {
                _windowQueue[i].IsInManager = false;
                _windowQueue[i].CloseAndDestroy();
            }
            _windowQueue.Clear();
        }
    }

    // レイヤー管理
    private void CheckLayer()
    {
        for (int i = m_Layer.Count - 1; i >= 0; i--)
        {
            if (m_Layer[i]._layerParent == null)
            {
                m_Layer[i].Release();
                m_Layer.RemoveAt(i);
            }
        }
    }
    private void CreateLayer()
    {
        m_Layer.Add(LayerObject.Create());
    }
    private void RemoveLayer(LayerObject target)
    {
        if (target != null)
        {
            target.Release();
            if (m_Layer.Contains(target))
            {
                m_Layer.Remove(target);
            }
        }

        if (this.CurrentLayer != null && this.CurrentLayer._latestWindow != null)
        {
            m_CurrentWindow = this.CurrentLayer._latestWindow;
        }
    }


    #region 背景

    // 背景画像
    private IEnumerator ShowBackImage(bool isForceBackModeOn)
    {
        // 描画待
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        if (this.CurrentLayer == null)
        {
            yield break;
        }

        // 生成
        if (this.CurrentLayer._windowBackObject == null)
        {
            this.CurrentLayer._windowBackObject = GameObject.Instantiate(_windowBackPrefabs[(int)_windowBackType]);
            if (this.CurrentLayer._windowBackObject == null)
            {
                yield break;
            }

            this.CurrentLayer._windowBackObject.transform.SetParent(this.CurrentLayer._layerParent.transform, false);
            this.CurrentLayer._windowBackObject.transform.SetAsFirstSibling();

            // コンポーネント取得
            this.CurrentLayer._windowBackRenderer = this.CurrentLayer._windowBackObject.GetComponent<AppRenderer>();
            if (this.CurrentLayer._windowBackRenderer == null)
            {
                yield break;
            }

            this.CurrentLayer._windowBackRenderer.SetSprite(null);
            this.CurrentLayer._windowBackRenderer.SetBaseAlpha(0.0f);
            this.CurrentLayer._windowBackRenderer.ReSetMaterial();

            // とりあえず一旦オブジェを表示
            SetBackAlpha(this.m_WindowBackAlpha);
            this.CurrentLayer._windowBackRenderer.ForcedUpdate();

            this.CurrentLayer._windowBackMode = WindowBackMode.None;
            yield return wait;
        }

        WindowBackMode setMode = WindowBackMode.Black;

        if (!isForceBackModeOn)
        {
            if (AppSystemManager.GetInstance().CurrentScene == AppSystemManager.SceneId.NormalMap ||
             AppSystemManager.GetInstance().CurrentScene == AppSystemManager.SceneId.IPMap ||
             AppSystemManager.GetInstance().CurrentScene == AppSystemManager.SceneId.None ||// シーンとマネージャーの立ち上がり順よくない
             AppSystemManager.GetInstance().CurrentScene == AppSystemManager.SceneId.StartupMap)// シーンとマネージャーの立ち上がり順よくない
            {
                setMode = WindowBackMode.None;
            }

        }
        if (this.CurrentLayer._windowBackMode == setMode)
        {       
            yield break;
        }


        this.CurrentLayer._windowBackMode = setMode;

        switch (this.CurrentLayer._windowBackMode)
        { 
            case WindowBackMode.Black:
                {
                    this.CurrentLayer._windowBackRenderer.SetSprite(null);
                    this.CurrentLayer._windowBackRenderer.SetBaseAlpha(0.5f);
                    this.CurrentLayer._windowBackRenderer.SetColor(Color.black);
                    this.CurrentLayer._windowBackRenderer.ReSetMaterial();
                }
                break;

            case WindowBackMode.ScreenShot:
                {
                    this.CurrentLayer._windowBackRenderer.SetSprite(null);
                    this.CurrentLayer._windowBackRenderer.SetBaseAlpha(0.0f);
                    // 描画瞬間
                    this.CurrentLayer._windowBackRenderer.ForcedUpdate();

                    Texture2D captureTex = null;

                    bool isCapture = false;

                    GraphicsUtils.ScreenToTexture2D((tex) =>
                    {
                        captureTex = tex;
                        isCapture = true;
                    });

                    while (!isCapture)
                    {
                        yield return wait;
                    }

                    yield return wait;

                    if (captureTex == null || this.CurrentLayer._screenShotMaterial == null)
                    {
                        this.CurrentLayer._windowBackRenderer.SetSprite(null);
                        this.CurrentLayer._windowBackRenderer.SetBaseAlpha(0.0f);
                        this.CurrentLayer._windowBackRenderer.ReSetMaterial();
                    }
                    else
                    {
                        this.CurrentLayer._windowBackRenderer.SetSprite(Sprite.Create(captureTex, new Rect(0, 0, captureTex.width, captureTex.height), new Vector2(0.5f, 0.5f), 100.0f));
                        this.CurrentLayer._windowBackRenderer.SetBaseAlpha(1.0f);
                        this.CurrentLayer._windowBackRenderer.SetColor(Color.white);
                        this.CurrentLayer._windowBackRenderer.SetMaterial(this.CurrentLayer._screenShotMaterial);
                    }
                }
                break;

            default:
                {
                    this.CurrentLayer._windowBackRenderer.SetSprite(null);
                    this.CurrentLayer._windowBackRenderer.SetBaseAlpha(0.0f);
                    this.CurrentLayer._windowBackRenderer.ReSetMaterial();
                }
                break;
        }

        // 背景アルファ値設定
        SetBackAlpha(this.m_WindowBackAlpha);
        // より強制的に描写
        this.CurrentLayer._windowBackRenderer.ForcedUpdate();
    }

    /// <summary>
    /// 背景のアルファ設定
    /// </summary>
    /// <param name="alpha"> アルファ値</param>
    public void SetBackAlpha(float alpha)
    {
        // 一時保存
        m_WindowBackAlpha = alpha;

        // 現在のレイヤーがない
        if (this.CurrentLayer == null)
        {
            return;
        }
        // 今BlackMaskだったらアルファ設定
        if(this.CurrentLayer._windowBackMode != WindowBackMode.Black)
        {
            return;
        }
        
        if (this.CurrentLayer._windowBackRenderer != null)
        {
            this.CurrentLayer._windowBackRenderer.SetAlpha(alpha);
        }
    }

    #endregion


    #region プール機能

    private Dictionary<PopupKind, PopupWindowBase> m_PoolDic;

    /// <summary>
    /// ポップアップを先行確保する
    /// </summary>
    /// <param name="kind">Kind.</param>
    public void PoolWindow(PopupKind kind, Dictionary<int, object> initParam = null)
    {
        if (m_PoolDic == null)
        {
            m_PoolDic = new Dictionary<PopupKind, PopupWindowBase>();
        }
        // 生成済み
        if (IsPool(kind))
        {
            return;
        }

        PopupWindowBase popup = CreateWindow(kind, true);
        if (popup != null)
        {
            // 開くまでは隠しておく (Open で表示し、閉じたらまた隠す)
            popup.gameObject.SetActive(false);
            m_PoolDic.Add(kind, popup);
        }
    }

    public bool IsPool(PopupKind kind)
    {
        if (m_PoolDic == null)
        {
            return false;
        }
        if (m_PoolDic.ContainsKey(kind))
        {
            // 削除されている
            if (m_PoolDic[kind] == null)
            {
                m_PoolDic.Remove(kind);
                return false;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    public void PoolClear()
    {
        if (m_PoolDic == null)
        {
            return;
        }

        foreach (PopupWindowBase popup in m_PoolDic.Values)
        {
            if (popup == null)
            {
                continue;
            }
            GameObject.Destroy(popup.gameObject);
        }
        m_PoolDic.Clear();
    }

    #endregion
}
