/// <summary>
/// Pairs a board bit type with a limit count, which the constructor stores as given.
/// </summary>
public struct PlacementUpperLimitData {
	public PuzzleSetting.BoardBitType m_targetId;
	public int m_limitNum;

	public PlacementUpperLimitData(PuzzleSetting.BoardBitType targetId, int limit) {
		this.m_targetId = targetId;
		this.m_limitNum = limit;
	}
}//public struct PlacementUpperLimitData
