// 不足していた定義: 報酬・商品・消費物の種類 (サーバーの obj_kind / purchase_kind)。
// 呼び出し側の数値: 110 ペコス (StarDetailWindow・GachaConfirmWindow)、120 ジェム (ShopGemData)、200 キャラ・240 ピンバッジ・260 パーツ (RewardItemArea)、
// 210 アイテム (GachaConfirmWindow のチケット)、100/110/120/210 が通常報酬 (PuzzleClearWindow) なので残る 100 がハート。
// Stock・Drop・Map の番号は呼び出し側に無く、空いている 220/230/250 を当てた。
public enum ObjKind
{
	NONE		= 0,
	Heart		= 100,
	Pecos		= 110,
	Gem			= 120,
	GEM_COIN	= Gem,
	Card		= 200,
	Item		= 210,
	Stock		= 220,
	Drop		= 230,
	Pinbatch	= 240,
	Map			= 250,
	OBJ_PARTS	= 260,
	Parts		= OBJ_PARTS,
}
