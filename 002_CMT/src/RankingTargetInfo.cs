/*
 * Fills a ranking target's icon and label for a ranking type, and shows a score on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingTargetInfo : MonoBehaviour
{
	[SerializeField] protected Image m_TargetIcon;
	[SerializeField] protected Text m_TargetTxt;
	[SerializeField] private Text m_TargetScoreText;

	public void Init(int rankingTypeID)
	{
		if (m_TargetIcon != null)
		{
			var fileName = MstRankingTargetWeekly.GetRankingTargetIconFileName(rankingTypeID);
			// An empty file name or text leaves the current sprite or label unchanged.
			if (fileName != string.Empty)
			{
				m_TargetIcon.sprite = SingletonBase<ResourceManager>.GetInstance().LoadSprite("Images/RankingIconAtlas", fileName);
			}
		}
		if (m_TargetTxt != null)
		{
			var text = RankingTargetText.GetRankingTargetText(rankingTypeID);
			if (text != string.Empty)
			{
				m_TargetTxt.text = text;
			}
		}
	}

	public void SetScore(int score)
	{
		if (m_TargetScoreText != null)
		{
			m_TargetScoreText.text = score.ToString();
		}
	}
}
