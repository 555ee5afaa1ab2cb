/// <summary>
/// Pairs a board bit type with a percentage; the constructor only stores both values.
/// </summary>
public struct ObstacleDropData {

	public PuzzleSetting.BoardBitType m_targetId;
	public int m_percentage;

	public ObstacleDropData(PuzzleSetting.BoardBitType targetId, int percentage) {
		this.m_targetId = targetId;
		this.m_percentage = percentage;
	}
}//public struct ObstacleDropData
