/*
 * Runs the account-transfer popup. Each SNS button signs the player in and passes the SNS user id
 * to StartTransfer. StartTransfer hands the Transfer coroutine to AppSystemManager, which calls
 * transfer_do and waits on ApiDataManager. On a valid reply, Transfer wipes local data, stores the
 * received user and shows the completion popup, whose OK sends the game to the title.
 * m_IsConnecting gates every button while the request is in flight.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// データ引き継ぎモーダル (設定画面のデータ移行ボタンから開く)
/// SNS でログインし、その SNS に連携済みのユーザーを transfer_do で受け取って、この端末のユーザーにする。
/// </summary>
public class DataTransferWindow : PopupWindowBase
{
	// 通信中の二度押し防止
	private bool m_IsConnecting = false;

	/// <summary>
	/// 引き継ぎ完了 (この端末のデータは別のユーザーのものになった) を知らせ、OK で onEnd を呼ぶ。
	/// </summary>
	public static void ShowTransferCompelete(Action onEnd)
	{
		// TempInitParam is a shared static table, so it is cleared first to keep keys left by
		// another popup from leaking into this one.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.transfer));
		PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_to_title));
		// The popup under key 2 runs on OK: it pops this HttpOk layer first, then calls onEnd, so
		// the title transition starts with the popup already gone.
		PopupWindowManager.TempInitParam.Add(2, new Action(() => {
			PopupWindowManager.GetInstance().PopWindow(1);
			if (onEnd != null) onEnd();
		}));
		PopupWindowManager.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.HttpOk,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default
		);
	}

	//////////////////////////////////////////////////////////////////////
	//ボタンイベント
	//////////////////////////////////////////////////////////////////////

	/// <summary>Facebook で引き継ぐ</summary>
	public void OnTransferFacebook()
	{
		// All buttons return early while a request is in flight, so a double tap cannot start a
		// second transfer.
		if (m_IsConnecting) return;
		FacebookManager fbManager = SingletonBase<FacebookManager>.GetInstance();
		// 前のセッションの人でなく、今選ぶアカウントで引き継ぐ
		if (fbManager.IsLoggedIn)
		{
			// Logging out first makes Login show the account picker, instead of silently reusing
			// the cached token.
			fbManager.Logout(null);
		}
		fbManager.Login(
			token => StartTransfer(AppDefine.SNSType.Facebook, token.UserId),
			result => {
				// Any login failure is logged and shown as the generic SNS-link failure popup; the
				// window itself stays open.
				Debug.LogError("facebook login error : " + result.Error);
				ShowFailed();
			},
			null);
	}

	/// <summary>Twitter で引き継ぐ</summary>
	public void OnTransferTwitter()
	{
		if (m_IsConnecting) return;
		// The Twitter kit is initialised only when its host object is missing, so repeated taps do
		// not initialise it twice.
		if (GameObject.Find("TwitterGameObject") == null)
		{
			TwitterKit.Unity.Twitter.AwakeInit();
			TwitterKit.Unity.Twitter.Init();
		}
		TwitterKit.Unity.TwitterSession session = TwitterKit.Unity.Twitter.Session;
		// An existing session is used directly, with no login prompt; the login flow runs only
		// when no one is signed in.
		if (session != null)
		{
			StartTransfer(AppDefine.SNSType.Twitter, session.id.ToString());
			return;
		}
		TwitterKit.Unity.Twitter.LogIn(
			s => StartTransfer(AppDefine.SNSType.Twitter, s.id.ToString()),
			error => {
				// code 0 は利用者が取りやめたとき
				if (error.code == 0) return;
				// Every error code other than 0 is treated as a real failure.
				Debug.LogError("twitter login error : " + error.code + ", " + error.message);
				ShowFailed();
			});
	}

	/// <summary>閉じる</summary>
	public void OnCloseButton()
	{
		if (m_IsConnecting) return;
		CloseAndDestroy();
	}

	//////////////////////////////////////////////////////////////////////

	private void StartTransfer(AppDefine.SNSType type, string personId)
	{
		// An empty id means the SNS gave no usable account, so nothing is sent. The busy check
		// repeats the button guard for callbacks that arrive late.
		if (m_IsConnecting || string.IsNullOrEmpty(personId)) return;
		// The coroutine runs on AppSystemManager rather than on this window, so it is not tied to
		// this popup object.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(Transfer(type, personId));
	}

	/// <summary>
	/// transfer_do が通れば、端末のデータを消して受け取ったユーザーを保存し、タイトルへ戻る。
	/// 失敗のときは HTTP が出すポップアップのままで、この窓は開いたまま。
	/// </summary>
	private IEnumerator Transfer(AppDefine.SNSType type, string personId)
	{
		m_IsConnecting = true;
		// Any earlier transfer_do result is dropped first, so the TryGetValue below can only see
		// the reply to this request.
		GamePlayData.GetInstance().apiData.Remove(ApiDataType.transfer_do);

		Connections connection = new Connections();
		int packetNumber = connection.TransferDo((int)type, personId);
		// Polls every CONNECTION_WAIT seconds until ApiDataManager reports it is no longer busy.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		// The flag is cleared before the result is checked, so a failed or empty reply leaves the
		// buttons usable again.
		m_IsConnecting = false;

		object data;
		// When the packet itself failed, the method returns with no popup of its own; only a reply
		// that arrived but is unusable reaches ShowFailed.
		if (!HTTP.PacketSuccession(packetNumber) || !GamePlayData.GetInstance().apiData.TryGetValue(ApiDataType.transfer_do, out data))
		{
			yield break;
		}
		TransferDo transfer = data as TransferDo;
		// Both ids must be present, because CreateUser needs the pair. A reply missing either one
		// is treated as a failed link.
		if (transfer == null || string.IsNullOrEmpty(transfer.user_id) || string.IsNullOrEmpty(transfer.crypted_user_id))
		{
			ShowFailed();
			yield break;
		}

		// 前のユーザーのデータを消してから、受け取ったユーザーを端末のユーザーにする
		SingletonMonoBehaviour<GamePlayData>.GetInstance().LocalDataClear();
		// This runs only after LocalDataClear, so the stored identity is written after the old
		// data is gone.
		CryptographicProtection.CreateUser(transfer.user_id, transfer.crypted_user_id);

		ShowTransferCompelete(() => {
			// The title is forced only after the player dismisses the completion popup.
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ForceGoToTitle();
		});
	}

	/// <summary>
	/// Shows an OK popup titled with the sns_link_failed text, opened without clearing the popup
	/// log so that it stacks over this window.
	/// </summary>
	private void ShowFailed()
	{
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(kInit_Param_Index_Title, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed));
		PopupWindowManager.TempInitParam.Add(kInit_Param_Index_Text, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed_text));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
	}
}
