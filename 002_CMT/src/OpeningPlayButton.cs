/*
 * Plays the opening from the menu: a copy of the opening prefab is placed as a sibling of the root
 * object at unit scale and the local origin, and its TitleOpeningObject is told to play the movie.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpeningPlayButton : ExclusionButton {

	[SerializeField]
	private GameObject m_OpeningObject = null;
	[SerializeField]
	private GameObject m_RootObject = null;

	public void OnClickOpeningPlay()
	{
		// With no prefab assigned, the click does nothing.
		if (m_OpeningObject == null)
		{
			return;
		}

		GameObject newOpenningObject = Instantiate(m_OpeningObject) as GameObject;
		newOpenningObject.transform.SetParent(m_RootObject.transform.parent);
		newOpenningObject.transform.localScale = Vector3.one;
		newOpenningObject.transform.localPosition = Vector3.zero;
		newOpenningObject.GetComponent<TitleOpeningObject>().OnMainMenuPlayMovie();
	}
}
