/*
 * Shows whether the account is linked to BNID, Facebook and Twitter and lets the player link or
 * unlink each one. Init resets cookies and starts a user-info fetch, and only after that fetch
 * succeeds are the three buttons labelled and m_IsPrepared set. Each button handler reads the
 * matching UserInfo linked flag and pushes a confirm web view. Its OK callback either removes the
 * link on the server or starts that provider's login and registers the result. Every popup is
 * configured through the shared static PopupWindowManager.TempInitParam, and server calls run as
 * coroutines on AppSystemManager that invoke their callback only when the packet succeeded.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SNSLinkSettingWindow : PopupWindowBase {
	[SerializeField]
	protected ExclusionButton m_BNIDButton;

	[SerializeField]
	protected ExclusionButton m_FacebookButton;

	[SerializeField]
	protected ExclusionButton m_TwitterButton;

	/// <summary>
	/// Index 0 is used while a service is linked (cancel label) and index 1 while it is not, so an
	/// assigned array needs at least two entries.
	/// </summary>
	[SerializeField]
	protected Sprite[] m_ButtonSprite;

	public void OnClose () {
		PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
		manager.PopWindow (1);
	}

	/// <summary>
	/// Pushes a WebView popup on top of this window, showing the privacy URL from master data under
	/// the localized privacy-policy title.
	/// </summary>
	public void OnPrivacy () {
		string url = UrlMasterData.Data.privacy;
		// TempInitParam is static and shared by every popup, so it is cleared first to keep keys
		// from an earlier popup out of this one.
		PopupWindowManager.TempInitParam.Clear ();
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.privacy_policy));
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_URL, url);

		PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
		manager.PushWindow (PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);

	}

	/// <summary>
	/// initData is ignored and null goes to the base. The coroutine is registered on the persistent
	/// AppSystemManager rather than started on this window, and m_IsPrepared stays false until
	/// FetchUserInfo succeeds.
	/// </summary>
	public override void Init (Dictionary<int, object> initData)
	{
		base.Init (null);
		m_IsPrepared = false;
		CookieUtil.Reset ();
		AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance ();
		instance.RegisterCoroutine (FetchUserInfo ());
	}

	/// <summary>
	/// Linked shows the cancel label with sprite 0, and unlinked shows the transfer label with
	/// sprite 1. A missing button makes this a no-op, and subclasses may override it.
	/// </summary>
	protected virtual void UpdateBNIDBtnText () {
		if (m_BNIDButton == null) {
			return;
		}
		
		if (UserInfo.LinkedBNID) {
			m_BNIDButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_cancel));
			if (m_ButtonSprite != null) {
				// Assumes the button's GameObject carries an Image component.
				m_BNIDButton.gameObject.GetComponent<Image> ().sprite = m_ButtonSprite [0];
			}
		} else {
			m_BNIDButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_transfer));
			if (m_ButtonSprite != null) {
				m_BNIDButton.gameObject.GetComponent<Image> ().sprite = m_ButtonSprite [1];
			}
		}
	}

	protected virtual void UpdateFacebookBtnText () {
		if (m_FacebookButton == null) {
			return;
		}

		if (UserInfo.LinkedFacebook) {
			m_FacebookButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_cancel));
			if (m_ButtonSprite != null) {
				m_FacebookButton.gameObject.GetComponent<Image> ().sprite = m_ButtonSprite [0];
			}
		} else {
			m_FacebookButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_transfer));
			if (m_ButtonSprite != null) {
				m_FacebookButton.gameObject.GetComponent<Image> ().sprite = m_ButtonSprite [1];
			}
		}
	}

	protected virtual void UpdateTwitterBtnText () {
		if (m_TwitterButton == null) {
			return;
		}

		if (UserInfo.LinkedTwitter) {
			m_TwitterButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_cancel));
			if (m_ButtonSprite != null) {
				m_TwitterButton.gameObject.GetComponent<Image> ().sprite = m_ButtonSprite [0];
			}
		} else {
			m_TwitterButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_transfer));
			if (m_ButtonSprite != null) {
				m_TwitterButton.gameObject.GetComponent<Image> ().sprite = m_ButtonSprite [1];
			}
		}
	}

	/// <summary>
	/// Linked opens the link-removal page, whose OK runs OnRemoveLinkBNID. Unlinked opens the
	/// explanation page, whose Next button runs OnConfirmBNID. Both URLs pass through
	/// UrlHelper.DefaultBind before display.
	/// </summary>
	public void OnBNIDLink () {

		if (UserInfo.LinkedBNID) {
			string url = UrlMasterData.Data.link_remove;

			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_remove));
			PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Negative_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_back));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Positive_Text, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_remove_btn));
			// The explicit Action cast is required because a method group has no type of its own
			// and cannot be stored as an object value otherwise.
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_OnOK, (Action)OnRemoveLinkBNID);

			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.PushWindow (PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
		} else {
			string url = UrlMasterData.Data.link_bnid;

			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_takeover_explanation_title));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Negative_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_back));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Positive_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_next));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_OnOK, (Action)OnConfirmBNID);
			
			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.PushWindow (PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
		}
	}

	/// <summary>
	/// After the server removal succeeds, it pops the confirm window and relabels the BNID button.
	/// On failure neither step runs, so the confirm window stays open.
	/// </summary>
	private void OnRemoveLinkBNID () {
		AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance ();
		instance.RegisterCoroutine (RemoveSNS (AppDefine.SNSType.BNID, 
			delegate () {
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
				UpdateBNIDBtnText();
			}));

	}

	/// <summary>
	/// Opens the BNID page in a WebView without clearing the window log. Linking happens inside the
	/// page, so closing the web view refetches user info, and that fetch relabels all three
	/// buttons.
	/// </summary>
	private void OnConfirmBNID () {
		string url = UrlMasterData.Data.bnid;

		PopupWindowManager.TempInitParam.Clear ();
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_takeover_title));
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));

		// A message sent from the page's JavaScript is only logged before one window is popped;
		// its content is not otherwise used.
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_SendJavascriptMsg, (Action<string>)delegate (string str) {
			Debug.LogError("HERE:" + str);
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
		});

		PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
		// The cast assumes the manager returns a WebViewWindow for PopupKind.WebView, which
		// SetOnClose needs.
		WebViewWindow window = (WebViewWindow)manager.OpenWindowWithoutClearLog (PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
		window.SetOnClose (delegate () {
			AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance ();
			instance.RegisterCoroutine (FetchUserInfo());
		});
	}

	/// <summary>
	/// Follows the same two-branch shape as OnBNIDLink, but the unlinked branch offers a login
	/// button and continues in OnConfirmFacebook.
	/// </summary>
	public void OnFacebookLink () {

		if (UserInfo.LinkedFacebook) {
			string url = UrlMasterData.Data.link_remove;

			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_remove));
			PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Negative_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_back));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Positive_Text, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_remove_btn));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_OnOK, (Action)OnRemoveLinkFacebook);

			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.PushWindow (PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
		} else {
			string url = UrlMasterData.Data.link_facebook;
			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_takeover_explanation_title));
			PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Negative_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_back));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Positive_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_login));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_OnOK, (Action)OnConfirmFacebook);
			
			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.PushWindow (PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
		}
	}

	/// <summary>
	/// After the server removal succeeds, the window is popped, the button is relabelled and the
	/// Facebook SDK session is logged out as well.
	/// </summary>
	private void OnRemoveLinkFacebook () {
		AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance ();
		instance.RegisterCoroutine (RemoveSNS (AppDefine.SNSType.Facebook, 
			delegate () {
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
				UpdateFacebookBtnText();
				FacebookManager fbManager = SingletonBase<FacebookManager>.GetInstance ();
				fbManager.Logout(null);
		}));
	}

	/// <summary>
	/// Any existing Facebook session is logged out before Login, so the link always starts from a
	/// fresh login. The success callback registers the token with the server, and the failure
	/// callback logs the error and shows an Ok popup.
	/// </summary>
	private void OnConfirmFacebook () {
		FacebookManager fbManager = SingletonBase<FacebookManager>.GetInstance ();
		if (fbManager.IsLoggedIn) {
			fbManager.Logout (null);
		}
		fbManager.Login (delegate (Facebook.Unity.AccessToken token) {
			AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
			// Facebook has no token secret or user name to send; the expiry goes with its date, in
			// the server's date form, and the user id as the person id.
			instance.RegisterCoroutine (RegisterSNS (AppDefine.SNSType.Facebook, token.TokenString,
				null, token.ExpirationTime.ToString("yyyy-MM-dd HH:mm:ss"), token.UserId, null, 
				delegate() {
					// Pops the confirm window only after the server accepted the registration.
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
					UpdateFacebookBtnText();
				}));
		},
		delegate (Facebook.Unity.ILoginResult result) {
			Debug.LogError("facebook login error : " + result.Error + ", " + result.RawResult);
			// Clears the shared parameter dictionary again, because the failure callback runs
			// later, after other popups may have filled it.
			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_failed));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Text, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_failed_text));
			
			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.OpenWindowWithoutClearLog (PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
		});
	}

	/// <summary>
	/// The Twitter kit is initialised on first use, detected by the absence of a GameObject named
	/// TwitterGameObject. AwakeInit runs before Init.
	/// </summary>
	public void OnTwitterLink () {
		if (GameObject.Find("TwitterGameObject") == null) {
			TwitterKit.Unity.Twitter.AwakeInit();
			TwitterKit.Unity.Twitter.Init();
		}
		if (UserInfo.LinkedTwitter) {
			string url = UrlMasterData.Data.link_remove;
			
			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_remove));
			PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Negative_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_back));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Positive_Text, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_remove_btn));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_OnOK, (Action)OnRemoveLinkTwitter);
			
			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.PushWindow (PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
		} else {
			string url = UrlMasterData.Data.link_twitter;
			PopupWindowManager.TempInitParam.Clear ();
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_takeover_explanation_title));
			PopupWindowManager.TempInitParam.Add(PopupWindowBase.kInit_Param_Index_URL, UrlHelper.DefaultBind(url));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Negative_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_back));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Positive_Text, SystemTextManager.GetText (SystemTextManager.Keywords.btn_login));
			PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_OnOK, (Action)OnConfirmTwitter);
			
			PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
			manager.PushWindow (PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
		}
	}
	/// <summary>
	/// The Twitter session is logged out before the window is popped and the button relabelled, and
	/// only after the server removal succeeds.
	/// </summary>
	private void OnRemoveLinkTwitter () {
		AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance ();
		instance.RegisterCoroutine (RemoveSNS (AppDefine.SNSType.Twitter, 
			delegate () {
				OnTwitterLogout();
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
				UpdateTwitterBtnText();
			}));
		
	}
	/// <summary>
	/// A live Twitter session is reused directly instead of asking the user to log in again. With
	/// no session, LogIn reports back through TwitterLoginSuccess or TwitterLoginFailure.
	/// </summary>
	private void OnConfirmTwitter () {
		TwitterKit.Unity.TwitterSession session = TwitterKit.Unity.Twitter.Session;
		if (session == null) {
			Debug.Log ("Login Started");
			TwitterKit.Unity.Twitter.LogIn (TwitterLoginSuccess, TwitterLoginFailure);
		} else {
			Debug.Log ("Session Exists");
			TwitterLoginSuccess(session);
		}
	}
	public void OnTwitterLogout () {
		TwitterKit.Unity.Twitter.LogOut ();
	}

	/// <summary>
	/// Sends the token and its secret with no expiry, the numeric session id as a string for the
	/// person id, and the user name.
	/// </summary>
	private void TwitterLoginSuccess(TwitterKit.Unity.TwitterSession session) {
		AppSystemManager instance = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance ();
		instance.RegisterCoroutine (RegisterSNS (AppDefine.SNSType.Twitter, session.authToken.token,
			session.authToken.secret, null, session.id.ToString(), session.userName, 
		    delegate() {
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
				UpdateTwitterBtnText();
			}));
	}
	
	/// <summary>
	/// An error code of 0 returns silently with no popup. Any other code is logged and reported in
	/// an Ok popup.
	/// </summary>
	private void TwitterLoginFailure(TwitterKit.Unity.ApiError error) {
		if (error.code == 0) {
			return;
		}
		Debug.LogError("twitter login error : " + error.code + ", " + error.message);
		PopupWindowManager.TempInitParam.Clear ();
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_failed));
		PopupWindowManager.TempInitParam.Add (PopupWindowBase.kInit_Param_Index_Text, SystemTextManager.GetText (SystemTextManager.Keywords.sns_link_failed_text));
		
		PopupWindowManager manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance ();
		manager.OpenWindowWithoutClearLog (PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
	}

	/// <summary>
	/// Sends the request, then waits in CONNECTION_WAIT steps while ApiDataManager is busy, plus
	/// one more frame end. A cancelled packet leaves the window as it is and unprepared, and a
	/// failed one closes and destroys the window.
	/// </summary>
	private IEnumerator FetchUserInfo () {
		Connections connection = new Connections();
		int packetNumber = connection.FetchUserInfo ();
		// The busy flag belongs to the shared ApiDataManager rather than to this packet, so the
		// wait also covers any other request in flight.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connection = null;

		// もしキャンセルされたならば
		if (HTTP.PacketCanceled(packetNumber)) {
			yield break;
		}

		if (!HTTP.PacketSuccession(packetNumber)) {
			CloseAndDestroy();
			yield break;
		}
		
		// Labels are refreshed only here, after the fetch, so they reflect the server's current
		// linked flags.
		UpdateBNIDBtnText();
		UpdateFacebookBtnText();
		UpdateTwitterBtnText();
		m_IsPrepared = true;
	}

	/// <summary>
	/// The SNS type is sent as its int value, and null is passed for any field a provider lacks. If
	/// the packet failed, the callback is skipped and the calling popup stays open.
	/// </summary>
	private IEnumerator RegisterSNS (AppDefine.SNSType snsType, string accessToken, string accessTokenSecret, string expire, string personId, string name, Action callback) {
		Connections connection = new Connections();
		int packetNumber = connection.RegisterSNS((int)snsType, accessToken, accessTokenSecret, expire, personId, name);
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connection = null;
		
		if (!HTTP.PacketSuccession(packetNumber)) {
			yield break;
		}
		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// Uses the same polling wait as FetchUserInfo and runs the callback only when the removal
	/// packet succeeded.
	/// </summary>
	private IEnumerator RemoveSNS (AppDefine.SNSType snsType, Action callback) {
		Connections connection = new Connections();
		int packetNumber = connection.RemoveSNS((int)snsType);
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connection = null;
		
		if (!HTTP.PacketSuccession(packetNumber)) {
			yield break;
		}

		if (callback != null) {
			callback ();
		}
	}
}
