/*
 * Applies the results of a finished puzzle play. It parses the payload into a PuzzleFinishInfo and
 * feeds the raw dictionary back to it. It then updates StageList with the changed and next stage
 * and writes each reported character's skill stock back to its UserCardData. Last, it hands the
 * info to PuzzlePlayLogInfo and returns it. Characters can arrive as chara1 to chara5 keys under
 * chara, as a chara_list array, or both, and each form is handled when present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// プレイ終了
//------------------------------
public class PuzzleFinishResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PuzzleFinishResponseParam() 
        : base()
    {}

    /// <summary>
    /// JSONアンパック
    /// </summary>
    /// <param name="api"></param>
    /// <param name="json"></param>
    /// <returns></returns>
    public override object Unpack(AppDefine.ApiDefine api, string json)
    {
        if (base.Unpack(api, json) == null)
        {
            return null;
        }
        if (IsDict() == false)
        {
            return null;
        }
        IDictionary data = (IDictionary)m_Data;
        IDictionary api_return = Utility.GetChildAsDict(data, "api_return");
        IDictionary api_data = Utility.GetChildAsDict(api_return, api.ToString());
        Type target_type = AppUtils.StringToType("PuzzleFinishInfo");
        PuzzleFinishInfo info = (PuzzleFinishInfo)DataTableUtil.ParseFromObject(api_data, target_type);

        info.ResponseDict(api_data);

		if (info.stage_update != null)
		{
			StageList.UpdateData(info.stage_update);
		}
		if (info.next_stage != null)
		{
			StageList.UpdateData(info.next_stage);
		}

        // The chara value is cast to Dictionary<string, object> below, so it must be exactly that
        // type.
        if (info.chara != null)
        {
            // The loop reads five fixed slots, chara1 to chara5; an absent or null slot yields
            // null and is skipped.
            for (int i = 0, max = 5; i < max; i++)
            {
                PuzzleCharaResponseData data2 = PuzzleCharaResponseData.ConvertCharaData(i, (Dictionary<string, object>)info.chara);
                if (data2 != null)
                {
                    UserCardData data3 = UserCardData.GetUserCardData(data2.id);
                    // A stock of zero or less falls back to the skill level, so stock 0 with level
                    // 3 stores 3, while stock 2 stores 2.
                    int stock = data2.skill_stock <= 0 ? data2.skill_level : data2.skill_stock;
                    data3.skill_stock = stock;
                    UserCardData.UpdateUserCardData(data3);
                }
            }
        }
		if (info.chara_list != null) {
			List<PuzzleCharaResponseData> list = PuzzleCharaResponseData.ConvertCharaDatas((List<object>)info.chara_list);
			if (list != null) {
				for (int i = 0, max = list.Count; i < max; ++i) {
					PuzzleCharaResponseData result_data = list [i];
					// The list form looks cards up by chara_id, while the slot form above uses id.
					UserCardData data2 = UserCardData.GetUserCardData (result_data.chara_id);
					int stock = result_data.skill_stock <= 0 ? result_data.skill_level : result_data.skill_stock;
					data2.skill_stock = stock;
					UserCardData.UpdateUserCardData (data2);
				}
			}
		}

        SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetFinishData(info);

        return info;
    }
}
