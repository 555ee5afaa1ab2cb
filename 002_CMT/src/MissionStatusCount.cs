/// <summary>
/// Entity mission.
/// </summary>
public class MissionStatusCount : OutputAll
{
	/// <summary>
	/// New count.
	/// </summary>
	public int		new_count { get; set; }
	
	/// <summary>
	/// Clear count.
	/// </summary>
	public int		clear_count { get; set; }
}
