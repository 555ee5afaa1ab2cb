/*
 * Unpacks the party-card response. The int list under the API's name in api_return is wrapped in a
 * CharacterParty and stored in GamePlayData as party_card. PuzzleStageSelectInfo then reloads its
 * party, and the CharacterParty is returned.
 */
using System.Collections.Generic;

/// <summary>
/// パーティカード情報取得API　レスポンス検証
/// </summary>
public class CharacterPartyResponseParam : ResponseUnpack
{
	/// <summary>
	/// レスポンスの展開
	/// </summary>
	/// <param name="api"></param>
	/// <param name="json"></param>
	public override object Unpack(AppDefine.ApiDefine api,string json)
	{
		object data = base.Unpack(api,json);

		if(data == null)
		{
			return null;
		}

		if(IsDict())
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			System.Collections.IDictionary apiReturn = Data.Utility.GetChildAsDict(dict,"api_return");
			System.Collections.IList apiData = Data.Utility.GetChildAsList(apiReturn,api.ToString());

			// カード情報
			if (apiData != null && apiData.Count > 0)
			{
				CharacterParty param = new CharacterParty();
				param.character_party = (List<int>)DataTableUtil.ParseFromObject(apiData,typeof(List<int>));

				// APIデータ更新
				SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.party_card,param);
				// パズルのパーティにも反映
				SingletonBase<PuzzleStageSelectInfo>.GetInstance().LoadMyParty();

				return param;
			}
		}
		// A missing or empty list skips both the store and the party reload.
		return null;
	}
}
