/*
 * Provides the tutorial version of the stage detail window: it reads an extra callback in Init and
 * runs that callback instead of the normal stage start when the start button is pressed. With no
 * callback the button does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageDetailTutorialWindow : StageDetailWindow
{
    /// <summary>
    ///  初期化パラメータ
    /// </summary>
    public new class InitParameter : BaseParameter
    { 
        public const int OnPlayCb = 2;
    }
    
    private Action _onPlayCb;

	/// <summary>
    /// ウインドウの初期化
    /// </summary>
    public override void Init(Dictionary<int, object> initData) 
    {
        base.Init(initData);

        if (initData.ContainsKey(InitParameter.OnPlayCb))
        {
            // The as cast leaves _onPlayCb null when the stored value is not an Action.
            _onPlayCb = initData[InitParameter.OnPlayCb] as System.Action;
        }
    }
    
    /// <summary>
    /// ステージ開始ボタンをおした時
    /// 通常のステージ開始ではなくチュートリアルのコールバックを呼ぶ
    /// </summary>
    public override void OnStageStart()
    {
        if (_onPlayCb != null)
        {
            _onPlayCb();
        }
    }
}
