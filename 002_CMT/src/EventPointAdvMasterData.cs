using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ポイントADVのマスター
/// </summary>
public class EventPointAdvMasterData
{
	private static List<EventPointAdvMasterData> m_PointAdvMasterData = null;

	public EventPointAdvMasterData()
	{}
	
	/// <summary>
	/// ID
	/// </summary>
	/// <value>The identifier.</value>
	public int id{get;set;}
	
	/// <summary>
	/// イベントIDと対応させる
	/// </summary>
	/// <value>The event identifier.</value>
	public int event_id{get;set;}

	/// <summary>
	/// 解放条件のイベントポイント
	/// </summary>
	/// <value>The event point.</value>
	public int event_point{get;set;}
	
	/// <summary>
	/// ポイント解放後、再生されるADVのID
	/// </summary>
	/// <value>The adv identifier.</value>
	public int adv_id{get;set;}
	
	public string SaveId()
	{
		// Key used for the watched flag, for example event 3, point 500, id 7 gives "3_500_7".
		return this.event_id + "_" + this.event_point + "_" + this.id;
	}

	public static void SetMasterRecords( IList data)
	{
		m_PointAdvMasterData = data.Cast<EventPointAdvMasterData>().ToList();
	}
	
	/// <summary>
	/// 指定イベントで定義されているPointADVリストを取得する
	/// </summary>
	/// <returns>The adv list.</returns>
	/// <param name="event_id">Event identifier.</param>
	public static List<EventPointAdvMasterData> GetAdvList(int event_id)
	{
		// Null means the data is not loaded yet; an event that has no scenes gives an empty list.
		if(m_PointAdvMasterData == null)
		{
			return null;
		}
		
		List<EventPointAdvMasterData> list = new List<EventPointAdvMasterData>();
		
		foreach (var data in m_PointAdvMasterData.Where(x => x.event_id == event_id))
		{
			list.Add(data);
		}

		return list;
	}

}
