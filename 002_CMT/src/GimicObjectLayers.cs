/*
 * Holds a set of renderers and applies one canvas kind and a run of sorting orders to them, along
 * with visibility and alpha. Awake caches an AppRenderer for each serialized renderer and counts
 * them. Every later method loops only over that count, so calls before Awake or with no renderers
 * do nothing. Each renderer is driven through its AppRenderer when it has one, and otherwise
 * through plain Unity calls.
 */
using UnityEngine;

/// <summary>
/// ギミックのレンダラーのソート設定を保持するクラス.
/// </summary>
public class GimicObjectLayers : MonoBehaviour
{
	/// <summary>
	/// オブジェクトレンダラー.
	/// </summary>
	[SerializeField]
    private Renderer[] m_ObjectRenderers = null;
    /// <summary>
    /// AppRenderer.
    /// </summary>
    private AppRenderer[] m_AppRenderers = null;

    /// <summary>
    /// キャンバスの種類.
    /// </summary>
    [SerializeField]
    protected CanvasOrderList.CanvasKind m_DefaultCanvasOrderKind;
    /// <summary>
    /// ソートオーダー.
    /// </summary>
    [SerializeField]
    protected int m_DefaultSortingOrder;
    /// <summary>
    /// キャンバスの種類.
    /// </summary>
    protected CanvasOrderList.CanvasKind m_CanvasOrderKind;
    /// <summary>
    /// ソートオーダー.
    /// </summary>
    protected int m_SortingOrder;
    /// <summary>
    /// Number of renderers cached in Awake. It is 0 when the array is null or empty.
    /// </summary>
    private int m_RendererLength;

    /// <summary>
    /// Last applied values. Until a setter runs they are the type defaults, not the serialized
    /// defaults.
    /// </summary>
    public CanvasOrderList.CanvasKind CanvasKind
    {
        get { return m_CanvasOrderKind; }
    }
    public int SortingOrder
    {
        get { return m_SortingOrder; }
    }

    // -------------------------------------

    /// <summary>
    /// 起動処理.
    /// </summary>
    protected virtual void Awake()
    {
        m_RendererLength = 0;
        if (m_ObjectRenderers != null && 0 < m_ObjectRenderers.Length)
        {
            m_RendererLength = m_ObjectRenderers.Length;
            m_AppRenderers = new AppRenderer[m_RendererLength];
            for (int ii = 0; ii < m_RendererLength; ii++)
            {
                // A null renderer slot gets a null AppRenderer, which sends that slot to the
                // fallback branches below.
                m_AppRenderers[ii] = m_ObjectRenderers[ii] != null ? m_ObjectRenderers[ii].GetComponent<AppRenderer>() : null;
            }
        }
    }

    /// <summary>
    /// ソートオーダーセット.
    /// </summary>
    public void SetSortingCanvas(CanvasOrderList.CanvasKind canvasOrderKind)
    {
        // Changes only the canvas and keeps the current order.
        SetSortingOrder(canvasOrderKind, m_SortingOrder);
    }
    /// <summary>
    /// ソートオーダーセット.
    /// </summary>
    public void SetSortingOrder(int sortingOrder)
    {
        // Changes only the order and keeps the current canvas.
        SetSortingOrder(m_CanvasOrderKind, sortingOrder);
    }
    /// <summary>
    /// デフォルトのソートオーダーセット.
    /// </summary>
    public void ReSetSortingOrder()
    {
        // Applies the serialized defaults. This is the only path that uses them.
        SetSortingOrder(m_DefaultCanvasOrderKind, m_DefaultSortingOrder);
    }
    /// <summary>
    /// ソートオーダーセット.
    /// </summary>
    public void SetSortingOrder(CanvasOrderList.CanvasKind canvasOrderKind, int sortingOrder)
    {
        m_CanvasOrderKind = canvasOrderKind;
        m_SortingOrder = sortingOrder;
        for (int ii = 0; ii < m_RendererLength; ii++)
        {
            if(m_AppRenderers[ii] != null)
            {
                // Each renderer gets one order above the one before it, so their draw order
                // follows the array. Base 100 with three renderers gives 100, 101 and 102.
                m_AppRenderers[ii].SetSortingOrder(canvasOrderKind, sortingOrder + ii);
            }
            else
            {
                CanvasOrderList.SetObjectSortingLayer(canvasOrderKind, m_ObjectRenderers[ii], sortingOrder + ii);
            }
        }
    }

    /// <summary>
    /// 指定したオブジェクトの表示フラグを設定する.
    /// </summary>
    public virtual void SetActive(int index, bool flag)
    {
        // A negative index applies the flag to all renderers. Out-of-range indexes and null slots
        // are ignored.
        if (index < 0)
        {
            for (int ii = 0; ii < m_RendererLength; ii++)
            {
                if (m_ObjectRenderers[ii] != null)
                {
                    m_ObjectRenderers[ii].gameObject.SetActive(flag);
                }
            }
        }
        else
        {
            if (index >= m_RendererLength)
            {
                return;
            }
            if (m_ObjectRenderers[index] == null)
            {
                return;
            }
            
            m_ObjectRenderers[index].gameObject.SetActive(flag);
        }
    }

    /// <summary>
    /// アルファをセットする.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        for (int ii = 0; ii < m_RendererLength; ii++)
        {
            if (m_AppRenderers[ii] != null)
            {
                m_AppRenderers[ii].SetAlpha(alpha);
            }
            else if (m_ObjectRenderers[ii] != null)
            {
                // Renderers without AppRenderer cannot fade, so they are hidden at alpha 0 and
                // shown at any positive alpha.
                m_ObjectRenderers[ii].gameObject.SetActive((0f < alpha));
            }
        }
    }
    /// <summary>
    /// ベースのアルファを設定する.
    /// </summary>
    public void SetBaseAlpha(float alpha)
    {
        for (int ii = 0; ii < m_RendererLength; ii++)
        {
            if (m_AppRenderers[ii] != null)
            {
                m_AppRenderers[ii].SetBaseAlpha(alpha);
            }
            else if (m_ObjectRenderers[ii] != null)
            {
                // Same on-or-off fallback as SetAlpha for renderers without AppRenderer.
                m_ObjectRenderers[ii].gameObject.SetActive((0f < alpha));
            }
        }
    }
}
