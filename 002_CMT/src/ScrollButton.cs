/*
 * A button that lives inside a TouchScrollRect and forwards drags that start on it to that scroll
 * view, so the list still scrolls. A click is dropped while the scroll view reports a drag. The
 * button can register itself as the scroll view's selected touch object, and it reacts when the
 * scroll view reports a click (it fires the button) or a drag (it drops the selection). Until
 * SetTouchScrollRect is called, drags are ignored and selection calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// スクロールオブジェクト用のボタン
/// </summary>
public class ScrollButton : ExclusionInactiveImageSwitchButton, IScrollTouchObject, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>操作スクロールレクトオブジェクト</summary>
	protected TouchScrollRect m_ScrollRect = null;
	/// <summary>ドラッグ中かどうかのフラグ</summary>
	protected bool m_IsDragging = false;

#region プロパティ
#endregion プロパティ
#region プロセス
	/// <summary>
	/// ポインタークリック時の処理を行います。
	/// </summary>
	protected override void OnPointerClickDelegate(PointerEventData data)
	{
	    // m_IsDragging is copied from the scroll view during OnDrag and reset at the start and end
	    // of a drag, so only a click that arrives mid-drag is suppressed.
	    if (m_IsDragging) { return; }
		base.OnPointerClickDelegate(data);
	}

#endregion プロセス
#region イベント管理
	/// <summary>
	/// スクロールレクトを登録
	/// </summary>
	/// <param name="rect">スクロールレクトオブジェクト</param>
	public void SetTouchScrollRect(TouchScrollRect rect)
	{
		Log.i(" ScrollButton: SetTouchScrollRect(" + rect + ")");
		m_ScrollRect = rect;
	}

	/// <summary>
	/// スクロールレクトに対象選択
	/// </summary>
	/// <param name="isSelected">選択フラグ</param>
	public void SetSelectedObjectForScrollRect(bool isSelected)
	{
		// Nothing happens without a registered scroll view.
		if (m_ScrollRect == null) { return; }
		Log.i(" ScrollButton: SetSelectedObjectForScrollRect(" + isSelected + ")");
		if (isSelected)
		{
			m_ScrollRect.SetSelectedTouchObject(this);
		}
		else
		{
			// Passing null clears the scroll view's selection instead of selecting this button.
			m_ScrollRect.SetSelectedTouchObject(null);
		}
	}
    /// <summary>
    /// スクロールオブジェクトから通知されたクリック時のイベント
    /// </summary>
    public void OnClickFromScrollRect()
	{
		Log.i(" ScrollButton: OnClickFromScrollRect()");
		// The click action runs first and the selection is released afterwards.
		OnForcedClickEvent();
		SetSelectedObjectForScrollRect(false);
	}

    /// <summary>
    /// スクロールオブジェクトから通知されたドラッグ時のイベント
    /// </summary>
    public void OnDragFromScrollRect()
	{
		Log.i(" ScrollButton: OnDragFromScrollRect()");

		// A drag reported by the scroll view releases the selection without clicking.
		SetSelectedObjectForScrollRect(false);
	}

    /// <summary>
    /// ドラッグ開始時のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ開始時のイベント処理</param>
    public void OnBeginDrag(PointerEventData eventData)
	{
	    // Drags that start on this button are forwarded only when a scroll view has been
	    // registered.
	    if (m_ScrollRect == null) { return; }
		Log.i(" ScrollButton: OnBeginDrag()");
		
		// ドラッグをスクロールレクトに回す
		m_ScrollRect.OnBeginDrag(eventData);
		// ドラッグのリセット
		m_IsDragging = false;
	}
	
    /// <summary>
    /// ドラッグ時のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ時のイベント情報</param>
	public void OnDrag(PointerEventData eventData)
	{
	    if (m_ScrollRect == null) { return; }
		Log.i(" ScrollButton: OnDrag()");


		// ドラッグをスクロールレクトに回す
		m_ScrollRect.OnDrag(eventData);

		// ドラッグの取得
		m_IsDragging = m_ScrollRect.IsDragging;
	}

    /// <summary>
    /// ドラッグ終了時のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ終了時のイベント情報</param>
    public void OnEndDrag(PointerEventData eventData)
	{
	    // The flag is cleared after forwarding, so a later plain tap is accepted again.
	    if (m_ScrollRect == null) { return; }
		Log.i(" ScrollButton: OnEndDrag()");

		// ドラッグをスクロールレクトに回す
		m_ScrollRect.OnEndDrag(eventData);
		// ドラッグのリセット
		m_IsDragging = false;
	}
#endregion イベント管理
}
