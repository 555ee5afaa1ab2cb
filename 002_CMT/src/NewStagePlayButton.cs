/*
 * Shows a stage number on a play button and opens that stage's detail view when pressed. Init sets
 * the event category and event id. After that, Update picks the stage again every frame: the
 * current drop stage while a drop event is active for the normal category, otherwise the newest
 * playable stage from StageList. Update also switches the button's effect animation, and the
 * static Instance refers to the most recently awakened button.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewStagePlayButton : ExclusionButton
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still refers to this button, so destroying
	/// an older button does not clear a newer one's registration.
	/// </summary>
	private static NewStagePlayButton instance = null;
	private AppDefine.EventType m_EventCategory;
	private int m_EventId;
	private int m_StageId;
	private bool m_IsActiveDropEvent;

	[SerializeField] NumberViewer m_StageText;
	[SerializeField] private Animator _animatorEffect;
	protected readonly int AnimStatePlay = Animator.StringToHash("EffectPlayBtn");
	protected readonly int AnimStateStop = Animator.StringToHash("Default");

	public static NewStagePlayButton Instance
	{
		get
		{
			return instance;
		}
	}

	protected override void Awake()
	{
		base.Awake ();
		instance = this;
	}

	protected override	void OnDestroy()
	{
		if(instance == this)
			instance = null;		

		base.OnDestroy ();
	}

	public void Init( AppDefine.EventType category, int eventID )
	{
		m_EventCategory = category;
		m_EventId = eventID;
		UpdateStage( StageList.GetInstance().GetNewPlayStageId( m_EventCategory, m_EventId ) );
		CheckActiveDropEvent();
		if(m_IsActiveDropEvent)
		{
			// 進行中の場合はステージを更新する
			PuzzleStageSelectInfo.GetInstance().LotteryDropStage();
		}
	}

	private void Update()
	{
		CheckActiveDropEvent();

		int stage_id = 0;

		if(m_IsActiveDropEvent)
		{
			stage_id = PuzzleStageSelectInfo.GetInstance().CurrentDropStageId;
		}
		else
		{
			stage_id = StageList.GetInstance().GetNewPlayStageId( m_EventCategory, m_EventId );
		}
		
		// Zero or negative ids are ignored, so the last valid stage stays shown; an unchanged id
		// skips a redundant redraw.
		if(stage_id > 0 && stage_id != m_StageId)
		{
			UpdateStage(stage_id);
		}

		UpdateEffectAnimator();
	}

	private void UpdateEffectAnimator()
	{
		bool isEvent = false;
		//イベント判定
		for (int i = 3;i <= 7;i++) {
			if(EventInfoManager.GetInstance().GetActiveEventInfo((AppDefine.EventType)i) != null) {
				isEvent = true;
				break;
			}
		}
		var component = _animatorEffect.GetCurrentAnimatorStateInfo(0);
		// Play is called only when the layer 0 state differs, so the animation is not restarted
		// every frame; with no event the effect plays, and with an event it returns to Default.
		if(component.shortNameHash!=AnimStatePlay&&isEvent==false)
		{
			_animatorEffect.Play(AnimStatePlay);
		}
		else if(component.shortNameHash!=AnimStateStop&&isEvent==true)
		{
			_animatorEffect.Play(AnimStateStop);
		}
	}
	
	private void CheckActiveDropEvent()
	{
		// ノーマルステージ以外は除外
		if(m_EventCategory != AppDefine.EventType.Normal)
		{
			m_IsActiveDropEvent = false;
			return;
		}

		m_IsActiveDropEvent = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop) != null;
	}

	private void UpdateStage(int stageId)
	{
		m_StageId = stageId;
		if(m_StageText != null)
		{
			m_StageText.SetValue( m_StageId, false, false );
		}
	}

	public void OnNewStagePlay()
	{
		if(MapManager.instance != null)
		{
			MapManager.instance.OnOpenStageDetail( m_StageId, m_IsActiveDropEvent, true, null );
		}
		else if(IPMapManager.IsExist)
		{
			IPMapManager.GetInstance().OnOpenStageDetail( m_StageId, true );
		}
	}
}
