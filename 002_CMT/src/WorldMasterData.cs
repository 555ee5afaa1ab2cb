/*
 * Keeps one static table of world records, replaced wholesale by SetMasterRecords and searched by
 * world id; lookups yield an empty string or null before loading or when no id matches.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class WorldMasterData
{
	public WorldMasterData ()
	{
	}

	public int world_id { get; set;}
	public string world_name { get; set;}

	private static List<WorldMasterData> m_WorldMasterData = null;

	public static void SetMasterRecords(IList data){
		
		// Cast throws if any element is not a WorldMasterData.
		m_WorldMasterData = data.Cast<WorldMasterData>().ToList();
	
	}

	public static string GetWorldName(int world_id){

		if( m_WorldMasterData == null ){
			return string.Empty;
		}

		// Find takes the first match, so duplicate ids hide later records.
		WorldMasterData _b = m_WorldMasterData.Find( l => l.world_id == world_id);

		if( _b == null ){
			return string.Empty;
		}

		return _b.world_name;
	}

	//This function will be the one to just return the world we send to it. 
	public static WorldMasterData GetData(int worldId)
	{
		if( m_WorldMasterData == null ){
			return null;
		}

		WorldMasterData _b;
		_b = m_WorldMasterData.Find( l => l.world_id == worldId);

		if( _b == null ){
			return null;
		}

		return _b;
	}
}
