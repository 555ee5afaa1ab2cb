/*
 * Records the characters taking part in a puzzle play so that skill pieces can be tracked.
 * PuzzleCharaResponseData turns one character entry into a typed record, either from a numbered
 * chara1 to chara5 key or from a list. PuzzleStartResponseParam reads the start response and uses
 * the list form when chara_list is present, otherwise the five fixed slots. It sets the character
 * count in GamePlayData.PuzzleTemp, writes each slot's character id and skill piece count there,
 * and saves PuzzleTemp locally at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// プレイ開始
//------------------------------
public class PuzzleCharaResponseData
{
    /// <summary>
    /// SetTempSkillPieceCount reads id first and falls back to chara_id when id is zero or less.
    /// PuzzleFinish looks cards up by id in the slot form and by chara_id in the list form.
    /// </summary>
    public int id { get; set; }
    public int chara_id { get; set; }
    public int skill_level { get; set; }
    /// <summary>
    /// A value of zero or less makes callers use skill_level as the stock instead.
    /// </summary>
    public int skill_stock { get; set; }
    //スキルの最大ストック数に変化させる。
    public int skill_max_stock { get; set; }
    public static PuzzleCharaResponseData ConvertCharaData(int index, Dictionary<string, object> dict)
    {
        if (dict == null)
            return null;
        // Keys are 1-based, so index 0 reads chara1 and index 4 reads chara5.
        string key = "chara" + (index + 1);
        if (!dict.ContainsKey(key))
        {
            return null;
        }
        if (dict[key] == null)
        {
            return null;
        }
        IDictionary data = Utility.GetChildAsDict(dict, key);
        return (PuzzleCharaResponseData)DataTableUtil.ParseFromObject(data, AppUtils.StringToType("PuzzleCharaResponseData"));
    }

	public static List<PuzzleCharaResponseData> ConvertCharaDatas(List<object> list) {
        if (list == null)
            return null;
        // An empty list gives null rather than an empty list, so callers skip it the same way as a
        // missing one.
        if (list.Count <= 0)
            return null;
        Type type = AppUtils.StringToType ("PuzzleCharaResponseData");
		List<PuzzleCharaResponseData> results = new List<PuzzleCharaResponseData> ();
		for (int i = 0, max = list.Count; i < max; ++i) {
			results.Add ((PuzzleCharaResponseData)DataTableUtil.ParseFromObject (list[i], type));
		}
		return results;
	}
}
public class PuzzleStartResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    private const string INFINITY_CHARA_KEY = "chara_list";
    public PuzzleStartResponseParam()
        : base()
    { }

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
        if (api_data == null)
        {
            return null;
        }

        // The cast needs the parsed data to be exactly Dictionary<string, object>.
        Dictionary<string, object> api_dict = (Dictionary<string, object>)api_data;
		if (api_dict.ContainsKey (INFINITY_CHARA_KEY)) {
			List<PuzzleCharaResponseData> list = PuzzleCharaResponseData.ConvertCharaDatas((List<object>)Utility.GetChildAsList(api_dict, INFINITY_CHARA_KEY));
			// When chara_list holds no entries, the count is not set, but the local save below
			// still runs.
			if (list != null) {
				SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.SetCharactorNum (list.Count);
				for (int i = 0, max = list.Count; i < max; ++i) {
					PuzzleCharaResponseData result_data = list [i];
					SetTempSkillPieceCount(i, result_data);
				}
			}
		} else {
			// The fixed form always declares five characters, even when some slots are missing; a
			// missing slot leaves its index untouched.
			SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.SetCharactorNum (5);
			for (int i = 0, max = 5; i < max; i++)
			{
				PuzzleCharaResponseData result_data = PuzzleCharaResponseData.ConvertCharaData(i, api_dict);
				SetTempSkillPieceCount(i, result_data);
			}
		}
        //↑でGamePlayData.PuzzleTempをuser_idの切り替えができない状態で更新してしまっている。
        //その為、ここでローカルへのセーブを行う。
        SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.LocalSave(true);
        // Always returns null; the results live only in PuzzleTemp.
        return null;
    }

    /// <summary>
    /// ミッション用にスキルピースのテンポラリを操作
    /// </summary>
    /// <param name="index"></param>
    /// <param name="charaData"></param>
    private void SetTempSkillPieceCount(int index, PuzzleCharaResponseData charaData)
    {
        if (charaData == null)
        {
            return;
        }
                
        int stock = 1;
        if (charaData != null)
        {
            stock = charaData.skill_stock <= 0 ? charaData.skill_level : charaData.skill_stock;
        }

        // Worked example: id 0 with chara_id 12 gives 12, while id 7 keeps 7.
        int chara_id = charaData.id;
        if (chara_id <= 0)
        {
            chara_id = charaData.chara_id;
        }

        SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.SetCharaId(index, chara_id);
        SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.SetEnableCreateSkillPieceCount(index, stock);
    }
}
