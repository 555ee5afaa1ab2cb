/*
 * Shows or hides a stage detail panel and sets its title; each setter skips any reference that is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageDetailFrame : MonoBehaviour {
	[SerializeField]
	private CanvasGroup m_Groups;
	[SerializeField]
	private Text m_StageTitleLabel;
	// 表示
	public void SetVisible( bool flag )
	{
		// Without a CanvasGroup the whole object is deactivated; with one, only the alpha changes
		// and the object stays active.
		if(m_Groups == null) {
			gameObject.SetActive(flag);
		} else {
			m_Groups.alpha = flag ? 1.0f : 0.0f;
		}
	}

	public void SetStageTitle( string title )
	{
		if(m_StageTitleLabel != null) {
			m_StageTitleLabel.text = title;
		}
	}
}
