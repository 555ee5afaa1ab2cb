/*
 * Holds per-piece spawn rates for bomb-bonus groups in a shared static MasterDataTable.
 * SetMasterRecords replaces the rows and DataList casts them back. No lookup helper exists here,
 * so callers filter DataList by group_id themselves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 無限ゲーム：ボムボーナスキャラ出現率グループマスターデータ
/// </summary>
public class InfinityBomeBonusPerMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.InfinityBomeBonusPerMasterData);
	
	// =========================================
	// Properties.
	
	public InfinityBomeBonusPerMasterData()
	{
	}
		

	public int group_id { get; set; }
	public int piece_id { get; set; }
	public int spown_per { get; set; }


	// getter.
	public static List<InfinityBomeBonusPerMasterData> DataList
	{
		get
		{
			return (List<InfinityBomeBonusPerMasterData>)m_Table.DataList;
		}
	}

	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		// Throws if any element is not this type.
		m_Table.SetMasterList(data.Cast<InfinityBomeBonusPerMasterData>().ToList());
	}

}
