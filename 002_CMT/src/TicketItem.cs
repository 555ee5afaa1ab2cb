// 不足していた定義: チケット (ユーザーアイテムの obj_id、30000 台)。ガチャチケットは 30001 (ValueChangeNodeByPurchase・GachaConfirmWindow)。
public enum TicketItem
{
	Gacha	= 30001,
}
