/*
 * Displays one card's thumbnail, rendered card, name, skill text, level plate, IP icon, NEW badge
 * and max-level effect. SetCardId looks up master data and either fills each part or calls Reset
 * to show an empty slot. Main-type viewers poll the player's main card in Update and refresh when
 * it changes. List viewers disable themselves in Awake, and Sub and Party return early. IsMaster
 * chooses whether the renderer and skill level come from a card built from the id alone or from
 * the user's owned card.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardIconViewer : MonoBehaviour
{
	public enum CardType : byte
	{
		List = 0,
		Main,
		Sub,
		Party,
	}
	
	[SerializeField]protected	CardType	m_ViewCardType;
	[SerializeField] [Range(0, 4)] protected	int			m_ViewPartyNo;
	
	[SerializeField] [Header("true:マスター/false:ユーザー所持")] private bool		m_IsMaster;
	[SerializeField]private AppImage			m_CardBackImage;
	[SerializeField]private AppImage			m_CardImage;
	/// <summary>
	/// Created on the first LoadIcon and kept, so every later load goes to the same target image.
	/// </summary>
	private ThumbnailLoader loader_ = null;
	[SerializeField]protected CardRenderer		m_CardRenderer;
	[SerializeField]private Text				m_CardName;
	[SerializeField]protected SkillLevelPlate	m_SkillLevelPlate;
	[SerializeField]private Text				m_SkillDiscription;
	[SerializeField]private IpIconViewer		m_IPViewer;
	[SerializeField]private GameObject			m_NewIcon;
	[SerializeField]protected GameObject		m_CardFx;
	[SerializeField]private CardSkillRecoverViewer	m_SkillRecoverViewer;
	[SerializeField]private Button              m_SkillDetail;
	/// <summary>
	/// Holds -1 from Awake until the first SetCardId. Reset sets it to 0, so 0 means an empty slot
	/// and -1 means nothing loaded yet.
	/// </summary>
	public int m_CardId { get; private set; }
	
	//Cardのキャラクターオプションのタイプ
	public bool IsMaster
	{
		set
		{
			// Setting the same value does nothing. A change re-runs only the skill info for the
			// current card, not the renderer.
			if(m_IsMaster == value) return;
			m_IsMaster = value;
			SetSkillInfo(CardMasterData.GetMasterData(m_CardId));
		}
	}
	
	public AppImage CardImage{
		get {
			return m_CardImage;
		}
	}
	
	protected virtual void Awake()
	{
		this.m_CardId = -1;
		
		// List viewers are disabled so Unity never calls their Update. The List check inside
		// Update is a second guard.
		this.enabled = (this.m_ViewCardType != CardType.List);
	}

	protected virtual void OnDestroy()
	{
		if(m_CardRenderer != null)
			m_CardRenderer.Reset();
	}


	protected virtual void Update()
	{
		if (m_ViewCardType == CardType.List) return;
		
		int cardId = 0;
		switch( m_ViewCardType )
		{
			case CardType.Main:
				cardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
				break;
			case CardType.Sub:
				return;
			case CardType.Party:
				return;
		}		
		
		// Because Awake leaves m_CardId at -1, the first Update of a Main viewer always loads. For
		// example, a main id of 0 differs from -1, so SetCardId(0) runs and shows the empty slot.
		if( m_CardId != cardId )
		{
			SetCardId( cardId );
		}
	}

	#region セット

	public virtual void SetCardId( int cardId )
	{
		// The id is stored before the lookup because LoadIcon and the overrides read m_CardId
		// rather than a parameter.
		this.m_CardId = cardId;
		
		CardMasterData data = CardMasterData.GetMasterData(cardId);
		
		// Ids with no usable master entry go to Reset, which rewrites m_CardId to 0.
		if ( data.CardId <= 0 )
		{
			Reset();
		}
		else
		{
			LoadIcon ();
			
			SetCardRenderer( data );
			SetName( data.CharaName );
			SetSkillInfo( data );
			SetIP( data.IpId );
			SetActiveNewIcon( false );
			
			SetLevelMaxEffect( data );
		}
	}
	
	/// <summary>
	/// アイコンをロード
	/// </summary>
	protected virtual void LoadIcon()
	{
		if (this.m_CardImage == null) return;
		
		int cardId = this.m_CardId;
		
		// A negative id is clamped to 0 before it is passed to the thumbnail loader.
		if (cardId < 0) cardId = 0;
		
		if (this.loader_ == null)
		{
			this.loader_ = new ThumbnailLoader();
			this.loader_.SetTarget(this.m_CardImage);
		}
				
		this.loader_.LoadThumbnail( 
			AppDefine.PresentKind.Card, 
			AppDefine.ItemCategory.None, 
			cardId, 
			false
			);
	}

	public void SetCardSize( Vector2 size )
	{
		if ( m_CardBackImage == null )
		{
			return;
		}
		m_CardBackImage.SetSize( size );
	}

	protected virtual void SetCardRenderer( CardMasterData data )
	{
		if (m_CardRenderer == null)
			return;
		
		if( m_IsMaster )
		{
			// In master mode the renderer gets a UserCardData built from the id alone, with zeros
			// and false for the other arguments, so the render does not depend on what the user
			// owns.
			UserCardData ucd = new UserCardData( data.CardId, 0, false, 0 );
			m_CardRenderer.Load( ucd , true );
		}
		else
		{
			UserCardData ucd = UserCardData.GetUserCardData( data.CardId );
			m_CardRenderer.Load( ucd , true );
		}
	}

	protected virtual void SetName(string text)
	{
		if ( m_CardName != null )
		{
			m_CardName.text = text;
		}
	}
	
	protected virtual void SetSkillInfo( CardMasterData data )
	{
		SkillMasterData skill	= data.GetSkillMasterData();
		
		this.SetSkillDiscription( skill.SkillDiscription );
		// A Rare value of 1 gives plate rarity 1. Any other value gives 0.
		if (this.m_SkillLevelPlate != null) this.m_SkillLevelPlate.SetRarity(data.Rare == 1 ? 1 : 0);
		
		if( m_IsMaster )
		{
			//ユーザーが所持していないカードの時は枚数を表示しない
			this.SetSkillLevel(1);
			if (this.m_SkillRecoverViewer != null) this.m_SkillRecoverViewer.Hide();
		}
		else
		{
			UserCardData ucd = UserCardData.GetUserCardData(data.CardId);
			// In owned mode the plate shows the user's skill level, and the recover viewer is
			// shown for this card.
			this.SetSkillLevel(ucd.GetSkillLevel());
			if (this.m_SkillRecoverViewer != null) this.m_SkillRecoverViewer.Show(data.CardId);
		}
	}

	/// <summary>
	/// スキルレベルをセット
	/// </summary>
	protected virtual void SetSkillLevel(int level)
	{
		if (m_SkillLevelPlate != null) m_SkillLevelPlate.SetSkillLevel(level);
	}
	
	protected virtual void SetSkillDiscription( string text )
	{
		if ( m_SkillDiscription != null )
		{
			m_SkillDiscription.text = text;
		}
	}

	protected virtual void SetIP( int ipId )
	{
		CardIpMasterData mdata = CardIpMasterData.GetIpData(ipId);
		
		if(m_IPViewer != null) m_IPViewer.SetIpIcon(ipId);
	}

	/// <summary>
	/// NEWアイコンの表示非表示
	/// </summary>
	public virtual void SetActiveNewIcon( bool active )
	{
		// SetActive is called only when the state would change.
		if ( m_NewIcon != null && m_NewIcon.activeSelf != active )
		{
			m_NewIcon.SetActive( active );
		}
	}
	
	/// <summary>
	/// 装備レベルMAX演出
	/// </summary>
	public virtual void SetLevelMaxEffect( CardMasterData data )
	{
		if ( m_CardFx == null )
		{
			return;
		}
		
		UserCardData	userCardData		= UserCardData.GetUserCardData( data.card_id );
		
		SkillMasterData		sdata	= data.GetSkillMasterData();
		SkillGrowData		sGdata	= sdata.GetGrowData();
		int sMaxLV					= sGdata.GetSkillMaxLevel();

		// The effect turns on when the user's skill level has reached or passed the skill's
		// maximum level from its grow data.
		if ( userCardData.GetSkillLevel()>=sMaxLV )
		{
			m_CardFx.SetActive( true );
		}
		else
		{
			m_CardFx.SetActive( false );
		}
	}

	#endregion

	#region リセット

	/// <summary>
	/// 未装備にする
	/// </summary>
	protected virtual void Reset()
	{
		// The id is zeroed first, so LoadIcon loads the thumbnail for id 0.
		this.m_CardId = 0;
		
		LoadIcon();
		SetName(string.Empty);
		SetSkillLevel(0);
		SetSkillDiscription(string.Empty);
		SetIP(0);
		SetActiveNewIcon(false);
		
		if (this.m_SkillRecoverViewer != null) this.m_SkillRecoverViewer.Hide();
		
		//fxを止める
		if (m_CardFx) this.m_CardFx.SetActive(false);
		if (this.m_CardRenderer != null) this.m_CardRenderer.Reset();
	}

	#endregion
}
