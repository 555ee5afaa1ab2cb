/*
 * Runs the point event button: it shows or hides itself depending on whether a point event is
 * open, and loads per-event graphics for its icon and name. CheckShow does the per-event work only
 * when the event id changes: it checks special skills, starts the graphics load and updates the
 * shop badge. Graphics loading is keyed by event id, so results for a replaced id are dropped.
 * OnOpenPointEvent checks again, then opens either the event-ended notice or PointEventTop with
 * the event info under key 999.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PointPlayButton : EventPlayButton
{
	/// <summary>
	/// Holds the last instance to run Awake; OnDestroy clears it only while it still points to this
	/// one.
	/// </summary>
	private static PointPlayButton instance = null;
	public static PointPlayButton Instance { get { return instance; } }

	[SerializeField]
	private Image m_CharaIcon = null;
	[SerializeField]
	private Text m_EventNameText = null;

	[SerializeField]
	private GameObject m_NoticeShopBadge = null;

	private IPPlayButtonGraphics m_GraphicsSet = null;
	private int m_GraphicsLoadingEventId = 0;
	private IEnumerator m_GraphicsLoadingEnumerator = null;
	private int	currentEventId	= 0;

	/// <summary>
	/// D4 pads its number to four digits: 7 gives Point0007.
	/// </summary>
	private const string PREFAB_FORMAT = "Point{0:D4}";

    protected override void Awake()
    {
        base.Awake();
        instance = this;

            currentEventId			= 0;
            m_GraphicsSet			= null;
            m_GraphicsLoadingEventId	= 0;
            m_GraphicsLoadingEnumerator	= null;
        if (m_CharaIcon != null && m_CharaIcon.sprite == null) {
            m_CharaIcon.enabled = false;
        }
    }

    protected override void OnDestroy()
    {
        if(instance == this) {
            instance = null;
        }

        CancelGraphicsLoading();

        base.OnDestroy();
    }

    public void CheckShow(){
    	var eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);

		bool isShow = (eventInfo != null);
		if(isShow){
			// Shown first, so a button hidden before is active again when its graphics loading starts.
			Show();
			var eventId = eventInfo.GetEventId();
			// The work below runs once per event id, so repeated CheckShow calls for the same
			// event neither reload graphics nor recheck skills.
			if(currentEventId != eventId) {
				currentEventId = eventId;
				
				SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.Point);
				StartGraphicsLoading(currentEventId);
        		if (m_NoticeShopBadge != null)
        		    m_NoticeShopBadge.gameObject.SetActive(eventInfo.IsEnableExchangePointShopItem());
			}
		}
		else {
			// Reset to 0 so the next open event counts as new.
			currentEventId = 0;
			Hide();
		}
    }

    protected override void UpdateEnableRender()
    {
        base.UpdateEnableRender();
        // Hiding deactivates the whole GameObject, which in Unity also stops its running
        // coroutines.
        this.gameObject.SetActive(m_IsShow);
    }

    /// <summary>
    /// Checks again first, so an event that has closed since the last check opens the end notice
    /// instead.
    /// </summary>
    public void OnOpenPointEvent()
    {
        CheckShow();
        if (m_IsShow == false)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.EventEndInfo);
            return;
        }

        ActiveEventInfo info = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
        if (info == null)
            return;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(999, info);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PointEventTop, PopupWindowManager.TempInitParam);
    }
			
	/// <summary>
	/// Trace: while 5 is loading, a request for 7 cancels it and starts 7. A request for 5 while 5
	/// loads returns. A request for 5 after 5 has finished also returns, because the id stays
	/// recorded and only CancelGraphicsLoading clears it.
	/// </summary>
	private void StartGraphicsLoading(int eventId)
	{
		if( m_GraphicsLoadingEnumerator != null &&
			m_GraphicsLoadingEventId != eventId )
		{
			CancelGraphicsLoading();
		}

		if( m_GraphicsLoadingEnumerator != null )
		{
			return;
		}
				
		if( m_GraphicsLoadingEventId == eventId )
		{
			return;
		}
		m_GraphicsLoadingEventId = eventId;
		m_GraphicsLoadingEnumerator = IPPlayButtonGraphics.OnGraphicsLoading(
			PREFAB_FORMAT,
			eventId,
			OnGraphisLoadingReceive );
		// OnGraphicsLoading can return null, which leaves the id recorded with nothing running.
		if (m_GraphicsLoadingEnumerator != null)
		{
			StartCoroutine(m_GraphicsLoadingEnumerator);
		}
	}
			
	/// <summary>
	/// A result for an id other than the current one is dropped. The enumerator is cleared only for
	/// the current id, so a late callback from a cancelled load cannot clear a newer one. A null
	/// result clears the enumerator but keeps the id.
	/// </summary>
	private void OnGraphisLoadingReceive(int eventId, IPPlayButtonGraphics graphics)
	{
		if( graphics != null &&
			eventId == m_GraphicsLoadingEventId )
		{
			m_GraphicsSet = graphics;
			
			if (null != m_CharaIcon) {
				m_CharaIcon.sprite = m_GraphicsSet.m_CharaIconImage;
				m_CharaIcon.enabled = true;
			}
			if (null != m_EventNameText) {
				m_EventNameText.text = m_GraphicsSet.GetEventNameText();
			}
		}
		
		if( m_GraphicsLoadingEventId == eventId )
		{
			m_GraphicsLoadingEnumerator = null;
		}
	}
			
	private void CancelGraphicsLoading()
	{
		if( m_GraphicsLoadingEnumerator != null )
		{
			StopCoroutine(m_GraphicsLoadingEnumerator);
		}
		m_GraphicsLoadingEnumerator = null;
		m_GraphicsSet				= null;
		m_GraphicsLoadingEventId	= 0;
	}
}
