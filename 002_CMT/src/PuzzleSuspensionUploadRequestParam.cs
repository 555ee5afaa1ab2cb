/*
 * Builds the suspend-save request from PuzzleTemp in GamePlayData. It sends three parallel lists
 * with one entry per slot 0 to 4: character id, created skill piece count, and the time the first
 * skill piece was created.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パズルの中断時セーブAPI　リクエストパラメータ検証
/// </summary>
public class PuzzleSuspensionUploadRequestParam : RequestPack
{
	public List<int> chara_id { get; set; }
	public List<int> skill_use_count { get; set; }
	public List<int> skill_use_date { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam()
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();
        List<int> charaIdList = new List<int>();               // キャラクタID
		List<int> skillUseCountList = new List<int>();         // つくりだした能力の数
		List<int> skillUseDateList = new List<int>();          // 能力を初めて作り出した時間

        // The loop always covers five slots, so the three lists stay aligned by index, and empty
        // slots still add entries.
        for (int i = 0; i < 5; i++)
        {
			int charaId = SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetCharaId(i);
			int skillUseCount = SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetCreateSkillPieceCount(i);

			long skillUseDate = 0;
			// The time is read only when both the id and the count are positive; otherwise 0 is
			// sent.
			if( charaId > 0 && skillUseCount > 0 )
			{
				skillUseDate = DateUtils.GetUnixTime(SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetFirsetCreateSkillPieceUnixTime(i), false);
			}
			
			charaIdList.Add(charaId);
			skillUseCountList.Add(skillUseCount);
			
			// The long Unix time is narrowed to int for the request.
			skillUseDateList.Add((int)skillUseDate);
		}
        request["chara_id"] = charaIdList;
        request["skill_use_count"] = skillUseCountList;
        request["skill_use_date"] = skillUseDateList;

		return request;
	}
}
