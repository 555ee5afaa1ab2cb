// 不足していた定義: ガチャボタンのキャンペーン表示 (GachaExchangeButtonViewer)。
namespace AppDefine
{
	public enum GachaCampaign
	{
		None		= 0,
		DefinitSP	= 1,
		MAX			= 2,
	}
}
