/*
 * Parses location object records whose appear_rate JSON maps point id to character id to action id
 * to an integer weight. The parse runs lazily into PointAppearRate lists. For each character, the
 * action weights are summed into character_spawn_rate, and that sum divided by the point's total
 * across characters gives normalized_rate. route_add_action JSON maps route id to action id to
 * weight and becomes RouteAction lists. The records also provide lookups by id and type, a series
 * test, and a composite sort key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One action id with its integer weight.
/// </summary>
public class ActionRate
{
    public ActionRate()
    {
    }

    public int action_id { get; set; }
    public int rate { get; set; }
}

public class AppearRate
{
    public AppearRate()
    {
        chara_id = 0;
        action_rate = new List<ActionRate>();
        character_spawn_rate = 0;
        normalized_rate = 0.0f;
    }

    public int chara_id { get; set; }
    public List<ActionRate> action_rate { get; set; }
    public int character_spawn_rate { get; set; }
    public float normalized_rate { get; set; }

    /// <summary>
    /// Recomputes character_spawn_rate from scratch as the sum of the action weights. For example,
    /// weights 10 and 20 give 30.
    /// </summary>
    public void CalcCaracterSpawnRate()
    {
        character_spawn_rate = 0;

        foreach (ActionRate e in action_rate)
        {
            character_spawn_rate += e.rate;
        }
    }

    /// <summary>
    /// Builds a rate for charaId with actions 1, 2 and 3, each weighted 10. character_spawn_rate
    /// stays 0 until CalcCaracterSpawnRate is called.
    /// </summary>
    public static AppearRate GetRouteAppearRate(int charaId)
    {
        AppearRate rate = new AppearRate();
        rate.chara_id = charaId;

        const int maxAction = 3;
        for (int j = 1; j <= maxAction; j++)
        {
            ActionRate actionRate = new ActionRate();
            actionRate.action_id = j;
            actionRate.rate = 10;
            rate.action_rate.Add(actionRate);
        }

        return rate;
    }
}

public class PointAppearRate
{
    /// <summary>
    /// Set by CreateAppearRateFromJson to the id of the owning MapLocationObjectMasterData.
    /// </summary>
    public int object_id;

    public PointAppearRate()
    {
        object_id = 0;
        point_id = 0;
        appear_rate = new List<AppearRate>();
    }

    public int point_id { get; set; }
    public List<AppearRate> appear_rate { get; set; }
}

public class RouteAction
{
    public RouteAction()
    {
        route_id = 0;
        action_rate = new List<ActionRate>();
    }

    public int route_id { get; set; }
    public List<ActionRate> action_rate { get; set; }
}

public class MapLocationObjectMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
	(
		MasterDataType.MapLocationObjectMasterData
	);

    /// <summary>
    /// IsRemoveSeries compares a record's series id against this value.
    /// </summary>
    public const int REMOVE_SERIASE_ID = 1;

    /// <summary>
    /// Both caches stay null until their list properties are first read. They are then built once
    /// from the JSON strings and kept.
    /// </summary>
    private List<PointAppearRate> pointAppearRateList = null;
    private List<RouteAction> routeAddActionList = null;

    public MapLocationObjectMasterData() { }
	
	public MapLocationObjectMasterData
	(
		int id,
		int seriesId,
		int type,
        int typeId,
        int colorId,
		string name,
		int limit,
        string appearRate,
        string typeName,
        string description
	)
	{
		this.id = id;
		series_id = seriesId;
		this.type = type;
        type_id = typeId;
        color_id = colorId;
		this.name = name;
		this.limit = limit;
        appear_rate = appearRate;
        type_name = typeName;
        this.description = description;
	}
	public static List<MapLocationObjectMasterData> DataList
	{
		get
		{
			return (List<MapLocationObjectMasterData>)m_Table.DataList;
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
		m_Table.SetMasterList( data.Cast< MapLocationObjectMasterData >().ToList() );
	}
    public static MapLocationObjectMasterData GetMasterData(int objectId)
    {
        if (DataList == null)
        {
            return null;
        }
        return DataList.Find(t => t.Id == objectId);
    }
    /// <summary>
    /// Returns an empty list rather than null when the table is unset, unlike GetMasterData.
    /// </summary>
    public static List<MapLocationObjectMasterData> GetMasterDataByType(int type)
    {
        if (DataList == null)
        {
            return new List< MapLocationObjectMasterData >();
        }
        return DataList.FindAll(t => t.Type == type);
    }
    public static List<MapLocationObjectMasterData> GetMasterDataByType(List<int> typeList)
    {
        List<MapLocationObjectMasterData> data = new List<MapLocationObjectMasterData>();
        if (DataList == null || typeList == null)
        {
            return data;
        }
        foreach (var type in typeList)
        {
            // Results are concatenated in typeList order. A type listed twice adds its records
            // twice; for example, [2, 2] returns each type-2 record two times.
            data.AddRange(DataList.FindAll(t => t.Type == type));
        }
        return data;
    }
    public static bool IsRemoveSeries(int objectId)
    {
        if (DataList == null)
        {
            return false;
        }
        // Returns false when the table is unset or the id is unknown.
        var dataObject = DataList.Find(t => t.Id == objectId);
        if (dataObject == null)
        {
            return false;
        }
        return dataObject.SeriesId == REMOVE_SERIASE_ID;
    }
    public int id
	{
		get;
		set;
	}
    public int Id { get { return id; } }
	public int series_id
	{
		get;
		set;
	}
    public int SeriesId { get { return series_id; } }
	public int type
	{
		get;
		set;
	}
    public int Type { get { return type; } }
    public int type_id
    {
        get;
        set;
    }
    public int TypeId { get { return type_id; } }
    public int color_id
    {
        get;
        set;
    }
    public int ColorId { get { return color_id; } }
	public string name
	{
		get;
		set;
	}
	public string Name { get { return name; } }
	public int limit
	{
		get;
		set;
	}
    public int Limit { get { return limit; } }
	public string appear_rate
	{
		get;
		set;
	}
    public string AppearRateStr { get { return appear_rate; } }
    public List<PointAppearRate> PointAppearRateList
    {
        get
        {
            if (pointAppearRateList == null)
            {
                // The JSON is parsed on the first read only, and later reads return the same list
                // objects.
                pointAppearRateList = CreateAppearRateFromJson();
            }
            return pointAppearRateList;
        }
    }
    public string route_add_action
    {
        get;
        set;
    }
    public string RouteAddActionStr { get { return route_add_action; } }
    public List<RouteAction> RouteAddActionList
    {
        get
        {
            if (routeAddActionList == null)
            {
                routeAddActionList = CreateRouteAppearRateListFromJson();
            }
            return routeAddActionList;
        }
    }
    public string type_name
    {
        get;
        set;
    }
    public string TypeName { get { return type_name; } }
    public string description
    {
        get;
        set;
    }
    public string Description { get { return description; } }
    /// <summary>
    /// Packs four fields into one integer with two decimal digits per lower field. For example,
    /// series 1, type 2, type id 3 and color 4 give ((1*100+2)*100+3)*100+4 = 1020304. The order
    /// holds only while type, type id and color stay within 0 to 99.
    /// </summary>
    public int SortId
    {
        get
        {
            var rarity = SeriesId;
            rarity *= 100;
            rarity += Type;
            rarity *= 100;
            rarity += TypeId;
            rarity *= 100;
            rarity += ColorId;
            return rarity;
        }
    }
    public bool IsExistAppearRate
    {
        get
        {
            if (PointAppearRateList == null)
            {
                return false;
            }
            // True when any point lists a character with a positive id. A character key that is
            // not an integer leaves chara_id at 0, so that entry does not count.
            return PointAppearRateList.FindIndex(t => t.appear_rate.FindIndex(u => u.chara_id > 0) >= 0) >= 0;
        }
    }

    private List<PointAppearRate> CreateAppearRateFromJson()
    {
        List<PointAppearRate> list = new List<PointAppearRate>();
        if (string.IsNullOrEmpty(AppearRateStr))
        {
            return list;
        }

        // Entries whose value is not a JSON object are skipped. A key that is not an integer still
        // adds an entry, with its id left at 0. For example, {"1":{"5":{"2":30,"3":10}}} gives
        // point 1 with character 5, whose actions 2 and 3 are weighted 30 and 10.
        var pointDic = MiniJSON.Json.Deserialize<Dictionary<string, object>>(AppearRateStr);
        foreach(KeyValuePair<string, object> pair in pointDic)
        {
            var charaDic = pair.Value as Dictionary<string, object>;
            if (charaDic == null)
            {
                continue;
            }

            var pointAppearRate = new PointAppearRate();
            int point_id = 0;
            if (int.TryParse(pair.Key, out point_id))
            {
                pointAppearRate.point_id = point_id;
            }
            list.Add(pointAppearRate);

            foreach (KeyValuePair<string, object> pair2 in charaDic)
            {
                var actionDic = pair2.Value as Dictionary<string, object>;
                if (actionDic == null)
                {
                    continue;
                }

                var appearRate = new AppearRate();
                int chara_id = 0;
                if (int.TryParse(pair2.Key, out chara_id))
                {
                    appearRate.chara_id = chara_id;
                }
                pointAppearRate.appear_rate.Add(appearRate);

                foreach (KeyValuePair<string, object> pair3 in actionDic)
                {
                    var actionRate = new ActionRate();
                    int action_id = 0;
                    if (int.TryParse(pair3.Key, out action_id))
                    {
                        actionRate.action_id = action_id;
                    }
                    // Only Int64 values are read as weights. Any other value, such as a fractional
                    // number or a string, leaves the weight at 0.
                    if ( pair3.Value is System.Int64 )
                    {
                        actionRate.rate = (int)((System.Int64)pair3.Value);
                    }
                    appearRate.action_rate.Add(actionRate);
                }
            }
        }

        // Stamps each point with this record's id, so a point can be traced back to its object.
        foreach (PointAppearRate e in list)
        {
            e.object_id = id;
        }
        // Every character's sum must be computed before the point total is formed. For example,
        // characters with sums 40 and 60 get normalized rates 0.4 and 0.6.
        foreach (PointAppearRate e in list)
        {
            foreach (var e2 in e.appear_rate)
            {
                e2.CalcCaracterSpawnRate();
            }

            int sum = 0;
            foreach (var e2 in e.appear_rate)
            {
                sum += e2.character_spawn_rate;
            }

            foreach (var e2 in e.appear_rate)
            {
                e2.normalized_rate = (float)e2.character_spawn_rate / (float)sum;
            }
        }
        return list;
    }

    private List<RouteAction> CreateRouteAppearRateListFromJson()
    {
        List<RouteAction> list = new List<RouteAction>();
        if (string.IsNullOrEmpty(RouteAddActionStr))
        {
            return list;
        }

        // Same nesting with one level fewer. For example, {"2":{"4":15}} gives route 2 with action
        // 4 weighted 15. Non-object route values are skipped, and non-Int64 weights stay 0.
        var pointDic = MiniJSON.Json.Deserialize<Dictionary<string, object>>(RouteAddActionStr);
        foreach (KeyValuePair<string, object> pair in pointDic)
        {
            var charaDic = pair.Value as Dictionary<string, object>;
            if (charaDic == null)
            {
                continue;
            }

            var routeAction = new RouteAction();
            int route_id = 0;
            if (int.TryParse(pair.Key, out route_id))
            {
                routeAction.route_id = route_id;
            }
            list.Add(routeAction);

            foreach (KeyValuePair<string, object> pair2 in charaDic)
            {
                var actionRate = new ActionRate();
                int action_id = 0;
                if (int.TryParse(pair2.Key, out action_id))
                {
                    actionRate.action_id = action_id;
                }
                if (pair2.Value is System.Int64)
                {
                    actionRate.rate = (int)((System.Int64)pair2.Value);
                }
                routeAction.action_rate.Add(actionRate);
            }
        }

        return list;
    }
}
