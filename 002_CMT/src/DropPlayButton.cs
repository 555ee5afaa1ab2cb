/*
 * Play button for the drop event that keeps a static reference to itself. Awake stores it as
 * Instance and records the starting anchored position. OnDestroy clears the reference only if it
 * still points to this button. CheckShow shows the button while a drop event is active and hides
 * it otherwise, calling CheckSpecialSkillUsed whenever the active event id differs from the last
 * one seen. UpdateEnableRender adds toggling of the listed graphics and of the whole GameObject to
 * the base rendering.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップイベントのプレイボタン.
/// </summary>
public class DropPlayButton : EventPlayButton
{
	//------------------------------------------------------------
	// 定数
	//------------------------------------------------------------
	#region 定数

	/// <summary>唯一のインスタンスへの参照値</summary>
	static DropPlayButton instance = null;

	#endregion

	//------------------------------------------------------------
	// 変数
	//------------------------------------------------------------
	#region 変数

	#region インスペクタ設定
	[SerializeField]
	private UnityEngine.UI.Graphic[] m_Graphics;
	#endregion

	/// <summary>
	/// 現在のイベントID.
	/// </summary>
	private int currentEventId;

	/// <summary>
	/// 自身のRectTransform.
	/// </summary>
	private RectTransform m_Transform;

	[SerializeField]
	[Header("IP同時開催の場合の表示オフセット")]
	private Vector2 m_OffsetPosition = new Vector2(0.0f, -175.0f);

	/// <summary>
	/// デフォルトの相対座標.
	/// </summary>
	private Vector3 m_DefaultAnchorPosition;

	#endregion

	//------------------------------------------------------------
	// プロパティ
	//------------------------------------------------------------
	#region プロパティ

	/// <summary>
	/// 唯一のインスタンスを取得します
	/// </summary>
	public static DropPlayButton Instance
	{
		get
		{
			return instance;
		}
	}
	#endregion

	#region MonoBehaviourイベント
	/// <summary>
	/// Awakeイベント
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// The last button to run Awake becomes Instance.
		instance = this;
		m_Transform = gameObject.GetComponent<RectTransform>();
		m_DefaultAnchorPosition = m_Transform.anchoredPosition3D;
		currentEventId = 0;
	}	

	/// <summary>
	/// OnDestroyイベント
	/// </summary>
	protected override void OnDestroy()
	{
		// The check keeps a newer button's registration when an older one is destroyed.
		if (instance == this) instance = null;
		base.OnDestroy();
	}
	#endregion

	/// <summary>
	/// イベント期間内かどうかで表示を変更.
	/// </summary>
	public void CheckShow()
	{	
		EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
		bool isEventDuration = (eventInfo != null);
		
		if(isEventDuration) {
			// The skill check runs once per event id. Because the id resets to 0 when no event is
			// active, the same event is checked again after a gap.
			if(currentEventId != eventInfo.id) {
				currentEventId = eventInfo.id;
				PuzzleStageSelectInfo.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.Drop);
			}
			Show();
		} else {
			currentEventId = 0;
			Hide();
		}
	}

	/// <summary>
	/// 表示のオンオフの実体.
	/// </summary>
	protected override void UpdateEnableRender()
	{
		base.UpdateEnableRender();
		if(m_Graphics != null) {
			for(int i = 0, max = m_Graphics.Length; i < max; i++) {
				if(m_Graphics[i] == null) continue;
				m_Graphics[i].enabled = this.m_IsShow;
			}
		}

		// Hiding also deactivates the whole GameObject, so its own per-frame events stop until it
		// is shown again.
		gameObject.SetActive(m_IsShow);
	}
}
