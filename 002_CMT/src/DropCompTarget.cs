/*
 * Controls the effects on the item list's central target: the next-reward viewer, an OK image
 * toggled by alpha, a particle effect and the pot-full animation. Awake hides all of them and
 * freezes the pot animator. Prev and both Next overloads reset the OK image and the pot effect;
 * End hides the viewer and either plays the pot-full animation first or goes straight to
 * OnChangeEnd, which shows the pot effect and the OK image. PlayPotFull runs its animation in a
 * coroutine that only one caller can start at a time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 獲得アイテム一覧の、中央にいるカマエルを管理
/// カマエル周りの、残り個数が0の時のエフェクト、
/// 次の報酬アイテム
/// </summary>
public class DropCompTarget : MonoBehaviour
{
	#region SerializeField
	//---------------------------------------------------------------
	// ポットが満タンになった時に出すエフェクト
	[SerializeField]
	private GameObject m_PotFullObject;
	[SerializeField]
	private Animator m_PotFullAnimator;
	//---------------------------------------------------------------
	[SerializeField] private ParticleSystem	_particleEffect = null;	// パーティクルエフェクト
	//---------------------------------------------------------------
	[SerializeField]
	private UnityEngine.UI.Image m_OkImage;
	[SerializeField]
	private NextDropCompViewer m_NextViewer;
	#endregion //SerializeField

	/// <summary>
	/// Set by PlayPotFull and cleared by the coroutine; a PlayPotFull call made while it is set is
	/// ignored, and that call's callback never runs.
	/// </summary>
	private bool m_IsPlayPotFull;

	private void Awake()
	{
		if ( m_PotFullAnimator != null )
		{
			// 満タン演出は最初は次を入れ替える時に再生
			m_PotFullAnimator.speed = 0.0f;
		}
		if ( m_PotFullObject != null )
		{
			m_PotFullObject.SetActive( false );
		}
		if ( m_NextViewer != null )
		{
			m_NextViewer.Hide();
		}
		if ( m_OkImage != null )
		{
			Helper.SetAlpha( m_OkImage, 0.0f );
		}
	}

	/// <summary>
	/// 次の景品に切り替えの直前
	/// </summary>
	public void Prev()
	{
		if ( m_NextViewer != null )
		{
			m_NextViewer.Hide();
		}
		if ( m_OkImage != null )
		{
			Helper.SetAlpha( m_OkImage, 0.0f );
		}
		if ( m_PotFullObject != null && m_PotFullObject.activeSelf )
		{
			// 満タン演出もOFFに
			m_PotFullObject.SetActive( false );
		}
	}

	/// <summary>
	/// 次の報酬に切り替える場合
	/// </summary>
	public void Next( EventNextRewardInfo.Reward next )
	{
		// 次の報酬のアイコンを表示する
		if ( m_NextViewer != null )
		{
			m_NextViewer.Show( next );
		}
		if ( m_OkImage != null )
		{
			Helper.SetAlpha( m_OkImage, 0.0f );
		}
		if ( m_PotFullObject != null && m_PotFullObject.activeSelf )
		{
			// 満タン演出もOFFに
			m_PotFullObject.SetActive( false );
		}
	}

	public void Next( EventRewardInfo info, int currentTotalDrop )
	{
		// 次の報酬のアイコンを表示する
		if ( m_NextViewer != null )
		{
			m_NextViewer.Show( info, currentTotalDrop );
		}
		if ( m_OkImage != null )
		{
			Helper.SetAlpha( m_OkImage, 0.0f );
		}
		if ( m_PotFullObject != null && m_PotFullObject.activeSelf )
		{
			// 満タン演出もOFFに
			m_PotFullObject.SetActive( false );
		}
	}

	/// <summary>
	/// 次の報酬が存在しない場合は終了
	/// </summary>
	public void End( bool isPotFullPlay = false )
	{
		if ( m_NextViewer != null )
		{
			m_NextViewer.Hide();
		}

		if ( isPotFullPlay )
		{
			// 切り替わり終了で満タンポットを再生するならここで再生
			PlayPotFull( OnChangeEnd );
		}
		else
		{
			// すぐに終了
			OnChangeEnd();
		}
	}

	private void OnChangeEnd()
	{
		// After End(true) the pot object is already active from PlayPotFull, so only the OK image
		// changes; otherwise the object is switched on here with the animator at 1000 times normal
		// speed.
		if ( m_PotFullObject != null && m_PotFullObject.activeSelf == false ) 
		{
			// 満タン演出を激しくループ再生
			m_PotFullObject.SetActive( true );
			m_PotFullAnimator.speed = 1000.0f;
		}
		if ( m_OkImage != null )
		{
			Helper.SetAlpha( m_OkImage, 1.0f );
		}

	}
	#region 処理/パーティクルエフェクト
	public void ShowParticle()
	{
		if( _particleEffect != null ){ _particleEffect.Play(); }
	}

	public void HideParticle()
	{
		if( _particleEffect != null ){ _particleEffect.Stop(); }
	}
	#endregion //処理/パーティクルエフェクト

	/// <summary>
	/// 満タン演出再生中
	/// </summary>
	public bool IsPlayingPotFull { get { return m_IsPlayPotFull; } }

	/// <summary>
	/// カマエルが景品を全てゲットした時の
	/// チャリンチャリンで満タンになって飛び出る演出
	/// カマエルの現在の演出を上書きする
	/// </summary>
	public void PlayPotFull( Action callback )
	{
		if ( m_IsPlayPotFull ) { return; }

		m_IsPlayPotFull = true;
		StartCoroutine( OnPlayPotFull( callback ) );
	}

	private IEnumerator OnPlayPotFull( Action callback )
	{
		// The animation plays only when an animator exists and the pot object is absent or hidden;
		// in any other case the coroutine goes straight to the callback.
		if ( m_PotFullAnimator != null &&
				( m_PotFullObject == null || m_PotFullObject.activeSelf == false ) )
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame();
			if ( m_PotFullObject != null )
			{
				m_PotFullObject.SetActive( true );
			}
			m_PotFullAnimator.speed = 1.0f;
			m_PotFullAnimator.Play( "DropInfoBoardFx", 0, 0.0f );

			// One frame passes so that GetCurrentAnimatorStateInfo reports the newly started state
			// instead of the previous one.
			yield return wait;

			// normalizedTime reaches 1 at the end of the first pass through the state, so this
			// waits for one full play and then half a second more.
			while ( m_PotFullAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f ) 
			{
				yield return wait;
			}
			yield return new WaitForSeconds( 0.5f );
		}

		// Cleared before the callback so that the callback may start another pot-full play.
		m_IsPlayPotFull = false;

		if ( callback != null )
		{
			callback(); // 上書くアニメーションが無いなら、終了してもらう
		}
	}
}
