using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ConfigMasterData.
/// </summary>
public class ConfigMasterData
{
	/// <summary>
	/// The m_ table.
	/// master data table.
	/// </summary>
	private static MasterDataTable m_Table;

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfigMasterData"/> class.
	/// </summary>
	public ConfigMasterData(){}

	/// <summary>
	/// Gets the data list.
	/// </summary>
	/// <value>The data list.</value>
	public static List<ConfigMasterData> DataList
	{
		get
		{
			// Null until SetMasterRecords has been called, since the table is only created there.
			if (m_Table == null)
			{
				return null;
			}
			return m_Table.DataList as List<ConfigMasterData>;
		}
	}
	
	public static int DataMax
	{
		get { return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table = new MasterDataTable(MasterDataType.ConfigMasterData);
		m_Table.SetMasterList(data.Cast<ConfigMasterData>().ToList());
	}

	/// <summary>
	/// Matches on the enum member's name as text, so a renamed member stops matching. A name that
	/// is not found returns 0.
	/// </summary>
	public static int GetConfigValue(ConfigMasterData.ConfigDefine defineId)
	{
	    List<ConfigMasterData> tbl = DataList;
	    if(tbl != null)
	    {
	        for(int i=0, max = tbl.Count; i < max; i++)
	        {
	            if(defineId.ToString().Equals(tbl[i].name))
	            {
	                return tbl[i].value;
	            }
	        }
	    }
	    return 0;
	}
	//-----------------------------------------------------
	// API
	//-----------------------------------------------------

	public enum ConfigDefine
    {
        /// <summary>
        /// Set ConfigMasterData/name for ConfigDefine
        /// </summary>
        USER_HEART_RECOVERY_INTERVAL = 0,
        SKILL_RECOVERY_INTERVAL,
        CREDIT_MAX_PAY,
        COIN_MAX,
        STAGE_NORMAL_LAST_RELEASED,
        //MAP用
        MAP_OPEN_FLAG,
        MAP_TUTORIAL_SET_OBJECT_ID,
        MAP_TUTORIAL_SET_LOCATION_ID,
        MAP_TUTORIAL_SET_CHARA_ID,
    }

	public int id{get;set;}

	
	//-----
	
	public string name{get;set;}

	
	//-----
	
	public string comment{get;set;}		

        
    //-----
    
	public int value{get;set;}
}
