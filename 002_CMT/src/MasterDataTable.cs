/*
 * Keeps one master table's record list and its count, tagged with its MasterDataType.
 */
using System.Collections;
using System.Collections.Generic;

// マスターデータ情報クラス
public class MasterDataTable
{
	IList m_DataList;
	int m_DataMax;
	MasterDataType m_DataType = MasterDataType.Max;

	public MasterDataTable(MasterDataType type)
	{
		m_DataType = type;
		m_DataList = null;
		m_DataMax = 0;
	}

	// プロパティ
	public MasterDataType DataType { get { return m_DataType; } }
	public IList DataList { get { return m_DataList; } }
	public int DataMax { get { return m_DataMax; } }

	/// <summary>
	/// マスターリストの設定
	/// </summary>
	/// <param name="list">マスターデータ</param>
	public void SetMasterList(IList list)
	{
		if (list == null) return;

		int count = list.Count;
		// A null or empty list is ignored, and the previous list and count stay in place.
		if (count <= 0) return;

		if (m_DataList != null)
		{
			// The old list object itself is emptied, so any caller still holding it sees it
			// cleared.
			m_DataList.Clear();
			m_DataList = null;
		}

		m_DataList = list;
		m_DataMax = list.Count;
	}
}
