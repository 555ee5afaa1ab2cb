/*
 * Item button for PuzzleItemWand that turns an animated active image on when selected and off when
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 魔法を解除するアイテム使用ボタン
/// </summary>
public class WandUsedButton : PuzzleItemButton
{
    [SerializeField]
    protected Image m_ActiveImage;
    [SerializeField]
    protected Animator m_Animator;

    protected override void Awake()
    {
        base.Awake();

        m_ItemController = new PuzzleItemWand();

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
    /// Toggles only the active Image component rather than its GameObject and leaves the button's
    /// own image visible; the animator stops at speed 0 when inactive.
    /// </summary>
    private void ActiveAnimeOn(bool flag)
    {
        if (m_ActiveImage == null)
        {
            return;
        }

        m_ActiveImage.enabled = flag;
        if (m_Animator != null)
        {
            m_Animator.speed = flag ? 1f : 0f;
        }
    }
}
