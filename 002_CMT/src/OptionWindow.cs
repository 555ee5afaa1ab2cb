/*
 * Runs the options popup: the privacy policy page, linking and unlinking a BNID, Facebook or
 * Twitter account, and the notification toggle. Init resets cookies, marks the window as not
 * prepared and starts a user-info fetch, which refreshes the three link buttons and then sets
 * m_IsPrepared. Each link button opens a ConfirmWebView through the shared
 * PopupWindowManager.TempInitParam dictionary: key 0 holds a text, 2 a URL, 7 and 8 the button
 * labels and 9 the follow-up action. The follow-up action logs in to the service or asks the
 * server to add or remove the link. Server calls run as coroutines registered with
 * AppSystemManager. Their success callbacks pop the confirm window, redraw the matching button and
 * clear m_CurrentWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Facebook.Unity;
using TwitterKit.Unity;

public class OptionWindow : PopupWindowBase
{
    [SerializeField]
    protected ExclusionImageSwitchButton m_BNIDButton;
    [SerializeField]
    protected ExclusionImageSwitchButton m_FacebookButton;
    [SerializeField]
    protected ExclusionImageSwitchButton m_TwitterButton;

    /// <summary>
    /// Text and image pairs for the notification toggle. UpdateButtonState reads indexes 0 and 1 of
    /// each array, so each array needs at least two entries.
    /// </summary>
    [SerializeField]
    private ExclusionButton _notifyButton;
    [SerializeField]
    private GameObject[] _notifyButtonText;
    [SerializeField]
    private GameObject[] _notifyButtonImage;

    [SerializeField]
    private Text m_FacebookAccountName;
    [SerializeField]
    private Text m_TwitterAccountName;
    [SerializeField]
    private ExclusionImageSwitchButton m_FacebookAccountButton;
    [SerializeField]
    private ExclusionImageSwitchButton m_TwitterAccountButton;

    AndroidJavaObject m_UnityActivity;
    AndroidJavaObject m_GrowthPushToggle;
    private bool m_EnableNotification = true;

    /// <summary>
    /// Set when a ConfirmWebView for a Facebook or Twitter link, or for a BNID removal, is pushed;
    /// cleared by the success and failure handlers.
    /// </summary>
    protected PopupWindowBase m_CurrentWindow = null;

    public void OnClose()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }

    public void OnPrivacy()
    {
        string url = UrlMasterData.Data.privacy;

        // TempInitParam is one shared dictionary, so it is cleared before every fill to drop keys
        // left over from an earlier popup.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.privacy_policy));
        PopupWindowManager.TempInitParam.Add(2, url);

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
    }

    protected virtual void UpdateBNIDBtnText()
    {
        if (m_BNIDButton == null)
            return;

        // Sub-image 0 marks a linked account and -1 an unlinked one. The same scheme is used for
        // every link button.
        if (UserInfo.LinkedBNID)
            m_BNIDButton.SetSubImage(0);
        else
            m_BNIDButton.SetSubImage(-1);
    }

    public void OnBNIDLink()
    {
        // For a linked account, the link_remove page is shown and its confirm button runs the
        // removal. Otherwise an explanation page is shown, and its next button leads on to
        // OnConfirmBNID.
        if(UserInfo.LinkedBNID)
        {
            string url = UrlMasterData.Data.link_remove;

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_remove));
            PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
            PopupWindowManager.TempInitParam.Add(7, SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
            PopupWindowManager.TempInitParam.Add(8, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_remove_btn));
            PopupWindowManager.TempInitParam.Add(9, (System.Action)OnRemoveLinkBNID);

            m_CurrentWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
        }
        else
        {
            string url = UrlMasterData.Data.link_bnid;

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_takeover_explanation_title));
            PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
            PopupWindowManager.TempInitParam.Add(7, SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
            PopupWindowManager.TempInitParam.Add(8, SystemTextManager.GetText(SystemTextManager.Keywords.btn_next));
            PopupWindowManager.TempInitParam.Add(9, (System.Action)OnConfirmBNID);

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
        }
    }

    private void OnRemoveLinkBNID()
    {
        // The removal runs as a coroutine registered with AppSystemManager, not started on this
        // window. The button refresh happens only if the server reports success.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(RemoveSNS(AppDefine.SNSType.BNID, () => {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
            UpdateBNIDBtnText();

            m_CurrentWindow = null;
        }));
    }

    private void OnConfirmBNID()
    {
        string url = UrlMasterData.Data.bnid;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_takeover_title));
        PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
        // Key 3 takes a string callback from the web view. When it is called, user info is fetched
        // again so the BNID state and buttons reflect the new link, and the web view is then
        // popped.
        PopupWindowManager.TempInitParam.Add(3, (System.Action<string>)((str) =>
        {
            Debug.LogError("HERE:"+str);
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(FetchUserInfo(()=>{
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
            }));
        }));

        // Opened with OpenWindowWithoutClearLog, so it goes on top of the confirm popup instead of
        // replacing it.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
    }

    public void OnFacebookLink()
    {
        if (UserInfo.LinkedFacebook)
        {
            string url = UrlMasterData.Data.link_remove;

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_remove));
            PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
            PopupWindowManager.TempInitParam.Add(7, SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
            PopupWindowManager.TempInitParam.Add(8, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_remove_btn));
            PopupWindowManager.TempInitParam.Add(9, (System.Action)OnRemoveLinkFacebook);

            m_CurrentWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
        }
        else
        { 
            string url = UrlMasterData.Data.link_facebook;

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_takeover_explanation_title));
            PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
            PopupWindowManager.TempInitParam.Add(7, SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
            PopupWindowManager.TempInitParam.Add(8, SystemTextManager.GetText(SystemTextManager.Keywords.btn_login));
            PopupWindowManager.TempInitParam.Add(9, (System.Action)OnConfirmFacebook);

            m_CurrentWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
        }
    }

    private void OnRemoveLinkFacebook()
    {
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(RemoveSNS(AppDefine.SNSType.Facebook, () => {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
            UpdateFacebookBtnText();

            // The Facebook SDK session is logged out only after the server has removed the link.
            // If the server call fails, the local session stays as it is.
            SingletonBase<FacebookManager>.GetInstance().Logout();

            m_CurrentWindow = null;
        }));
    }

    void OnConfirmFacebook()
    {
        // Any existing session is logged out first, so Login always starts from a logged-out
        // state.
        if (SingletonBase<FacebookManager>.GetInstance().IsLoggedIn)
            SingletonBase<FacebookManager>.GetInstance().Logout();
        
        // Login takes three callbacks. Success registers the token with the server. The second,
        // for an error result, logs the error and shows the failure popup. The third, which
        // receives no result, shows the same popup without logging.
        SingletonBase<FacebookManager>.GetInstance().Login((token) => {
            // The expiry is sent with its date, in the server's date form. No token secret is sent
            // for Facebook.
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(RegisterSNS(AppDefine.SNSType.Facebook, token.TokenString, null, token.ExpirationTime.ToString("yyyy-MM-dd HH:mm:ss"), token.UserId, null, () => {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
                UpdateFacebookBtnText();

                m_CurrentWindow = null;
            }));
        },
        (result) =>
        {
            Debug.LogError("facebook login error : " + result.Error + ", " + result.RawResult);
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed));
            PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed_text));
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);

            m_CurrentWindow = null;
        },
        () =>
        {
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed));
            PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed_text));
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);

            m_CurrentWindow = null;
        });
    }

    public void OnTwitterLink()
    {
        // The Twitter kit is set up only when no GameObject named TwitterGameObject exists yet, so
        // repeated taps do not set it up twice.
        if(GameObject.Find("TwitterGameObject") == null)
        {
            Twitter.AwakeInit();
            Twitter.Init();
        }

        if (UserInfo.LinkedTwitter)
        {
            string url = UrlMasterData.Data.link_remove;

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_remove));
            PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
            PopupWindowManager.TempInitParam.Add(7, SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
            PopupWindowManager.TempInitParam.Add(8, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_remove_btn));
            PopupWindowManager.TempInitParam.Add(9, (System.Action)OnRemoveLinkTwitter);

            m_CurrentWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
        }
        else
        { 
            string url = UrlMasterData.Data.link_twitter;

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_takeover_explanation_title));
            PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
            PopupWindowManager.TempInitParam.Add(7, SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
            PopupWindowManager.TempInitParam.Add(8, SystemTextManager.GetText(SystemTextManager.Keywords.btn_login));
            PopupWindowManager.TempInitParam.Add(9, (System.Action)OnConfirmTwitter);
            m_CurrentWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ConfirmWebView, PopupWindowManager.TempInitParam);
        }
    }

    private void OnRemoveLinkTwitter()
    {
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(RemoveSNS(AppDefine.SNSType.Twitter, () =>
        {
            // Logs out of the local Twitter session before the window is popped, and only after
            // the server has confirmed the removal.
            OnTwitterLogout();

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
            UpdateTwitterBtnText();
            m_CurrentWindow = null;
        }));
    }

    void OnConfirmTwitter()
    {
        TwitterSession session = Twitter.Session;

        // An existing session is reused without a new login and goes straight to registration.
        if (session == null)
        {
            Debug.Log("Login Started");
            Twitter.LogIn(TwitterLoginSuccess, TwitterLoginFailure);
        }
        else
        {
            Debug.Log("Session Exists");
            TwitterLoginSuccess(session);
        }

    }

    public void OnTwitterLogout()
    {
        Twitter.LogOut();
    }

    private void TwitterLoginSuccess(TwitterSession session)
    {
        // Twitter sends the token secret, the user id as a string and the user name, with no
        // expiry. Facebook is the reverse: an expiry, no secret and no name.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine( RegisterSNS(AppDefine.SNSType.Twitter, session.authToken.token, session.authToken.secret, null, session.id.ToString(), session.userName, () => {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
            UpdateTwitterBtnText();

            m_CurrentWindow = null;
        }));
    }

    private void TwitterLoginFailure(ApiError error)
    {
        // The error may be null. The failure popup is shown either way.
        if (error != null)
        {
            Debug.LogError("twitter login error : " + error.code + ", " + error.message);
        }

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed));
        PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.sns_link_failed_text));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);

        m_CurrentWindow = null;
    }

    IEnumerator FetchUserInfo(System.Action callback = null)
    {
        Connections connection = new Connections();
        int packetNumber = connection.FetchUserInfo();

        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        yield return new WaitForEndOfFrame();

        connection = null;

        // A cancelled packet ends the coroutine silently. The callback is not called and
        // m_IsPrepared stays false.
        if (HTTP.PacketCanceled(packetNumber))
            yield break;

        if( HTTP.PacketSuccession(packetNumber) == false ) {

            // On failure the options window itself is closed and destroyed, and the callback still
            // runs, so OnConfirmBNID's handler can pop its web view.
            CloseAndDestroy();

            if (callback != null)
                callback();

            yield break;
        }

        UpdateBNIDBtnText();
        UpdateFacebookBtnText();
        UpdateTwitterBtnText();

        // The window counts as prepared only once user info has loaded and the buttons reflect it.
        m_IsPrepared = true;

		if( callback != null ) {
			callback();
		}
    }

    IEnumerator RegisterSNS(AppDefine.SNSType snsType, string accessToken, string accessTokenSecret, string expire, string personId, string name, System.Action callback)
    {
        Connections connection = new Connections();
        int packetNumber = connection.RegisterSNS((int)snsType, accessToken, accessTokenSecret, expire, personId, name);
        
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        yield return new WaitForEndOfFrame();

        connection = null;

        // If registration fails, the callback is skipped, so the confirm popup and m_CurrentWindow
        // stay as they are.
        if (HTTP.PacketSuccession(packetNumber) == false)
            yield break;

        if (callback != null)
            callback();
    }

    IEnumerator RemoveSNS(AppDefine.SNSType snsType, System.Action callback)
    {
        Connections connection = new Connections();
        int packetNumber = connection.RemoveSNS((int)snsType);

        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        yield return new WaitForEndOfFrame();

        connection = null;

        // As in RegisterSNS, a failed removal skips the callback and leaves the popups open.
        if (HTTP.PacketSuccession(packetNumber) == false)
            yield break;

        if (callback != null)
            callback();
    }

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // Cleared before the fetch starts, and set again only by a successful FetchUserInfo.
        m_IsPrepared = false;
        CookieUtil.Reset();

        // Runs in parallel with the rest of Init, so the notification buttons are drawn before the
        // link buttons.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(FetchUserInfo());

        m_EnableNotification = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetBoolData(
            AppDefine.PlayerDataKey.AcceptNotification
            );

        UpdateButtonState();

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_UnityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        m_GrowthPushToggle = new AndroidJavaObject("jo.co.bririrel.growthpushtoggle.GrowthPushToggle");
    }

    private void UpdateButtonState()
    {
        // enableNotice is always true, so each comparison equals m_EnableNotification. When
        // enabled, text 0 and image 1 are shown; when disabled, text 1 and image 0.
        bool enableNotice = true;
        _notifyButtonText[0].SetActive(m_EnableNotification == enableNotice);
        _notifyButtonText[1].SetActive(!m_EnableNotification);

        _notifyButtonImage[0].SetActive(!(m_EnableNotification == enableNotice));
        _notifyButtonImage[1].SetActive(m_EnableNotification);
    }

    protected void UpdateFacebookBtnText()
    {
        if (m_FacebookButton == null) return;

        if (UserInfo.LinkedFacebook)
            m_FacebookButton.SetSubImage(0);
        else
            m_FacebookButton.SetSubImage(-1);

        // The account name comes from the cached user_profile API data when linked. Otherwise the
        // unregistered text is shown.
        if (UserInfo.LinkedFacebook)
        {
            UserProfile profile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
            m_FacebookAccountName.text = profile.fb_name;
            m_FacebookAccountButton.SetSubImage(0);
        }
        else
        {
            m_FacebookAccountName.text = SystemTextManager.GetText(SystemTextManager.Keywords.unregisterd);
            m_FacebookAccountButton.SetSubImage(-1);
        }
    }

    protected void UpdateTwitterBtnText()
    {
        if (m_TwitterButton == null) return;

        if (UserInfo.LinkedTwitter)
            m_TwitterButton.SetSubImage(0);
        else
            m_TwitterButton.SetSubImage(-1);

        // Twitter's account name and button are optional. If either is missing, only the main
        // button is updated.
        if (m_TwitterAccountButton == null || m_TwitterAccountName == null)
            return;

        if (UserInfo.LinkedTwitter)
        {
            UserProfile profile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
            m_TwitterAccountName.text = profile.tt_name;
            m_TwitterAccountButton.SetSubImage(0);
        }
        else
        {
            m_TwitterAccountName.text = SystemTextManager.GetText(SystemTextManager.Keywords.unregisterd);
            m_TwitterAccountButton.SetSubImage(-1);
        }
    }

    /// <summary>
    /// Same toggle steps as the notification window: flip the flag, save it, update local push and
    /// the Java setEnable call, then redraw both pairs.
    /// </summary>
    public void OnChange()
    {
        m_EnableNotification = !m_EnableNotification;
        SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SetBoolData(
            AppDefine.PlayerDataKey.AcceptNotification,
            m_EnableNotification);

        if (m_EnableNotification)
        {
            SingletonBase<LocalPushManager>.GetInstance().RegisterForNotifications();
            m_GrowthPushToggle.Call("setEnable", m_UnityActivity, m_EnableNotification);
        }
        else
        {
            SingletonBase<LocalPushManager>.GetInstance().UnRegisterForNotifications();
            m_GrowthPushToggle.Call("setEnable", m_UnityActivity, m_EnableNotification);
        }

        UpdateButtonState();
    }
}
