/*
 * Shows gacha draw results one card at a time on top of MecanimAnimation's state playback. Init
 * copies the loaded card packs and turns each draw result into a GrowSubData entry holding skill
 * level and experience before and after the draw, then shows the first card. m_Counter is the
 * shared index into both m_CharaDataPacks and m_GrowSubData, and the manager moves it on with
 * ChangeNextCardIndex followed by SetDisplayCard. PlayIdleAnimation picks the idle state by rarity
 * and opens at most one skill popup, which DestroySkillObject must remove before the next card.
 * The remaining public methods are thin wrappers over SortingGroup order, particle spawning and
 * SoundManager calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaEffectAnimation : MecanimAnimation
{
	//スキルレベルの文字枠
	private const string SKILL_DETAIL_PATH = "Prefabs/SkillDetailInGachaEffectWindow";

	//スキル成長ゲージ
	private const string SKILL_LEVEL_PATH = "Prefabs/GrowSkillGaugeWindow";

	//ストック
	private const string SKILL_STOCK_PATH = "Prefabs/MaxSkillGaugeWindow";
	
	//カード表示
	[SerializeField]
	private CardRenderer m_CardRenderer;
	
	private int m_Counter = 0;
	
	//チップ表示
	[SerializeField]
	private UnityEngine.Rendering.SortingGroup m_ChipRenderer;
	
	//ダル表示
	[SerializeField]
	private UnityEngine.Rendering.SortingGroup m_DaleRenderer;
	
	//左ボタン表示
	[SerializeField]
	private UnityEngine.Rendering.SortingGroup m_LeftButtonRenderer;
	
	//右ボタン表示
	[SerializeField]
	private UnityEngine.Rendering.SortingGroup m_RightButtonRenderer;

	//スキル成長ゲージ
	private GrowSkillGaugeWindow m_GrowSkillGaugeWindow;
	
	//スキルレベルの文字枠
	private SkillDetailInGachaEffectWindow m_SkillDetailInGachaEffectWindow;
	
	//NEWアニメーション
	[SerializeField]
	private MecanimAnimation m_NewAnimation;
	
	//レベルアップアニメーション
	[SerializeField]
	private MecanimAnimation m_LevelUpAnimation;

	[SerializeField]
	private bool isPlayNormalAnimation = false;

	[SerializeField]
	private bool isPlaySpAnimation = false;

	//パーティクル
	[SerializeField]
	private GameObject[] m_ParticleObject;

	private List<CharaDataPack> m_CharaDataPacks = new List<CharaDataPack>();
	
	/// <summary>
	/// Every particle spawned by PlayParticle is kept here so DestroyManagementParticleObjList can
	/// remove them all between cards.
	/// </summary>
	private List<GameObject> m_ManagementParticleObjList = new List<GameObject>();
	
	[SerializeField]
	SoundFileSettingMasterData.SoundFileIds[] m_PlaySoundFiles;

	/// <summary>
	/// One entry per draw result in result order, so index m_Counter lines up with the matching
	/// card pack.
	/// </summary>
	private List<GrowSubData> m_GrowSubData = new List<GrowSubData>();

	public void Init( List<CharaDataPack> cardPacks, GashaDo[] result )
	{
		SetCardCharaData( cardPacks );
		SetCardGrowData( result );
		SetDisplayCard();
	}

	private void SetCardGrowData( GashaDo[] result )
	{
		// Runs once per draw result; each entry's gauge values are computed before it is added to
		// the list.
		foreach( GashaDo tmpResult in result )
		{
			GrowSubData growSubData = null;
			// FindLast finds the newest entry for the same character, so a repeat in one draw
			// continues from the earlier entry's after values. Example: a first copy taking exp 0
			// to 10 and a second reporting 25 give a second entry of 10 to 25, not 0 to 25.
			GrowSubData tmpGrowSubData = m_GrowSubData.FindLast( l => l.chara_id == tmpResult.chara_id );
			if( tmpGrowSubData != null )
			{
				growSubData = new GrowSubData( tmpGrowSubData.chara_id,
				                               tmpGrowSubData.after_skill_lv,
				                               tmpResult.skill_lv,
				                               tmpGrowSubData.after_skill_exp,
				                               tmpResult.skill_exp,
				                               tmpResult.skill_lvmax );
			}
			else
			{
				UserCardData card;
				// With no earlier entry, the starting level and experience come from the user's
				// owned card, or from a newly constructed UserCardData when the character is not
				// owned.
				if( UserCardData.IsHaveUserCard( tmpResult.chara_id ) )
				{
					card = UserCardData.GetUserCardData( tmpResult.chara_id );
				}
				else 
				{
					card = new UserCardData( tmpResult.chara_id, 0, true, 0 );
				}

				growSubData = new GrowSubData( tmpResult.chara_id,
				                              card.GetSkillLevel(),
				                              tmpResult.skill_lv,
				                              card.card_grow_exp,
				                              tmpResult.skill_exp,
				                              tmpResult.skill_lvmax );
			}
			// Must run before the Add below, so the entry being built is not yet visible to
			// FindLast.
			SetSkillGaugeOfReceivedGrowSubData( growSubData );

			m_GrowSubData.Add( growSubData );
		}
	}

	private void SetCardCharaData( List<CharaDataPack> cardPacks )
	{
		// Null or empty input returns early and keeps the previous list instead of clearing it.
		if( cardPacks == null || cardPacks.Count == 0 )
		{
			return;
		}
		
		m_CharaDataPacks.Clear();
		// Copies into this object's own list, so later changes to the caller's list cannot shift
		// the indices used with m_Counter.
		m_CharaDataPacks.AddRange( cardPacks.ToArray() );

	}

	private void DisplayNewCardDetail()
	{
		// Only one detail window exists at a time; while one is open this returns, so
		// DestroySkillObject must null the field before the next card can show one.
		if( m_SkillDetailInGachaEffectWindow != null )
		{
			return;
		}

		GameObject obj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab( SKILL_DETAIL_PATH );
		if( obj == null )
		{
			return;
		}

		m_SkillDetailInGachaEffectWindow = obj.GetComponent<SkillDetailInGachaEffectWindow>();
		if( m_SkillDetailInGachaEffectWindow == null )
		{
			return;
		}
		
		CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.SystemWindow, obj.transform, false );

		// Needs an entry at m_Counter, so Init must already have filled m_GrowSubData.
		m_SkillDetailInGachaEffectWindow.SetCardDetail( m_GrowSubData[ m_Counter ].chara_id );

		// True only for the last card. Example: with 3 entries this is true when m_Counter is 2.
		m_SkillDetailInGachaEffectWindow.SetDisplayTapType( m_GrowSubData.Count == ( m_Counter + 1 ) );
	}

	private void DisplaySkillGrow()
	{
		if( m_GrowSkillGaugeWindow != null )
		{
			return;
		}

		// If the experience did not change there is nothing to animate, so no gauge window is
		// created.
		if( m_GrowSubData[ m_Counter ].before_skill_exp == m_GrowSubData[ m_Counter ].after_skill_exp )
		{
			return;
		}
		
		GameObject obj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab( SKILL_LEVEL_PATH );
		if( obj == null )
		{
			return;
		}
		
		m_GrowSkillGaugeWindow = obj.GetComponent<GrowSkillGaugeWindow>();
		if( m_GrowSkillGaugeWindow == null )
		{
			return;
		}
		
		CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.SystemWindow, obj.transform, false );
		
		m_GrowSkillGaugeWindow.SetCardName( m_GrowSubData[ m_Counter ].chara_id );
		
		// PlayLevelUpAnimation is passed as the callback the gauge window receives, so level-ups
		// shown by the gauge also update the card and play the level-up overlay.
		m_GrowSkillGaugeWindow.SetSkillGauge( m_GrowSubData[ m_Counter ], PlayLevelUpAnimation );
		
		m_GrowSkillGaugeWindow.SetDisplayTapType( m_GrowSubData.Count == ( m_Counter + 1 ) );
	}

	private void DisplaySkillStock()
	{
		if( m_SkillDetailInGachaEffectWindow != null )
		{
			return;
		}
		
		// The stock prefab is stored in the same field as the new-card detail window, so both
		// share the one-window guard above and the teardown in DestroySkillObject.
		GameObject obj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab( SKILL_STOCK_PATH );
		if( obj == null )
		{
			return;
		}
		
		m_SkillDetailInGachaEffectWindow = obj.GetComponent<SkillDetailInGachaEffectWindow>();
		if( m_SkillDetailInGachaEffectWindow == null )
		{
			return;
		}
		
		CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.SystemWindow, obj.transform, false );
		
		m_SkillDetailInGachaEffectWindow.SetCardDetail( m_GrowSubData[ m_Counter ].chara_id );
		
		m_SkillDetailInGachaEffectWindow.SetDisplayTapType( m_GrowSubData.Count == ( m_Counter + 1 ) );
	}
	
	protected void SetSkillGaugeOfReceivedGrowSubData( GrowSubData growSubData )
	{
		if( growSubData == null )
		{
			return;
		}

		// The gauges are derived from the starting experience plus the gained amount and written
		// into the entry through the out fields. Example: before 10 and after 25 pass 10 and 15.
		SkillGrowData skillGrowData = CardMasterData.GetMasterData( growSubData.chara_id ).GetSkillMasterData().GetGrowData();
		skillGrowData.GrowSkillGaugesByAddExp( growSubData.before_skill_exp,
	                                           growSubData.after_skill_exp - growSubData.before_skill_exp,
	                                           out growSubData.current_gauge,
	                                           out growSubData.end_gauge );
	}

	//カード表示の反映
	public void SetDisplayCard()
	{
		// Once the counter passes the last pack, the current card is left as it is.
		if ( m_CharaDataPacks.Count <= m_Counter )
		{
			return;
		}
		
		if( m_CardRenderer != null )
		{	
			m_CardRenderer.Reset();
			// The second argument is true only for Villains rarity.
			m_CardRenderer.Set( m_CharaDataPacks[ m_Counter ], m_CharaDataPacks[ m_Counter ].Rarity == CardDataDefine.Rarity.Villains );
		}
	}

	//レベルアップアニメーション
	public void PlayLevelUpAnimation( int afterLevelUpNum )
	{
		if( m_CardRenderer != null )
		{
			// The bounds check guards the index, so a counter past the end still sets the level,
			// with the Villains flag false.
			m_CardRenderer.SetCardLevel( afterLevelUpNum, m_Counter < m_CharaDataPacks.Count && m_CharaDataPacks[ m_Counter ].Rarity == CardDataDefine.Rarity.Villains );
		}

		if( m_LevelUpAnimation != null )
		{
			// The object is activated and its Animator enabled before Play; PlayTrailAnimation
			// disables both again before the next card.
			m_LevelUpAnimation.gameObject.SetActive( true );

			Animator animator = m_LevelUpAnimation.GetComponent <Animator>();
			if( animator != null )
			{
				animator.enabled = true;

				m_LevelUpAnimation.Play( 0, -1, 1, 0, 0 );
			}
		}
	}
	
	//指定アニメーションの再生状態の判定
	public bool IsPlayingSpecifiedAnimation( int stateIndex )
	{
		// Rejects indices outside m_PlayStateNames, and only Animator layer 0 is checked.
		if( stateIndex < 0 || stateIndex >= m_PlayStateNames.Length )
		{
			return false;
		}
		
		if( m_Animator.GetCurrentAnimatorStateInfo(0).IsName( m_PlayStateNames[ stateIndex ] ) )
		{
			return true;
		}
		
		return false;
	}

	//再生中のアニメーションのStateIndex取得
	public int GetPlayingStateIndex()
	{
		int result = -1;
		// Returns the index of the first state name matching the current layer-0 state, or -1 when
		// none match, such as during a transition into an unlisted state.
		for( int i = 0; i < m_PlayStateNames.Length; i++ )
		{
			if( m_Animator.GetCurrentAnimatorStateInfo(0).IsName( m_PlayStateNames[ i ] ) )
			{
				result = i;
				break;
			}
		}

		return result;
	}
	
	//スキル部分の削除
	public void DestroySkillObject()
	{
		if( m_SkillDetailInGachaEffectWindow != null )
		{
			Destroy( m_SkillDetailInGachaEffectWindow.gameObject );
			m_SkillDetailInGachaEffectWindow = null;
		}
		
		if( m_GrowSkillGaugeWindow != null )
		{
			Destroy( m_GrowSkillGaugeWindow.gameObject );
			m_GrowSkillGaugeWindow = null;
		}
	}

	//パーティクルの削除
	public void DestroyManagementParticleObjList()
	{
		for( int i = m_ManagementParticleObjList.Count -1; i >= 0; i-- )
		{
			Destroy( m_ManagementParticleObjList[ i ] );
			m_ManagementParticleObjList.Remove( m_ManagementParticleObjList[ i ] );
		}
	}
	
	//カードの添字値をインクリメントする
	public void ChangeNextCardIndex()
	{
		m_Counter++;
	}

	public void PlayIdleAnimation()
	{
		// Indices 3 and 4 match GachaState.IdleNormal and IdleSp, so a repeated call while already
		// idle does nothing and opens no second window.
		if( GetPlayingStateIndex() == 3 || GetPlayingStateIndex() == 4 )
		{
			return;
		}

		// Restores BGM to volume 1 with no fade time, using the same volume and time arguments
		// that FadeInGashaBGM passes.
		SingletonMonoBehaviour<SoundManager>.GetInstance().FadeBgm(1.0f, 0.0f);

		// On the last card, the skip button's fade animation is played.
		if( m_CharaDataPacks.Count - 1 <= m_Counter )
		{
			SingletonMonoBehaviour<GachaEffectManager>.GetInstance().FadeOutSkipButton();
		}

		bool isSkipEffect = false;

		//演出スキップ
		if( !isSkipEffect )
		{
			// Normal rarity uses IdleNormal; every other rarity uses IdleSp.
			if( m_CharaDataPacks[ m_Counter ].Rarity == CardDataDefine.Rarity.Normal )
			{
				Play( (int) GachaEffectManager.GachaState.IdleNormal, -1, -1, 0, 0 );
			}
			else
			{
				Play( (int)GachaEffectManager.GachaState.IdleSp, -1, -1, 0, 0 );
			}
		}

		// The order decides the popup: a positive skill_lvmax always shows the stock window;
		// otherwise zero experience after the draw is treated as a new card; otherwise the growth
		// gauge opens, and it returns early if experience did not change.
		if( m_GrowSubData[ m_Counter ].skill_lvmax > 0 )
		{
			DisplaySkillStock();
		}
		else if( m_GrowSubData[ m_Counter ].after_skill_exp == 0 )
		{
			if( m_NewAnimation != null )
			{
				m_NewAnimation.gameObject.SetActive( true );

				Animator animator = m_NewAnimation.GetComponent <Animator>();
				if( animator != null )
				{
					animator.enabled = true;

					m_NewAnimation.Play( 0, -1, 1, 0, 0 );
				}
			}
			DisplayNewCardDetail();
		}
		else
		{
			DisplaySkillGrow();
		}
	}
	
	public void PlayTrailAnimation()
	{
		if( m_NewAnimation != null )
		{
			// Hides the NEW and level-up overlays left from the idle phase, but only where an
			// Animator is found.
			Animator animator = m_NewAnimation.GetComponent <Animator>();
			if( animator != null )
			{
				animator.enabled = false;
				m_NewAnimation.gameObject.SetActive( false );
			}
		}
		
		if( m_LevelUpAnimation != null )
		{
			Animator animator = m_LevelUpAnimation.GetComponent <Animator>();
			if( animator != null )
			{
				animator.enabled = false;
				m_LevelUpAnimation.gameObject.SetActive( false );
			}
		}

		// The trail state follows the same rarity split as the idle state.
		if( m_CharaDataPacks[ m_Counter ].Rarity == CardDataDefine.Rarity.Normal )
		{
			Play( (int)GachaEffectManager.GachaState.TrailNM, -1, -1, 0, 0 );
		}
		else
		{
			Play( (int)GachaEffectManager.GachaState.TrailSP, -1, -1, 0, 0 );
		}
	}
	
	/// <summary>
	/// Normal rarity plays NormalEffect; any other rarity plays SpEffect.
	/// </summary>
	public void PlayNormalOrSpAnimation()
	{
		if( m_CharaDataPacks[ m_Counter ].Rarity == CardDataDefine.Rarity.Normal )
		{
			Play( (int)GachaEffectManager.GachaState.NormalEffect, -1, -1, 0, 0 );
		}
		else
		{
			Play( (int)GachaEffectManager.GachaState.SpEffect, -1, -1, 0, 0 );
		}
	}
	
	public void PlayParticle( int pId )
	{
		// An index past the end of the array, or a null slot, spawns nothing.
		if( pId >= m_ParticleObject.Length )
		{
			return;
		}

		if( m_ParticleObject[ pId ] == null )
		{
			return;
		}

		// The instance is parented under this effect, keeping its local transform, and is tracked
		// for later removal.
		GameObject obj = ( GameObject ) Instantiate( m_ParticleObject[ pId ] );
		obj.transform.SetParent( gameObject.transform, false );

		m_ManagementParticleObjList.Add( obj );
	}

	//チップのOrderInLayer値を変更する
	public void ChangeOrderInLayerOfChip( int orderNumber )
	{
		if( m_ChipRenderer != null )
		{
			m_ChipRenderer.sortingOrder = orderNumber;	
		}
	}

	//ダルのOrderInLayer値を変更する
	public void ChangeOrderInLayerOfDale( int orderNumber )
	{
		if( m_DaleRenderer != null )
		{
			m_DaleRenderer.sortingOrder = orderNumber;
		}
	}

	//左ボタンのOrderInLayer値を変更する
	public void ChangeOrderInLayerOfLeftButton( int orderNumber )
	{
		if( m_LeftButtonRenderer != null )
		{
			m_LeftButtonRenderer.sortingOrder = orderNumber;
		}
	}

	//右ボタンのOrderInLayer値を変更する
	public void ChangeOrderInLayerOfRightButton( int orderNumber )
	{
		if( m_RightButtonRenderer != null )
		{
			m_RightButtonRenderer.sortingOrder = orderNumber;
		}
	}

	/// <summary>
	/// Volume and duration come from the manager's inspector fields, and nothing happens if the
	/// manager does not exist.
	/// </summary>
	public void FadeInGashaBGM()
	{
		if( SingletonMonoBehaviour<GachaEffectManager>.GetInstance() == null )
		{
			return;
		}

		float fadeToVolume = SingletonMonoBehaviour<GachaEffectManager>.GetInstance().m_BGMFadeToVolumeInGashaEffect;
		float fadeInTime   = SingletonMonoBehaviour<GachaEffectManager>.GetInstance().m_BGMFadeInTimeInGashaEffect;

		SingletonMonoBehaviour<SoundManager>.GetInstance().FadeBgm( fadeToVolume, fadeInTime );
	}
	
	public void FadeOutGashaBGM()
	{
		if( SingletonMonoBehaviour<GachaEffectManager>.GetInstance() == null )
		{
			return;
		}
		
		float fadeToVolume = SingletonMonoBehaviour<GachaEffectManager>.GetInstance().m_BGMFadeOutToVolumeInGashaEffect;
		float fadeInTime   = SingletonMonoBehaviour<GachaEffectManager>.GetInstance().m_BGMFadeOutTimeInGashaEffect;
		
		SingletonMonoBehaviour<SoundManager>.GetInstance().FadeBgm( fadeToVolume, fadeInTime );
	}

	public void StopGashaAllSE()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().StopSE();
	}

	public void PlayGashaStartingSound()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE( SoundFileSettingMasterData.SoundFileIds.JGL_GachaStart );
	}

	public void StopGashaStartingSound()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().StopSE( SoundFileSettingMasterData.SoundFileIds.JGL_GachaStart );
	}
	
	public void PlayGetNomalCardSound()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE( SoundFileSettingMasterData.SoundFileIds.JGL_GetCardNormal );
	}

	public void StopGetNomalCardSound()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().StopSE( SoundFileSettingMasterData.SoundFileIds.JGL_GetCardNormal );
	}

	public void PlayGetSpCardSound()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE( SoundFileSettingMasterData.SoundFileIds.JGL_GetCardSP );
	}
	
	public void StopGetSpCardSound()
	{
		SingletonMonoBehaviour<SoundManager>.GetInstance().StopSE( SoundFileSettingMasterData.SoundFileIds.JGL_GetCardSP );
	}
	
	public void PlayGashaSE( int index )
	{
		// Out-of-range indices are ignored in both directions.
		if( index >= 0 && m_PlaySoundFiles.Length > index )
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE( m_PlaySoundFiles[ index ] );
		}
	}

	public void StopGashaSE( int index )
	{
		if( index >= 0 && m_PlaySoundFiles.Length > index )
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().StopSE( m_PlaySoundFiles[ index ] );
		}
	}
}
