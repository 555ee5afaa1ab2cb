/*
 * Sets up the high score effect. Setup scales it with
 * InfinityPuzzleEffectRankup.SetupEffectLocalScale, stores both scores and shows the end score at
 * once, and the animation event only logs.
 */
using UnityEngine;

public class InfinityPuzzleEffectHighscore : MonoBehaviour
{
    [SerializeField]
    private NumberViewer _numScore = null;

    private int _beginValue;
    private int _endValue;

    public void Setup(int beginValue, int endValue)
    {
        InfinityPuzzleEffectRankup.SetupEffectLocalScale(transform);

        _beginValue = beginValue;
        _endValue = endValue;

        _numScore.SetValue(_endValue, false, false);
    }

    // アニメーションイベント用 (アニメーションから呼ばれるのでprivate推奨)
    private void OnEventScoreup()
    {
        Debug.Log("OnEventScoreup");
    }
}
