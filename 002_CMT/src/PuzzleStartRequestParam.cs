/*
 * Builds the request body for the puzzle-start API. It gathers the selected stage from
 * PuzzleStageSelectInfo, a hash from the server time and the player's platform id. It adds villain
 * and support-character fields, plus a straight_flag that depends on the current scene.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パズルゲームスタートAPI リクエストパラメータ検証
/// </summary>
public class PuzzleStartRequestParam : RequestPack
{
	public int category { get; set; }
	public int event_id { get; set; }
	public int world_id { get; set; }
	public int area_id { get; set; }
	public int stage_id { get; set; }
	public int villains_id { get; set; }
	public int support_user_id { get; set; }
	public int support_chara_id { get; set; }
	public int hash { get; set; }
	public bool straight_flag { get; set; }
	public string platform_user_id { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam()
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();

		request["category"] = (int)SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
		request["event_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
		request["world_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectWorldId;
		request["area_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectAreaId;
		request["stage_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;
		// The server date is converted with GetUnixTime, with false as the second argument, and
		// narrowed to int.
		request["hash"] = (int)DateUtils.GetUnixTime(AppServerTimer.Instance.GetServerDate(), false);
		request["platform_user_id"] = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetPlatformId();

		// Only villain stages send real ids. The support user and character are taken from party
		// slot 4.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			request["villains_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().VillainsId;
			PartyCardData partyCard = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetPartyCard(4);
			request["support_user_id"] = partyCard.m_FriendId;
			request["support_chara_id"] = partyCard.m_FriendInfo.CardData.card_id;
		}
		else
		{
			// Other stages send 0 for all three, so the keys are always present.
			request["villains_id"] = 0;
			request["support_user_id"] = 0;
			request["support_chara_id"] = 0;
		}
		
		// Defaults to false. It becomes true only when AppSystemManager exists and its current
		// scene is Puzzle, and GetInstance is called only after IsExist passes.
		request["straight_flag"] = false;
		if( SingletonDontDestroyMonoBehaviour<AppSystemManager>.IsExist &&
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene == AppSystemManager.SceneId.Puzzle )
		{
			request[ "straight_flag" ] = true;
		}
		
		return request;
	}
}
