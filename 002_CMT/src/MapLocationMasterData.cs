/*
 * Holds map location records in a static master table and supports lookups by location id, by map
 * id and by type. A location can carry several types, stored as a comma-separated string and
 * parsed into a cached integer list by Type. The type lookups match any location whose list
 * contains the requested value, either returning the first such location or all of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapLocationMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
	(
		MasterDataType.MapLocationMasterData
	);

    /// <summary>
    /// Stays null until Type is first read, and is not rebuilt if type changes later.
    /// </summary>
    private List<int> typeList = null;

	public MapLocationMasterData() { }
	
	public MapLocationMasterData
	(
		int worldId,
		int locationId,
		string name,
        string type,
        int routeId,
        int sortId
	)
	{
		// The constructor's first argument is stored in map_id, which GetMasterDataByMapId filters
		// on.
		map_id = worldId;
		location_id = locationId;
		this.name = name;
        this.type = type;
		route_id = routeId;
        sort_id = sortId;
	}
	public static List<MapLocationMasterData> DataList
	{
		get
		{
			return (List<MapLocationMasterData>)m_Table.DataList;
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
		m_Table.SetMasterList( data.Cast< MapLocationMasterData >().ToList() );
	}
    public static MapLocationMasterData GetMasterData(int locationId)
    {
        if (DataList == null)
        {
            return null;
        }
        // Returns the first location with this id, or null.
        return DataList.Find(t => t.LocationId == locationId);
    }
    public static MapLocationMasterData GetMasterDataByType(int type)
    {
        if (DataList == null)
        {
            return null;
        }
        // A location matches when its parsed type list contains the value. For example, a type of
        // "1,3" matches a request for 3. The call returns null when nothing matches.
        return DataList.Find(t => {
            if (t.Type == null)
            {
                return false;
            }
            if (t.Type.FindIndex(n => { return n == type; }) < 0)
            {
                return false;
            }
            return true;
        });
    }
    public static List<MapLocationMasterData> GetMasterDataAllByType(int type)
    {
        if (DataList == null)
        {
            return null;
        }
        // Same test as GetMasterDataByType, but it returns every match. The list is empty when
        // nothing matches, and the result is null only when the table is unset.
        return DataList.FindAll(t => {
            if (t.Type == null)
            {
                return false;
            }
            if (t.Type.FindIndex(n => { return n == type; }) < 0)
            {
                return false;
            }
            return true;
        });
    }
    public static List<MapLocationMasterData> GetMasterDataByMapId(int mapId)
    {
        if (MapLocationMasterData.DataList == null)
        {
            return null;
        }
        // Returns a new list that may be empty; the result is null only when the table is unset.
        return MapLocationMasterData.DataList.FindAll(t => t.MapId == mapId);
    }
    public int map_id
	{
		get;
		set;
	}
    public int MapId { get { return map_id; } }
	public int location_id
	{
		get;
		set;
	}
    public int LocationId { get { return location_id; } }
	public string name
	{
		get;
		set;
	}
	public string Name { get { return name; } }
    public string type
    {
        get;
        set;
    }
    public List<int> Type
    {
        get
        {
            if (typeList == null)
            {
                // パース結果をキャッシュ
                typeList = new List<int>();

                // Tokens that fail int.TryParse are dropped. For example, "2,a,5" gives [2, 5].
                string[] s = type.Split(',');
                for (int i = 0; i < s.Length; i++)
                {
                    int ret = 0;
                    if (int.TryParse(s[i], out ret))
                    {
                        typeList.Add(ret);
                    }
                }
            }

            return typeList;
        }
    }
    public int route_id
	{
		get;
		set;
	}
    public int RouteId { get { return route_id; } }
    public int sort_id
    {
        get;
        set;
    }
    public int SortId { get { return sort_id; } }
}
