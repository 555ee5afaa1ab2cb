using System;

/// <summary>
/// Entity event.
/// </summary>
public class EventInfo : OutputAll
{
	/// <summary>
    /// 期間表示テキスト用フォーマット
    /// </summary>
    private const string ACTIVE_DATE_FORMAT = "{0} - {1}";

    /// <summary>
    /// 日付テキスト用フォーマット
    /// </summary>
    private const string DATE_TEXT_FORMAT = "MM/dd HH:mm";

    /// <summary>
    /// 終了日表示テキスト用フォーマット
    /// </summary>
    private const string END_DATE_FORMAT = "yyyy/MM/dd HH:mm まで";
    
    /// <summary>
    /// イベント情報一覧取得API入力時のタイプ種別
    /// </summary>
	public enum Type {
        /// <summary>
        /// These values are the type integers given to the event list API. They also index
        /// ActiveEventInfo's per-type array.
        /// </summary>
        Drop        = 1,    // ドロップアップ
        IP          = 2,    // IP お宝（バッジイベント）
        Villains    = 3,    // ボスラッシュ
        Point       = 4,    // ポイントクエスト
        Infinity    = 5,    // 無限ガチャ

		/// <summary>
		/// Max sizes that array, so new types must go before it.
		/// </summary>
		Max,
    };

    /// <summary>
    /// 対象が得点に連動するイベントタイプ群
    /// </summary>
	public static readonly Type[] POINT_EVENT_TYPE_LIST = {
		Type.Drop,      // ドロップアップ
        Type.Point,     // ポイントクエスト
    };

	//========================================
	/// <summary>
	/// .
	/// </summary>
	public int id {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int type {
		get;
		set;
	}
	
	//========================================
	/// <summary>
	/// イベント区分判定用のプロパティ
	/// </summary>
	/// <value>The event category.</value>
	public AppDefine.EventType EventCategory{
		get{
			// Any type not listed here, including unknown values, is treated as Villains.
			if(type == (int)Type.Drop)				return AppDefine.EventType.Drop;
			if(type == (int)Type.IP)				return AppDefine.EventType.IP;
			if(type == (int)Type.Point)				return AppDefine.EventType.Point;
			if(type == (int)Type.Infinity)			return AppDefine.EventType.Infinity;
			return	AppDefine.EventType.Villains;
		}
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
	public string from_date {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string to_date {
		get;
		set;
	}
	
	/// <summary>
	/// .
	/// </summary>
	public string info_start {
		get;
		set;
	}
	
	/// <summary>
	/// .
	/// </summary>
	public string info_end {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int reward_category {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int current_schedule_id {
		get;
		set;
	}
    
    /// <summary>
    /// イベントの実施中判定用のプロパティ
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsActive {
        get {
            // Active means inside from_date to to_date as judged by DateUtils.IsValidDate.
            return DateUtils.IsValidDate(this.from_date, this.to_date);
        }
    }

    /// <summary>
    /// イベント結果発表中判定用のプロパティ
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsResult {
        get {
            // The result window runs from to_date to info_end, so it directly follows the active
            // window.
            return DateUtils.IsValidDate(this.to_date, this.info_end);
        }
    }
	
	//========================================

    /// <summary>
    /// 表示するテキストの成形（期間情報取得）
    /// </summary>
    /// <returns>The active date text.</returns>
    public string GetActiveDateText()
    {
        // Both ends use month/day hour:minute, giving a shape like "05/01 12:00 - 05/15 23:59".
        return string.Format(ACTIVE_DATE_FORMAT,
            DateUtils.GetDateTimeFromString(this.from_date).ToString(DATE_TEXT_FORMAT),
            DateUtils.GetDateTimeFromString(this.to_date).ToString(DATE_TEXT_FORMAT));
    }

    /// <summary>
    /// 表示するテキストの成形（終了日取得）
    /// </summary>
    /// <returns>The end date.</returns>
    public string GetEndDate()
    {
        // END_DATE_FORMAT appends the literal suffix まで after the full date.
        return DateUtils.GetDateTimeFromString(this.to_date).ToString(END_DATE_FORMAT);
    }

	/// <summary>
	/// 表示するテキストの成形（終了日取得）
	/// </summary>
	/// <returns>The end date.</returns>
	public string GetEndDate(string strFormat)
	{
		return DateUtils.GetDateTimeFromString(this.to_date).ToString(strFormat);
	}

    /// <summary>
    /// 表示するテキストの成形（終了まで）
    /// </summary>
    /// <returns>The days left.</returns>
    public string GetDaysLeft()
    {
        // Returns the DateUtils day count as plain text.
        return DateUtils.GetDaysLeft(this.to_date).ToString();
    }
}
