/*
 * Hosts the card exchange popup with two tabs. The TradeType value indexes the tab, marker and
 * area arrays, with Buy at 0 holding a CardShopView and Sell at 1 a MedalShopView. Init sets up
 * both views, defaults to Buy and sets a prepare flag. After the open animation, a coroutine
 * refreshes shop items from the server when the update schedule requires it. It then runs ShopInit
 * once if the flag is set and refreshes the tabs. Close saves the scroll position of the active
 * view only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カード交換ウィンドウ
/// </summary>
public class CardTradeNumSelectWindow : PopupWindowBase
{
	public class InitParameter : BaseParameter
	{
		//カードID
		public const int CardId = 2;
		//交換実施後コールバック
		public const int OnTradedCallback = 3;
	}

	[SerializeField]								//モードチェンジボタン
	private GameObject[]	m_ModeTabObj = null;
	[SerializeField]								//モード選択中表示用ボタン
	private GameObject[]	m_ModeActiveObj = null;
	[SerializeField]								//内容表示領域
	private GameObject[]	m_ModeDispArea = null;
	[SerializeField]								//メダルイーチェンジ領域
	private GameObject m_MedalShopView = null;
	[SerializeField]								//カードイーチェンジ領域
	private GameObject m_CardShopView = null;

	/// <summary>
	/// None and Max fall outside the arrays; only Buy and Sell are used as indices.
	/// </summary>
	private enum TradeType
	{
		None = -1,
		Buy,			//カード → メダル
		Sell,			//メダル → カード
		Max
	}

	private TradeType m_CurrentModeType = TradeType.None;
	private Action m_OnTradedCallback = null;

	//PrepareFlag
	private bool m_PrepareFlg = false;

	/// <summary>
	/// True from Open until the open animation ends; Init also clears it.
	/// </summary>
	public bool isScrollRock;
	private float check_time1;
	private float check_time;


	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int, object> initData)
	{
        base.Init(initData);

		int cardId = -1;
        if (initData.ContainsKey(InitParameter.CardId))
        {
			cardId = (int)initData[InitParameter.CardId];
        }

        // Cleared first so that a callback from an earlier opening does not remain when the key is
        // absent.
        m_OnTradedCallback = null;

        if (initData.ContainsKey(InitParameter.OnTradedCallback))
        {
        	m_OnTradedCallback = (Action)initData[InitParameter.OnTradedCallback];
        }

        if( m_CardShopView != null ) m_CardShopView.GetComponent<CardShopView>().Init();
		if( m_MedalShopView != null ) m_MedalShopView.GetComponent<MedalShopView>().Init();

		this.isScrollRock = false;

		// デフォルトを交換モードに設定
		m_CurrentModeType = TradeType.Buy;
		UpdateButtonState();

		// Consumed once after the open animation, triggering ShopInit.
		m_PrepareFlg = true;
	}

	/// <summary>
	/// カード交換ウィンドウ終了
	/// </summary>
	public override void Close(bool isFast = false)
	{
		base.Close(isFast);

		if (m_CurrentModeType == TradeType.Buy)
		{
			if (m_CardShopView != null) m_CardShopView.GetComponent<CardShopView>().SaveScrollPosition();
		}
		else
		{
			if (m_MedalShopView != null) m_MedalShopView.GetComponent<MedalShopView>().SaveScrollPosition();
		}
	}

	/// <summary>
	/// 閉じるボタン【ウィンドウ制御用】
	/// </summary>
	public void OnClose()
	{
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }

	/// <summary>
	/// ウィンドウのオープン
	/// </summary>
	public override void Open(bool isFast = false)
	{
		base.Open(isFast);
		this.isScrollRock = true;
	}

	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();
		this.isScrollRock = false;

		AppSystemManager appSystem = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
		// Registered with AppSystemManager rather than started on this window.
		appSystem.RegisterCoroutine(this.CheckShopUpdate(() =>
		{
			if (m_PrepareFlg)
			{
				// Runs only on the first completed open after Init or SetPrePareFlg(true).
				this.ShopInit(() => { });
				m_PrepareFlg = false;
			}

			// 所持カードを取得時に何もさわってなくても option_flag が変わる場合がある為チェックする
			PuzzleStageSelectInfo info = SingletonBase<PuzzleStageSelectInfo>.GetInstance();
            info.CheckSingleSpecialSkillUsed();

			// 仕様では開くたびに「ステップアップ交換」画面を表示する。
			// 再度開きとおすたびにブレードレベルからの遷移の際などにリストがリセットされてしまうためリセットしない
			UpdateButtonState();
		}));
	}

	/// <summary>
	/// 交換画面切り替えボタンの状態更新
	/// </summary>
	private void UpdateButtonState()
	{
		// 状態表示の初期化
		this.SetMedalChangeMode(m_CurrentModeType == TradeType.Buy);
		this.SetCardChangeMode(m_CurrentModeType == TradeType.Sell);
	}

	/// <summary>
	/// メダル交換をモードを切り替える
	/// </summary>
	private void SetMedalChangeMode(bool bFlg)
	{
		// A tab's button is disabled while its own mode is active, so only the other tab can be
		// pressed.
		m_ModeTabObj[(int)TradeType.Buy].GetComponent<ExclusionButton>().SetTouchActive(!bFlg);//ステップアップ交換ボタン
		m_ModeActiveObj[(int)TradeType.Buy].SetActive(bFlg);//ステップアップ交換中
		m_ModeDispArea[(int)TradeType.Buy].SetActive(bFlg);//ステップアップ交換表示

		if(bFlg)
		{
			// bFlg true means the current mode is Buy, so this is the Buy area with its
			// CardShopView.
			m_ModeDispArea[(int)m_CurrentModeType].GetComponent<CardShopView>().SetMedalNum();
			m_ModeDispArea[(int)m_CurrentModeType].GetComponent<CardShopView>().ResetScrollPosition();
		}
	}

	/// <summary>
	/// カード交換モードを切り替える
	/// </summary>
	private void SetCardChangeMode(bool bFlg)
	{
		m_ModeTabObj[(int)TradeType.Sell].GetComponent<ExclusionButton>().SetTouchActive(!bFlg);
		m_ModeActiveObj[(int)TradeType.Sell].SetActive(bFlg);
		m_ModeDispArea[(int)TradeType.Sell].SetActive(bFlg);

		if (bFlg)
		{
			// Here the current mode is Sell, so the area holds the MedalShopView.
			m_ModeDispArea[(int)m_CurrentModeType].GetComponent<MedalShopView>().DispTradeMedalNum();
			m_ModeDispArea[(int)m_CurrentModeType].GetComponent<MedalShopView>().ResetScrollPosition();
		}
	}

	/// <summary>
	/// メダル交換ボタン
	/// </summary>
	public void OnClickMedalChangeMode()
	{
		m_CurrentModeType = TradeType.Buy;
		UpdateButtonState();
	}

	/// <summary>
	/// カード交換ボタン
	/// </summary>
	public void OnClickCardChangeMode()
	{
		m_CurrentModeType = TradeType.Sell;
		UpdateButtonState();
	}

	/// <summary>
	/// 取引に関する表示
	/// </summary>
	public void OnTransaction()
	{
		string targetUrl = UrlMasterData.Data.tokushoho;

		// The shared TempInitParam is cleared first so that entries from earlier popups don't leak
		// into the WebView.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(
			(int)InitParameterKeys.WindowTitle,
			SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
        PopupWindowManager.TempInitParam.Add(
            (int)InitParameterKeys.DestinationURL,
            UrlHelper.DefaultBind(targetUrl));

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
			PopupWindowManager.PopupKind.WebView,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default);

	}

    public void OnMedalGuid()
    {
		// Same WebView flow as OnTransaction, for the medal guide URL.
		string targetUrl = UrlMasterData.Data.medal_guide;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(
            (int)InitParameterKeys.WindowTitle,
            SystemTextManager.GetText(SystemTextManager.Keywords.medal_guide));
        PopupWindowManager.TempInitParam.Add(
            (int)InitParameterKeys.DestinationURL,
            UrlHelper.DefaultBind(targetUrl));

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
            PopupWindowManager.PopupKind.WebView,
            PopupWindowManager.TempInitParam,
            PopupWindowManager.WindowBackType.Default);
    }

    /// <summary>
    /// ガチャ画面への遷移
    /// </summary>
    public void OnChangeGachaScene()
    {
        GachaUtils.CheckMentenanceAndChangeScene(null);
    }

	/// <summary>
	/// Prepareフラグプロパティ
	/// </summary>
	public void SetPrePareFlg(bool bFlg) {
		// Setting this true makes the next completed open run ShopInit again.
		m_PrepareFlg = bFlg;
	}

    /// <summary>
    /// 交換所で初期化
    /// </summary>
    public void ShopInit(Action callback)
    {
        if (m_CardShopView != null) m_CardShopView.GetComponent<CardShopView>().Prepare();
		
		// The callback is handed only to MedalShopView.Prepare, so with no medal view it is not
		// invoked here.
		if (m_MedalShopView != null) m_MedalShopView.GetComponent<MedalShopView>().Prepare(() => 
		{
			if (callback != null) 
			{
				callback();
			}
		});

		// The tabs refresh right after both Prepare calls, without waiting for the callback.
		UpdateButtonState();
	}

	private IEnumerator CheckShopUpdate(Action callback)
	{
		// When no update is due, the callback runs at once.
		if (ApiUpdateScheduleMasterData.IsNeedUpdateApi(AppDefine.ApiDefine.payment_list_item))
		{
			bool result = false;
			// Repeats the request until HTTP.PacketSuccession reports success, with no cap on
			// attempts. It polls while ApiDataManager is busy.
			do
			{
				result = false;

				Connections connection = new Connections();
				int packetNumber = connection.FetchShopItems(0, null);

				while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
				{
					yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
				}

				yield return new WaitForEndOfFrame();
				connection = null;

				result = HTTP.PacketSuccession(packetNumber);
			}
			while (!result);

			// Stored only after a successful fetch.
			ApiUpdateScheduleMasterData.SetUpdateStateUntilCurrentTime(AppDefine.ApiDefine.payment_list_item, true);
		}

		if (callback != null)
		{
			callback();
		}
	}
}
