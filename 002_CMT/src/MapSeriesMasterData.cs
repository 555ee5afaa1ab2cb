using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;

/// <summary>
/// マップタイプマスターデータ
/// </summary>
public class MapSeriesMasterData
{
	#region define
	
	/// <summary>
	/// IDs left out by GetMasterDataWithoutException.
	/// </summary>
	private static readonly int[] EXCEPTION_TYPE_LIST = new int[]
	{
		1,
	};
	
	#endregion
	
	#region public static variables
	
	static MasterDataTable m_Table = new MasterDataTable(MasterDataType.MapSeriesMasterData);
	
	#endregion
	
	#region public opeartor methods
	
	public MapSeriesMasterData() {}
	
	#endregion
	
	#region public type methods

	/// <summary>
	/// マスターデータ一覧取得
	/// </summary>
	public static List<MapSeriesMasterData> DataList
	{
		get
		{
			return m_Table.DataList as List<MapSeriesMasterData>;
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
		m_Table.SetMasterList(data.Cast<MapSeriesMasterData>().ToList());
	}
	
	/// <summary>
	/// 指定キーのマスターデータ取得
	/// 無かった場合はnull
	/// </summary>
	public static MapSeriesMasterData GetMasterData(int id)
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
	public static List<MapSeriesMasterData> GetMasterDataWithoutException()
	{
		List<MapSeriesMasterData> resultList;

		if(DataList == null)
		{
			return null;
		}

		// A copy of DataList, so the shared table keeps every record.
		resultList = new List<MapSeriesMasterData>(DataList);

		for (int i = 0; i < EXCEPTION_TYPE_LIST.Length; i++)
		{
			int exceptionId = EXCEPTION_TYPE_LIST[i];
			// Only the first record with each ID is removed per call.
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
