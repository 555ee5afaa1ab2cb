/*
 * Fills one star requirement row with the score threshold, whether the get image shows, and the
 * reward count after "×". Any reference that is unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarDetailRequirement : MonoBehaviour {

	[SerializeField]
	private Image m_GetImage;
	private const string TARGET_SCORE_FORMAT = "スコア\n{0}以上";
	[SerializeField]
	private Text m_TargetScore;
	private const string PECOS_REWARD_NUM_FORMAT = "×{0}";
	[SerializeField]
	private Text m_PecosRewardNum;

	public void Set(int score,bool isGet,int pecos) {
		if(m_TargetScore != null ) {
			// The format puts a line break between the label and the score.
			m_TargetScore.text = string.Format(TARGET_SCORE_FORMAT,score);
		}
		if(m_GetImage != null) {
			m_GetImage.enabled = isGet;
		}

		if(m_PecosRewardNum != null) {
			m_PecosRewardNum.text = string.Format(PECOS_REWARD_NUM_FORMAT,pecos);
		}
	}

}
