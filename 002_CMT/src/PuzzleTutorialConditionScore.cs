using UnityEngine;

/// <summary>
/// パズルのチュートリアル-スコア獲得条件の演出スクリプト
/// </summary>
public class PuzzleTutorialConditionScore : PuzzleTutorialConditionBase
{
    /// <summary>
    /// 目指すスコア
    /// </summary>
    public int m_TargetScore = 0;

    /// <summary>
    /// パズルの点数更新時に呼ばれる
    /// </summary>
    public override void CheckScore(int score)
    {
        //条件スコアを超えたか
        m_IsAchieved = score >= m_TargetScore;
    }
}
