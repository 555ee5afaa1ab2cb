/// <summary>
/// ステージ進行報酬リスト情報
/// </summary>
public class StageRewardListInfo : OutputAll
{
    /// <summary>
    /// カテゴリーID
    /// </summary>
    public int category { get; set; }

    /// <summary>
    /// イベント区分
    /// </summary>
    public int event_id { get; set; }

    /// <summary>
    /// ワールド番号
    /// </summary>
    public int world_id { get; set; }

    /// <summary>
    /// エリア番号
    /// </summary>
    public int area_id { get; set; }

    /// <summary>
    /// ステージ番号
    /// </summary>
    public int stage_id { get; set; }

    /// <summary>
    /// 報酬ID
    /// </summary>
    public int reward_id { get; set; }

    /// <summary>
    /// 取得状態
    /// </summary>
    public bool is_received { get; set; }

    /// <summary>
    /// 取得日時
    /// </summary>
    public string reward_date { get; set; }
}
