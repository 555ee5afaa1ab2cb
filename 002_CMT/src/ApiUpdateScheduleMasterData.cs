using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ApiUpdateScheduleMasterData.
/// </summary>
public class ApiUpdateScheduleMasterData
{
	/// <summary>
	/// The m_ table.
	/// master data table.
	/// </summary>
	private static MasterDataTable m_Table = new MasterDataTable( MasterDataType.ApiUpdateScheduleMasterData );

	/// <summary>
	/// The API update date.
	/// </summary>
	public DateTime api_update_date_dt;

	private bool updated = false;

	/// <summary>
	/// Initializes a new instance of the <see cref="ApiUpdateScheduleMasterData"/> class.
	/// </summary>
	public ApiUpdateScheduleMasterData() {}

	public ApiUpdateScheduleMasterData(int worldId, string apiName, string apiUpdateDate)
	{
		id = worldId;
		api_name = apiName;
		api_update_date = apiUpdateDate;
	}
	
	/// <summary>
	/// Gets the data list.
	/// </summary>
	/// <value>The data list.</value>
	public static List<ApiUpdateScheduleMasterData> DataList
	{
		get { return m_Table.DataList as List<ApiUpdateScheduleMasterData>; }
	}
	
	/// <summary>
	/// Gets the length of the data.
	/// </summary>
	/// <value>The length of the data.</value>
	public static int DataMax
	{
		get { return m_Table.DataMax; }
	}
	
	/// <summary>
	/// Sets the master records.
	/// </summary>
	public static void SetMasterRecords(IList data)
	{
		// Every record has to be parsed by Init right after loading, because IsPassedUpdateTime
		// reads api_update_date_dt and not the string.
		m_Table.SetMasterList(data.Cast<ApiUpdateScheduleMasterData>().ToList());
		
		foreach(ApiUpdateScheduleMasterData apiData in DataList){
			apiData.Init ();
		}
	}
	
	/// <summary>
	/// Gets the master data.
	/// </summary>
	/// <returns>The master data.</returns>
	/// <param name="id">Item identifier.</param>
	public static ApiUpdateScheduleMasterData GetMasterData(int id)
	{
		List<ApiUpdateScheduleMasterData> tbl = DataList;
		if(tbl != null && id > 0)
		{
			for(int i = 0, max = tbl.Count; i < max; ++i){
				if(tbl[i].id == id)
					return tbl[i];
			}
		}
		
		// When nothing matches, a placeholder with id 0 is returned in place of null.
		return new ApiUpdateScheduleMasterData{ id = 0 };
	}

	public static List<ApiUpdateScheduleMasterData> GetUpdateScheduleByApi(AppDefine.ApiDefine api)
	{
		string apiName = api.ToString ();
		return DataList.FindAll (t => string.Equals (t.ApiName, apiName));
	}

	/// <summary>
	/// True when any schedule row for this API has reached its time and has not been marked
	/// updated.
	/// </summary>
	public static bool IsNeedUpdateApi(AppDefine.ApiDefine api)
	{
		List<ApiUpdateScheduleMasterData> values = GetUpdateScheduleByApi (api);
		if (values == null || values.Count <= 0)
			return false;

		ApiUpdateScheduleMasterData need = values.Find (t => t.IsNeedUpdate());

		return need != null;
	}

	/// <summary>
	/// Changes the flag only on rows whose time has already passed; rows still in the future stay
	/// pending.
	/// </summary>
	public static void SetUpdateStateUntilCurrentTime(AppDefine.ApiDefine api, bool state)
	{
		List<ApiUpdateScheduleMasterData> values = GetUpdateScheduleByApi (api);
		if (values == null || values.Count <= 0)
			return;

		// FindAll never returns null, so an empty result just skips the loop.
		List<ApiUpdateScheduleMasterData> passed = values.FindAll (t=>t.IsPassedUpdateTime());
		if (passed != null)
		{
			foreach(var p in passed)
			{
				p.SetUpdateState(state);
			}
		}
	}

	//-----------------------------------------------------
	// API
	//-----------------------------------------------------

	public int id{get;set;}
	public int Id
	{
		get { return id; }
	}
	
	//-----
	
	public string api_name{get;set;}
	public string ApiName
	{
		get { return api_name; }
	}
	
	//-----
	
	public string api_update_date{get;set;}
	public string ApiUpdateDate
	{
		get { return api_update_date; }
	}

	public void Init()
	{
		api_update_date_dt = DateUtils.GetDateTimeFromString (api_update_date);
	}

	public bool IsPassedUpdateTime()
	{
		var time = AppServerTimer.Instance.GetServerDate ();
		// Compared with server time, not device time, so a wrong device clock cannot bring an
		// update forward or hold it back.
		return time >= this.api_update_date_dt;
	}
	
	public bool IsNeedUpdate()
	{
		// A row that was marked updated reports false until SetUpdateState(false) clears the flag.
		if(updated)
		{
			return false;
		}
		return IsPassedUpdateTime();
	}
	
	public void SetUpdateState(bool updated)
	{
		this.updated = updated;
	}
	
}
