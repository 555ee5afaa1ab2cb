/*
 * A struct holding one friend record's raw fields, with derived views: the battle card as
 * UserCardData, the status as an enum, whether the friendship is complete, and a lookup in the
 * friend kind list.
 */
using System.Collections.Generic;

public struct FriendInfo
{
	/// <summary>
	/// D9 pads the id to nine digits, for example 1234 becomes "ID:000001234".
	/// </summary>
	public static readonly string ID_FORMAT = "ID:{0:D9}";

	public class CharaData
	{
		public int card_id { get; set; }
		public int card_grow_exp { get; set; }
	}

	public CharaData chara { get; set; }
	public string crypted_user_id { get; set; }
	public List<int> friend_kind_status { get; set; }
	public int friend_status { get; set; }
	public string name { get; set; }
	public int user_id { get; set; }

	/// <summary>
	/// 対戦に使用しているカード情報 
	/// </summary>
	public UserCardData CardData { get
		{
			if (chara != null)
			{
				return new UserCardData(chara.card_id, chara.card_grow_exp, false, 0);
			}

			// With no chara data, card id 0 and exp 0 are used.
			return new UserCardData(0, 0, false, 0);
		}
	}

	/// <summary>
	/// フレンド状態 
	/// </summary>
	public AppDefine.FriendStatus FriendStatus { get { return (AppDefine.FriendStatus)friend_status; } }

	/// <summary>
	/// 現在フレンドかどうか 
	/// </summary>
	public bool IsFriend { get { return friend_status == (int)AppDefine.FriendStatus.Completed; } }

	/// <summary>
	/// 指定したフレンド種別であるか？ 
	/// </summary>
	public bool IsFriendKind(AppDefine.FriendType type)
	{
		// A null kind list counts as having no kinds. Otherwise the list is scanned for the first
		// match.
		if (friend_kind_status == null)
		{
			return false;
		}

		for (int i = 0, max = friend_kind_status.Count; i < max; i++)
		{
			if (friend_kind_status[i] == (int)type)
			{
				return true;
			}
		}

		return false;
	}

    public int pinbatch_id
    {
        get;
        set;
    }

    public int pinbatch_group_id
    {
        get;
        set;
    }

    public int pinbatch_level
    {
        get;
        set;
    }

    /// <summary>
    /// フレンド状態の設定
    /// </summary>
    public void SetFriendStatus(AppDefine.FriendStatus status)
    {
        // FriendInfo is a struct, so calling this on a copy does not change the original.
        friend_status = (int)status;
    }
}
