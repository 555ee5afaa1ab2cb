/*
 * Loads one master table from JSON. The JSON array becomes a List of the class whose name equals
 * the MasterDataType name. That class's static SetMasterRecords is then called by reflection with
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

public class MasterDataHelper 
{
	#region public class method
	/// <summary>
	/// マスターデータ種別からテーブルを読み込み、対応する型へ登録
	/// </summary>
	/// <returns>true:成功</returns>
	public static bool LoadMasterRecords(string json, MasterDataType type )
	{
		// マスターデータ種別から文字列を取得
		string typeText = type.ToString();
		// Json->コード側データ作成
		object obj = LoadMasterRecords( json, typeText );
		if( obj == null )
		{
			return false;
		}

		// タイプ取得
		System.Type masterType = AppUtils.StringToType(typeText);

		// Relies on the enum name matching a class that has a public static SetMasterRecords. A
		// type without that method makes the load return false.
		System.Reflection.MethodInfo methodInfo = masterType.GetMethod("SetMasterRecords");
		if (methodInfo == null) {
			return false;
		}
		methodInfo.Invoke(null, new object[]{obj});

		obj = null;
		return true;
	}

	/// <summary>
	/// テーブルを文字列型で取得
	/// </summary>
	/// <returns>クラスオブジェクト</returns>
	public static object LoadMasterRecords( string json, string typeText )
	{
		if( string.IsNullOrEmpty(json) )
		{
			return null;
		}

		if (string.IsNullOrEmpty(typeText))
		{
			return null;
		}

		// 空の情報を登録された場合考慮
		System.Collections.IList ilist = (System.Collections.IList)Json.Deserialize(json);
		// An empty JSON array counts as nothing to load. The caller gets false, and the existing
		// table is left as it was.
		if( ilist == null || ilist.Count <= 0 )
		{
			return null;
		}

		// タイプ取得
		System.Type masterType = AppUtils.StringToType(typeText);
		// クラスタイプのリスト型を作成
		System.Type ListType = Data.Utility.CreateGenericType(typeof(System.Collections.Generic.List<>), new System.Type[]{masterType});
		// シリアロイズ
		object obj = DataTableUtil.ParseFromObject(ilist, ListType );
		return obj;
	}
	#endregion
}
