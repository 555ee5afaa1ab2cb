/*
 * Unpacks a data transfer response. The dictionary under api_return and the API name is parsed
 * into a TransferDo, stored in GamePlayData as transfer_do and returned.
 */
using System.Collections.Generic;

public class TransferDoResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public TransferDoResponseParam()
	{
	}

	/// <summary>
	/// レスポンスデータを解析し、クラスに格納します。
	/// </summary>
	/// <param name="api">APIとのやり取りを識別するためのID</param>
	/// <param name="json">送信対象オブジェクト</param>
	/// <returns>解析後のデータを格納したオブジェクト</returns>
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		// 親クラスでのデータ解析に失敗している場合は何もしない
		if (base.Unpack(api, json) == null) return null;
		if (!this.IsDict()) return null;

        Dictionary<string, object> dict = (Dictionary<string, object>)this.m_Data;
		System.Collections.IDictionary api_return = Data.Utility.GetChildAsDict(dict, "api_return");
		System.Collections.IDictionary data = Data.Utility.GetChildAsDict(api_return, api.ToString());

		// api_returnにあるJSON文字列情報のデータを取得し、それをJSONからオブジェクトに変換
		// クラスを動的に作成する
		System.Type childType = AppUtils.StringToType("TransferDo");
		
		// The type is resolved from its name string and the result is cast back to TransferDo, so
		// the name and the cast must match.
		var transferDo = (TransferDo)DataTableUtil.ParseFromObject(data, childType);

		// ユーザーデータ更新
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.transfer_do, transferDo);

		return transferDo;
	}
}
