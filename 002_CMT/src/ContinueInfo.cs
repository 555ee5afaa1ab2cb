using System.Collections.Generic;

/// <summary>
/// Entity continue.
/// </summary>
public class ContinueInfo {
	/// <summary>
	/// プレゼント受取情報
	/// </summary>
	public List<PresentInfo.Obj> user_obj{ get; set; }
	
	/// <summary>
	/// プレイヤー所持アイテム(アタリカード)数
	/// </summary>
	public int continue_count{ get; set; }
	
	/// <summary>
	/// 手数を回復するのに必要なアイテム数
	/// </summary>
	public int recovery_turn_value{ get; set; }
	
	/// <summary>
	/// バクチを回復するのに必要なアイテム数
	/// </summary>
	public int recovery_bomb_value{ get; set; }
}
