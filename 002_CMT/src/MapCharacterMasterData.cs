/*
 * Holds map character records in a static master table. The records can be looked up by id or
 * copied out as a new list. Action ids are stored as a comma-separated string and are parsed into
 * a cached integer list the first time ActionId is read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapCharacterMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
    (
		MasterDataType.MapCharacterMasterData
    );

    /// <summary>
    /// Stays null until ActionId is first read, and is not rebuilt if action_id changes later.
    /// </summary>
    private List< int > actionIdList = null;

	public MapCharacterMasterData() { }
	
	public MapCharacterMasterData
    (
        int worldId,
        string name,
		string actionId
    )
	{
		// The constructor's first argument is stored in id, which GetMasterData compares with
		// charaId.
		id = worldId;
		this.name = name;
        action_id = actionId;
	}
	public static List<MapCharacterMasterData> DataList
	{
		get
		{
			return (List<MapCharacterMasterData>)m_Table.DataList;
		}
	}
	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}

	public static void SetMasterRecords( IList data )
	{
		m_Table.SetMasterList( data.Cast< MapCharacterMasterData >().ToList() );
	}
    public static List<MapCharacterMasterData> GetMasterCopy()
    {
        if (DataList == null)
        {
            return null;
        }
        // FindAll with an always-true predicate returns a new list holding the same record
        // objects. Adding or removing entries leaves the table untouched, but changes to a record
        // are shared.
        return DataList.FindAll(t => true);
    }
    public static MapCharacterMasterData GetMasterData(int charaId)
    {
        if (DataList == null)
        {
            return null;
        }
        // Returns the first record with a matching Id, or null.
        return DataList.Find(t => t.Id == charaId);
    }
    public int id
	{
		get;
		set;
	}
    public int Id { get { return id; } }
	public string name
	{
		get;
		set;
	}
	public string Name { get { return name; } }
    public string action_id
    {
        get;
        set;
    }
    public List<int> ActionId
    {
        get
        {
            if (actionIdList == null)
            {
                // パース結果をキャッシュ
                actionIdList = new List< int >();

                // Non-numeric tokens are skipped. For example, "1,2,,4" gives [1, 2, 4].
                string[] s = action_id.Split(',');
                for (int i = 0; i < s.Length; i++)
                {
                    int ret = 0;
                    if (int.TryParse(s[i], out ret))
                    {
                        actionIdList.Add(ret);
                    }
                }
            }
            return actionIdList;
        }
    }
}
