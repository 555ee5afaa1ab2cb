/*
 * Counts as achieved once the current score from ScoreView reaches the number shown.
 */
using UnityEngine;

public class ScoreMissionTarget : MissionTarget
{
	public override bool IsCheck()
	{
		if (m_Number == null)
        {
			return true;
		}
        return m_Number.CurrentNum <= ScoreView.GetInstance ().GetCurrentScore ();
    }
}
