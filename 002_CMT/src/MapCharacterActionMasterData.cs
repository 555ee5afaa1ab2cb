/*
 * Holds character action records in a static master table and finds one by its action id and
 * character id together. The balloon ids are stored as a comma-separated string in balloon_id.
 * BalloonId parses that string into integers on the first read and returns the cached list on
 * later reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapCharacterActionMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
    (
		MasterDataType.MapCharacterActionMasterData
    );
    
    /// <summary>
    /// Stays null until BalloonId is first read. After that it is not rebuilt, even if balloon_id
    /// is reassigned.
    /// </summary>
    private List< int > balloonIdList = null;
    
	public MapCharacterActionMasterData(){}
	
	public MapCharacterActionMasterData
	(
        int charaId,
        int actionId,
        string name,
        string balloonId
	)
	{
        chara_id = charaId;
        action_id = actionId;
        this.name = name;
        balloon_id = balloonId;
	}
	public static List<MapCharacterActionMasterData> DataList
	{
		get
		{
			return (List<MapCharacterActionMasterData>)m_Table.DataList;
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
		m_Table.SetMasterList(data.Cast<MapCharacterActionMasterData>().ToList());
	}
    public static MapCharacterActionMasterData GetMasterData(int actoinId, int charaId)
    {
        // Returns null when the table has not been set.
        if (DataList == null)
        {
            return null;
        }
        // Both ids must match. Find returns the first such record, or null when there is none.
        return DataList.Find(t => t.ActionId == actoinId && t.CharaId == charaId);
    }
    public int chara_id
	{
		get;
		set;
	}
    public int CharaId { get { return chara_id; } }
	public int action_id
	{
		get;
		set;
	}
    public int ActionId { get { return action_id; } }
	public string name
	{
		get;
		set;
	}
    public string Name { get { return name; } }
	public string balloon_id
	{
		get;
		set;
	}
    public List<int> BalloonId
    {
        get
        {
            if (balloonIdList == null)
            {
                // パース結果をキャッシュ
                balloonIdList = new List<int>();

                // Tokens that int.TryParse rejects are dropped, and whitespace around a number is
                // accepted. For example, "3, x,5" gives [3, 5], and an empty string gives an empty
                // list.
                string[] s = balloon_id.Split(',');
                for (int i = 0; i < s.Length; i++)
                {
                    int ret = 0;
                    if (int.TryParse(s[i], out ret))
                    {
                        balloonIdList.Add(ret);
                    }
                }
            }

            return balloonIdList;
        }
    }
}
