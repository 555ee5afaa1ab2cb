/*
 * Lets a scroll view sit inside another one: a drag along an axis this view does not scroll is
 * passed to the enclosing handler. OnBeginDrag decides the route from the first movement and
 * stores it in routeToParent. OnDrag and OnEndDrag then follow that choice, and OnEndDrag clears
 * it. Potential-drag initialization is always sent both upward and to this view, so either one can
 * take the gesture.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// ネスト可能なスクロールレクト
/// </summary>
public class NestedScrollRect : AppScrollRect
{
    /// <summary>ドラッグ操作が親になげられるかどうかのフラグ</summary>
    bool routeToParent = false;

    /// <summary>
    /// 初期ドラッグイベントの処理
    /// </summary>
    /// <param name="eventData">初期ドラッグイベントの情報</param>
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // The parents are primed before this view, so an enclosing scroll view is ready if the
        // drag is routed to it later.
        AppUtils.DoParentEventSystemHandler<IInitializePotentialDragHandler>(base.gameObject.transform,
            (parent) =>
            {
                parent.OnInitializePotentialDrag(eventData);
            });
        base.OnInitializePotentialDrag(eventData);
    }

    /// <summary>
    /// ドラッグした際のイベント
    /// </summary>
    /// <param name="eventData">ドラッグイベント情報</param>
    public override void OnDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            AppUtils.DoParentEventSystemHandler<IDragHandler>(base.gameObject.transform,
                (parent) =>
                {
                    parent.OnDrag(eventData);
                });
        }
        else
        {
            base.OnDrag(eventData);
        }
    }

    /// <summary>
    /// ドラッグを開始した際のイベント
    /// </summary>
    /// <param name="eventData">ドラッグを開始した際のイベント情報</param>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Example: a horizontal-only view with a first delta of (2, 8) has vertical off and |x| <
        // |y|, so the drag goes to the parent. With equal magnitudes, neither test passes and this
        // view keeps the drag.
        if ((!base.horizontal && Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y)) ||
            (!base.vertical && Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y)))
        {
            routeToParent = true;
        }
        else
        {
            routeToParent = false;
        }

        if (routeToParent)
        {
            AppUtils.DoParentEventSystemHandler<IBeginDragHandler>(base.gameObject.transform,
                (parent) =>
                {
                    parent.OnBeginDrag(eventData);
                });
        }
        else
        {
            base.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// ドラッグを終了した際のイベント
    /// </summary>
    /// <param name="eventData">ドラッグ終了時のイベント情報</param>
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            AppUtils.DoParentEventSystemHandler<IEndDragHandler>(base.gameObject.transform,
                (parent) =>
                {
                    parent.OnEndDrag(eventData);
                });
        }
        else
        {
            base.OnEndDrag(eventData);
        }

        // Cleared after every drag so that the next gesture makes its own decision.
        routeToParent = false;
    }
}
