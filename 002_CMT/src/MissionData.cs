/// <summary>
/// 破壊ミッションの対象番号。ミッションの対象は盤面ビットの値で数える
/// (草は1段目と2段目、枯れ葉は残りライフを足した値)。
/// </summary>
public static class MissionData
{
	/// <summary>
	/// Each constant equals a BoardBitType member cast to int, so a mission type compares directly
	/// with a board bit value.
	/// </summary>
	public static class MissionType
	{
		public const int RequiredGrass = (int)PuzzleSetting.BoardBitType.Grass1;
		public const int RequiredGrass2 = (int)PuzzleSetting.BoardBitType.Grass2;
		public const int RequiredDryLeaves = (int)PuzzleSetting.BoardBitType.DryLeaves;
	}
}
