/*
 * Stores and looks up event stage records in a dictionary that is kept as shared API data, keyed
 * by one integer built from the event and stage ids. UpdateInfo reads that dictionary, inserts or
 * replaces the record, and writes it back; GetInfo only reads it.
 */
using System.Collections.Generic;

/// <summary>
/// イベントステージ情報
/// </summary>
public class EventStageInfo
{
	/// <summary>
	/// イベントＩＤとステージＩＤのキー情報を生成
	/// </summary>
	/// <returns>キー情報</returns>
	public static int ConvertDictKey( int eventId, int stageId )
	{
		// Example: event 12, stage 34 gives 12034. The key stays distinct only while stageId is
		// within 0 to 999; event 1 stage 1000 and event 2 stage 0 both give 2000.
		return eventId * 1000 + stageId;
	}

	/// <summary>
	/// キー情報でデータ更新
	/// </summary>
	/// <param name="info">データ書き込み先</param>
	public static void UpdateInfo( EventStageInfo info )
	{
		if( info == null )
		{
			return ;
		}

		Dictionary<int, EventStageInfo>		userInfo	= (Dictionary<int, EventStageInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData( ApiDataType.event_stage_info_list );
		int									key			= ConvertDictKey( info.event_id, info.stage_id );

		// キーが存在しないなら追加して、あれば更新する
		if( userInfo == null )
		{
			// With no dictionary stored yet, a new one is started here and stored by the
			// UpdateApiData call below.
			userInfo	= new Dictionary<int, EventStageInfo>();
		}
		if( userInfo.ContainsKey( key ) )
		{
			// An existing key is overwritten, so the latest record for a stage wins.
			userInfo[key]		= info;
		}
		else
		{
			userInfo.Add( key, info );
		}
		// Writing back is needed for a newly created dictionary; for an existing one it stores the
		// same instance again.
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData( ApiDataType.event_stage_info_list, userInfo );
	}

	/// <summary>
	/// キー情報でデータ取得
	/// </summary>
	/// <returns>データ</returns>
	/// <param name="eventId">イベントＩＤ</param>
	/// <param name="stageId">ステージＩＤ</param>
	public static EventStageInfo GetInfo( int eventId, int stageId )
	{
		Dictionary<int, EventStageInfo>		userInfo	= (Dictionary<int, EventStageInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData( ApiDataType.event_stage_info_list );
		if( userInfo == null )
		{
			// Null is returned both when nothing has been stored yet and when the key is absent.
			return	null;
		}

		int				key		= ConvertDictKey( eventId, stageId );
		if( userInfo.ContainsKey( key ) )
		{
			return	userInfo[key] as EventStageInfo;
		}
		return	null;
	}

	/// <summary>
	/// .
	/// </summary>
	public int category {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public int event_id {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public int world_id {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public int area_id {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public int stage_id {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public int base_point {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public float star_1_bonus {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public float star_2_bonus {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public float star_3_bonus {
		get;
		set;
	}
}
