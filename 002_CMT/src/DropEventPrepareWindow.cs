/*
 * Shows the preparation popup for the active drop event: the player name, the event period, the
 * detail text and the reward board, with an optional callback on close. ConnectAndOpen is the
 * entry point and does nothing when no drop event is active. If the event's first help is still
 * pending, it marks the help done, shows it, and opens this window only after every popup has
 * closed and the normal map is still the current scene. Otherwise it opens the window at once. The
 * callback reaches Init through the shared TempInitParam dictionary and is invoked by OnNegative.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;


public class DropEventPrepareWindow : PopupWindowBase
{
	/// <summary>
    /// 初期化用パラメータクラス
    /// </summary>
    public class InitParameter : BaseParameter
    {
        /// <summary>
        /// Key in initData for the NoParameterDel that runs after the window closes.
        /// </summary>
        public const int CB = 2;
    }

	// 自身の名前表記部分
    [SerializeField] private Text m_SelfTitle;

    // 開催期間
    [SerializeField] private Text m_DateText;

    // 説明文(解説)
    [SerializeField] private Text m_DetailText;

    // 報酬リスト
    [SerializeField] private DropCompBoard m_DropCompBoard;
	[SerializeField] private Transform m_DropHeaderParent;
    
    // 閉じたときのコールバック
    protected NoParameterDel OnCloseCallback = null;

    /// <summary>
    /// コールバック用ヘルパー関数
    /// </summary>
    public static void ConnectAndOpen(NoParameterDel callback = null)
    {
        const EventInfo.Type EventType = EventInfo.Type.Drop;

        var eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventType);
        if (eventInfo == null)
            return;

        var eventId = eventInfo.id;

        // まだ親から初期ヘルプを見ていなければ、親からみるようにする
        if (SingletonBase<EventInfoManager>.GetInstance().IsViewFirstHelp(eventId))
        {
            // The coroutine is registered on AppSystemManager because this method is static and
            // has no component of its own to run it on.
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(
                    OnDoneFirstHelpWindow(eventId, callback));
        }
        else
        {
            // TempInitParam is a shared static dictionary. It is cleared first so keys left by
            // other windows do not reach this window's Init.
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(InitParameter.CB, callback);

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(
                    PopupWindowManager.PopupKind.DropEventPrepare,
                    PopupWindowManager.TempInitParam);
        }
    }

    private static IEnumerator OnDoneFirstHelpWindow(int eventId, NoParameterDel callback = null)
    {
        SingletonBase<EventInfoManager>.GetInstance().DoneFirstHelp(eventId);

        SingletonBase<EventInfoManager>.GetInstance().OpenHelp(eventId, false);

        // Polls every frame until no popup is open, which covers the help window just opened and
        // any others.
        while (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
            yield return null;

        // If the player has left the normal map while the help was showing, the window is not
        // opened and the callback never runs.
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsCurrentScene(AppSystemManager.SceneId.NormalMap) == false)
            yield break;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(InitParameter.CB, callback);

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(
                PopupWindowManager.PopupKind.DropEventPrepare,
                PopupWindowManager.TempInitParam);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="initData">初期化用パラメータ</param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // 自身の名前表記
        if (m_SelfTitle != null)
        {
            // The label's current text serves as the format string, and the user name fills its
            // first placeholder.
            m_SelfTitle.text = string.Format(
                    m_SelfTitle.text,
                    SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserName()
                    );
        }

        // The event is looked up again here. When no drop event is active, both the date label and
        // the detail label are emptied.
        var as_eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);

        // 開催期間
        if (m_DateText != null)
        {
            if (as_eventInfo != null)
            {
                m_DateText.text = as_eventInfo.GetActiveDateText();
            }
            else
            {
                m_DateText.text = string.Empty;
            }
        }
        
        // 説明文(解説)
        if (m_DetailText != null)
        {
            if (as_eventInfo != null)
            {
                EventDetailTextMasterData textData = EventDetailTextMasterData.GetMasterData(as_eventInfo.id);
                m_DetailText.text = textData.detail;
            }
            else
            {
                m_DetailText.text = string.Empty;
            }
        }       

        // 報酬リストと注意文
        if (m_DropCompBoard != null && m_DropCompBoard != null)
        {
            ((DropEventBoard)m_DropCompBoard).UpdateRewardAndRankingInfomation();
        }

        // コールバック
        if (initData != null && initData.ContainsKey(InitParameter.CB))
        {
            this.OnCloseCallback = (NoParameterDel)initData[InitParameter.CB];
        }
    }

    /// <summary>
    /// Backボタン処理
    /// </summary>
    public void OnNegative()
    {
        this.CloseAndDestroy();

        if (this.OnCloseCallback != null)
        {
            this.OnCloseCallback();
        }
    }
}
