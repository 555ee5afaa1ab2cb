/*
 * Item button for PuzzleItemSkillMax whose pressable state also requires the skill gauge not to be
 * ended; selection swaps its image for an animated active image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スキルMAX短縮用使用ボタン
/// </summary>
public class SkillMaxUsedButton : PuzzleItemButton
{
    protected Image m_Image;
    [SerializeField]
    protected Image m_ActiveImage;
    [SerializeField]
    protected Animator m_Animator;

    /// <summary>
    /// 押下条件
    /// </summary>
    public override bool IsActive
    {
        get
        {
            // Adds the SkillGauge.IsEnd check on top of the base controller and lock checks.
            return base.IsActive && !SkillGauge.IsEnd;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_Image = this.gameObject.GetComponent<Image>();
        m_ItemController = new PuzzleItemSkillMax();

        // Starts with the inactive look and the animator stopped.
        ActiveAnimeOn(false);
    }

    #region event

    protected override void OnSelected()
    {
        base.OnSelected();

        ActiveAnimeOn(true);
    }

    public override void OnFinish()
    {
        base.OnFinish();

        ActiveAnimeOn(false);
    }

    #endregion

    /// <summary>
    /// Without an active image nothing changes, the animator included; otherwise the animator runs
    /// at speed 1 while active and stops at 0 otherwise, and the button's own Image is hidden while
    /// active.
    /// </summary>
    private void ActiveAnimeOn(bool flag)
    {
        if (m_ActiveImage == null)
        {
            return;
        }

        m_ActiveImage.gameObject.SetActive(flag);
        if (m_Animator != null)
        {
            m_Animator.speed = flag ? 1f : 0f;
        }
        if (m_Image != null)
        {
            m_Image.enabled = !flag;
        }
    }
}
