/*
 * Drives a row of star appearance animators and one background animator. Play restarts a single
 * star by index, ShowBackground and HideBackground play named background states, and IsPlayingAnim
 * reports whether any star is still mid-animation.
 */
using UnityEngine;

public class ClearIPAnimation : MonoBehaviour {
    const string BG_WAITING = "Waiting";
    /// <summary>
    /// These strings must match state names in the background's animator controller, because Play
    /// looks states up by name.
    /// </summary>
    const string BG_SHOW = "IpEventStarCountUpBg_in";
    const string BG_HIDE = "IpEventStarCountUpBg_out";

    [SerializeField]
    Animator[] m_Stars;
    [SerializeField]
    private Animator m_Background;

    public bool IsPlayingAnim {
        get {
            bool result = false;
            // Stops at the first star whose layer-0 normalized time is strictly between 0 and 1.
            // Stars still at 0 or already at 1 or more count as idle, so with every star finished
            // the result is false.
            foreach (var star in m_Stars) 
            {
                if (star.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                { 
                    if (star.GetCurrentAnimatorStateInfo(0).normalizedTime != 0) 
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// 星の出現アニメーション
    /// </summary>
    public void Play(int starIndex) 
    {
        // An index at or past the array length is ignored.
        if (m_Stars == null || starIndex >= m_Stars.Length) { return; }

        // Toggling the object off and back on lets the same star replay from the start on a
        // repeated call.
        if (m_Stars[starIndex].gameObject.activeSelf) {
            m_Stars[starIndex].gameObject.SetActive(false);
        }
        m_Stars[starIndex].gameObject.SetActive(true); 
        m_Stars[starIndex].Play(0);
    }

    /// <summary>
    /// 星背景を表示するアニメーション
    /// </summary>
    public void ShowBackground() {
        if (m_Background == null) { return; }
        m_Background.Play(BG_SHOW);
    }

    /// <summary>
    /// 星背景を非表示にするアニメーション
    /// </summary>
    public void HideBackground() {
        if (m_Background == null) { return; }
        m_Background.Play(BG_HIDE);
    }
}
