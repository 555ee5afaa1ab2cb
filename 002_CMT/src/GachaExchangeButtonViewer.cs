/*
 * Sets up one draw button of the gacha exchange window and passes its click on to a callback given
 * at Init. Init fills in the price. For normal draws it shows the price with its sale badge. For
 * ticket draws it shows the scene manager's ticket count and an item thumbnail. Init then picks
 * which decoration objects and campaign icon to show from the gacha type and campaign type.
 * SetCampaignType can change the icon later without running Init again.
 */
using UnityEngine;
using UnityEngine.UI;

// ガチャ購入確認ボタン
public class GachaExchangeButtonViewer : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Sale = null;	//セール画像
	[SerializeField]
	private Text m_Price = null;		//価格テキスト
	[SerializeField]
	private Image m_Icon = null; // アイコン参照
	private ThumbnailLoader m_IconLoader = null; // サムネ読み込み管理者
	private System.Action m_OnClickCallback = null;

	[SerializeField]
	private GameObject[] m_PremiumObject = null;
	[SerializeField]
	private GameObject[] m_flowerObject = null;

	[SerializeField]
	private GameObject m_DifinitSPIcon = null; // 決定SPガチャアイコン制御

	//+ 投げ銭の期間
	public void Init(int drawNum, int price, bool isSale, System.Action onClickCallback, bool isSmall, bool useTicket, GachaExchangeWindow.GachaType type, AppDefine.GachaCampaign Campaigntype)
	{
		if ( !useTicket ) {
			m_Price.text = price.ToString();
			m_Sale.SetActive( isSale );
		} else {
			// チケット表示の場合は、設定枚数をテキストとして表示
			m_Price.text = GachaSceneManager.GetInstance().m_PaymentTicketNum.ToString();
			// チケット表示の場合はセールにはしない
			m_Sale.SetActive( false );
		
			// サムネイル読み込み
			if ( m_Icon != null && m_IconLoader == null ) {
				// The loader is created only on the first ticket Init and kept after that, so
				// later calls do not load the thumbnail again.
				m_IconLoader = new ThumbnailLoader();
				m_IconLoader.SetTarget( m_Icon );
				m_IconLoader.LoadThumbnail( ObjKind.Item, 30001 );
			}
		}

		SwitchButtonDisp(type);
		SwitchIconDisp(Campaigntype);
		
		m_OnClickCallback = onClickCallback;
	}
	
	//+ 投げ銭の期間
	// 外部からアイコン種類を切り替え
	public void SetCampaignType( AppDefine.GachaCampaign type )
	{
		SwitchIconDisp( type );
	}

	//+ 投げ銭の期間
	private void SwitchButtonDisp(GachaExchangeWindow.GachaType type)
	{
		// Flower shows only the flower objects and Premium only the premium objects. Pickup, or
		// any other type, hides both sets.
		switch (type)
		{
			case GachaExchangeWindow.GachaType.Flower:
				SetActive_objecttbl(ref m_flowerObject, true);
				SetActive_objecttbl(ref m_PremiumObject, false);
				break;
			case GachaExchangeWindow.GachaType.Premium:
				SetActive_objecttbl(ref m_flowerObject, false);
				SetActive_objecttbl(ref m_PremiumObject, true);
				break;
			case GachaExchangeWindow.GachaType.Pickup:
			default:
				SetActive_objecttbl(ref m_flowerObject, false);
				SetActive_objecttbl(ref m_PremiumObject, false);
				break;
		}
	}
	
	//+ 投げ銭の期間
	// ボタンの状態を切り替え
	private void SwitchIconDisp( AppDefine.GachaCampaign type )
	{
		if( m_DifinitSPIcon == null ){
			return;
		}

		// Only DefinitSP shows the icon; every other value hides it.
		switch( type ){
			case AppDefine.GachaCampaign.DefinitSP:
				m_DifinitSPIcon.SetActive( true );
				break;
			case AppDefine.GachaCampaign.None:
			case AppDefine.GachaCampaign.MAX:
			default:
				m_DifinitSPIcon.SetActive( false );
				break;
		}
	}
	
	// +投げ銭の期間
	// 複数を一気に非表示化処理
	void SetActive_objecttbl( ref GameObject[] obj, bool bFlg ){
		for (int i = 0; i < obj.Length; i++)
		{
			obj[i].SetActive(bFlg);
		}
	}

	//ガチャボタンを押した時の処理
	public void OnClickButton()
	{
		// Without a callback from Init, a click does nothing.
		if(m_OnClickCallback != null){
			m_OnClickCallback();
		}
	}
}
