/*
 * Shows or hides the page's on-state object, and does nothing when it is unassigned.
 */
using UnityEngine;

public class PageIndexObject : MonoBehaviour
{
	[SerializeField]
	private GameObject m_On;

	public void SetOnOff(bool on)
	{
		if (m_On != null)
		{
			m_On.SetActive(on);
		}
	}
}
