/*
 * Forwards begin-drag, drag, end-drag and pointer-down events from a list item to its owning
 * EndlessList, so dragging on an item scrolls the list instead of being consumed by the item. The
 * list must be registered with SetTouchScrollRect first. Until then each handler only logs and
 * drops the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchScrollEndlessListItem : EndlessListItem, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler
{
	// ----------------------------------------------
	// public メソッド

	// ----------------------------------------------
	// protected

	protected EndlessList m_EndlessList;

	// **************************************************
	// unity

	// ----------------------------------------------
	// USER関数

	public void SetTouchScrollRect(EndlessList endlessList)
	{
        Log.i(" StageSelectEndlessListItem: SetTouchScrollRect(" + this.m_EndlessList + ")");
        m_EndlessList = endlessList;
    }

	public void OnBeginDrag(PointerEventData eventData)
	{
        Log.i(" StageSelectEndlessListItem: OnBeginDrag()");
		// Each handler returns silently when no list is set, so items created without
		// SetTouchScrollRect never move the list.
		if (m_EndlessList == null)
		{
			return;
		}

		m_EndlessList.OnBeginDrag(eventData);
	}

	// ----------------------------------------------

	public void OnEndDrag(PointerEventData eventData)
	{
        Log.i(" StageSelectEndlessListItem: OnEndDrag()");
        if (m_EndlessList == null)
		{
			return;
		}

		m_EndlessList.OnEndDrag(eventData);
	}

	// ----------------------------------------------

	public void OnDrag(PointerEventData eventData)
	{
        Log.i(" StageSelectEndlessListItem: OnDrag()");
        if (m_EndlessList == null)
		{
			return;
		}

		m_EndlessList.OnDrag(eventData);
	}

	// ----------------------------------------------

	public void OnPointerDown(PointerEventData eventData)
	{
        Log.i(" StageSelectEndlessListItem: OnDrag()");
        if (m_EndlessList == null)
		{
			return;
		}

		m_EndlessList.OnPointerDown(eventData);
    }
}
