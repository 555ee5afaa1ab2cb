/// <summary>
/// Entity mission reward.
/// </summary>
public class MissionReward : OutputAll
{
	/// <summary>
	/// .
	/// </summary>
	public Mission mission{ get; set; }

	/// <summary>
	/// .
	/// </summary>
	public Present present{ get; set; }
	
	//========================================
	/// <summary>
	/// .
	/// </summary>
	public class Mission
	{
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		public int		id { get; set; }

		/// <summary>
		/// Gets or sets the game identifier.
		/// </summary>
		public int		game_id { get; set; }

		/// <summary>
		/// Gets or sets the category.
		/// </summary>
		public int		category { get; set; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public string	text { get; set; }

		/// <summary>
		/// Gets or sets the control identifier.
		/// </summary>
		public int		control_id { get; set; }

		/// <summary>
		/// Gets or sets the check_1.
		/// </summary>
		public int		check_1 { get; set; }

		/// <summary>
		/// Gets or sets the check_2.
		/// </summary>
		public int		check_2 { get; set; }

		/// <summary>
		/// Gets or sets the check_3.
		/// </summary>
		public int		check_3 { get; set; }

		/// <summary>
		/// Gets or sets the check_4.
		/// </summary>
		public int		check_4 { get; set; }
		
		/// <summary>
		/// Gets or sets the target identifier.
		/// </summary>
		public int		target_id { get; set; }

		/// <summary>
		/// Gets or sets from date.
		/// </summary>
		public string	from_date { get; set; }

		/// <summary>
		/// Gets or sets to date.
		/// </summary>
		public string	to_date { get; set; }

		/// <summary>
		/// Gets or sets the kind of the object.
		/// </summary>
		public int		obj_kind { get; set; }

		/// <summary>
		/// Gets or sets the object identifier.
		/// </summary>
		public int		obj_id { get; set; }

		/// <summary>
		/// Gets or sets the object value.
		/// </summary>
		public int		obj_value { get; set; }

		/// <summary>
		/// Gets or sets the clear identifier.
		/// </summary>
		public int		clear_id { get; set; }
	};
	
	//========================================
	/// <summary>
	/// .
	/// </summary>
	public class Obj
	{
		/// <summary>
		/// Gets or sets the kind of the object.
		/// </summary>
		public int obj_kind { get; set; }

		/// <summary>
		/// Gets or sets the object identifier.
		/// </summary>
		public int obj_id { get; set; }

		/// <summary>
		/// Gets or sets the object value.
		/// </summary>
		public int obj_value { get; set; }
	};
	
	//========================================
	/// <summary>
	/// .
	/// </summary>
	public class Present
	{
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		public int id { get; set; }

		/// <summary>
		/// Gets or sets the kind.
		/// </summary>
		public int kind { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		public int type { get; set; }

		/// <summary>
		/// Gets or sets the expired flag.
		/// </summary>
		public int expired_flag { get; set; }

		/// <summary>
		/// Gets or sets from user identifier.
		/// </summary>
		public int from_user_id { get; set; }

		/// <summary>
		/// Gets or sets the user identifier.
		/// </summary>
		public int user_id { get; set; }

		/// <summary>
		/// Gets or sets the status.
		/// </summary>
		public int status { get; set; }
		
		/// <summary>
		/// .
		/// </summary>
		public Obj obj{ get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public string title { get; set; }

		/// <summary>
		/// Gets or sets the comment.
		/// </summary>
		public string comment { get; set; }

		/// <summary>
		/// Gets or sets from date.
		/// </summary>
		public string from_date { get; set; }

		/// <summary>
		/// Gets or sets to date.
		/// </summary>
		public string to_date { get; set; }

		/// <summary>
		/// Gets or sets the insert date.
		/// </summary>
		public string insert_date { get; set; }

		/// <summary>
		/// Gets or sets the update date.
		/// </summary>
		public string update_date { get; set; }
	};
}
