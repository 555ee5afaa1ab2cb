/*
 * Stores a NoParameterDel passed in the init dictionary under InitParameter.CB, and hands it to
 * Helper.DelegateExeAndDel when the close animation ends. If initData is null, the key is absent
 * or the value has another type, the field keeps whatever it held before.
 */
using System.Collections.Generic;
using UnityEngine;


//アニメーション終わったら、コールバックする。だけのやつ。

/// <summary>
/// ウィンドウ基底
/// </summary>
public class AnimationEndCallBackWindowBase : PopupWindowBase
{
    /// <summary>
    /// 初期化用パラメーター
    /// </summary>
    public new class InitParameter : BaseParameter
    {
        /// <summary>
        /// コールバック
        /// </summary>
        public const int CB = 1001;
    }

    /// <summary>アニメーション終了時のコールバック</summary>
    private NoParameterDel parameterDel;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="initData">初期化用データ</param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);
        if (initData == null)
        {
            return;
        }

        object tmp = null;
        if (!initData.TryGetValue(InitParameter.CB, out tmp))
        {
            return;
        }

        // The 'as' cast gives null for a value of another type, so a wrong entry is ignored
        // instead of throwing.
        var func = tmp as NoParameterDel;
        if (func == null)
        {
            return;
        }

        parameterDel = func;
    }

    #region end-call

    /// <summary>
    /// 閉じるモーション終了時
    /// </summary>
    protected override void OnCloseAnimationEnd()
    {
        base.OnCloseAnimationEnd();
        Helper.DelegateExeAndDel(ref parameterDel);
    }

    #endregion
}
