// 不足していた定義: ヴィランズ戦のパーティの並び (VillainsPartyView)。
// パーティは自分の 4 枠 (0〜3、空きあり) とフレンド枠 4 の 5 枠 (PuzzleStageSelectInfo)。先頭は Center で、
// 交代の並べ替えは Center より前の枠だけで回す。
public class Define
{
	public enum VillainsBattlePartyNo
	{
		Center	= 4,	// 先頭 (常に表示する枠)
		AllMax	= 5,	// 枠の数
	}
}
