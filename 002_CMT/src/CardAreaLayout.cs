/*
 * Sets this card area's height to the screen height minus the optional head and bottom areas, then
 * shifts its position before the base anchor applies it.
 */
using UnityEngine;

public class CardAreaLayout : AppLayoutAnchor
{
	[SerializeField]
	private RectTransform m_HeadAreaTransform = null;
	[SerializeField]
	private RectTransform m_BottomAreaTransform = null;

	protected override void	UpdatePosition(Vector3 position)
	{
		float h = DisplaySetting.ScreenHeight;
		if (m_HeadAreaTransform != null)
		{
			h -= m_HeadAreaTransform.sizeDelta.y;
		}
		if (m_BottomAreaTransform != null)
		{
			h -= m_BottomAreaTransform.sizeDelta.y;
		}
		ThisRectTransform.sizeDelta = new Vector2(ThisRectTransform.sizeDelta.x, h);

		// The shift is minus half the head height plus half the bottom height: with a 100 head and
		// a 200 bottom, y moves up by 50.
		float upperY = 0;
		if (m_HeadAreaTransform != null)
		{
			upperY -= m_HeadAreaTransform.sizeDelta.y * 0.5f;
		}
		if (m_BottomAreaTransform != null)
		{
			upperY += m_BottomAreaTransform.sizeDelta.y * 0.5f;
		}
		position.y += upperY;
		base.UpdatePosition(position);
	}
}
