/*
 * Holds stage mission records in a MasterDataTable and looks up their rewards. Each record is
 * stamped with a search key from StageMasterData.ConvertDictionaryKey, so Normal, Drop and Point
 * categories share one key. Lookups scan the whole list, match on that key and the stage id, and
 * then collect reward objects from StageMissionObjectMasterData by reward_id. SetMasterRecords
 * must run before DataList or DataMax is read, because m_Table is null until then.
 */
#pragma warning disable 0219
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
#pragma warning restore 0219

/// <summary>
/// Stage mission masterdata.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StageMissionMasterData
{
	static MasterDataTable m_Table;

	public static List<StageMissionMasterData> DataList
	{
		get
		{
			return (List<StageMissionMasterData>)m_Table.DataList;
		}
	}

	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}

	/// <summary>
	/// SetMasterRecords
	/// </summary>
	/// <param name="data">マスターデータ</param>
	public static void SetMasterRecords( IList data )
	{
		m_Table = new MasterDataTable(MasterDataType.StageMissionMasterData);

		// The records are copied into a typed list so that each struct can be changed and stored
		// back by index.
		List<StageMissionMasterData> data_list = data.Cast<StageMissionMasterData>().ToList();
		for (int i = 0, max = data_list.Count; i < max; ++i)
		{
			// The indexer returns a copy of the struct, so the changed copy must be written back
			// to data_list[i]. Without that, search_key would stay 0.
			StageMissionMasterData temp = data_list[i];
			// For example, a category that is not folded into Normal, say 5 with event 3, gives 5
			// * 10000 + 3 = 50003.
			temp.search_key = StageMasterData.ConvertDictionaryKey(temp.category, temp.event_id);
			data_list[i] = temp;
		}

		m_Table.SetMasterList(data_list);

	}

	/// <summary>
	/// 指定したステージIDが持っている報酬をすべて取得する
	/// </summary>
	/// <returns>The mission objects.</returns>
	/// <param name="category">Category.</param>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="stageId">Stage identifier.</param>
	public static List<StageMissionObjectMasterData> GetMissionObjects( int category, int eventId, int stageId )
	{
		List<StageMissionMasterData> list = DataList;
		if( list == null )
		{
			return null;
		}

		List<StageMissionObjectMasterData> result = new List<StageMissionObjectMasterData>();
		// The caller's pair is converted in the same way as the stored keys, so asking for Drop or
		// Point with any event id matches the records filed under the Normal key.
		int convert_id = StageMasterData.ConvertDictionaryKey(category, eventId);
		for( int i=0,cnt=list.Count; i<cnt; ++i )
		{
			if (list[i].search_key != convert_id)
			{
				continue;
			}

			if( list[i].stage_id == stageId )
			{
				// Objects returns null for an unknown reward_id, and AddRange throws on null.
				// A record whose reward_id has no objects is therefore skipped.
				var objects = StageMissionObjectMasterData.GetData( list[i].reward_id );
				if( objects != null )
				{
					result.AddRange( objects );
				}
			}
		}
		// The result is an empty list, not null, when no record matches.
		return result;
	}

	public static List<StageMissionObjectMasterData> GetMissionObjectsByStar( int category, int eventId, int stageId, int starNum )
	{
		List<StageMissionMasterData> list = DataList;
		if( list == null )
		{
			return null;
		}

		// The star count is offset by 10 to give the kind to match. For example, starNum 2 looks
		// for kind 12.
		int mission_kind		= starNum+10;
		List<StageMissionObjectMasterData> result = new List<StageMissionObjectMasterData>();
		int convert_id			= StageMasterData.ConvertDictionaryKey(category, eventId);
		for( int i=0,cnt=list.Count; i<cnt; ++i )
		{
			if (list[i].search_key != convert_id)
			{
				continue;
			}

			if( list[i].stage_id == stageId )
			{
				if( list[i].kind == mission_kind )
				{
					var objects = StageMissionObjectMasterData.GetData( list[i].reward_id );
					if( objects != null )
					{
						result.AddRange( objects );
					}
					// Only the first record with the matching kind adds rewards. Later duplicates
					// are ignored.
					break;
				}
			}
		}
		return result;
	}

	//--------------------------------------
	public int check_1{get;set;}
	public int check_2{get;set;}
	public int kind{get;set;}
	public int target_id{get; set;}
	public int category{ get; set; }					//!< イベントカテゴリ
	public int event_id{ get; set; }					//!< クエストグループID
	public int world_id{ get; set; }					//!< ワールドID
	public int area_id{ get; set; }						//!< エリアID
	public int stage_id{ get; set; }					//!< ステージID
	public int reward_id{ get; set; }

	/// <summary>
	/// This key is set only in SetMasterRecords and stays 0 on records built any other way.
	/// </summary>
	public int search_key { get; private set; }
}
