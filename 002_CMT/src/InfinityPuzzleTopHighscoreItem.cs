/*
 * Shows a high score with the reward already earned for it or a no-reward text, and the next
 * reward with its score or a completed marker. Reset hides these parts before data arrives, and
 * Setup fills them. The score view itself is turned on one frame later by Update, through isSetup.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfinityPuzzleTopHighscoreItem : MonoBehaviour
{
    [SerializeField]
    private InfinityPuzzleInsentiveIcon _insentiveIcon;
    [SerializeField]
    private Text _textNoneInsentive;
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

    /// <summary>
    /// Set by Setup and consumed by the next Update, which turns on the score view a frame after
    /// its value is set.
    /// </summary>
    private bool isSetup = false;

    public void Reset()
    {
        _textScore.gameObject.SetActive(false);
        _trasNext.gameObject.SetActive(false);
        _textComplete.gameObject.SetActive(false);
        _insentiveIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// eventScore must not be null, since its high_score is read. A null rewardInfo shows the
    /// no-reward text, and a null nextRewardInfo shows the completed marker instead of the next
    /// reward.
    /// </summary>
    public void Setup(EventScore eventScore, EventScoreRewardInfoList.RewardInfo rewardInfo, EventScoreRewardInfoList.RewardInfo nextRewardInfo)
    {
        isSetup = true;

        _textScore.SetValue(eventScore.high_score, false, true);
        if (rewardInfo != null)
        {
            _textNoneInsentive.gameObject.SetActive(false);
            _insentiveIcon.gameObject.SetActive(true);
            _insentiveIcon.Setup(rewardInfo);
        }
        else
        {
            _textNoneInsentive.gameObject.SetActive(true);
            _insentiveIcon.gameObject.SetActive(false);
        }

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

    /// <summary>
    /// Runs once per Setup call: the flag is cleared as soon as the score view is shown.
    /// </summary>
    void Update()
    {
        if (isSetup)
        {
            isSetup = false;
            _textScore.gameObject.SetActive(true);
        }
    }
}
