/*
 * Stores skill piece parameter sets in a static master table keyed by table ID. Records are loaded
 * through SetMasterRecords and read back through GetMasterData, which returns a record with ID -1
 * when the ID is not positive or is not found. The constructor builds a record from an ID and an
 * int array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// スキルピースパラメータデータ
/// </summary>
public partial struct SkillPieceCreateParamData
{
	public SkillPieceCreateParamData(int tableId, int[] param)
	{
		this.skill_create_param_id = tableId;
		// The array is copied into a new list, so later changes to the caller's array do not reach
		// the record; a null array throws ArgumentNullException.
		this.skill_create_param = new List<int>(param);
	}

	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SkillPieceCreateParamData);

	public static List<SkillPieceCreateParamData> DataList{ get{ return (List<SkillPieceCreateParamData>)m_Table.DataList; } }
	public static int DataMax{ get{ return m_Table.DataMax; } }

	/// <summary>
	/// マスターリストのセット
	/// </summary>
	/// <param name="data">Data.</param>
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<SkillPieceCreateParamData>().ToList());
	}

	/// <summary>
	/// ID指定でスキルピースのマスターデータの取得
	/// </summary>
	/// <returns>マスターデータ.</returns>
	public static SkillPieceCreateParamData GetMasterData(int tableId)
	{
		var list = DataList;
		if(list != null && tableId > 0)
		{
			for( int i = 0, size = list.Count; i < size; i++)
			{
				if(list[i].TableId == tableId)
				{
					return list[i];
				}
			}
		}
		var mdata = new SkillPieceCreateParamData();
		mdata.skill_create_param_id = -1;
		return mdata;
	}
}

//--------------------------------------
// プロパティ
//--------------------------------------
public partial struct SkillPieceCreateParamData
{
	public int skill_create_param_id { get; set; } // スキルピースのマスターテーブルID
	public int TableId { get { return this.skill_create_param_id; } }

	public List<int> skill_create_param { get; set; } // スキルピースパラメータ
	/// <summary>
	/// Returns a fresh array on every call, so callers cannot change the stored list through it;
	/// the not-found record has a null list and so a null Param.
	/// </summary>
	public int[] Param { get { if (this.skill_create_param == null) { return null; } else { return this.skill_create_param.ToArray(); } } }
}
