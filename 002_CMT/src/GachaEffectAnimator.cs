/*
 * Plays a queue of cards one after another. Play copies the packs, IinitializeAndPlay resets the
 * counter, and PlayNextCard sets the renderer and starts the card and effect animations.
 * OnNextCard is hooked as the card animation's stop event, so each finished card starts the next
 * until all are shown, and then Stop runs. IsPlaying is false between cards and after the last
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaEffectAnimator : MonoBehaviour
{
	[SerializeField]
	private MecanimAnimation m_CardAnimation;

	[SerializeField]
	private ParticleAnimation m_FxAnimation;

	[SerializeField]
	private CardRenderer m_CardRenderer;

	private int m_CardNum = 0;

	private int m_Counter = 0;
	
	private bool m_IsPlaying = false;
	
	private List<CharaDataPack> m_CharaDataPacks = new List<CharaDataPack>();

	public bool IsPlaying
	{
		get { return m_IsPlaying; }
	}

	public void Play( CharaDataPack cardPack )
	{
		m_CharaDataPacks.Clear();
		
		if( cardPack == null )
		{
			return;
		}
		
		m_CharaDataPacks.Add( cardPack );
		
		IinitializeAndPlay();
	}
	
	public void Play( List<CharaDataPack> cardPacks )
	{
		m_CharaDataPacks.Clear();
		
		if( cardPacks == null )
		{
			return;
		}
		
		m_CharaDataPacks.AddRange( cardPacks.ToArray() );
		
		IinitializeAndPlay();
	}

	private void IinitializeAndPlay()
	{
		m_CardNum = m_CharaDataPacks.Count;
		
		m_Counter = 0;
		
		m_IsPlaying = false;
		
		// An empty list leaves IsPlaying false and plays nothing.
		if( m_CardNum > 0 )
		{
			PlayNextCard();
		}
	}

	private void PlayNextCard()
	{
		m_IsPlaying = true;
		
		if( m_CardRenderer != null )
		{
			m_CardRenderer.Set( m_CharaDataPacks[ m_Counter ], m_CharaDataPacks[ m_Counter ].Rarity == CardDataDefine.Rarity.Villains );
		}
		
		if( m_CardAnimation != null )
		{
			m_CardAnimation.OnStopEvent = OnNextCard;
			m_CardAnimation.Play( 0, -1, 1, 0, 0 );
		}

		if( m_FxAnimation != null )
		{
			m_FxAnimation.Play( 0, 1, 1, 0 );
		}
	}
	
	public void Stop()
	{
		if( m_CardAnimation != null )
		{
			// The stop event is cleared before Stop, so stopping does not re-enter OnNextCard.
			m_CardAnimation.OnStopEvent = null;
			m_CardAnimation.Stop();
		}
		
		if( m_FxAnimation != null )
		{
			m_FxAnimation.Stop();
		}
	}
	
	private void OnNextCard()
	{
		m_IsPlaying = false;
		
		m_Counter++;
		
		if( m_Counter >= m_CardNum )
		{
			Stop();
			return;
		}
		
		PlayNextCard();
	}
}
