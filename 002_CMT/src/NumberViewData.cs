/*
 * Wraps one AppRenderer that draws a single glyph (a digit, comma or sign). It forwards sprite,
 * size, position, sorting, color and visibility calls to that renderer, and each call does nothing
 * when no renderer was given or after Release. Setting a sprite and setting a size both go through
 * UpdateSize, so the renderer's size is recomputed from the stored target size each time. When
 * KeepAspect is set, the sprite is fitted to its own aspect inside that size. Visibility is kept
 * both as a flag and as the renderer's base alpha.
 */
using UnityEngine;

public class NumberViewData
{
	private AppRenderer m_NumberImage = null;

	/// <summary>
	/// Target area for the glyph; with KeepAspect on, the sprite is fitted inside it rather than
	/// stretched to fill it.
	/// </summary>
	private Vector2 m_Size = Vector2.zero;
	
	private bool m_KeepAspect = true;

	private bool m_IsVisible = true;

	public NumberViewData(AppRenderer image)
	{
		m_NumberImage = image;
		m_Size		= Vector2.zero;
		m_IsVisible	= true;
		m_KeepAspect = true;
	}

	public bool KeepAspect
	{
		set
		{
			m_KeepAspect = value;
		}
	}

	public bool IsVisible
	{
		get
		{
			return m_IsVisible;
		}
	}

	/// <summary>
	/// Returns zero when the glyph is hidden, so a caller adding up widths for layout leaves no gap
	/// for it.
	/// </summary>
	public Vector2 ViewSize
	{
		get
		{
			if (m_NumberImage == null)
			{
				return Vector2.zero;
			}

			if (!m_IsVisible)
			{
				return Vector2.zero;
			}

			return m_NumberImage.GetSize();
		}
	}

	public CanvasOrderList.CanvasKind CanvasKind
	{
		get
		{
			if (m_NumberImage == null)
			{
				return CanvasOrderList.CanvasKind.Back;
			}

			return m_NumberImage.CanvasKind;
		}
	}

	public int SortingOrder
	{
		get
		{
			if (m_NumberImage == null)
			{
				return 0;
			}

			return m_NumberImage.SortingOrder;
		}
	}

	public void Release()
	{
		if (m_NumberImage != null)
		{
			// Destroys the whole GameObject, not just the component; clearing the field turns
			// every other method into a no-op afterwards.
			Object.Destroy(m_NumberImage.gameObject);
			m_NumberImage = null;
		}
	}

	public void SetSprite(Sprite sprite)
	{
		if (m_NumberImage == null)
		{
			return;
		}

		m_NumberImage.SetSprite(sprite, false);
		UpdateSize();
	}

	public void SetSize(Vector2 size)
	{
		m_Size		  = size;
		UpdateSize();
	}

	/// <summary>
	/// KeepAspect is read here rather than when it is set, so changing it takes effect only on the
	/// next SetSprite or SetSize call.
	/// </summary>
	private void UpdateSize()
	{
		if (m_NumberImage == null)
		{
			return;
		}

		Vector2 newSize = m_Size;
		if (m_KeepAspect)
		{
			newSize = GraphicsUtils.GetSizeInAreaKeepAspect(m_NumberImage.GetSprite(), m_Size);
		}

		m_NumberImage.SetSize(newSize);
	}

	public void SetPosition(Vector3 position)
	{
		if (m_NumberImage == null)
		{
			return;
		}

		m_NumberImage.SetLocalPosition(position);
	}

	public void SetSortingOrder(CanvasOrderList.CanvasKind canvasKind, int sortingOrder)
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		m_NumberImage.SetSortingOrder(canvasKind, sortingOrder);
	}

	public void ReSetSortingOrder()
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		m_NumberImage.ReSetSortingOrder();
	}

	public void SetColor(float r, float g, float b)
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		m_NumberImage.SetColor255(r, g, b);
	}

	public void SetAlpha(float a)
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		m_NumberImage.SetAlpha(a);
	}

	public void SetVisible(bool visible)
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		// Visibility goes through base alpha, and alpha is set back to 1 either way, so a fade
		// from an earlier SetAlpha call is replaced.
		m_NumberImage.SetBaseAlpha((visible) ? 1f : 0f);
		m_NumberImage.SetAlpha(1.0f);

		m_IsVisible	= visible;
	}

	public void SetEnable(bool flag)
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		m_NumberImage.IsRendererEnable = flag;
	}

	public void UpdateView()
	{
		if (m_NumberImage == null)
		{
			return ;
		}

		m_NumberImage.ForcedUpdate();
	}
}
