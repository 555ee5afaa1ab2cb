/*
 * Drives a board mark built from a group AppRenderer on its own GameObject plus serialized child
 * renderers and sprite animations that are paired by array index. Initialize binds each animation
 * to its renderer, records the index and bit, marks the mark visible, resets it through SetDefault
 * and then starts the Idle animation that the subclass supplies. The alpha, visibility and sorting
 * helpers each walk m_Renderers and skip null entries.
 */
using UnityEngine;

public abstract class BaseMark : MonoBehaviour
{
    /// <summary>
    /// Fetched lazily by ThisRenderer rather than serialized; if no AppRenderer is attached it
    /// stays null and the lookup repeats on every access.
    /// </summary>
    protected AppRenderer m_GroupRenderer;
    [SerializeField]
    protected AppRenderer[] m_Renderers;
    [SerializeField]
    protected SpriteAnimation[] m_SpriteAnimations;

    int m_index = 0;
    PuzzleSetting.BoardBitType m_bit;
    private bool m_visible;

    public AppRenderer ThisRenderer
    {
        get
        {
            if(m_GroupRenderer == null)
            {
                m_GroupRenderer = gameObject.GetComponent<AppRenderer>();
            }
            return m_GroupRenderer;
        }
    }

    public int GetIndex
    {
        get { return m_index; }
    }

    public PuzzleSetting.BoardBitType GetBoardBit
    {
        get { return m_bit; }
    }

    public virtual void Initialize(int index, PuzzleSetting.BoardBitType bit, Vector3 position)
    {
        if (m_Renderers != null && m_SpriteAnimations != null)
        {
            // Stops at the shorter array, so with 3 renderers and 2 animations only the first two
            // pairs are bound; a null animation is skipped, but a null renderer is still passed to
            // Init.
            for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                if (i >= m_SpriteAnimations.Length)
                {
                    break;
                }

                if (m_SpriteAnimations[i] == null)
                {
                    continue;
                }

                m_SpriteAnimations[i].Init(m_Renderers[i]);
            }
        }

        // Fields are set before SetDefault because it reads m_visible for the base alpha, and the
        // Idle animation starts only after the renderers are reset.
        m_bit = bit;
        m_index = index;
        m_visible = true;
        SetDefault(position);
        PlayAnimation(MarkSpriteAnimeDataSet.Kind.Idle);
    }

    public virtual void SetDefault(Vector3 position)
    {
        if(!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        if(ThisRenderer != null)
        {
            // Only the group renderer is moved; child renderers are reset in place.
            ThisRenderer.SetDefault();
            ThisRenderer.SetLocalPosition(position);
            ThisRenderer.ForcedUpdate();
        }
        if(m_Renderers != null)
        {
            for(int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                if(m_Renderers[i] == null)
                {
                    continue;
                }
                m_Renderers[i].SetDefault();
                m_Renderers[i].ForcedUpdate();
            }
        }
        // A mark hidden through SetDrawState keeps base alpha 0 after a reset.
        SetBaseAlpha(m_visible ? 1 : 0);
        SetSortingLayerOnBoard();
    }

    protected abstract SpriteAnimeData GetAnimationData(MarkSpriteAnimeDataSet.Kind animationName);
    protected abstract void PlayAnimation(MarkSpriteAnimeDataSet.Kind animationName);

    protected virtual void SetHalfAlpha()
    {
        // Goes through SetAlpha, so the base alpha driven by m_visible stays with SetDrawState and
        // SetDefault.
        SetAlpha(0.5f);
    }
    
    protected virtual void SetAlpha(float alpha)
    {
        if(m_Renderers != null)
        {
            for(int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                if(m_Renderers[i] == null)
                {
                    continue;
                }
                m_Renderers[i].SetAlpha(alpha);
            }
        }
    }

    protected virtual void SetBaseAlpha(float alpha)
    {
        if(m_Renderers != null)
        {
            for(int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                if(m_Renderers[i] == null)
                {
                    continue;
                }
                m_Renderers[i].SetBaseAlpha(alpha);
            }
        }
    }

    protected virtual void SetDrawState(bool visible)
    {
        // Unchanged visibility returns early without touching the renderers.
        if (m_visible == visible)
        {
            return;
        }

        m_visible = visible;
        if (m_visible)
        {
            SetBaseAlpha(1);
        }
        else
        {
            SetBaseAlpha(0);
        }
    }

    protected void SetSortingLayerOnBoard()
    {
        SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.OrderLow);
    }

    protected virtual void SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard order)
    {
        if(m_Renderers != null)
        {
            for(int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                if(m_Renderers[i] == null)
                {
                    continue;
                }
                // The order is 800 plus the integer value of the enum member, on the PieceArea
                // canvas kind.
                m_Renderers[i].SetDefaultSortingOrder(CanvasOrderList.CanvasKind.PieceArea, 800 + (int)order);
            }
        }
    }
}
