// 無限ぱずるのランキング 1 行分のデータ (InfinityPuzzleRankingEndlessListItem が読む)。
public class InfinityPuzzleRankingEndlessListItemData : EndlessListItemData
{
	public EventRankingList info;
}
