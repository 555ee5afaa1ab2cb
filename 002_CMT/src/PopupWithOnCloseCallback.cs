/*
 * Popup base that keeps one close callback and calls it after the close animation. It can also
 * play an optional particle effect once.
 */
using UnityEngine;

/// <summary>
/// コールバックが張った対象のPopupWebWindow
/// OnCloseAnimationEnd時にコールバック関数が呼ぶ
/// </summary>
public class PopupWithOnCloseCallback : PopupWindowBase/*基本構造*/
{
    protected NoParameterDel OnCloseCallback;

    [SerializeField] private ParticleAnimation m_EffectAnimation = null;	// 開いた時の演出(なければ何もしない)

    /// <summary>
    /// 演出を1回再生する(時間はパーティクル側の標準).
    /// </summary>
    protected void PlayEffectAnimation()
    {
        if (m_EffectAnimation != null)
        {
            // Does nothing when no effect is assigned in the inspector.
            m_EffectAnimation.Play(0f, 1f, 1);
        }
    }

    /// <summary>
    /// OnCloseCallbackを追加する.
    /// </summary>
    public void SetOnClose(NoParameterDel callback)
    {
        // Keeps a single callback: a later call replaces the earlier one, and null removes it.
        OnCloseCallback = callback;
    }
    /// <summary>
    /// CallCallbackを呼び出す.
    /// </summary>
    protected override void OnCloseAnimationEnd()
    {
        // The base close handling runs before the callback, so the callback sees the window
        // already closed.
        base.OnCloseAnimationEnd();

        if (OnCloseCallback != null)
        {
            OnCloseCallback();
        }
    }
}
