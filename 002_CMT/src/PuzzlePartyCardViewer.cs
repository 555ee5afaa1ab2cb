/*
 * Adds helpers that a party layout uses to reparent, move, tint and show or hide a card icon. The
 * transform helpers do nothing, or return zero, until Awake has cached the transform. The display
 * helpers do nothing when there is no CardImage.
 */
using UnityEngine;

public class PuzzlePartyCardViewer : CardIconViewer
{
    private Transform m_Transform;

    protected override void Awake()
    {
        base.Awake();

        // Cached once here; before Awake runs, the helpers see null and return early.
        m_Transform = gameObject.transform;
    }


    /// <summary>
    /// オブジェクトの親を設定
    /// </summary>
    public void SetParent(Transform parent)
    {
        if (m_Transform == null)
        {
            return;
        }

        // With worldPositionStays set to true, the world position is kept and localPosition is
        // recalculated under the new parent.
        m_Transform.SetParent(parent, true);
    }


    /// <summary>
    /// オブジェクトのローカル座標を返す
    /// </summary>
    public Vector3 GetLocalPosition()
    {
        if (m_Transform == null)
        {
            return Vector3.zero;
        }

        return m_Transform.localPosition;
    }

    /// <summary>
    /// オブジェクトのローカル座標を設定
    /// </summary>
    public void SetLocalPosition(Vector3 position)
    {
        if (m_Transform == null)
        {
            return;
        }

        m_Transform.localPosition = position;
    }


    /// <summary>
    /// 選択可能かの設定
    /// </summary>
    public void EnableSkill(bool flag)
    {
        if (CardImage == null)
        {
            return;
        }

        if (flag)
        {
            CardImage.SetColor(Color.white);
        }
        else
        {
            // A gray tint marks the card as not selectable, and white restores it.
            CardImage.SetColor(Color.gray);
        }
    }


    /// <summary>
    /// カードの表示有
    /// </summary>
    public void Show()
    {
        // 表示
        if (CardImage != null)
        {
            // Only the renderer is toggled; the GameObject stays active.
            CardImage.IsRendererEnable = true;
        }
    }

    /// <summary>
    /// カードの表示無
    /// </summary>
    public void Hide()
    {
        // 非表示
        if (CardImage != null)
        {
            CardImage.IsRendererEnable = false;
        }
    }
}
