/*
 * Groups reward object records by their id, so that one reward id maps to a list of objects.
 * GetData returns that list, or null when nothing is loaded or the id is unknown.
 */
#pragma warning disable 0219
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#pragma warning restore 0219

/// <summary>
/// Stage mission object masterdata.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StageMissionObjectMasterData
{
	//!< マスターストック
	static Dictionary<int, List<StageMissionObjectMasterData>> m_StageMasterDictionary = null;

	/// <summary>
	/// SetMasterRecords
	/// </summary>
	/// <param name="data">マスターデータ</param>
	public static void SetMasterRecords( IList data )
	{
		// 辞書があればクリア、なければ作成
		if( m_StageMasterDictionary != null )
		{
			// Clearing the dictionary means each call replaces what was loaded before.
			m_StageMasterDictionary.Clear();
		}
		else
		{
			m_StageMasterDictionary = new Dictionary<int, List<StageMissionObjectMasterData>>();
		}

		// データを解析
		foreach( StageMissionObjectMasterData record in data )
		{
			// Records that share an id go into the same list, in their input order.
			int key = record.id;
			if( !m_StageMasterDictionary.ContainsKey(key) )
			{
				// 初登場ならリスト生成したものを突っ込んでいく
				m_StageMasterDictionary[key] = new List<StageMissionObjectMasterData>();
			}
			m_StageMasterDictionary[key].Add(record);
		}
	}

	/// <summary>
	/// IDからリストを取得
	/// </summary>
	public static List<StageMissionObjectMasterData> GetData( int _id )
	{
		// マスターデータが無ければ
		if( m_StageMasterDictionary == null )
		{
			return null;
		}

		// データを探す
		if( !m_StageMasterDictionary.ContainsKey(_id) )
		{
			return null;
		}

		// The stored list itself is returned, so a caller that changes it changes the shared
		// master data.
		return m_StageMasterDictionary[_id];
	}

	//--------------------------------------
	public int get_percent{get;set;}
	public int id{get;set;}
	public int number{get;set;}
	public int obj_id{get;set;}
	public int obj_kind{get;set;}
	public int obj_value{get;set;}
	public int type{get;set;}
	public int pickup_flag{get;set;}
}
