/*
 * A UI Graphic that receives click, press and drag pointer events through empty virtual handlers,
 * which subclasses override.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 描画しないタッチ判定用の Graphic
/// 派生でタッチの各イベントを受け取る。
/// </summary>
public class AppTouchGraphic : Graphic, IPointerClickHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Hides the inherited Start with an empty virtual one that subclasses can override.
	/// </summary>
	protected new virtual void Start()
	{
	}

	public virtual void OnPointerClick(PointerEventData eventData)
	{
	}

	public virtual void OnPointerDown(PointerEventData eventData)
	{
	}

	public virtual void OnBeginDrag(PointerEventData eventData)
	{
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
	}
}
