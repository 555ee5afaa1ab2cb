/*
 * Concrete LifeViewer that draws the life count, capped at the LifeManager's AutoRecoverLife, as a
 * number and as text, together with a one-less count and a lack message, and hides the extra-count
 * widgets.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// LifeTextViewer.cs
/// ライフテキストビューワ.
/// </summary>
public class LifeTextViewer : LifeViewer {
    [SerializeField] private NumberViewer m_FreeNumberViewer;
    [SerializeField] private Text         m_FreeNumberText;
    [SerializeField] private NumberViewer m_ExNumberViewer;
    [SerializeField] private Text         m_ExNumberText;
    [SerializeField] private Image        m_InfinityIcon;
    [SerializeField] private Text         m_SubCurrentNumberText;
    [SerializeField] private Text         m_HeartLackText;

    /// <summary>
    /// 表示情報を更新します.
    /// </summary>
    protected override void UpdateViewer(int value, bool isAnimation = false) {


        if (m_InfinityIcon != null) {
            m_InfinityIcon.enabled = m_IsInfinity;
        }

        int autoRecoverLife = SingletonMonoBehaviour<LifeManager>.GetInstance().AutoRecoverLife;
        int viewValue = value;

        // Caps the shown count: with AutoRecoverLife 5, a total of 7 shows 5 and a total of 3
        // shows 3.
        if (viewValue >= autoRecoverLife) {
            viewValue = autoRecoverLife;
            value -= autoRecoverLife;
        }
        else {
            value = 0;
        }

        if (m_FreeNumberViewer != null) {
            m_FreeNumberViewer.SetEnable(!m_IsInfinity);
            m_FreeNumberViewer.SetValue(viewValue, isAnimation, true);
        }

        if (m_FreeNumberText != null) {
            m_FreeNumberText.gameObject.SetActive(!m_IsInfinity);
            m_FreeNumberText.text = viewValue.ToString();
        }

        if (m_SubCurrentNumberText != null)
        {
            // The sub text shows viewValue-1 and is visible only for a count of 1 or more; the
            // lack text below is visible exactly when it is hidden, e.g. count 0 shows lack text
            // and hides "-1".
            bool isActiveSubText = ((viewValue - 1) >= 0);
            m_SubCurrentNumberText.gameObject.SetActive(isActiveSubText);
            m_SubCurrentNumberText.text = (viewValue-1).ToString();
        }

        if (m_HeartLackText != null)
        {
            bool isActiveLackText = ((viewValue - 1) < 0);
            m_HeartLackText.gameObject.SetActive(isActiveLackText);
        }


        // The extra-count widgets are always hidden by this viewer.
        if (m_ExNumberViewer != null) {
            m_ExNumberViewer.SetEnable(false);
        }

        if (m_ExNumberText != null) {
            m_ExNumberText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// アニメ中かどうか調べる
    /// </summary>
    public bool IsPlayingAddAnimation() {
        // False when no number viewer is assigned.
        if (m_FreeNumberViewer != null) {
            return m_FreeNumberViewer.IsPlaying;
        }

        return false;
    }
}
