/// <summary>
/// 現在のシーン情報
/// </summary>
public class SceneInfo
{
	/// <summary>
	/// Last stage the player was on.
	/// </summary>
	public int last_stage_id { get; set; }
}
