/*
 * Runs one gacha reveal as a singleton. PrepareEffect starts OnPrepare, which reads the gasha_do
 * result, picks and loads the machine prefab, and loads one CharaDataPack per result. It then
 * initializes and plays GachaEffectAnimation and starts OnEffectMain. OnEffectMain waits for any
 * screen fade, shows the buttons, and loops until m_IsEffectPlay is cleared by the last idle tap
 * or a skip, then switches the scene to the result. OnEffectNext routes each tap by the
 * animation's current state.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class GachaEffectManager : SingletonMonoBehaviour<GachaEffectManager>
{
	//ガシャ演出遷移段階
	public enum GachaState : int
	{
		/// <summary>
		/// These values are compared with GachaEffectAnimation.GetPlayingStateIndex, so their order
		/// must match that animation's state name list.
		/// </summary>
		Start = 0,
		NormalEffect,
		SpEffect,
		IdleNormal,
		IdleSp,
		TrailNM,
		TrailSP,
	}
	
	private bool m_IsPrepare = false;
	
	private bool m_IsEffectPlay = false;
	
	private bool m_IsView = false;
	
	[SerializeField]
	ExclusionButton m_InputButton;

	//演出自体を止める関係のボタン。
	[SerializeField]
	GameObject m_SkipButton;

	//演出確率分け
	[SerializeField]
	private int m_NormalProbability = 0;
	[SerializeField]
	private int m_SpProbability = 0;
	
	private List<CharaDataPack> m_CharaDataPacks;

	private GachaExchangeWindow.PaymentType m_GashaType;

	private GameObject m_GashaEffectObject;

	private GachaEffectAnimation m_GachaEffectAnimation;

	/// <summary>
	/// Cards still to be shown, starting from the draw result count and decremented on each idle
	/// tap.
	/// </summary>
	private int m_RestDisplayNum;

	[SerializeField]
	private bool m_IsPlayPecosGasha = false;
	
	[SerializeField]
	private bool m_IsPlayGemNormalGasha = false;
	
	[SerializeField]
	private bool m_IsPlayGemCuGasha = false;

	//ガシャ演出開始までのBGMフェード時間
	[SerializeField]
	public float m_BGMFadeInTimeInGashaEffect;
	
	//ガシャ演出開始までのBGMフェード後の音量
	[SerializeField]
	public float m_BGMFadeToVolumeInGashaEffect;
	
	//ガシャ演出終了からBGMフェード時間
	[SerializeField]
	public float m_BGMFadeOutTimeInGashaEffect;
	
	//ガシャ演出終了からBGMフェード後の音量
	[SerializeField]
	public float m_BGMFadeOutToVolumeInGashaEffect;
	
	public bool IsPreparing
	{
		get { return m_IsPrepare; }
	}
	
	protected override void Initialize()
	{
		m_IsPrepare = false;
		
		m_IsEffectPlay = false;
		
		m_IsView = false;

		if( m_InputButton != null )
		{
			m_InputButton.Hide();
		}

		if( m_SkipButton != null )
		{
			m_SkipButton.SetActive( false );
		}

		enabled = false;
	}
	
	protected override void Release()
	{
		ClearCharaDataPacks();
	}

	private void ClearCharaDataPacks()
	{
		if( m_CharaDataPacks == null )
		{
			return;
		}
		
		// Releases each non-null pack, then drops the list; calling this again is harmless because
		// the list is null.
		for( int i = 0, icnt = m_CharaDataPacks.Count; i < icnt; i++ )
		{
			if( m_CharaDataPacks[ i ] == null )
			{
				continue;
			}
			
			m_CharaDataPacks[ i ].Release();
			
			m_CharaDataPacks[ i ] = null;
		}
		
		m_CharaDataPacks = null;
	}

	public void SetPaymentType( GachaExchangeWindow.PaymentType type )
	{
		m_GashaType = type;
	}
	
	public void PrepareEffect()
	{
		m_IsPrepare = true;
		
		m_IsView = true;
		
		StartCoroutine( OnPrepare() );
	}
	
	
	private IEnumerator OnPrepare()
	{
		//ここからの処理の不安定さのためにフレーム単位で安定させる
		yield return new WaitForEndOfFrame();
		
		GashaDo[] result = (GashaDo[])SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gasha_do];
		m_RestDisplayNum = result.Length;

		// Set in both the bundle-success and the fallback branch; the wait loop below depends on
		// it.
		bool loadDone = false;
		
		string path = GetGashaEffectObject( result );

		if( path != null )
		{
			SingletonBase<AssetBundleLoadHelper>.GetInstance().Load
				( 
				 path,
				 AssetBundleLoadHelper.GetAssetNameFromPath( path ),
				 delegate( GameObject data, bool success )
				 {
					if( success )
					{
						m_GashaEffectObject = data;
						CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.Front,m_GashaEffectObject.transform, false);
						m_GachaEffectAnimation = m_GashaEffectObject.GetComponent<GachaEffectAnimation>();
						loadDone = true;
					}
					else
					{
						//オブジェクトの初期化
						GameObject origObj = (GameObject)Resources.Load(path);
						
						m_GashaEffectObject = (GameObject)Instantiate( origObj );
						
						CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.Front,m_GashaEffectObject.transform, false);
						
						//ガシャ演出
						m_GachaEffectAnimation = m_GashaEffectObject.GetComponent<GachaEffectAnimation>();
						
						loadDone = true;
					}
				 } 
				 );
		}

		
		while (!loadDone)
		{
			yield return null;
		}
		
		yield return new WaitForEndOfFrame();
		//カードデータパック出力
		ClearCharaDataPacks();
		
		m_CharaDataPacks = new List<CharaDataPack>();

		if ( m_GachaEffectAnimation != null )
		{
			//パックカードのロード
			LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);
			// Packs load one at a time, each waiting until IsLoading clears, behind a loading
			// screen.
			for( int i = 0, iLength = m_RestDisplayNum; i < iLength; ++i)
			{
				int cardId = result[i].obj_id;
				CharaDataPack pack = new CharaDataPack();
				
				// スキル経験値は演出を再生する前の値を渡す
				pack.Load( new UserCardData(cardId, result[i].grow_skill_exp, false, 0), false );
				
				while( pack.IsLoading )
				{
					yield return new WaitForEndOfFrame();
				}
				
				m_CharaDataPacks.Add( pack );
			}
			
			LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);
		}
		
		if ( m_GachaEffectAnimation != null )
		{
			// Init must run before Play so the first card and its grow data are set when the
			// animation starts.
			m_GachaEffectAnimation.Init( m_CharaDataPacks, result );
			m_GachaEffectAnimation.Play( 0, -1, 1, 0, 0 );
		}

		//準備完了
		m_IsEffectPlay = true;
		
		m_IsPrepare = false;
		
		StartCoroutine( OnEffectMain() );
	}

	private string GetGashaEffectObject( GashaDo[] result )
	{
		if( m_GashaType == GachaExchangeWindow.PaymentType.Pecos )
		{
			//ペコス演出
			return "prefabs/gasyamachine/pekosu_gasha";
		}
		else if( m_GashaType == GachaExchangeWindow.PaymentType.Gem )
		{
			//ジェム演出
			List<GashaDo> cardGetList = new List<GashaDo>();

			cardGetList.AddRange( result );

			// Any drawn character whose master Rare is 1 switches to a weighted random pick.
			bool isRare = cardGetList.Any( l => CardMasterData.GetMasterData( l.chara_id ).Rare == 1 );
			
			//★☆もない場合
			if( isRare == false )
			{
				return "prefabs/gasyamachine/jem_nor_gasha";
			}
			//★☆のミックス時
			else
			{
				// Random.Range with ints excludes the maximum. Example: weights 70 and 30 give num
				// 0 to 99, where 0 to 69 picks the normal machine and 70 to 99 picks the cu
				// machine; with both weights 0, num is 0 and the cu machine is chosen.
				int num = UnityEngine.Random.Range( 0, m_NormalProbability + m_SpProbability );
				if( num < m_NormalProbability )
				{
					return 	"prefabs/gasyamachine/jem_nor_gasha";
				}
				else
				{
					return 	"prefabs/gasyamachine/jem_cu_gasha";
				}
			}
		}

		//バグ回避としてpecos版を表示させてる
		return "prefabs/gasyamachine/pekosu_gasha";
	}
	
	private IEnumerator OnEffectMain()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		
		// Buttons stay hidden until any running screen fade reaches None.
		if( SingletonMonoBehaviour<FadeManager>.IsExist )
		{
			//フェード演出が終了するまで待つ
			while( SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.None )
			{
				yield return wait;
			}
		}

		if( m_InputButton != null )
		{
			m_InputButton.Show();
		}

		if( m_SkipButton != null )
		{
			m_SkipButton.SetActive ( true );
		}
		
		// Polled each frame; OnEffectNextInIdle and OnEffectSkip end it.
		while( m_IsEffectPlay )
		{
			yield return wait;
		}

		ChangeToResult();
	}
	
	//ガシャ演出を破壊する
	public void DeleteEffect()
	{
		if( m_GachaEffectAnimation != null )
		{
			m_GachaEffectAnimation.DestroySkillObject();

			m_GachaEffectAnimation.DestroyManagementParticleObjList(); 
		}
		
		if( m_GashaEffectObject != null )
		{
			Destroy( m_GashaEffectObject );
		}

		m_GashaEffectObject = null;
		
		m_GachaEffectAnimation = null;

		ClearCharaDataPacks();
	}

	public void ChangeToResultByBackKey()
	{
		// The back key only acts while the skip button is visible and the effect is still running.
		if( m_SkipButton == null || m_SkipButton.activeSelf != true )
		{
			return;
		}

		if( m_IsEffectPlay == false )
		{
			return;
		}

		OnEffectSkip();
	}
	
	//結果出力に移行する
	private void ChangeToResult()
	{
		// m_IsView is set by PrepareEffect and cleared here, so the scene switches once per
		// prepared effect.
		if( m_IsView == false )
		{
			return;
		}
		
		if( m_InputButton != null )
		{
			m_InputButton.Hide();
		}

		if( m_SkipButton != null )
		{
			m_SkipButton.SetActive ( false );
		}
		
		m_IsView = false;

		SingletonMonoBehaviour<GachaSceneManager>.GetInstance().ChangeExecMode( GachaSceneManager.ExecMode.GachaResult);
	}
	
	public void OnEffectNext()
	{
		// Taps during Start, SpEffect or TrailSP are ignored; the normal and normal-trail states
		// jump to idle; the idle states move to the next card.
		switch ( m_GachaEffectAnimation.GetPlayingStateIndex () )
		{
			//カード化：待機
			case (int)GachaState.Start:
				break;
			
			//カード登場演出
			case (int)GachaState.NormalEffect:
			case (int)GachaState.TrailNM:
				OnEffectNextInNormalEffect();
				break;
			case (int)GachaState.SpEffect:
			case (int)GachaState.TrailSP:
				break;

			//待機状態
			case (int)GachaState.IdleNormal:
			case (int)GachaState.IdleSp:
				OnEffectNextInIdle();
				break;
		
			default:
				break;
		}
	}

	public void OnEffectNextInNormalEffect()
	{
		// Clears this card's particles before the idle state starts.
		m_GachaEffectAnimation.DestroyManagementParticleObjList();
		
		m_GachaEffectAnimation.PlayIdleAnimation();
	}

	public void OnEffectNextInIdle()
	{
		// Example: with 3 cards, idle taps go 3 to 2 and 2 to 1 while advancing cards, and the
		// third tap reaches 0 and ends the effect.
		m_RestDisplayNum--;
		
		//演出終了
		if( m_RestDisplayNum <= 0 )
		{
			m_IsEffectPlay = false;
		}
		//演出継続
		else
		{
			//スキルレベルの文字枠とスキル成長ゲージ、チップ・ダルの削除
			if( m_GachaEffectAnimation != null )
			{
				m_GachaEffectAnimation.DestroySkillObject();

				m_GachaEffectAnimation.DestroyManagementParticleObjList();
				
				// The index must advance before SetDisplayCard so the next card is drawn.
				m_GachaEffectAnimation.ChangeNextCardIndex();
				
				m_GachaEffectAnimation.SetDisplayCard();

				// Sets BGM to the fade-out volume immediately, with zero duration.
				SingletonMonoBehaviour<SoundManager>.GetInstance().FadeBgm( m_BGMFadeOutToVolumeInGashaEffect, 0.0f );

				m_GachaEffectAnimation.PlayTrailAnimation();
			}
		}
	}

	//スキップ：全演出を終了し、結果に移行する
	public void OnEffectSkip()
	{
		// Only clears the flag; OnEffectMain then calls ChangeToResult on its next check. Effect
		// objects are removed separately by DeleteEffect.
		m_IsEffectPlay = false;
	}

	public void FadeOutSkipButton()
	{
		if( m_SkipButton == null )
		{
			return;
		}
		
		MecanimAnimation animation = m_SkipButton.GetComponent<MecanimAnimation>();
		if( animation == null )
		{
			return;
		}
		
		// Plays the skip button's own MecanimAnimation from state 0, if it has one.
		animation.Play( 0, -1, 1, 0, 0 );
	}
}
