// ガチャ画面初期化
public class GachaInitParam
{
	// ガチャシーンに保持する情報
	public GashaList SingleInfo;
	/// <summary>
	/// SingleInfo and MulchInfo hold the two GashaList entries the scene keeps, and each has its
	/// own sale flag below.
	/// </summary>
	public GashaList MulchInfo;
	public bool isSingleSale;
	public bool isMulchSale;
	public bool isSmallMode;
	public bool useTicket;
	public bool isTutorial;
	// + 投げ銭の期間
	// ガチャ種類
	public GachaExchangeWindow.GachaType GachaType;
	public AppDefine.GachaCampaign IconState;
	
	// + 投げ銭の期間
	// コンストラクタ
	public GachaInitParam( GashaList singleGashaInfo, GashaList mulchGashaInfo, bool isSingleSaleFlg, bool isMulchSaleFlg, bool isSmallModeFlg, bool useTicketFlg, bool isTutorialFlg,  GachaExchangeWindow.GachaType type, AppDefine.GachaCampaign iconstate )
	{
		// Copies each argument into its field as given, with no checks, so null GashaList values
		// pass straight through.
		SingleInfo = singleGashaInfo;
		MulchInfo = mulchGashaInfo;
		isSingleSale = isSingleSaleFlg;
		isMulchSale = isMulchSaleFlg;
		isSmallMode = isSmallModeFlg;
		useTicket = useTicketFlg;
		isTutorial = isTutorialFlg;
		GachaType =  type;
		IconState = iconstate;
	}
}
