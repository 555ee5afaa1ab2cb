// 不足していた定義: ショップの id (サーバーの shop_id)。通常ショップは 1 (Connections.FetchShopItems の既定値)。
// ShopItemData は EventShop より大きい shop_id を全部イベントショップとみなすので EventShop を最大にする。
public enum ShopID
{
	NormalShop			= 1,
	MedalCharaTradeShop	= 2,
	CharaStockTradeShop	= 3,
	PartsShop			= 4,
	PuzzleShop			= 5,
	VilliansTradeShop	= 6,
	EventShop			= 100,
}
