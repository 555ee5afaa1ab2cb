/// <summary>
/// Pairs a board bit type with a turn count; the constructor only stores the two values.
/// </summary>
public struct GimicTurnData {
	public PuzzleSetting.BoardBitType m_targetId;
	public int m_turn;

	public GimicTurnData(PuzzleSetting.BoardBitType targetId, int turn) {
		this.m_targetId = targetId;
		this.m_turn = turn;
	}
}//public struct GimicTurnData
