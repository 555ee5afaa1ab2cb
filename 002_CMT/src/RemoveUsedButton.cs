/*
 * Item button that creates a PuzzleItemRemove controller and, while selected, shows an animated
 * active image in place of its own image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 敵を除去アイテム使用ボタン
/// </summary>
public class RemoveUsedButton : PuzzleItemButton
{
    protected Image m_Image;
    [SerializeField]
    protected Image m_ActiveImage;
    [SerializeField]
    protected Animator m_Animator;

    protected override void Awake()
    {
        base.Awake();

        m_Image = this.gameObject.GetComponent<Image>();
        // The controller is created here rather than assigned in the inspector, so IsActive stays
        // false until Awake has run.
        m_ItemController = new PuzzleItemRemove();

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
