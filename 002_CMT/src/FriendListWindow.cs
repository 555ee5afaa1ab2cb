/*
 * Shows the player's friend lists in a popup with four tabs: friends, SNS plus recommended users,
 * received requests and sent requests. ConnectAndOpen stores the starting tab in the shared
 * PopupWindowManager.TempInitParam, and Init reads it back and highlights that tab. Loading starts
 * only after the open animation ends. Every tab switch goes through LoadDataListFromServer, which
 * clears the view and then calls ConnectionApi or, for the SNS tab, ConnectionSNSApi; both fill
 * endlessList. Tapping an entry sends a heart to a friend or, for any other status, opens a
 * FriendRequestWindow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class FriendListWindow : PopupWindowBase
{
	// Serializeble定義
	[SerializeField]
	private Text _userId = null;
	[SerializeField]
	private Transform								m_ScrollListContents = null;
	[SerializeField]
	private GameObject								m_NodePrefab = null;
	[SerializeField]
	private InputField								m_SearchIdField = null;
	[SerializeField]
	private List<GameObject> 						popupBtnsActiveImgObj;
	[SerializeField]
	private FriendEndlessList endlessList = null;

	[SerializeField]
	private GameObject _sendHeartToAllButton = null;
	[SerializeField]
	private GameObject _noContentObj = null;

	[SerializeField]
	private Text _noContentText = null;

	/// <summary>
	/// List loaded for the current tab. The server callbacks replace it with a new list instead of
	/// changing it in place, and it is passed as-is to endlessList.
	/// </summary>
	private List<FriendInfoSer> nowData = new List<FriendInfoSer>();

	/// <summary>
	/// Tab currently shown. LoadDataListFromServer copies it before any request, so each callback
	/// labels its entries with the tab that was requested.
	/// </summary>
	private AppDefine.FriendStatus nowListType = AppDefine.FriendStatus.Friend;

    /// <summary>
    /// When true, searches and list loads use endlessList.GetLocalTestDatas instead of the server.
    /// </summary>
    private bool isLocalTest = false;

    public class InitParameter : PopupWindowBase.BaseParameter
	{
		/// <summary>
		/// Key under which the starting FriendStatus is stored in the init dictionary.
		/// </summary>
		public const int InitialDisp = 2; // 初期表示
	}

    /// <summary>
    /// とりあえずすぐに開く
    /// </summary>
    /// <param name="isPush">Is push.</param>
    /// <param name="status">Status.</param>
    public static void ConnectAndOpen( bool isPush, AppDefine.FriendStatus status)
	{
		var appSys = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
		appSys.TouchEventOff();
		appSys.TouchEventOn();

		// ウィンドウ情報の保管
		PopupWindowManager.TempInitParam.Clear();
		// TempInitParam is a static dictionary that every popup reuses, so it is cleared before
		// the starting tab is stored. Init later receives it as initData.
		PopupWindowManager.TempInitParam.Add( InitParameter.InitialDisp, status );

		// With isPush the window is stacked through PushWindow; otherwise
		// OpenWindowWithoutClearLog is used. Both receive the same parameters.
		if( isPush )
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
				PopupWindowManager.PopupKind.Friend,																// ポップアップ種類
				PopupWindowManager.TempInitParam,	// パラメータ そのままキャストで利用できます
				PopupWindowManager.WindowBackType.Default
			);
		}
		else
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(
				PopupWindowManager.PopupKind.Friend,																// ポップアップ種類
				PopupWindowManager.TempInitParam,	// パラメータ そのままキャストで利用できます
				PopupWindowManager.WindowBackType.Default
			);
		}
	}

	public override void Init( Dictionary<int, object> initData )
	{
		// Init時の指示を継承しています
		base.Init( initData );

		// A null dictionary returns before the user ID, the item click handler and the tab
		// highlight are set up, so nowListType keeps its Friend default.
		if( initData == null )
		{
			return;
		}

		_userId.text = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetUserIdText();
		// UI生成のInit
		endlessList.Init( this.OnClick_Item );

		if( initData[InitParameter.InitialDisp] != null )
		{
			nowListType = ( AppDefine.FriendStatus )initData[InitParameter.InitialDisp];
			if (popupBtnsActiveImgObj != null && popupBtnsActiveImgObj.Count > 0) {
				// The image index is the status value minus one, so the inspector list must follow
				// the FriendStatus values starting at 1. For example, a status with value 1 lights
				// element 0.
				popupBtnsActiveImgObj [(int)nowListType - 1].SetActive (true);
			}
		}
		else
		{
			nowListType = AppDefine.FriendStatus.Friend;
			if (popupBtnsActiveImgObj != null && popupBtnsActiveImgObj.Count > 0) {
				popupBtnsActiveImgObj [(int)nowListType - 1].SetActive (true);
			}
		}
	}

	public override void Open(bool isFast = false)
    {
		// isFast is not used; the base open always runs with false.
		base.Open(false);

        // Clearing here keeps rows from an earlier opening off screen until the new load, which
        // starts in OnOpenAnimationEnd.
        endlessList.ClearAllItem(); //プルリクエストずれ防止にスクロールリスト内クリア。
        if (_sendHeartToAllButton != null)
        {
            _sendHeartToAllButton.SetActive(false); // プルリクエストずれ防止にハートオールボタンを非アクティブに。
        }
    }

	/// <summary>
	///	開き終わったタイミングで呼ばれます
	/// </summary>
	protected override void OnOpenAnimationEnd()
	{
		// The server load starts only after the open animation has finished.
		base.OnOpenAnimationEnd();

		// サーバーからデータを持ってくる
		LoadDataListFromServer();
	}

	/// <summary>
	/// ハート送るよ
	/// </summary>
	/// <param name="info">Info.</param>
	public void OnSendHeart( FriendInfoSer info )
	{
		// 送信済み
		if( info.is_heart == 1 )
		{
			// An entry whose is_heart is already 1 is skipped, so repeated taps send at most one
			// request.
			return;
		}
		// 送信済みにする
		info.is_heart = 1;
		// is_heart is set before the request, so the redraw that OnClick_Item does right after
		// this call already shows the sent state. The reply opens an Ok popup with the confirm
		// title under key 0 and the body under key 1.
		var conn = new Connections();
		conn.Friend_SendHeart(
			info.user_id,
			( _bool, isError ) =>
			{
				PopupWindowManager.TempInitParam.Clear();
				PopupWindowManager.TempInitParam.Add(
					0,
					SystemTextManager.GetText( SystemTextManager.Keywords.confirm )
				);
				PopupWindowManager.TempInitParam.Add(
					1,
					SystemTextManager.GetText( SystemTextManager.Keywords.msg_send_heart )
				);
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
					PopupWindowManager.PopupKind.Ok,										// ポップアップ種類
					PopupWindowManager.TempInitParam,										// パラメータ そのままキャストで利用できます
					PopupWindowManager.WindowBackType.Default
				);
			}
		);
	}

	/// <summary>
	/// 友達検索
	/// </summary>
	public void OnSearchFriend()
	{
		if( m_SearchIdField == null )
		{
			return;
		}
		var findText = m_SearchIdField.text;
		// An empty ID shows the invalid-ID message in a title-less popup, which takes only the
		// body under key 1.
		if( string.IsNullOrEmpty( findText ) )
		{
			// 無効
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(
				1,
				SystemTextManager.GetText( SystemTextManager.Keywords.err_invalid_id )
			);
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
				PopupWindowManager.PopupKind.PopupNonTitleWindow,										// ポップアップ種類
				PopupWindowManager.TempInitParam,										// パラメータ そのままキャストで利用できます
				PopupWindowManager.WindowBackType.Default
			);
			return;
		}
        if (isLocalTest)
        {
            var data = new FriendInfoSer();
            // Uses the first friend test entry with its status forced to None, so
            // FriendRequestWindow offers it as a new friend request.
            data = endlessList.GetLocalTestDatas(AppDefine.FriendStatus.Friend)[0];
            data.Status = AppDefine.FriendStatus.None;
            this.OpenFriendRequestWindow(data);
            return;
        }

        var conn = new Connections();

        conn.Friend_Search(
			findText,
			( data, isError ) =>
			{
                // 検索して見つかったら、確認画面を出す（送信処理時には処理しない。）
                if (isError)
                {
                    Debug.LogError("通信失敗 ....");
                    return;
                }
                // Only the first match is used. Its status is set to None, so the request window
                // offers a friend request; zero matches show the invalid-ID text in an Ok popup
                // instead.
                if (data.count > 0 && data.friends.Count > 0)
                {
                    var item = data.friends[0];
                    item.Status = AppDefine.FriendStatus.None;
                    this.OpenFriendRequestWindow(item);
                }
                else
                {
                    // 見つからない
                    PopupWindowManager.TempInitParam.Clear();
                    PopupWindowManager.TempInitParam.Add(
                        1,
                        SystemTextManager.GetText(SystemTextManager.Keywords.err_invalid_id)
                    );
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
                        PopupWindowManager.PopupKind.Ok,                                        // ポップアップ種類
                        PopupWindowManager.TempInitParam,                                       // パラメータ そのままキャストで利用できます
                        PopupWindowManager.WindowBackType.Default
                    );
                }
			}
		);
	}

	/// <summary>
	/// フレンド全員にハートを送る
	/// </summary>
	public void OnSendHeartToAll(){
		// Nothing is sent when the displayed list has no rows.
		if (endlessList.Datas.Count == 0) {
			return;
		}
		var conn = new Connections ();
		conn.Friend_SendHeartAll (
			( _bool, isError ) =>
			{
				if( isError )
				{
					Debug.LogError("通信失敗 ....");
					return;
				}
				PopupWindowManager.TempInitParam.Clear();
				PopupWindowManager.TempInitParam.Add( 0, SystemTextManager.GetText( SystemTextManager.Keywords.confirm ) );
				PopupWindowManager.TempInitParam.Add( 1, SystemTextManager.GetText( SystemTextManager.Keywords.msg_send_heart_all ) );
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
					PopupWindowManager.PopupKind.Ok,										// ポップアップ種類
					PopupWindowManager.TempInitParam,										// パラメータ そのままキャストで利用できます
					PopupWindowManager.WindowBackType.Default
				);
			}
		);
	}

	public void OnClose()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}

	private void OnClick_Item( EndlessListItem item )
	{
		// Taps are ignored while ApiDataManager reports busy.
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		// The item's data is taken as FriendEndlessListItemData, which holds the FriendInfoSer
		// that the list was filled with.
		var info = ( item.Data as FriendEndlessListItemData ).FriendInfo;
		if( info.Status == AppDefine.FriendStatus.Friend )
		{
			this.OnSendHeart( info );
			// The row is redrawn with its own data so that the heart flag set by OnSendHeart shows
			// at once.
			item.SetData( item.Data, item.DataIndex );
		}
		else
		{
			// The SNS, received and sent tabs open the request window, which chooses its action
			// from info.Status.
			this.OpenFriendRequestWindow(info);
		}
	}

	/// <summary>
	/// フレンドリストタブ選択
	/// </summary>
	/// <param name="activeObj">Image/ActiveObj.</param>
	public void OnClick_AllFriendsList(GameObject activeObj)
	{
		// Each tab handler runs in the same order: busy guard, clear all highlights, set the tab,
		// reload, then light the image passed in from the button.
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		this.ClearAllBtnColor();
		nowListType = AppDefine.FriendStatus.Friend;
		LoadDataListFromServer();
		if (activeObj != null) {
			activeObj.SetActive(true);
		}
	}

	/// <summary>
	/// SNSリストタブ選択
	/// </summary>
	/// <param name="activeObj">Image/ActiveObj.</param>
	public void OnClick_SNSList(GameObject activeObj)
	{
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		this.ClearAllBtnColor();
		// The SNS tab is the one that LoadDataListFromServer sends down the ConnectionSNSApi path.
		nowListType = AppDefine.FriendStatus.SNS;
		LoadDataListFromServer();
		if (activeObj != null) {
			activeObj.SetActive(true);
		}
	}

	/// <summary>
	/// 承認待ちタブ選択
	/// </summary>
	/// <param name="activeObj">Image/ActiveObj.</param>
	public void OnClick_WaitList(GameObject activeObj)
	{
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		this.ClearAllBtnColor();
		nowListType = AppDefine.FriendStatus.Accespt;
		LoadDataListFromServer();
		if (activeObj != null) {
			activeObj.SetActive(true);
		}
	}

	/// <summary>
	/// 申請中タブ選択
	/// </summary>
	/// <param name="activeObj">Image/ActiveObj.</param>
	public void OnClick_InApplyList(GameObject activeObj)
	{
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		this.ClearAllBtnColor();
		nowListType = AppDefine.FriendStatus.Request;
		LoadDataListFromServer();
		if (activeObj != null) {
			activeObj.SetActive(true);
		}
	}

	/// <summary>
	/// フレンドランキングウィンドウを表示する
	/// </summary>
	public void OnOpenFriendRankingWindww()
	{
		RankingFriendListWindow.ConnectAndOpen();
	}

	/// <summary>
	/// ボタンの色を全て初期化
	/// </summary>
	private void ClearAllBtnColor()
	{
		foreach (GameObject imgObj in popupBtnsActiveImgObj) {
			imgObj.SetActive (false);
		}
	}

	/// <summary>
	/// Resets the view before any request: empties nowData and the list, and hides the empty
	/// message and the send-all button. A None tab stops there and leaves an empty screen.
	/// onServerCallback runs once the list has been filled, either in the local test path or from
	/// the server callbacks.
	/// </summary>
	private void LoadDataListFromServer( NoParameterDel onServerCallback = null )
	{
		// The tab is copied so that the request and its callback use this value even if
		// nowListType changes before the reply arrives.
		var listType = nowListType;
		nowData.Clear();
		this.endlessList.ClearAllItem();
		_noContentObj.SetActive( false );
		if (_sendHeartToAllButton != null)
		{
			_sendHeartToAllButton.SetActive(false);
		}
		if( listType == AppDefine.FriendStatus.None )
		{
			return;
		}

		if (isLocalTest)
		{
            // Test data replaces nowData directly and skips the empty-message and send-all setup
            // that the server paths perform.
            nowData = endlessList.GetLocalTestDatas( listType );
            this.endlessList.ClearAndAddDatas( nowData );
            if (onServerCallback != null)
            {
                onServerCallback();
            }
            return;
		}

		if (listType == AppDefine.FriendStatus.SNS)
		{
			ConnectionSNSApi(onServerCallback, listType);
		}
		else
		{
			ConnectionApi(onServerCallback, listType);
		}
	}

	private void ConnectionApi(NoParameterDel onServerCallback, AppDefine.FriendStatus type)
	{
		// Friend uses friend_list, while Accespt (received requests) and Request (sent requests)
		// switch to their own endpoints. Any other type stays on friend_list.
		AppDefine.ApiDefine api = AppDefine.ApiDefine.friend_list;
		if (type == AppDefine.FriendStatus.Accespt)
		{
			api = AppDefine.ApiDefine.friend_request_receive_list;
		}
		if (type == AppDefine.FriendStatus.Request)
		{
			api = AppDefine.ApiDefine.friend_request_send_list;
		}
		var conn = new Connections();
		conn.CallAPI<FriendInfoSer>(
			api,
			( _listData, isError ) =>
			{
				// On an error or a null reply the list becomes empty rather than keeping old rows,
				// so the empty-state message can show.
				if( _listData == null || isError )
				{
					Debug.LogError("通信失敗 ....");
					nowData = new List<FriendInfoSer>();
				}
				else
				{
					nowData = new List<FriendInfoSer>( _listData );
				}
				// Every entry is tagged with the tab type, which OnClick_Item and
				// FriendRequestWindow later use to choose the action.
				foreach( var data in nowData )
				{
					data.Status = type;
				}
				// ここでフレンドのリストを流し込む
				this.endlessList.ClearAndAddDatas( nowData );

				if ( type == AppDefine.FriendStatus.Accespt )
				{
					// The received-request count drives the notice badge; for example, three
					// pending requests set it to 3.
					NoticeNumBadgeInfo.GetInstance().UpdateNum(NoticeNumBadgeInfo.NoticeKind.FriendReceive, nowData.Count);
				}
				if (type == AppDefine.FriendStatus.Friend)
				{
					if (_sendHeartToAllButton != null)
					{
						_sendHeartToAllButton.SetActive(true);
						var exclusionButton = _sendHeartToAllButton.GetComponent<ExclusionButton>();
						if (exclusionButton != null)
						{
							// On the Friend tab the send-all button is always shown, but it
							// accepts touches only if some friend still has is_heart other than 1.
							// When every heart has been sent it is visible but inactive.
							if (nowData.Any(l => l.is_heart != 1) == true)
							{
								exclusionButton.SetTouchActive(true);
							}
							else
							{
								exclusionButton.SetTouchActive(false);
							}
						}
					}
					// Each tab sets its own empty-state text, and the message is visible only when
					// the list has no rows.
					_noContentObj.SetActive( this.endlessList.Datas.Count <= 0 );
					_noContentText.text = SystemTextManager.GetText( SystemTextManager.Keywords.no_friend );
				}
				else if( type == AppDefine.FriendStatus.Accespt )
				{
					_noContentObj.SetActive( this.endlessList.Datas.Count <= 0 );
					_noContentText.text = SystemTextManager.GetText( SystemTextManager.Keywords.no_accepting_friend );
				}
				else if ( type == AppDefine.FriendStatus.Request )
				{
					_noContentObj.SetActive(this.endlessList.Datas.Count <= 0);
					_noContentText.text = SystemTextManager.GetText( SystemTextManager.Keywords.no_requesting_friend );
				}

				if( onServerCallback != null )
				{
					onServerCallback();
				}
			}
		);
	}

	/// <summary>
	/// Requests the SNS friend list and the recommended list together. Inside that reply it then
	/// requests the sent-request list and drops anyone already requested before showing the result.
	/// </summary>
	private void ConnectionSNSApi(NoParameterDel onServerCallback, AppDefine.FriendStatus type)
	{
		List<AppDefine.ApiDefine> listSNSApi = new List<AppDefine.ApiDefine>();
		listSNSApi.Add(AppDefine.ApiDefine.friend_list_sns);
		listSNSApi.Add(AppDefine.ApiDefine.friend_recommend_list);

		var conn = new Connections ();

		conn.CallTwoAPI<FriendInfoSer>(
			listSNSApi,
			( _listData, isError ) =>
			{
				if( _listData == null || isError )
				{
					Debug.LogError("通信失敗 ....");
					nowData = new List<FriendInfoSer>();
				}
				else
				{
					nowData = new List<FriendInfoSer>( _listData );
				}

				// おすすめリストも追加する
				if ( GamePlayData.GetInstance().apiData.ContainsKey( ApiDataType.friend_recommend_list ) == true )
				{
					nowData.AddRange ( ( List<FriendInfoSer> ) GamePlayData.GetInstance().apiData [ ApiDataType.friend_recommend_list ] );
				}

				// The sent-request call is nested in the first callback, so the filtering below
				// runs only after both replies have arrived.
				List<FriendInfoSer> isApplyingList = new List<FriendInfoSer>();

				//申請中リストを取得
				conn.CallAPI<FriendInfoSer>(
					AppDefine.ApiDefine.friend_request_send_list,
					( _listData_isApplying, isError_isApplying ) =>
					{
						if( _listData_isApplying == null || isError_isApplying )
						{
							Debug.LogError("通信失敗 ....");
							isApplyingList = new List<FriendInfoSer>();
						}
						else
						{
							isApplyingList = new List<FriendInfoSer>( _listData_isApplying );
						}

						//申請中リストに乗っているユーザーをsnsフレンドリスト、おすすめフレンドリストから除外
						//配列内要素の削除および削除要素以下index-1
						for (int iFind = 0; iFind < nowData.Count; iFind++ ) {
							for (int iFindSub = 0; iFindSub < isApplyingList.Count; iFindSub++ ) {
								if ( nowData [ iFind ].chara_id_1 == isApplyingList [ iFindSub ].chara_id_1 ) {
									nowData.RemoveAt( iFind );
									isApplyingList.RemoveAt( iFindSub );
									iFind--;
									break;
								}
							}
						}
						// Every remaining entry gets the SNS type, so tapping one offers a friend
						// request.
						foreach( var data in nowData )
						{
							data.Status = type;
						}


						// ここでフレンドのリストを流し込む
						this.endlessList.ClearAndAddDatas( nowData );

						// An empty list for a player with neither Facebook nor Twitter linked
						// shows the prompt to link SNS; otherwise the usual no-friend text is
						// used.
						if( ( UserInfo.LinkedFacebook != true ) && ( UserInfo.LinkedTwitter != true ) && ( this.endlessList.Datas.Count <= 0 ) )
						{
							//SNS連携をしていない時のみ連携を促す文章に変更
							_noContentObj.SetActive( true );
							_noContentText.text = SystemTextManager.GetText( SystemTextManager.Keywords.no_cooperation_sns );
						}
						else
						{
							_noContentObj.SetActive( this.endlessList.Datas.Count <= 0 );
							_noContentText.text = SystemTextManager.GetText( SystemTextManager.Keywords.no_friend );
						}


						if( onServerCallback != null )
						{
							onServerCallback();
						}
					}
				);
			}
		);
	}

	private FriendRequestWindow OpenFriendRequestWindow( FriendInfoSer fInfo )
	{
		// The request window is pushed without init parameters, and SetData then fills it with the
		// chosen entry. OnClickYes is not set by this method.
		FriendRequestWindow fWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
			PopupWindowManager.PopupKind.FriendRequest,										// ポップアップ種類
			null,										// パラメータ そのままキャストで利用できます
			PopupWindowManager.WindowBackType.Default
		) as FriendRequestWindow;
		fWindow.SetData( fInfo );
		return fWindow;
	}
}
