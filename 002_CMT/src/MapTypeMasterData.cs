using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;

/// <summary>
/// マップタイプマスターデータ
/// </summary>
public class MapTypeMasterData
{
	#region define

	/// <summary>
	/// IDs left out by GetMasterDataWithoutException.
	/// </summary>
	private static readonly int[] EXCEPTION_TYPE_LIST = new int[]
		{	
			1,
			5,
			10,
			11,
			12,
			13,
			15,
			16,
			17,
		};

	#endregion

	#region public static variables
	
	static MasterDataTable m_Table = new MasterDataTable(MasterDataType.MapTypeMasterData);
	
	#endregion
	
	#region public opeartor methods
	
	public MapTypeMasterData() {}
	
	#endregion
		
	#region public type methods

	/// <summary>
	/// マスターデータ一覧取得
	/// </summary>
	public static List<MapTypeMasterData> DataList
	{
		get
		{
			return m_Table.DataList as List<MapTypeMasterData>;
		}
	}
	
	/// <summary>
	/// 最大インデックス取得
	/// </summary>
	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}
	
	/// <summary>
	/// マスターデータテーブルをセット
	/// </summary>
	public static void SetMasterRecords( IList data )
	{
		m_Table.SetMasterList(data.Cast<MapTypeMasterData>().ToList());
	}
	
	/// <summary>
	/// 指定キーのマスターデータ取得
	/// 無かった場合はnull
	/// </summary>
	public static MapTypeMasterData GetMasterData(int id)
	{
		if (DataList == null)
		{
			return null;
		}

		return DataList.Find(t => t.Id == id);
	}

	/// <summary>
	/// 例外IDを除外して、マスターデータ一覧リストを取得する.
	/// </summary>
	/// <returns>一覧リスト</returns>
	public static List<MapTypeMasterData> GetMasterDataWithoutException()
	{
		List<MapTypeMasterData> resultList;

		if(DataList == null)
		{
			return null;
		}

		// A copy of DataList, so the shared table keeps every record.
		resultList = new List<MapTypeMasterData>(DataList);

		for (int i = 0; i < EXCEPTION_TYPE_LIST.Length; i++)
		{
			int exceptionId = EXCEPTION_TYPE_LIST[i];
			// Removes at most one record per excluded ID on each call.
			int removeIndex = resultList.FindIndex(t => t.Id == exceptionId);
			if(0 <= removeIndex)
			{
				resultList.RemoveAt(removeIndex);
			}
		}

		return resultList;
	}

	#endregion
	
	#region propery
	
	#region id
	
	/// <summary>
	/// ID
	/// </summary>
	public int id { get; set; }
	
	/// <summary>
		/// ID
	/// </summary>
	public int Id { get { return id; } }
	
	#endregion
	
	#region name
	
	/// <summary>
	/// Name
	/// </summary>
	public string name { get; set; }
	
	/// <summary>
	/// Name
	/// </summary>
	public string Name { get { return name; } }
	
	#endregion
	
	#endregion
}
