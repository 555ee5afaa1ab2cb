/*
 * Reads user_id and crypted_user_id from the dictionary under api_return and the API name and
 * passes both to CryptographicProtection.CreateUser. It returns true instead of a parsed object,
 * or null when base parsing fails or the root is not a dictionary.
 */
using System.Collections.Generic;

public class UserInitResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public UserInitResponseParam()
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
		// api_returnから親階層を外す
		System.Collections.IDictionary data = Data.Utility.GetChildAsDict(api_return, api.ToString());

		// Both values are cast to string straight from the dictionary, so each key must hold a
		// string.
		CryptographicProtection.CreateUser(((string)data["user_id"]).ToString(), (string)data["crypted_user_id"]);

		return true;
	}
}
