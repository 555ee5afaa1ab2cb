/*
 * Holds age-bracket master records in one static table shared by the whole type: loading code
 * passes raw records to SetMasterRecords, and callers then look a record up by ID through
 * GetMasterData. Each record carries lower and upper ages, a limit amount, and integer title and
 * description values. Each value is readable through a PascalCase getter over a settable
 * snake_case property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial struct AgeTypeMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.AgeTypeMasterData);

	public static List<AgeTypeMasterData>  AgeTypeMasterDataList{ get{ return (List<AgeTypeMasterData>)m_Table.DataList;}}
	public static int AgeTypeMasterMax{ get{ return m_Table.DataMax; } }

	public static void SetMasterRecords(IList data)
	{
		// Cast throws InvalidCastException if any element is not an AgeTypeMasterData.
		m_Table.SetMasterList(data.Cast<AgeTypeMasterData>().ToList());
	}


	public static AgeTypeMasterData GetMasterData(int id)
	{
		var list = AgeTypeMasterDataList;
		if(list != null  && id > 0)
		{
			for( int i = 0, size = list.Count; i < size; i++)
			{
				if(list[i].Id == id)
				{
					return list[i];
				}
			}
		}
		// An ID of zero or below, a null list and an unmatched ID all end here, returning a record
		// whose Id is -1 and whose other values are 0.
		var mdata = new AgeTypeMasterData();
		mdata.id = -1;
		return mdata;
	}
}

//--------------------------------------
// プロパティ
//--------------------------------------
public partial struct AgeTypeMasterData
{
	public int id { get; set; }/// <summary>ID ///</summary>
	public int Id { get { return id; } }

	public int from_age { get; set; }/// <summary>何歳以上 ///</summary>
	public int FromAge { get { return from_age; } }

	public int to_age { get; set; }/// <summary>何歳以下 ///</summary>
	public int ToAge { get { return to_age; } }

	public int credit_limit { get; set; }/// <summary>限度額 ///</summary>
	public int CreditLimit { get { return credit_limit; } }

	public int title { get; set; }/// <summary>年把 ///</summary>
	public int Title { get { return title; } }

	public int description { get; set; }/// <summary>年齢説明 ///</summary>
	public int Description { get { return description; } }

}
