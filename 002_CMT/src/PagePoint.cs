/*
 * A page dot that swaps its Image between a selected and an unselected sprite.
 */
using UnityEngine;

public class PagePoint : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.UI.Image m_Image;
	[SerializeField]
	private Sprite m_SelectedImage;
	[SerializeField]
	private Sprite m_NoSelectedImage;

	private bool m_IsSelected = false;
	private bool m_IsInitialized = false;

	public bool IsSelecetd
	{
		get
		{
			return m_IsSelected;
		}
	}

	public void Selected(bool flag)
	{
		// The first call always applies a sprite; later calls with the same state are skipped.
		if(m_IsInitialized && flag == m_IsSelected)
		{
			return;
		}

		m_IsInitialized = true;

		m_IsSelected = flag;

		if(m_Image != null)
		{
			m_Image.sprite = m_IsSelected ? m_SelectedImage : m_NoSelectedImage;
		}
	}
}
