/// <summary>
/// パーティカードの情報構造体
/// </summary>
public struct PartyCardData {

	/// <summary>
	/// Only PARTY_MEMBER_MAX sets the party size; it matches SELF_PARTY_MEMBER_MAX plus
	/// FRIEND_PARTY_MEMBER_MAX (4 + 1) but is its own literal, so changing either of those does not
	/// update it.
	/// </summary>
	public const int SELF_PARTY_MEMBER_MAX   = 4;                 // 自分が使える最大数
	public const int FRIEND_PARTY_MEMBER_MAX = 1;                 // フレンドが使える最大数
	public const int PARTY_MEMBER_MAX        = 5;                 // パーティーが使える最大数
	

	/// <summary>
	/// 生成
	/// </summary>
	public static PartyCardData Create( int cardId ) {
		PartyCardData cardData = new PartyCardData();

		// A card id of zero or less skips the lookup and returns the placeholder that Reset
		// builds.
		if( 0 >= cardId ) {
			cardData.Reset();
			return cardData;
		}

		// スキル強化後を反映させたカード情報取得
		var userCardData = UserCardData.GetUserCardData( cardId );

		cardData.SetSelf( userCardData );

		return cardData;
	}

	/// <summary>
	/// 生成（フレンド用）
	/// </summary>
	public static PartyCardData Create( FriendInfo fInfo ) {
		PartyCardData cardData = new PartyCardData();

		// The friend's embedded card id decides emptiness, the same way the id check works in the
		// self overload.
		if( 0 >= fInfo.CardData.CardId ) {
			cardData.Reset();
			return cardData;
		}

		// フレンドの情報の場合、編集せずにそのまま格納
		cardData.SetFriend( fInfo, fInfo.CardData );

		return cardData;
	}

	public int		  m_FriendId	 { get; private set; }		// フレンドならその人のユーザーID
	public bool		  m_IsFriend	 { get; private set; }		// フレンドカードかどうか
	public FriendInfo m_FriendInfo	 { get; private set; }
	public UserCardData m_CardData	 { get; private set; }

    /// <summary>
    /// 自分のカード情報をセットする
    /// </summary>
    public void SetSelf( UserCardData cardData ) {
        // PartyCardData is a struct, so the setters and UpdateSelf change only the copy they are
        // called on; a copy read from a property or collection must be stored back.
        m_FriendId  = 0;
		m_IsFriend  = false;
		m_FriendInfo = new FriendInfo();
		m_CardData = cardData;
    }

	/// <summary>
	/// カード情報を最新のものに更新する
	/// </summary>
	public void UpdateSelf() {
		// A nonzero m_FriendId also blocks the refresh, even when m_IsFriend is false.
		if( m_IsFriend || m_FriendId != 0 ) return;	// あくまで自分の情報をDBから再取得

		int cardId = m_CardData.card_id;
		if( cardId <= 0 ) return;

		// 常に最新のデータを取得しに行く
		m_CardData = UserCardData.GetUserCardData( cardId );
	}

    /// <summary>
    /// フレンドとそのカード情報をセットする
    /// </summary>
	public void SetFriend( FriendInfo info, UserCardData cardData ) {
		// m_IsFriend comes from info, so a non-friend FriendInfo still sets m_FriendId, and
		// UpdateSelf then treats the entry as a friend's.
		m_FriendId	 = info.user_id;
		m_IsFriend	 = info.IsFriend;
		m_FriendInfo = info;
		m_CardData	 = cardData;
    }

	public void Reset() {
		m_FriendId	 = 0;
		m_IsFriend	 = false;
		m_FriendInfo = new FriendInfo();
		m_CardData	 = new UserCardData( 0, 0, false, 0 );
	}
}
