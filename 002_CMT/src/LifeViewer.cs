/*
 * Base for life displays: polls LifeManager each frame and calls the subclass's UpdateViewer only
 * when the shown total (CurrentTotalLife minus an offset) or the infinity flag changes.
 */
using UnityEngine;
/// <summary>
/// ライフ表示クラス.
/// </summary>
public abstract class LifeViewer : MonoBehaviour {
    private int m_ViewValue;            // 表示値.
    protected bool m_IsInfinity;        // 無限ライフ中かどうか

    private int m_SubtractionValue;     // 減算値.

    protected bool m_isAnimation;       // アニメーションするかどうか

    /// <summary>
    /// 始動して初めてのフレーム更新前に呼ばれます.
    /// </summary>
    private void Start() {
        // -1 and the inverted infinity flag make the first Update always see a difference and
        // redraw with the real values.
        m_ViewValue = -1;
        m_IsInfinity = !SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife;

        UpdateViewer(GetCurrentValue(), m_isAnimation);
    }

    /// <summary>
    /// フレーム更新前に呼ばれます.
    /// </summary>
    private void Update() {
        int value = GetCurrentValue();
        bool isInfinity = SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife;

        if ((value != m_ViewValue) || (isInfinity != m_IsInfinity)) {
            m_ViewValue = value;
            m_IsInfinity = isInfinity;

            UpdateViewer(value, m_isAnimation);
        }
    }

    /// <summary>
    /// 表示減算する数字をセットする. 
    /// </summary>
    public void SubDisplayNumber(int value) {
        // Takes effect on the next Update, since the computed value then differs from m_ViewValue.
        m_SubtractionValue = value;
    }

    /// <summary>
    /// アニメーションするかどうかを変えて表示情報を更新する. 
    /// </summary>
    public void ChangeAnimationState(bool state) {
        // Redraws at once but leaves m_ViewValue unchanged, so Update's change test is unaffected.
        m_isAnimation = state;

        int value = GetCurrentValue();
        UpdateViewer(value, m_isAnimation);
    }

    /// <summary>
    /// 所持ライフ量を取得します.
    /// </summary>
    private int GetCurrentValue() {
        return SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife - m_SubtractionValue;
    }

    /// <summary>
    /// 表示情報を更新します.
    /// </summary>
    protected abstract void UpdateViewer(int value, bool isAnimation = false);
}
