/*
 * Shows one reward slot: its icon, its required count, and a check plate that is visible once the
 * slot is reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPCompBoardItem : MonoBehaviour {
	[SerializeField]
	private Image m_CheckPlate;

	[SerializeField]
	private NumberViewerBase m_NumberViewer;

	[SerializeField]
	private ItemIconViewer m_IconViewer;

	public void Set(ObjectSet obj, int num, bool isGet)
	{
		if (m_CheckPlate != null)
		{
			m_CheckPlate.enabled = isGet;
		}

		// The icon is set for every slot, received or not.
		if (m_IconViewer != null)
		{
			m_IconViewer.SetIcon(obj);
		}

		if (m_NumberViewer != null)
		{
			m_NumberViewer.SetValue(num, false, false);
		}
	}

	/// <summary>
	/// Only turns the plate on; only Set turns it off again.
	/// </summary>
	public void Check()
	{
		if (m_CheckPlate != null)
		{
			m_CheckPlate.enabled = true;
		}
	}
}
