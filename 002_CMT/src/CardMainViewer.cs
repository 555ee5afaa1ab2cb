/*
 * Fills the upper card-info panel for one card: name, skill level viewer, skill text, stock count,
 * recover viewer and rendered card. Init returns at once for the id it already holds, and stops
 * early when master or user data is missing. The two button handlers open popups through
 * PopupWindowManager's shared TempInitParam, which each handler clears before adding its keyed
 * values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター情報画面上部
/// </summary>
public class CardMainViewer : MonoBehaviour
{	
	[SerializeField]
	private CardRenderer		m_CardImage;
	private ThumbnailLoader		m_CardLoader;
	[SerializeField]
	private Text				m_CharacterName;
	[SerializeField]
	private CardSkillLevelViewer	m_SkillLevelViewer;
	[SerializeField]
	private Text				m_SkillText;

	[SerializeField]
	private ExclusionButton			m_CardSellButton;	//カードを売るボタン

	[SerializeField]
	private GameObject			m_StockParent;
	[SerializeField]
	private Text				m_Stock;
	[SerializeField]
	private CardSkillRecoverViewer	m_SkillRecover;

	/// <summary>
	/// -1 means nothing has been shown yet. OnClickCardDetailButton returns while it stays -1.
	/// </summary>
	private int m_CardId = -1;
	
	public void Init( int cardId)
	{
		//キャラクターのidが同じならする必要なし
		if ( m_CardId == cardId )
		{
			return;
		}
		
		// The id is stored before the data check. A later Init with the same id therefore returns
		// at once, even if this call stopped at the check.
		m_CardId = cardId;
		
		CardMasterData   CardData	= CardMasterData.GetMasterData(m_CardId);
		UserCardData     userCardData	= UserCardData.GetUserCardData(m_CardId);
		SkillMasterData         sData		= SkillMasterData.GetMasterData(CardData.SkillId);
		
		//必要情報がなければ表示も必要なし
		if (CardData.CardId < 0 || userCardData.CardId < 0)
		{
			return;
		}

		m_CharacterName.text = CardData.CharaName;
		m_SkillLevelViewer.Init( m_CardId );
		m_SkillText.text = sData.SkillDiscription;

		UpdateStockValue( userCardData );
		if( m_SkillRecover != null )
		{
			m_SkillRecover.Show( m_CardId );
		}

		//上の画像はユーザーが所持していなくても表示する
		if ( m_CardImage!= null)
		{
			// The render uses the user data even when the user does not own the card, so the top
			// image is always shown.
			m_CardImage.Load( userCardData, true );
		}
	}
	
	//--------------------------------------------
	// 所持数表示するとか
	//--------------------------------------------
	
	private void UpdateStockValue( UserCardData userCardData )
	{
 
 		if ( m_Stock != null )
		{
		m_Stock.text = string.Format( SystemTextManager.GetText( SystemTextManager.Keywords.card_chage_num ), userCardData.Stock );

		m_Stock.text = userCardData.Stock.ToString()+"枚"; 
		}
	}
	
	/// <summary>
	/// Cardの詳細を見ることができるボタンをおすと画面が表示される
	/// </summary>
	public void OnClickCardDetailButton()
	{
		if (m_CardId == -1)
		{
			return;
		}
		
		PopupWindowManager.TempInitParam.Clear();
		// Puts the card id under key 2 and true under key 4, the same values CardNode sends for
		// its detail popup.
		PopupWindowManager.TempInitParam.Add( 2, this.m_CardId );
		PopupWindowManager.TempInitParam.Add( 4, true );
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardDetail,PopupWindowManager.TempInitParam,PopupWindowManager.WindowBackType.Default);
	}

	public void OnSkillDetail()
	{
		string url = UrlMasterData.Data.skill_detail;
		
		// The skill-detail page uses the main card selected in CardAreaController, not m_CardId.
		int currentID = SingletonMonoBehaviour<CardAreaController>.GetInstance().CurrentSelectedMainCardId;
		int cardID = currentID;
		
		// Puts the card id into the skill_detail URL template.
		url = UrlHelper.DefaultBindWithId(url,cardID);
		
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.title_skill_detail));
		PopupWindowManager.TempInitParam.Add(2, url);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.skillDetail,PopupWindowManager.TempInitParam,PopupWindowManager.WindowBackType.Default);
	}

}
