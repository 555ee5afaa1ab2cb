/*
 * Keeps a static copy of the last custom map object list and compares later lists against it to
 * find objects whose new flag has just turned on. SetCustomMapObj must run before
 * MapNewUpdateIdList, because the comparison searches the stored list.
 */
using System.Collections.Generic;

/// <summary>
/// Entity custom map object.
/// </summary>
public class CustomMapObject
{
	public int obj_id {
		get;
		set;
	}

	public int obj_value {
		get;
		set;
	}

	public int map_object_type {
		get;
		set;
	}

	public bool is_new {
		get;
		set;
	}

	private static List<CustomMapObject> m_ResponsData		= null;
	private static int					 m_ResponsObjMax	= 0;

	public static List<CustomMapObject> ResponsObjList{
		get{ return m_ResponsData; }
	}

	public static int ResponsObjMax{
		get{ return m_ResponsObjMax; }
	}

	/// <summary>
	/// Each entry is copied into a fresh object, so later changes to the input list do not reach
	/// the stored copy; a null input leaves an empty list and a max of zero.
	/// </summary>
	public static void SetCustomMapObj(List<CustomMapObject> customMapObj){
		m_ResponsData	= new List<CustomMapObject>();
		m_ResponsObjMax	= 0;
		if(customMapObj != null){
			for( int i = 0; i < customMapObj.Count; ++i ){
				CustomMapObject obj = new CustomMapObject();
				obj.obj_id            = customMapObj[i].obj_id;
				obj.obj_value         = customMapObj[i].obj_value;
				obj.map_object_type   = customMapObj[i].map_object_type;
				obj.is_new            = customMapObj[i].is_new;
				m_ResponsData.Add( obj );
			}
			m_ResponsObjMax		= customMapObj.Count;
		}
	}

	public static List<int> MapNewUpdateIdList(List<CustomMapObject> apidata){
		if(apidata == null){
			return	null;
		}

		List<int>		listNew		= new List<int>();

		for(int i = 0; i < apidata.Count; i++){
			// Matches an entry with the same obj_id but a differing is_new; e.g. stored id 5
			// new=true against incoming id 5 new=false yields 5.
			CustomMapObject		obj		= m_ResponsData.Find(t => apidata[i].obj_id == t.obj_id && apidata[i].is_new != t.is_new);
			if(obj == null) continue;
			if(obj.is_new == false) continue;
			listNew.Add(obj.obj_id);
		}
		// Null rather than an empty list signals that nothing changed.
		if(listNew.Count <= 0)	return null;
		return	listNew;
	}
}
