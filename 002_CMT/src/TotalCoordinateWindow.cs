/*
 * Shows the sprite passed under key 999 as the window's image. With no init data the window closes
 * and destroys itself at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class TotalCoordinateWindow : PopupWindowBase{
    [SerializeField]
    private Image _TotalCoordinateView;

    public override void Init(Dictionary<int, System.Object> initData) {
        base.Init(initData);

        if (initData == null) {
            //CloseAndDestroy()とPopWindow(1)の違い -> Animationあるかどうか
            CloseAndDestroy();
            return;
        }
        _TotalCoordinateView.sprite = (Sprite)initData[999];

    }
}
