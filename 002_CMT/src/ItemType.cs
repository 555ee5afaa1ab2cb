// 不足していた定義: ユーザーアイテムの種類 (UserItem.item_type)。GamePlayData は obj_id を 10000 単位で切り捨てて種類にする。
// パズル 10000 (item_list の type 10000、杖 10001〜)、チケット 30000 (ガチャチケット 30001)、メダル 40000 (交換メダル 40002)、残る 20000 が通常。
public enum ItemType
{
	None	= 0,
	Puzzle	= 10000,
	Normal	= 20000,
	Ticket	= 30000,
	Medal	= 40000,
}
