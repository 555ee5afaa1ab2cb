using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// スクロールオブジェクト用のトグルボタン
/// </summary>
public class ScrollToggle : Toggle, IScrollTouchObject, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>操作スクロールレクトオブジェクト</summary>
	private TouchScrollRect m_ScrollRect = null;

#region プロセス
#endregion プロセス
#region イベント管理
	/// <summary>
	/// スクロールレクトを登録
	/// </summary>
	/// <param name="rect">スクロールレクトオブジェクト</param>
	public void SetTouchScrollRect(TouchScrollRect rect)
	{
		m_ScrollRect = rect;
	}

	/// <summary>
	/// スクロールレクトに対象選択
	/// </summary>
	/// <param name="isSelected">選択フラグ</param>
	public void SetSelectedObjectForScrollRect(bool isSelected)
	{
		if (m_ScrollRect == null) { return; }
		if (isSelected)
		{
			m_ScrollRect.SetSelectedTouchObject(this);
		}
		else 
		{
			m_ScrollRect.SetSelectedTouchObject(null);
		}
	}
    /// <summary>
    /// スクロールオブジェクトから通知されたクリック時のイベント
    /// </summary>
    public void OnClickFromScrollRect()
	{
		// 選択
		isOn = true;
		// The toggle is forced on rather than flipped, so a click relayed by the rect never turns
		// it off.
		this.Select();
		SetSelectedObjectForScrollRect(false);
	}

    /// <summary>
    /// スクロールオブジェクトから通知されたドラッグ時のイベント
    /// </summary>
    public void OnDragFromScrollRect()
	{
		SetSelectedObjectForScrollRect(false);
	}

    /// <summary>
    /// 押した時のイベント
    /// </summary>
    /// <param name="eventData">押した際のイベント情報</param>
    public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		// The toggle registers with the rect on press, so the rect can report later whether the
		// touch became a click or a drag.
		SetSelectedObjectForScrollRect(true);
	}

    /// <summary>
    /// 離した時のイベント(クリックを認識)
    /// </summary>
    /// <param name="eventData">離した際のイベント情報</param>
    public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		// The selection is released after a normal click, so the rect does not relay a second
		// click.
		SetSelectedObjectForScrollRect(false);
	}

    /// <summary>
    /// ドラッグ開始時のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ開始時のイベント処理</param>
    public void OnBeginDrag(PointerEventData eventData)
	{
		if (m_ScrollRect == null) { return; }

		// ドラッグをスクロールレクトに回す
		m_ScrollRect.OnBeginDrag(eventData);
	}

    /// <summary>
    /// ドラッグ時のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ時のイベント情報</param>
    public void OnDrag(PointerEventData eventData)
	{
		if (m_ScrollRect == null) { return; }
		
		// ドラッグをスクロールレクトに回す
		m_ScrollRect.OnDrag(eventData);
	}

    /// <summary>
    /// ドラッグ終了時のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ終了時のイベント情報</param>
    public void OnEndDrag(PointerEventData eventData)
	{
		if (m_ScrollRect == null) { return; }

		// ドラッグをスクロールレクトに回す
		m_ScrollRect.OnEndDrag(eventData);
	}
#endregion イベント管理
}
