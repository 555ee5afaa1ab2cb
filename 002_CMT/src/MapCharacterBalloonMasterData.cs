/*
 * Holds balloon message records in a static master table and looks one up by id. GetMasterData
 * returns null when the table is unset or no id matches. On duplicate ids it returns the first
 * record.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapCharacterBalloonMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
	(
		MasterDataType.MapCharacterBalloonMasterData
	);
	
	public MapCharacterBalloonMasterData(){}
	
	public MapCharacterBalloonMasterData
	(
        int id,
        int balloonType,
        string message
	)
	{
        this.id = id;
        balloon_type = balloonType;
        this.message = message;
	}
	public static List<MapCharacterBalloonMasterData> DataList
	{
		get
		{
			return (List<MapCharacterBalloonMasterData>)m_Table.DataList;
		}
	}
	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}
	
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<MapCharacterBalloonMasterData>().ToList());
	}
    public static MapCharacterBalloonMasterData GetMasterData(int balloonId)
    {
        if (DataList == null)
        {
            return null;
        }
        // Find returns the first record whose Id equals balloonId, or null.
        return DataList.Find(t => t.Id == balloonId);
    }
    public int id
    {
        get;
        set;
    }
    public int Id { get { return id; } }
    public int balloon_type
    {
        get;
        set;
    }
    /// <summary>
    /// BalloonType is returned exactly as stored; nothing here interprets it.
    /// </summary>
    public int BalloonType { get { return balloon_type; } }
    public string message
    {
        get;
        set;
    }
    public string Message { get { return message; } }
}
