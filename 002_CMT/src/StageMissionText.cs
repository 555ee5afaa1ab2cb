/*
 * Keeps mission texts in a flat list and picks the text for a mission id. An entry for the exact
 * event wins, and the event 0 entry is the fallback.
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
/// Stage mission text.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StageMissionText
{

	public int event_id{ get; set; }
	public int mission_id{get;set;}
	public string mission_text{get;set;}


	//!< マスターストック
	static List<StageMissionText> m_StageMissionText = null;

	/// <summary>
	/// SetMasterRecords
	/// </summary>
	/// <param name="data">マスターデータ</param>
	public static void SetMasterRecords( IList data )
	{
		// Each call replaces the whole stock.
		m_StageMissionText = data.Cast<StageMissionText>().ToList();
	}

	public static string GetMisisonText( int eventId, int missionId )
	{
		if( m_StageMissionText == null )
		{
			return string.Empty;
		}

		// ミッションIDに一致するミッションを抽出
		List<StageMissionText> data_list = m_StageMissionText.FindAll(
				delegate (StageMissionText t) {
					return (t.mission_id == missionId);
				}
			);
		if( data_list == null || data_list.Count <= 0)
		{
			return string.Empty;
		}

		string normal_text = string.Empty;
		foreach( StageMissionText data in data_list )
		{
			// イベントIDが一致すればそれを返す。イベントIDが0、つまりデフォルトのが見つかったらそれを確保しておく
			if( data.event_id == eventId )
			{
				// An exact event match returns at once. For example, with eventId 7 and entries
				// for events 0 and 7, the event 7 text is returned.
				return data.mission_text;
			}
			else if( data.event_id == 0 )
			{
				// If several event 0 entries exist, the last one kept wins. With eventId 8 in the
				// example, the event 0 text is returned.
				normal_text = data.mission_text;
			}
		}
		return normal_text;
	}

}
