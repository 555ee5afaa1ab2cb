/*
 * Drives a play button that is shown only while an IP-type event is active, and swaps in that
 * event's character icon and name once they load from an asset bundle. CheckShow shows or hides
 * the button and, when the active event id changes, starts loading graphics through
 * IPPlayButtonGraphics. Two values decide whether a load is started, skipped or canceled: the id
 * being loaded and the running coroutine's enumerator. The last awakened instance is exposed
 * statically and released on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IPPlayButton : EventPlayButton
{
    [SerializeField]
    private Image m_CharaIcon = null;
    [SerializeField]
    private Text m_EventNameText = null;

    private IPPlayButtonGraphics m_GraphicsSet = null;
    /// <summary>
    /// Id of the event whose graphics are loading or loaded; 0 means none, so the next request
    /// always loads.
    /// </summary>
    private int m_GraphicsLoadingEventId = 0;
    private IEnumerator m_GraphicsLoadingEnumerator = null;

    private const string PREFAB_FORMAT = "IP{0:D4}";

    public static IPPlayButton Instance {
        get {
            return instance;
        }
    }
    private static IPPlayButton instance = null;

    private int currentEventId;

    protected override void Awake()
    {
        base.Awake();

        instance = this;
        currentEventId = 0;
        m_GraphicsSet = null;
        m_GraphicsLoadingEventId = 0;
        m_GraphicsLoadingEnumerator = null;

        // An icon with no sprite stays hidden until the graphics arrive.
        if (m_CharaIcon != null && m_CharaIcon.sprite == null) {
            m_CharaIcon.enabled = false;
        }
    }

    protected override void OnDestroy()
    {
        if (instance == this) {
            instance = null;
        }

        CancelGraphicsLoading();

        base.OnDestroy();
    }

    public void CheckShow()
    {
        EventInfo info = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.IP);
        bool isDisp = info != null;

        if (isDisp)
        {
            // Shown first, so a button hidden before is active again when its graphics loading starts.
            Show();
            // Only a change of event triggers loading, so repeated CheckShow calls for the same
            // event reuse the current graphics.
            if (currentEventId != info.id) {
                currentEventId = info.id;
                SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.IP);
                StartGraphicsLoading(currentEventId);
            }
        }
        else
        {
            // Resetting to 0 makes the next active event count as new, even if it has the same id.
            currentEventId = 0;
            Hide();
        }
    }

    protected override void UpdateEnableRender()
    {
        base.UpdateEnableRender();

        // Rendererの切替え.
        gameObject.SetActive(m_IsShow); 
    }

    private void StartGraphicsLoading(int eventId)
    {
        // A load for another event is canceled, a load already running for this event is left to
        // finish, and a finished load for this event is not repeated.
        if (m_GraphicsLoadingEnumerator != null && m_GraphicsLoadingEventId != eventId) {
            CancelGraphicsLoading();
        }
        if (m_GraphicsLoadingEnumerator != null) {
            return;
        }

        if (m_GraphicsLoadingEventId == eventId) {
            // 既にロード済み.
            return;
        }

        m_GraphicsLoadingEventId = eventId;

        m_GraphicsLoadingEnumerator = IPPlayButtonGraphics.OnGraphicsLoading(
                                            PREFAB_FORMAT, eventId, OnGraphisLoadingReceive);

        if (m_GraphicsLoadingEnumerator != null) {
            StartCoroutine(m_GraphicsLoadingEnumerator);
        }
    }

    private void OnGraphisLoadingReceive(int eventId, IPPlayButtonGraphics graphics)
    {
        // Results for any event other than the one now loading are ignored, so a late result from
        // a replaced load does not overwrite the current graphics.
        if (graphics != null && eventId == m_GraphicsLoadingEventId)
        {
            m_GraphicsSet = graphics;

            if (m_CharaIcon != null) {
                m_CharaIcon.sprite = m_GraphicsSet.m_CharaIconImage;
                m_CharaIcon.enabled = true;
            }
            if (m_EventNameText != null) {
                m_EventNameText.text = m_GraphicsSet.GetEventNameText();
            }
        }

        // The handle is cleared only when the id matches. StartGraphicsLoading treats a non-null
        // handle as a load still in progress.
        if (m_GraphicsLoadingEventId == eventId) {
            m_GraphicsLoadingEnumerator = null;
        }
    }

    private void CancelGraphicsLoading()
    {
        if (m_GraphicsLoadingEnumerator != null) {
            StopCoroutine(m_GraphicsLoadingEnumerator);
        }

        m_GraphicsLoadingEnumerator = null;
        m_GraphicsSet = null;
        // Forgetting the id lets the same event load again on the next request.
        m_GraphicsLoadingEventId = 0;
    }
}
