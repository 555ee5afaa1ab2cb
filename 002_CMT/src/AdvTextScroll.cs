/*
 * Lets the player drag a message text vertically inside a fixed viewing area and forwards a plain
 * tap as a click event. Start and Update keep the allowed scroll range in step with the text
 * height. Whenever the height changes and no drag is running, they pin the text to the end of the
 * range. The drag callbacks move the text by the pointer's vertical travel. A real drag clears the
 * pressed flag, so the tap that ends it does not fire the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ADV中にメッセージをスクロールする処理
/// </summary>
public class AdvTextScroll : AppTouchGraphic
{
	/// <summary>メッセージ表示領域全体の高さ</summary>
	[SerializeField]
	private RectTransform m_ViewAreaTransform;
	/// <summary>メッセージテキストトランスフォーム</summary>
	[SerializeField]
	private RectTransform m_TextTransform;
	/// <summary>メッセージテキストの現在の高さの保存領域</summary>
	private float m_CurrentViewHeight;
	/// <summary>{メッセージテキストの高さ} - {表示領域の高さ} = { 実際に使用するスクロール量(0でマイナス) }</summary>
	private float m_EnableScrollHeight;

	/// <summary>スクロールに使う値の倍率</summary>
	[SerializeField] private float m_ScrollRate = 1.0f;
	/// <summary>クリック時</summary>
	[SerializeField] private Button.ButtonClickedEvent m_ClickEvent;

	/// <summary>スクロール中かのフラグ</summary>
	private bool m_IsScroll;
	/// <summary>ドラッグ開始座標</summary>
	private Vector2 m_StartScrollPosition;
	/// <summary>ドラッグ処理で再利用する古い座標</summary>
	private Vector2 m_OldScrollPosition;
	/// <summary>クリック押下中のフラグ</summary>
	private bool m_IsPointerDown;

	/// <summary>表示可能な領域の高さの保存領域</summary>
	private float m_EnableViewHeight = 256.0f;

	/// <summary>set_anchoredPosition用の計算領域</summary>
	private Vector3 m_CurrentTextViewPosition = Vector3.zero;

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Start()
	{
		base.Start();

		if (m_TextTransform != null)
		{
			// The text's sizeDelta height is cached so Update can detect a height change each
			// frame by comparing against it.
			m_CurrentViewHeight = m_TextTransform.sizeDelta.y;
		}

		if (m_ViewAreaTransform != null)
		{
			m_EnableViewHeight = m_ViewAreaTransform.rect.height;
		}

		CalculateScrollHeight();
		// Starts at the largest allowed offset, the same position Update restores after each
		// height change.
		UpdateTextViewPosition(m_EnableScrollHeight);
	}

	/// <summary>
	/// 毎フレーム
	/// </summary>
	private void Update()
	{
		if (m_TextTransform.sizeDelta.y != m_CurrentViewHeight)
		{
			m_CurrentViewHeight = m_TextTransform.sizeDelta.y;
			CalculateScrollHeight();
			if (m_IsScroll == false)
			{
				UpdateTextViewPosition(m_EnableScrollHeight);
			}
		}
	}

	/// <summary>
	/// スクロールの限界値を計算する
	/// </summary>
	private void CalculateScrollHeight()
	{
		// The range is text height minus view height, floored at zero. For example, text 400 and
		// view 256 give 144, while text 200 gives 0, so the text cannot move.
		m_EnableScrollHeight = m_CurrentViewHeight - m_EnableViewHeight;
		if (m_EnableScrollHeight < 0.0f)
		{
			m_EnableScrollHeight = 0.0f;
		}
	}

	/// <summary>
	/// テキストの座標更新
	/// </summary>
	/// <param name="y"></param>
	private void UpdateTextViewPosition(float y)
	{
		// Clamps y into 0..m_EnableScrollHeight, so 180 becomes 144 with the range above. x stays
		// zero, so only the vertical offset ever changes.
		if (y < 0.0f)
		{
			y = 0.0f;
		}
		if (y > m_EnableScrollHeight)
		{
			y = m_EnableScrollHeight;
		}

		m_CurrentTextViewPosition.y = y;
		if (m_TextTransform == null)
		{
			return;
		}
		m_TextTransform.anchoredPosition = m_CurrentTextViewPosition;
	}

	/// <summary>
	/// スクロール
	/// </summary>
	/// <param name="moveY">移動幅</param>
	private void Scroll(float moveY)
	{
		// m_ScrollRate scales pointer travel, so a rate of 2 moves the text 10 units for a 5-unit
		// drag.
		UpdateTextViewPosition(m_CurrentTextViewPosition.y + (moveY * m_ScrollRate));
	}

	/// <summary>
	/// クリック時の割り込み
	/// </summary>
	/// <param name="eventData"></param>
	public override void OnPointerClick(PointerEventData eventData)
	{
		// ドラッグ中の誤作動を防ぐ
		if (m_IsPointerDown == false)
		{
			// Only a press that no drag of more than one unit has cancelled reaches the click
			// event.
			return;
		}
		m_IsPointerDown = false;

		if (m_ClickEvent != null)
		{
			m_ClickEvent.Invoke();
		}
	}

	/// <summary>
	/// 何か押下された時の割込み用
	/// </summary>
	/// <param name="eventData"></param>
	public override void OnPointerDown(PointerEventData eventData)
	{
		m_IsPointerDown = true;
	}

	/// <summary>
	/// ドラッグ操作開始時
	/// </summary>
	/// <param name="eventData"></param>
	public override void OnBeginDrag(PointerEventData eventData)
	{
		if (m_IsScroll)
		{
			return;
		}

		if (eventData == null)
		{
			return;
		}

		m_IsScroll = true;
		m_StartScrollPosition = eventData.position;
		m_OldScrollPosition = m_StartScrollPosition;
	}

	/// <summary>
	/// ドラッグ操作中
	/// </summary>
	/// <param name="eventData"></param>
	public override void OnDrag(PointerEventData eventData)
	{
		if (eventData == null)
		{
			return;
		}

		if (m_IsScroll == false)
		{
			// Starts the drag here when no begin event came first.
			OnBeginDrag(eventData);
		}

		var newPosition = eventData.position;
		var addY = newPosition.y - m_OldScrollPosition.y;		// 移動値
		// The last position only advances when the move exceeds one unit. Small steps therefore
		// add up until their total passes it, so three 0.5 moves trigger one 1.5 scroll.
		if (Mathf.Abs(addY) > 1.0f)								// 微妙な動きは無視する
		{
			Scroll(addY);
			m_OldScrollPosition = newPosition;
			m_IsPointerDown = false;
		}
	}

	/// <summary>
	/// ドラッグ操作の終了時
	/// </summary>
	/// <param name="eventData"></param>
	public override void OnEndDrag(PointerEventData eventData)
	{
		if (m_IsScroll == false)
		{
			return;
		}

		m_IsScroll = false;
	}
}
