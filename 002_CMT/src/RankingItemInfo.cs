/// <summary>
/// Pairs a reward object with the rank that earns it.
/// </summary>
public class RankingItemInfo
{
	/** オブジェクト情報 */
	public PresentInfo.Obj obj { get; set; }
	/** 順位 */
	public int rank { get; set; }

	public RankingItemInfo()
	{

	}

	public RankingItemInfo(PresentInfo.Obj _obj,int _rank)
	{
		this.obj = _obj;
		this.rank = _rank;
	}
}
