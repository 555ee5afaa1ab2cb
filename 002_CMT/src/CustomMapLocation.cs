/// <summary>
/// Entity custom map location.
/// </summary>
public class CustomMapLocation
{
	/// <summary>
	/// Plain data row; map_id, location_id and obj_id are kept exactly as received.
	/// </summary>
	public int map_id {
		get;
		set;
	}

	public int location_id {
		get;
		set;
	}

	public int obj_id {
		get;
		set;
	}
}
