using System.Collections.Generic;

/// <summary>
/// ステージ進行報酬情報
/// </summary>
public class StageRewardInfo
{
    /// <summary>
    /// 報酬リスト
    /// </summary>
    /// <returns></returns>
    public List<PresentInfo> reward_list { get; set; }
}
