/*
 * Runs the gacha scene as three modes: Main, GachaEffect and GachaResult. ChangeExecMode switches
 * modes by starting a coroutine that fades out, swaps the mode's prefab view, sets button
 * visibility, waits for that mode's loading and fades back in. Main mode fetches the gacha list
 * through RequestGachaList, which sets the m_InitializedGachaList flag that both the mode switch
 * and IsSceneInitialized wait on. What the back button does depends on the current mode and the
 * tutorial flag, and the return targets come from scene-change parameters read in OnStartScene.
 * The maintenance, error and retry popups all share PopupWindowManager.TempInitParam, which is
 * cleared before each use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//ガチャシーン制御専用クラス
public class GachaSceneManager : SingletonMonoBehaviour<GachaSceneManager>,IAppSceneSystemEventListener
{
	//ガチャ画面のモード管理
	public enum ExecMode
	{
		None = -1,
		Main = 0,
		GachaEffect,
		GachaResult,
		Max,
	}
	/// <summary>
	/// Key under which the scene-change parameters carry the tutorial flag; Initialize treats a
	/// value of 1 as tutorial mode.
	/// </summary>
	public static readonly int IS_TUTORIAL = 1;

	// 購入コストが何枚の部分
	public readonly int m_PaymentTicketNum = 1;

	[SerializeField]
	private Transform m_ModeViewParent=null;			//エフェクトをくっつける親
	[SerializeField]
	private GameObject[] m_ModeViewSrcPrefab=new GameObject[3];		//エフェクトのゲームオブジェクト
	private GameObject m_NowView;						//今のモード

	[SerializeField]
	private UnityEngine.UI.Text m_ReturnButtonText;	//戻るボタンのテキスト
	[SerializeField]
	private SystemTextManager.Keywords[] m_ReturnTexts = new SystemTextManager.Keywords[(int)ExecMode.Max];

	//初期化してからシーンを返すかどうか
	private bool m_InitializedGachaList;

	//チュートリアル中かどうか
	private bool m_IsTutorial;

	//ガチャボタンを押したときの必要情報
	private Dictionary<int,object> m_GachaConfirmInitData;

	//今のモード
	private ExecMode m_ExecMode = ExecMode.None;

	//今何のガチャの種類をみているか
	private GachaExchangeWindow.PaymentType m_PaymentType = GachaExchangeWindow.PaymentType.Gem;

	[SerializeField]
	private GameObject			m_HeadArea		= null;						//UI(上 ペコス)
	[SerializeField]
	private GameObject			m_BottomArea		= null;						//UI(下 ボタンと表示)
	[SerializeField]
	private GameObject			m_CardChangeButton	= null;						//UI(カード変更ボタン)
	[SerializeField]
	private GameObject			m_SCTButton		= null;						//UI(特定商取引ボタン)
	[SerializeField]
	private GameObject			m_RetryGachaButton	= null;						//UI(もう一度ガチャボタン)
	[SerializeField]
	private Text				m_RetryGachaText	= null;						//もう一度ガチャボタンテキスト

	//戻ってくる時需要
	private int m_BackViewMode = -1;
	/// <summary>
	/// Scene that Main mode goes back to. OnStartScene reads it from scene-change parameter 1 and
	/// defaults to NormalMap; m_BackViewMode uses -1 for no view mode to restore.
	/// </summary>
	private AppSystemManager.SceneId m_BackScene = AppSystemManager.SceneId.None;


	//ガチャ種類
	private GachaExchangeWindow.GachaType m_GachaType = GachaExchangeWindow.GachaType.MAX;

	// 初期化
	protected override void Initialize()
	{
		m_ExecMode = ExecMode.None;
		m_GachaType = GachaExchangeWindow.GachaType.Premium;
		// Starting from None makes this first switch to Main count as the initial one, so
		// OnChangeExecMode skips its fade-in. Passing MAX keeps the Premium type set just above.
		ChangeExecMode(ExecMode.Main, null, GachaExchangeWindow.GachaType.MAX);
		// A missing parameter defaults to 0, which means not in tutorial mode.
		m_IsTutorial = (AppSystemManager.GetInstance().GetSceneChangeParam<int>(IS_TUTORIAL,0) == 1); //0としているがそんなときないと思います
	}

	// 廃棄
	protected override void Release()
	{
	}

	//初回のガチャ情報を取りに行く
	private IEnumerator RequestGachaList()
	{
		var wait = new WaitForEndOfFrame();
		// Outside tutorial mode the loop runs once; in tutorial mode it repeats until a fetch
		// succeeds.
		bool isConnectLoop = true;

		bool isSuccess = false;

		while ( isConnectLoop ){
			//ガチャ情報を取りに行く
			var connect = new Connections();
			var packetNumber = connect.FetchGashaList(1);

			// Polls every CONNECTION_WAIT seconds until the API manager is idle.
			while (ApiDataManager.GetInstance().IsBusy)
			{
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
			}
			// A negative packet number counts as failure, so isSuccess stays false.
			isSuccess = false;
			// 接続完了後、登録終了 => 各クラスから処理が実行される
			if (packetNumber >= 0)
			{
				//キャンセルフラグが立っていたらReturnする
				if (HTTP.PacketCanceled(packetNumber))
				{
					// A cancelled request ends the coroutine before the exchange window is
					// initialized or m_InitializedGachaList is set.
					yield break;
				}

				isSuccess = HTTP.PacketSuccession(packetNumber);
			}
			//チュートリアル中は接続エラーがあった場合、ガチャ情報取得のリトライをする
			if (!isSuccess && m_IsTutorial)
			{
				// Tutorial mode retries here because the tutorial has no way back from this
				// screen; one frame passes first, as a fetch that sent nothing leaves nothing to wait on.
				yield return wait;
				continue;
			}
			isConnectLoop = false;
		}

		// The exchange window is initialized even after a failed fetch, using the tutorial flag
		// and the current m_GachaType.
		if( SingletonMonoBehaviour<GachaExchangeWindow>.IsExist ){
			SingletonMonoBehaviour<GachaExchangeWindow>.GetInstance().Init( m_IsTutorial, m_GachaType );
		}

		yield return wait;

		// Setting this releases the Main branch of OnChangeExecMode, which is waiting on it.
		m_InitializedGachaList = true;

		//メンテナンスなら消す
		if ( !m_IsTutorial && HTTP.GetInstance().GashaMaintenanceMode ){
			ShowGashaMaintenance();
		} else if ( !isSuccess ) {
			ShowGashaConnectErrorReturn();
		}
	}

	//メンテナンス警告を出す
	public static void ShowGashaMaintenance()
	{
		// Static so other code can call it. The popup gets the server's maintenance text and,
		// under key 3, a callback that sends the player to the normal map.
		string detail = HTTP.GetInstance().GashaMaintenanceDetail;

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(MaintenanceWindow.InitParameter.MaintenanceDetail, detail );
		PopupWindowManager.TempInitParam.Add(3, new System.Action( ()=>
						{
							//メンテナンスならマップ画面に返す
							AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
						} ) );
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow( PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam );
	}

	//ガチャ情報取得で何らかの通信障害が起きたから戻りましょう
	private void ShowGashaConnectErrorReturn()
	{
		// Clearing first matters because TempInitParam is one shared dictionary reused by every
		// popup here. The callback under key 2 goes back to the map scene and closes the window.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add( PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText(SystemTextManager.Keywords.http_error) );
		PopupWindowManager.TempInitParam.Add( PopupWindowBase.kInit_Param_Index_Text, SystemTextManager.GetText(SystemTextManager.Keywords.msg_http_error_get_gasha_list) );
		PopupWindowManager.TempInitParam.Add( 2, new System.Action( ()=>
																  {
																	  MapUtils.BackMapScene();
																	  PopupWindowManager.GetInstance().CloseWindow();
																  } ) );
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow( PopupWindowManager.PopupKind.HttpOk, PopupWindowManager.TempInitParam );
	}

	protected void Update()
	{
		if( !m_InitializedGachaList ){
			return;
		}
	}

	//==================================================================================
	//モードの切り替え処理
	//==================================================================================

	//モード切り替え
	public void ChangeExecMode( ExecMode mode, System.Action onFadeoutCallback=null, GachaExchangeWindow.GachaType type=GachaExchangeWindow.GachaType.MAX )
	{
		// A request for the mode already recorded is ignored. m_ExecMode is only updated inside
		// OnChangeExecMode, after the fade-out.
		if( m_ExecMode == mode ){
			return;
		}

		// GachaType.MAX means keep the current type, which is why it is the default.
		if (type != GachaExchangeWindow.GachaType.MAX) {
			m_GachaType = type;
		}

		StartCoroutine( OnChangeExecMode( mode, onFadeoutCallback ) );
	}

	//各モードの設定
	private IEnumerator OnChangeExecMode( ExecMode mode, System.Action onFadeoutCallback=null )//モード切り替えの演出
	{
		var wait = new WaitForEndOfFrame();

		// Captured before m_ExecMode changes. Only the first switch, from None, counts as
		// initialization, and that switch skips the fade-in at the end.
		var isInitialize = m_ExecMode == ExecMode.None;

		//ガチャ情報初期化
		m_InitializedGachaList = false;

		// The flag was just cleared, so IsSceneInitialized reports false from here on. Only
		// RequestGachaList, which is started only in Main mode, sets it back to true.
		Log.i("@@ OnChangeExecMode("+m_ExecMode+"=>"+mode+")");

		//フェードアウト
		if( FadeManager.IsExist ){
			var isFade = FadeManager.GetInstance().GetStatus() == FadeManager.FadeStatus.Idle;
			// Idle is the faded-out state: the fade-out runs only when the screen is not dark yet,
			// and onFadeoutCallback runs once it is, either way.
			if( !isFade ){
				Log.i("=>FadeOut");
				FadeManager.GetInstance().FadeOut(1.0f, null);
				while (FadeManager.GetInstance().GetStatus() != FadeManager.FadeStatus.Idle)
				{
					yield return wait;
				}
			}
			if(onFadeoutCallback != null){
				onFadeoutCallback();
			}
		}
		
		//今までのものを廃棄
		if (null != m_NowView)
		{
			// The old view is destroyed and its effects deleted only after the fade-out, while the
			// screen is dark.
			Destroy(m_NowView);
		}
		m_NowView = null;
		GachaEffectManager.GetInstance().DeleteEffect();
		
		//新しいモードを生成
		if (m_ModeViewSrcPrefab[(int)mode]!=null)
		{
			// The view is created at the origin and parented without keeping world position, so it
			// takes the parent's local layout.
			m_NowView = Instantiate(m_ModeViewSrcPrefab[(int)mode], Vector3.zero, Quaternion.identity ) as GameObject;
			if (m_NowView!=null && m_ModeViewParent!=null)
			{
				m_NowView.transform.SetParent( m_ModeViewParent, false );
			}
		}

		//戻るボタンのテキストをきめる
		if (null!=m_ReturnButtonText)
		{
			m_ReturnButtonText.text = SystemTextManager.GetText( m_ReturnTexts[(int)mode] );
		}

		
		//モードによるボタンの表示非表示処理
		if( m_HeadArea != null ) { m_HeadArea.SetActive(		mode != ExecMode.GachaEffect ); }
		// Head and bottom bars are hidden only during GachaEffect. The card change and SCT buttons
		// show only in Main, and the retry button only on a result outside tutorial mode.
		if( m_BottomArea != null ) { m_BottomArea.SetActive(		mode != ExecMode.GachaEffect ); }
		if( m_CardChangeButton != null ) { m_CardChangeButton.SetActive(	mode == ExecMode.Main ); }
		if( m_SCTButton != null ) { m_SCTButton.SetActive(		mode == ExecMode.Main ); }

		// チュートリアル中はボタン消す 実行確認のガチャ情報と実行時のガチャ情報は違う可能性があるので、本来ここではガチャ情報を使った制限はできない
		if( m_RetryGachaButton != null ) { m_RetryGachaButton.SetActive( mode == ExecMode.GachaResult && !m_IsTutorial ); }
		
		

		
		//モードの実行前のみ行う処理
		m_ExecMode = mode;
		// m_ExecMode is updated just above, before the per-mode waits. During those waits OnReturn
		// already acts on the new mode, and a repeat ChangeExecMode call for it is ignored.
		yield return wait;

		switch (mode)
		{
			case ExecMode.Main:
				{
					//下と上は表示しなおし
					SetGachaConfirmInitData(null);

					// ガチャ情報を取る
					StartCoroutine( RequestGachaList() );

					//追加取得が終わるまで処理がとまる
					while( m_InitializedGachaList == false ){
						// Holds up the mode switch, and so the fade-in, until RequestGachaList
						// sets m_InitializedGachaList. Clearing the confirm data above also drops
						// the retry data from the previous result.
						yield return wait;
					}
					break;
				}

			case ExecMode.GachaEffect:
				{
					// Effect preparation starts only once no API request is in progress.
					while (ApiDataManager.GetInstance().IsBusy)
					{
						yield return wait;
					}

					// エフェクト初期化開始
					GachaEffectManager.GetInstance().PrepareEffect();

					// エフェクト初期化待ち
					while( GachaEffectManager.GetInstance().IsPreparing ){
						yield return wait;
					}
				}
				break;

			case ExecMode.GachaResult:
				{
					// m_NowView is used here, so the GachaResult prefab slot has to be filled. The
					// switch then waits until the result list reports its cards loaded.
					var obj = m_NowView.GetComponent<GachaResultList>();
					if( obj!=null ){
						while(!obj.isEndCardLoad) {
							yield return wait;
						}
					}

					// 演出中のSEを止める
					SoundManager.GetInstance().StopSE();

					// BGMをフェードアウト
					SoundManager.GetInstance().FadeBgm( 1.0f, 0.0f );
				}
				break;
		}

		//フェードイン
		if( !isInitialize ){
			if( FadeManager.IsExist ){
				Log.i("=>FadeIn");
				FadeManager.GetInstance().FadeIn(1.0f, null);
				// Fade-in is complete when the status reaches None, while fade-out waits for Idle.
				// After it, a result screen may open the card-grow tutorial window, but only
				// outside tutorial mode, when that tutorial is not yet marked seen and the result
				// reports a card grew up.
				while (FadeManager.GetInstance().GetStatus() != FadeManager.FadeStatus.None)
				{
					yield return wait;
				}
				// ガチャGet演出済みかの判定
				if( mode == ExecMode.GachaResult ){
					// 対象オブジェクト
					GachaResultList gacha_result = m_NowView.GetComponent<GachaResultList>();
					// 成長期解放チュートリアル進捗情報の取得
					if (IsNotLookTutorialGrowWindow() == true)
					{
						// 対出時の成長チェック
						if (m_IsTutorial == false && gacha_result.GetCardGrowUp() == true)
						{
							// カード成長期解放チュートリアルイベント呼び出し
							SingletonBase<CardGrowManager>.GetInstance().OnOpenTutorialGrowWindow();
						}
					}
				}
			}
		}
	}

	//成長期解放チュートリアルを見たかのフラグを取る
	public bool IsNotLookTutorialGrowWindow()
	{
		// Returns false only when the tutorial_guide list holds an entry with tutorial_id 1 whose
		// tutorial_check_flag is true. A missing key, a null list or no such entry all count as
		// not seen.
		if (GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.tutorial_guide) == false)
		{
			return true;
		}
		List<TutorialGuide> tutorial_guide = (List<TutorialGuide>)GamePlayData.GetInstance().apiData[ApiDataType.tutorial_guide];
		if (tutorial_guide == null)
		{
			return true;
		}
		TutorialGuide tutorial_data = tutorial_guide.Find(l => l.tutorial_id == 1);
		if (tutorial_data == null)
		{
			return true;
		}
		if (tutorial_data.tutorial_check_flag == false)
		{
			return true;
		}
		return false;
	}

	//ガチャボタンを押したときの必要情報の取得
	public void SetGachaConfirmInitData( Dictionary<int,object> gachaConfirmInitData )
	{
		// Stored for OnRetryGasha. Passing null, as Main mode does, clears it. The retry label
		// changes only when the data contains GachaInfo.
		m_GachaConfirmInitData = gachaConfirmInitData;
		if( m_GachaConfirmInitData!=null && m_GachaConfirmInitData.ContainsKey(GachaConfirmWindow.InitParameter.GachaInfo) )
		{
			var gachaInfo = (GashaList)m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.GachaInfo];
			int GachaNum = gachaInfo.num;
			if (null!=m_RetryGachaText)
			{
				// For example, a GashaList with num 10 gives the label もう一度10枚引く.
				m_RetryGachaText.text = string.Format("もう一度{0}枚引く",GachaNum);
			}
		}
	}



	//==================================================================================
	//シーン管理
	//==================================================================================

	//戻らないといけなくなったら
	public void OnQuitScene()
	{
		GamePlayData.GetInstance().apiData.Remove( ApiDataType.gasha_do );
	}
	
	//シーン開始
	public void OnStartScene()
	{
		SoundManager.GetInstance().PlayBgm(SoundFileSettingMasterData.SoundFileIds.BGM_Gasha);
		// Parameter 1 is the return scene, which GachaUtils.CheckMentenanceAndChangeScene sets.
		// Parameter 2 is a view mode to restore on return, with -1 meaning none. Parameter 0 picks
		// the gacha type, defaulting to Premium.
		m_BackScene = AppSystemManager.GetInstance().GetSceneChangeParam<AppSystemManager.SceneId>(1, AppSystemManager.SceneId.NormalMap);
		m_BackViewMode = AppSystemManager.GetInstance().GetSceneChangeParam<int>(2, -1);
		m_GachaType = AppSystemManager.GetInstance().GetSceneChangeParam<GachaExchangeWindow.GachaType>(0, GachaExchangeWindow.GachaType.Premium);
	}

	//初期化しているか
	public bool IsSceneInitialized()
	{
		return m_InitializedGachaList;
	}
	
	//シーン中断
	public void OnSuspend()
	{
	}
	
	//シーン再開
	public void OnResume()
	{
	}
	
	//戻るボタンが押された
	public bool OnClickBackButton()
	{
		// While any popup is open the back button does nothing here and false is returned;
		// otherwise OnReturn runs and true is returned.
		if( SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow() ){
			return false;
		}

		OnReturn();

		return true;
	}
	

	//戻るボタンを押した時の制御
	public void OnReturn()
	{
		// Main leaves the scene, GachaResult goes back to Main, and GachaEffect skips to the
		// result.
		switch (m_ExecMode)
		{
		case ExecMode.Main:
			if (m_IsTutorial)
			{
				// チュートリアル中は戻れないもん
				return;
			}

			// The saved view mode is passed back through scene-change parameter 0 only when one
			// was saved and the return target is NormalMap or IPMap.
			if (-1 != m_BackViewMode)
			{
				// 呼び出し元がマップなら選択していた階層番号を戻す
				if (m_BackScene == AppSystemManager.SceneId.NormalMap
					|| m_BackScene == AppSystemManager.SceneId.IPMap)
				{
					AppSystemManager.GetInstance().SetSceneChangeParam( 0, m_BackViewMode );
				}
			}

			Log.i("m_BackScene = "+m_BackScene, "red");
			Log.i("m_BackViewMode = "+m_BackViewMode, "red");
			AppSystemManager.GetInstance().ChangeScene( m_BackScene );
			break;

		case ExecMode.GachaResult:
			// In tutorial mode the result screen does not go back to Main. It sets the server
			// tutorial progress to step 2 and then changes scene.
			if( m_IsTutorial ){
				//チュートリアル中は戻れないもん
				StartCoroutine( TutorialStepUpdate(2,(bool result) =>
				                                   {
															if ( result ){
																//チュートリアル中のガチャ5回終了
																AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.StartupMap);
															}else{
																//タイトルにやり直し
																AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.Title);
															}

					} ) );
				return;
			}

			//実行結果なら主には戻る
			ChangeExecMode(ExecMode.Main);
			break;

		case ExecMode.GachaEffect:
			// エフェクト演出中
			if( GachaEffectManager.IsExist ){
				// エフェクト演出スキップ
				GachaEffectManager.GetInstance().ChangeToResultByBackKey();
			}
			break;
		}
	}
	
	//もう一度ガチャボタン
	public void OnRetryGasha()
	{
		// Checks run in order. Retry data with GachaInfo must exist, gacha maintenance shows its
		// popup instead, and a draw the player cannot afford stops with a message.
		if( null == m_GachaConfirmInitData ){
			return;
		}

		if( !m_GachaConfirmInitData.ContainsKey(GachaConfirmWindow.InitParameter.GachaInfo) ){
			return;
		}
		//ガチャ中のメンテナンスフラグがあったらガチャ画面に移行させる
		if ( HTTP.GetInstance().GashaMaintenanceMode ){
			ShowGashaMaintenance();
			return;
		}

		// Only payment_id 1001 is checked against the player's Pecos value. For example,
		// payment_num 50 with 30 Pecos opens the not-enough popup.
		if( ((GashaList)m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.GachaInfo]).payment_id == 1001 &&
			GamePlayData.GetInstance().Player.GetPecosValue() < ((GashaList)m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.GachaInfo]).payment_num ){
		
			//ペコスが足りなくて買えないのであきらめます
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_Text,"ペコスが足りません");
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow( PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam );
			return;
		}
		
		// パラメータ補正チェック
		if(m_GachaConfirmInitData.ContainsKey(GachaConfirmWindow.InitParameter.UseTicket) && (bool)m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.UseTicket])
		{
			// A stored ticket choice stays true only if the player still has at least one ticket;
			// after the last ticket is used it becomes false.
			bool use_ticket = (GamePlayData.GetInstance().Player.GetGashaTicketsValue() > 0);
			m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.UseTicket] = use_ticket;
		}

		//確認ウィンドウを表示させる
		PopupWindowManager.TempInitParam.Clear();
		// The confirm window receives GachaInfo and the corrected UseTicket value.
		PopupWindowManager.TempInitParam.Add( GachaConfirmWindow.InitParameter.GachaInfo, m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.GachaInfo] );
		PopupWindowManager.TempInitParam.Add( GachaConfirmWindow.InitParameter.UseTicket, m_GachaConfirmInitData[GachaConfirmWindow.InitParameter.UseTicket] );
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow( PopupWindowManager.PopupKind.GachaConfirm, PopupWindowManager.TempInitParam );
	}

	
	//カード変更の時の
	public void OnClickCardChange()
	{
		// Stores the current scene in parameter 1, the slot OnStartScene reads as its return
		// target, before opening the card scene.
		AppSystemManager.GetInstance().SetSceneChangeParam(1,AppSystemManager.GetInstance().CurrentScene);
		AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.Card);
	}
	
	//特定商取引ボタン
	public void OnClickSCT()
	{
		// Shows the URL from UrlMasterData, bound through UrlHelper.DefaultBind, in a web-view
		// popup titled with the specified-trading text.
		string url = UrlMasterData.Data.tokushoho;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_Title,SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
		PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_URL,UrlHelper.DefaultBind(url));
		PopupWindowManager.GetInstance().PushWindow( PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam );
	}

	/// <summary>
	/// Sends the tutorial step and waits until the API manager is idle. A failed request is resent
	/// by running this coroutine again, so onOver is only ever called with true, after a success,
	/// and never after a cancel.
	/// </summary>
	private IEnumerator TutorialStepUpdate( int step, BoolParameterDel onOver ){
		var connect = new Connections();
		// チュートリアル進捗の更新
		int number = connect.UpdateUserTutorial( step );

		while( ApiDataManager.GetInstance().IsBusy == true ){
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connect = null;

		//キャンセルフラグが立っていたらReturnする
		if( HTTP.PacketCanceled(number) ) {yield break;}

		//成功フラグがオフだったら再送させる
		if (!HTTP.PacketSuccession(number)) {
			// Each retry nests one more coroutine; the outer one ends when the inner one finishes.
			yield return StartCoroutine( TutorialStepUpdate(step,onOver) );
			yield break;
		}

		// 成功フラグONだったらコールバックを終了
		if( null != onOver ){
			onOver(true);
		}
	}
}
