/*
 * Popup that points at a target object for a tutorial step. Init takes the object from the init
 * dictionary under TargetObject. Once the open animation ends, the object is moved under
 * _TargetParent and the arrow animation is placed on it and shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアル講座ウィンドウ。
/// </summary>
public class GachaTutorialWindow : PopupWindowBase
{
    /// <summary>初期化用パラメータ。</summary>
	public class InitParameter : PopupWindowBase.BaseParameter
    {
        public InitParameter()
		{
		}

        /// <summary>対象オブジェクト。</summary>
        public const int TargetObject = 2;
    }

    [SerializeField]
    /// <summary>ターゲットの親オブジェクト。</summary>
    private Transform _TargetParent;
    [SerializeField]
    /// <summary>矢印アニメーション。</summary>
    private GameObject _ArrowAnimation;

    private GameObject _targetObject;

    /// <summary>
    /// 初期化処理。
    /// </summary>
    /// <param name="initData"></param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        if (initData == null)
        {
            return;
        }

        if (initData.ContainsKey(InitParameter.TargetObject))
        {
            // as yields null for a value that isn't a GameObject, so nothing is moved later.
            _targetObject = initData[InitParameter.TargetObject] as GameObject;
        }
    }

    /// <summary>
    /// 開く系アニメーションが終了した時
    /// </summary>
    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();

        if (_targetObject != null)
        {
            // オブジェクトを再度配置し直して表示状態にする.
            _targetObject.transform.SetParent(_TargetParent);

            // SetParent with one argument keeps the world position, so the arrow lands where the
            // object already appears on screen.
            if (_ArrowAnimation != null)
            {
                _ArrowAnimation.transform.position = _targetObject.transform.position;
                _ArrowAnimation.SetActive(true);
            }
        }
    }
}
