/*
 * Lets the player switch notifications on or off and keeps three places in step: the stored player
 * flag, the local push manager and an Android Java object. Init reads the stored flag and builds
 * the Java objects. Each OnChange flips the flag, saves it, registers or unregisters local
 * notifications, passes the new value to the Java object's setEnable together with the current
 * Unity activity, and then refreshes the buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSettingWindow : PopupWindowBase
{
    [SerializeField]
    private ExclusionButton m_OnButton;
    [SerializeField]
    private ExclusionButton m_OffButton;

    /// <summary>
    /// Both Java handles are created in Init, so OnChange must not run before Init.
    /// </summary>
    AndroidJavaObject m_UnityActivity;
    AndroidJavaObject m_GrowthPushToggle;
    private bool m_EnableNotification = true;

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);
        m_EnableNotification = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetBoolData(
            AppDefine.PlayerDataKey.AcceptNotification
            );

        UpdateButtonState();

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_UnityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        m_GrowthPushToggle = new AndroidJavaObject("jo.co.bririrel.growthpushtoggle.GrowthPushToggle");
    }

    /// <summary>
    /// The button for the state already in effect is made untouchable. For example, with
    /// notifications enabled, On is inactive and only Off can be pressed.
    /// </summary>
    private void UpdateButtonState()
    {
        m_OnButton.SetTouchActive(!m_EnableNotification);
        m_OffButton.SetTouchActive(m_EnableNotification);
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }

    public void OnChange()
    {
        m_EnableNotification = !m_EnableNotification;
        SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SetBoolData(
            AppDefine.PlayerDataKey.AcceptNotification,
            m_EnableNotification);

        if (m_EnableNotification)
        {
            SingletonBase<LocalPushManager>.GetInstance().RegisterForNotifications();
            // Both branches pass the already-flipped flag, so setEnable always receives the new
            // state.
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
