/*
 * Passes pointer and drag events from the EventSystem on to delegate fields, so other code can
 * react to them without implementing the handler interfaces itself. Each explicit interface method
 * invokes its matching field when it is set and does nothing otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PointerEventBridge :
    MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IDragHandler,
    IEndDragHandler
{
    /// <summary>
    /// These are public delegate fields: assigning with = replaces any earlier listener, while +=
    /// chains them.
    /// </summary>
    public UnityAction<PointerEventData> onPointerClick;
    public UnityAction<PointerEventData> onPointerDown;
    public UnityAction<PointerEventData> onPointerUp;
    public UnityAction<PointerEventData> onDrag;
    public UnityAction<PointerEventData> onEndDrag;

    /// <summary>
    /// Explicit implementations keep these handlers off the public surface, and the EventSystem
    /// still calls them through the interface.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (onPointerClick != null)
        {
            onPointerClick.Invoke(eventData);
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        if (onPointerDown != null)
        {
            onPointerDown.Invoke(eventData);
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (onPointerUp != null)
        {
            onPointerUp.Invoke(eventData);
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag.Invoke(eventData);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null)
        {
            onEndDrag.Invoke(eventData);
        }
    }
}
