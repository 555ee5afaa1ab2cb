// スコアアタックのキャラリストのお手伝い.
public class PuzzleScoreAttackCharacterList {
	/// <summary>
	/// One score-attack character entry with its skill level and skill stock counts.
	/// </summary>
	public int chara_id { get; set; }
	public int skill_level { get; set; }        //スキルLv
	public int skill_stock { get; set; }        //スキルストック
	public int skill_max_stock { get; set; }    //スキル最大ストック数
}
