/*
 * Unpacks the card-collection response. Once the base unpack succeeds and the parsed data is a
 * dictionary, it reads the list stored under the API's name inside api_return and converts it to a
 * list of ints. That list is stored in GamePlayData as card_collection and returned.
 */
using System.Collections.Generic;

/// <summary>
/// 所持カード情報情報取得API　レスポンス検証
/// </summary>
public class CharacterCollectionResponseParam : ResponseUnpack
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
				CharacterCollection param = new CharacterCollection();
				param.character_collection = (List<int>)DataTableUtil.ParseFromObject(apiData,typeof(List<int>));

				// APIデータ更新
				SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.card_collection,param);

				return param;
			}
		}

		// Missing or empty lists end here, so GamePlayData is not updated.
		return null;
	}
}
