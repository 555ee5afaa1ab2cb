/// <summary>
/// Entity friend information ser.
/// </summary>
public class FriendInfoSer : OutputAll
{
	/// <summary>
	/// Public fields rather than properties. They default to empty strings, not null.
	/// </summary>
	public string		m_TwitterId				= string.Empty;		// ツイッター有効時のToken
	public string		m_FacebookId			= string.Empty;		// フェイスブック有効時のToken

	/// <summary>
	/// .
	/// </summary>
	public int user_id {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string crypted_user_id {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string name {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string login_date {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int chara_id_1{
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int chara_id_1_skill_level{
		get;
		set;
	}
	
	/// <summary>
	/// .
	/// </summary>
	/// <value>The is heart.</value>
	public int is_heart{	// 1だとハートOK/0だとハートNG
		// An int flag. Per the inline note, 1 allows a heart and 0 does not.
		get;
		set;
	}
	
	/// <summary>
	/// .
	/// </summary>
	public bool friend{		// trueでフレンドOK/falseでフレンドNG
		// Unlike is_heart, this one is a bool.
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int facebook {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int twitter {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string sns_image {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int pinbatch_id {
		get;
		set;
	}

	public string login_date_kind {
		get;
		set;
	}

	/// <summary>
	/// Uses AppDefine.FriendStatus instead of a raw int.
	/// </summary>
	public AppDefine.FriendStatus Status {
		get;
		set;
	}
}
