/*
 * Date helpers that parse server date strings with a fixed list of formats and fall back to a
 * default value. They also convert to second counts and compare against the server clock from
 * AppServerTimer. The string overloads map an empty start to DateTime.MinValue and an empty end to
 * DATE_MAX, so a missing bound means no limit.
 */
using System;
using System.Globalization;

/// <summary>
/// 日時の補助。サーバーの日時は "2017-05-25 20:23:59" の形 (サーバー側の時計の値、Kind は Unspecified)。
/// 「今」はサーバー時刻 (AppServerTimer)。
/// </summary>
public static class DateUtils
{
	/// <summary>
	/// The epoch is UTC, but the tick subtractions below ignore Kind, so an Unspecified time is
	/// counted as if it were UTC unless toUniversal is set.
	/// </summary>
	public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>期限なしを表す日時</summary>
	public static readonly DateTime DATE_MAX = new DateTime(9999, 12, 31, 23, 59, 59);

	/// <summary>
	/// Tried in order by TryParseExact. When none of them fits, the general invariant parse gets a
	/// second try.
	/// </summary>
	private static readonly string[] DATE_FORMATS = {
		"yyyy-MM-dd HH:mm:ss",
		"yyyy/MM/dd HH:mm:ss",
		"yyyy-MM-dd HH:mm",
		"yyyy/MM/dd HH:mm",
		"yyyy-MM-dd",
		"yyyy/MM/dd",
		"yyyy-MM-dd'T'HH:mm:ss",
		"yyyy-MM-dd HH:mm:ss.FFFFFFF",
	};

	/// <summary>文字列の日時。空か読めなければ UNIX_EPOCH</summary>
	public static DateTime GetDateTimeFromString(string text)
	{
		return GetDateTimeFromString(text, UNIX_EPOCH);
	}

	/// <summary>文字列の日時。空か読めなければ defaultValue</summary>
	public static DateTime GetDateTimeFromString(string text, DateTime defaultValue)
	{
		// Null and empty input return the default without parsing. Whitespace-only input is
		// trimmed to empty and fails both parses.
		if (string.IsNullOrEmpty(text)) return defaultValue;
		string trimmed = text.Trim();
		DateTime result;
		if (DateTime.TryParseExact(trimmed, DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)) return result;
		if (DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)) return result;
		return defaultValue;
	}

	/// <summary>1970-01-01 00:00:00 からの秒。toUniversal なら先に UTC に直す (Unspecified はこの機械の時刻とみなす)</summary>
	public static long GetUnixTime(DateTime date, bool toUniversal = false)
	{
		DateTime t = toUniversal ? date.ToUniversalTime() : date;
		// Integer division truncates toward zero. For example, 90.9 seconds after the epoch gives
		// 90, and a time before the epoch gives a negative count.
		return (t.Ticks - UNIX_EPOCH.Ticks) / TimeSpan.TicksPerSecond;
	}

	/// <summary>from から to までの秒 (to が前なら負)</summary>
	public static long GetElapsedSeconds(DateTime from, DateTime to, bool toUniversal = false)
	{
		if (toUniversal)
		{
			from = from.ToUniversalTime();
			to = to.ToUniversalTime();
		}
		return (to.Ticks - from.Ticks) / TimeSpan.TicksPerSecond;
	}

	/// <summary>今 (サーバー時刻)</summary>
	public static DateTime GetCurrentTime()
	{
		return AppServerTimer.Instance.GetServerDate();
	}

	/// <summary>target が now の時点で過ぎているか (同時刻は過ぎた扱い)</summary>
	public static bool IsPastTime(DateTime target, DateTime now)
	{
		// Equal ticks count as past, so a deadline is over exactly at its own instant.
		return target.Ticks <= now.Ticks;
	}

	public static bool IsCurrentPastTime(DateTime target)
	{
		return IsPastTime(target, GetCurrentTime());
	}

	/// <summary>今が from 以上 to 未満か</summary>
	public static bool IsValidDate(DateTime from, DateTime to)
	{
		long now = GetCurrentTime().Ticks;
		// The start is inclusive and the end is exclusive: now equal to to is already invalid.
		return from.Ticks <= now && now < to.Ticks;
	}

	/// <summary>今が from 以上 to 未満か。from が空なら始まりなし、to が空なら終わりなし</summary>
	public static bool IsValidDate(string from, string to)
	{
		return IsValidDate(GetDateTimeFromString(from, DateTime.MinValue), GetDateTimeFromString(to, DATE_MAX));
	}

	/// <summary>to までの残り時間 (過ぎていれば 0)</summary>
	public static TimeSpan GetTimeSpanLeft(string to)
	{
		// An empty or unreadable to parses as UNIX_EPOCH, which is always behind the server time,
		// so the span is negative and clamps to zero.
		TimeSpan span = GetDateTimeFromString(to) - GetCurrentTime();
		return span.Ticks > 0 ? span : TimeSpan.Zero;
	}

	/// <summary>to までの残り日数 (切り捨て、過ぎていれば 0)</summary>
	public static int GetDaysLeft(string to)
	{
		// The cast truncates. With 1 day 23 hours left, TotalDays is about 1.96 and the result is
		// 1.
		return (int)GetTimeSpanLeft(to).TotalDays;
	}
}
