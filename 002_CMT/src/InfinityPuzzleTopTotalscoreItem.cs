/*
 * Shows the total event score and, below it, either the next reward with its required score or a
 * completion marker when there is no next reward. Setup fills the views at once, but the score
 * view is activated only on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfinityPuzzleTopTotalscoreItem : MonoBehaviour 
{
	[SerializeField]
	private NumberViewer _textScore;

	[SerializeField]
	private InfinityPuzzleInsentiveIcon _nextInsentiveIcon;

	[SerializeField]
	private RectTransform _trasNext;

	[SerializeField]
	private NumberViewer _textNextScore;

	[SerializeField]
	private GameObject _textComplete;

	private const string StringFormat3Group9Digit = "{0:#,000000000}";
		
	private bool isSetup = false;
	
	public void Reset()
	{
		// Hides the score, the next-reward block and the completion marker; Setup turns the
		// matching ones back on.
		_textScore.gameObject.SetActive(false);
		_trasNext.gameObject.SetActive(false);
		_textComplete.gameObject.SetActive(false);
	}
	
	public void Setup(
		EventScore eventScore, 
		EventScoreRewardInfoList.RewardInfo rewardInfo, 
		EventScoreRewardInfoList.RewardInfo nextRewardInfo)
	{
		isSetup = true;
		_textScore.SetValue(eventScore.total_score, false, true);
		if (nextRewardInfo != null)
		{
			_trasNext.gameObject.SetActive(true);
			_textComplete.SetActive(false);
			_nextInsentiveIcon.Setup(nextRewardInfo);
			_textNextScore.SetValue(nextRewardInfo.score, false, true);
		}
		else
		{
			_trasNext.gameObject.SetActive(false); 
			_textComplete.SetActive(true);
		}
	}
	
	private void Update()
	{
		if (isSetup)
		{
			// The flag is cleared once it is used, so the score is turned on once per Setup call.
			isSetup = false;
			_textScore.gameObject.SetActive(true);
		}
	}
}
