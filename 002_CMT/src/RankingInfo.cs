/*
 * Holds one ranking entry for a user: rank, identity, score, icon source, pinbatch values and
 * login date kind.
 */
using UnityEngine;

public class RankingInfo
{
	//容量削減のために，Unity側と変数名を揃えておく
	public int rank 						                {get;set;}
	public int user_id						                {get;set;}
	public string crypted_user_id			                {get;set;}
	public string name						                {get;set;}
	public int score						                {get;set;}
	public int chara_id_1					                {get;set;}
	public int chara_skill_level_1			                {get;set;}
	/// <summary>
	/// A null or empty URL makes FriendHighScoreNode draw the character icon instead.
	/// </summary>
	public string sns_icon_url				                {get;set;}
	public int pinbatch_id					                {get;set;}
	public int pinbatch_group_id			                {get;set;}
	public int pinbatch_level				                {get;set;}
	public string login_date_kind			                {get;set;}

	/// <summary>
	/// Fills rank, user ids, name, score, first character and icon URL, and resets the three
	/// pinbatch values to 0.
	/// </summary>
	public void Init(int _rank, int userId, string cryptedUserId, string userName, int _score, int charaId, int skillLevel, string iconUrl,string loginDate)
	{
		rank = _rank;
		user_id = userId;
        crypted_user_id = cryptedUserId;
        name = userName;
		score = _score;
		chara_id_1 = charaId;
		chara_skill_level_1 = skillLevel;
        sns_icon_url = iconUrl;
		pinbatch_id = 0;
		pinbatch_group_id = 0;
		pinbatch_level = 0;
	}
}
