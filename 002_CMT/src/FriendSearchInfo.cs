using System.Collections.Generic;

/// <summary>
/// Entity friend
/// </summary>
public class FriendSearchInfo : OutputAll
{
	/// <summary>
	/// .
	/// </summary>
	public int count {
		// Stored as sent; it is not checked against friends.Count.
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public List<FriendInfoSer> friends {
		get;
		set;
	}
}
