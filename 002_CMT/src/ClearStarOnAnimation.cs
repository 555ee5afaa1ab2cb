/*
 * Plays the result-screen star animations one at a time, and reports whether any star is still
 * partway through its animation.
 */
using UnityEngine;

public class ClearStarOnAnimation : MonoBehaviour
{
    [SerializeField]
    private Animator[] m_Stars;

    /// <summary>
    /// True while some star's layer-0 state has started but not finished. A normalized time of
    /// exactly 0 counts as not playing, so stars that have not begun do not keep this true.
    /// </summary>
    public bool IsPlayingAnim
    {
        get
        {
            bool ret = false;
            foreach (Animator star in m_Stars)
            {
                if (star.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                {
                    if(star.GetCurrentAnimatorStateInfo(0).normalizedTime != 0.0f)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }
    }

    public void Play(int starIndex)
    {
        // Indices at or past the array length are ignored.
        if (m_Stars == null || starIndex >= m_Stars.Length)
        {
            return;
        }

        // The star is switched off and then on again, so a star that is already visible is
        // re-enabled before Play is called.
        if(m_Stars[starIndex].gameObject.activeSelf)
        {
            m_Stars[starIndex].gameObject.SetActive(false);
        }

        m_Stars[starIndex].gameObject.SetActive(true);
        m_Stars[starIndex].Play(0);

        // 効果音
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ResultStar, 0);
    }
}
