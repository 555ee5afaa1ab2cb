/*
 * Confirms and sends one friend action for a selected user: a heart, a new friend request,
 * accepting a received request, or withdrawing a sent one, chosen by the FriendInfoSer status. The
 * caller pushes the window and then calls SetData, which stores the info and sets the title and
 * body text. OnYes sends the matching request through SentRequest, opens an Ok popup on success,
 * and then calls OnClickYes so the caller can refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FriendRequestWindow : PopupWindowBase
{
	[SerializeField]
	private Text									txtName = null;
	[SerializeField]
	private Text									txtID = null;
	[SerializeField]
	private PlayerIconViewer						iconViewer = null;

	/// <summary>
	/// Set by SetData and read by OnYes and SentRequest, so SetData must run before the buttons are
	/// used.
	/// </summary>
	private FriendInfoSer							friendInfo;

	public class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int FriendInfo = 2;
	}

	/// <summary>
	/// Called after every reply to OnYes, whether the request succeeded or not.
	/// </summary>
	public NoParameterDel					OnClickYes;

	public override void Init( Dictionary<int, object> initData )
	{
		// Init時の指示を継承しています
		base.Init( initData );
	}

	public void SetData( FriendInfoSer findResult )
	{
		friendInfo = findResult;
		// テキストを更新
		txtName.text = findResult.name;
		// The ID line shows crypted_user_id formatted with FriendInfo.ID_FORMAT.
		txtID.text = string.Format(FriendInfo.ID_FORMAT, findResult.crypted_user_id);
		// The icon is always the character icon from chara_id_1, never an SNS image.
		iconViewer.Set( findResult.name, findResult.chara_id_1, findResult.chara_id_1_skill_level );
		// 友達申請とハート送りを少し送り先を変えていますが、リストの結果次第で読むのをやめさせます
		if( friendInfo.Status == AppDefine.FriendStatus.Friend )
		{
			// ハート送り
			var title = m_TitleText.GetComponent<Text>();
			title.text = SystemTextManager.GetText( SystemTextManager.Keywords.msg_send_heart );
			m_BodyText.GetComponent<SystemTextSetter>().Set( SystemTextManager.Keywords.msg_send_heart );
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.None || friendInfo.Status == AppDefine.FriendStatus.SNS )
		{
			// None (a search result) and SNS entries both receive the friend-request texts.
			var title = m_TitleText.GetComponent<Text>();
			title.text = SystemTextManager.GetText( SystemTextManager.Keywords.title_friend_request );
			m_BodyText.GetComponent<SystemTextSetter>().Set( SystemTextManager.Keywords.msg_confirm_friend_request );
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.Accespt )
		{
			// 承認
			var title = m_TitleText.GetComponent<Text>();
			title.text = SystemTextManager.GetText( SystemTextManager.Keywords.title_friend_accept );
			m_BodyText.GetComponent<SystemTextSetter>().Set( SystemTextManager.Keywords.msg_friend_accept_request );
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.Request )
		{
			var title = m_TitleText.GetComponent<Text>();
			title.text = SystemTextManager.GetText( SystemTextManager.Keywords.title_withdrawal );
			m_BodyText.GetComponent<SystemTextSetter>().Set( SystemTextManager.Keywords.msg_withdrawal );
		}
	}

	public void OnYes()
	{
		// Ignored while ApiDataManager reports busy.
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		PopupWindowManager.TempInitParam.Clear();
		// The result popup always uses the confirm title. The body starts as the heart message and
		// is replaced according to the status.
		var title = SystemTextManager.Keywords.confirm;
		var body = SystemTextManager.Keywords.msg_send_heart;
		if( friendInfo.Status == AppDefine.FriendStatus.Friend )
		{
			// ハート送り
			body = SystemTextManager.Keywords.msg_send_heart;
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.None || friendInfo.Status == AppDefine.FriendStatus.SNS )
		{
			body = SystemTextManager.Keywords.msg_send_friend_request;
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.Accespt )
		{
			// 承認
			body = SystemTextManager.Keywords.msg_friend_accept;
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.Request )
		{
			// 消す
			body = SystemTextManager.Keywords.msg_withdrawal_accept;
		}
		// The Ok popup appears only on success, but OnClickYes runs either way.
		this.SentRequest(
			( isSendSuccess ) =>
			{
				//申請完了ポップアップ
				if( isSendSuccess )
				{
					// 送った結果の表示
					PopupWindowManager.TempInitParam.Clear();
					PopupWindowManager.TempInitParam.Add( 0, SystemTextManager.GetText( title ) );
					PopupWindowManager.TempInitParam.Add( 1, SystemTextManager.GetText( body ) );
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(
						PopupWindowManager.PopupKind.Ok,										// ポップアップ種類
						PopupWindowManager.TempInitParam,										// パラメータ そのままキャストで利用できます
						PopupWindowManager.WindowBackType.Default
					);
				}

				//リストの更新
				if( OnClickYes != null )
				{
					OnClickYes();
				}
			}
		);
	}

	public void OnNo()
	{
		if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			return;
		}
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}

	/// <summary>
	/// Each branch reports success only when the server returned success and there was no error. A
	/// status other than the four handled ones sends nothing, and the callback is never called.
	/// </summary>
	private void SentRequest( BoolParameterDel onServerCallback )
	{
		var conn = new Connections();
		if( friendInfo.Status == AppDefine.FriendStatus.Friend )
		{
			conn.Friend_SendHeart(
				friendInfo.user_id,
				( isSendSuccess, isError ) =>
				{
					if( onServerCallback != null )
					{
						onServerCallback( isSendSuccess && isError == false );
					}
				}
			);
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.None || friendInfo.Status == AppDefine.FriendStatus.SNS )
		{
			conn.FriendList_Request(
				friendInfo.user_id,
				( isSendSuccess, isError ) =>
				{
					if( onServerCallback != null )
					{
						onServerCallback( isSendSuccess && isError == false );
					}
				}
			);
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.Accespt )
		{
			conn.FriendList_Request_Auth(
				friendInfo.user_id,
				true, // 許可!
				( isSendSuccess, isError ) =>
				{
					if( onServerCallback != null )
					{
						onServerCallback( isSendSuccess && isError == false );
					}
				}
			);
		}
		else if( friendInfo.Status == AppDefine.FriendStatus.Request )
		{
			conn.FriendList_Request_Delete(
				friendInfo.user_id,
				( isSendSuccess, isError ) =>
				{
					if( onServerCallback != null )
					{
						onServerCallback( isSendSuccess && isError == false );
					}
				}
			);
		}
	}
}
