/// <summary>
/// Pairs a board bit type with a lottery count; the constructor copies both fields unchanged.
/// </summary>
public struct QuestionBoxLotteryCountData
{
	public PuzzleSetting.BoardBitType boardBitType;
	public int lotteryCount;


	public QuestionBoxLotteryCountData(PuzzleSetting.BoardBitType _boardBitType, int _lotteryCount)
	{
		this.boardBitType = _boardBitType;
		this.lotteryCount = _lotteryCount;
	}
}
