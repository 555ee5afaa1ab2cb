/*
 * Keeps tutorial guide records in a static list and returns the title or text lines for a tutorial
 * id, taking the first record that matches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TutorialGuideText {

	public int tutorial_id { get; set; }
	public List<string> tutorial_title { get; set; }
	public List<string> tutorial_text { get; set; }

	static List<TutorialGuideText> m_TutorialText = null;

	public static void SetMasterRecords(IList data)
	{
		// Unlike the MasterDataTable-based classes, this replaces the list even when data is
		// empty.
		m_TutorialText = data.Cast<TutorialGuideText>().ToList();
	}

	public static List<string> GetTutorialTitle(int tutorialID)
	{
		List<string> retStr = null;

		if (m_TutorialText == null)
			return retStr;

		TutorialGuideText guideData	= m_TutorialText.Find(l => l.tutorial_id == tutorialID);

		if (guideData == null)
			return retStr;
	
		// The stored list itself is returned, so a caller's changes alter the master data; null
		// means not loaded or no such id.
		retStr = guideData.tutorial_title;

		return retStr;
	}


	public static List<string> GetTutorialText(int tutorialID)
	{
		List<string> retStr = null;

		if (m_TutorialText == null)
			return retStr;

		TutorialGuideText guideData	= m_TutorialText.Find(l => l.tutorial_id == tutorialID);

		if (guideData == null)
			return retStr;
	
		retStr = guideData.tutorial_text;

		return retStr;
	}	
}
