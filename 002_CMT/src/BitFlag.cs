/// <summary>
/// int をビット番号ごとのフラグとして使う。
/// </summary>
public static class BitFlag
{
	public static void BitOn(int bit, ref int flags)
	{
		flags |= (1 << bit);
	}

	public static bool IsBitOn(int bit, ref int flags)
	{
		return (flags & (1 << bit)) != 0;
	}
}
