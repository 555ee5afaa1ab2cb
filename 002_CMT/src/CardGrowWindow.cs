/*
 * Plays one step of a card's skill-growth animation in a popup and chains to the next step through
 * CardGrowManager. Init resets all state, reads start and end levels, gauge rates and an
 * end-of-data flag, puts the gauge in its start state and hides the close button. After the open
 * animation, a coroutine plays the gauge from start to end and reveals the button once growth
 * stops. Pressing close either reports the end to the manager or sets m_IsNextData and closes;
 * OnCloseAnimationEnd then asks the manager for the next data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カード成長表示ウィンドウ.
/// </summary>
public class CardGrowWindow : PopupWindowBase
{
	// =============================================
	// 定数
	// =============================================
	/// <summary>初期化パラメーター.</summary>
	public class InitParameter : BaseParameter
	{
		/// <summary>
		/// Init dictionary keys. StartRate and EndRate must be boxed floats, the levels ints and
		/// IsEndData a bool. Missing keys keep the defaults reset at the top of Init.
		/// </summary>
		public const int CardId = 2; // カードID
		public const int StartLevel = 3; // スキルレベル
		public const int StartRate = 4; // スキルゲージ
		public const int EndLevel = 5; // 最後のスキルレベル
		public const int EndRate = 6; // 最後のスキルゲージ
		/// <summary>
		/// MaxLevel isn't stored. Init passes it straight to the gauge and falls back to EndLevel
		/// when it is absent.
		/// </summary>
		public const int MaxLevel = 7; // 最大のスキルレベル
		public const int IsEndData = 8; // 最後のデータかどうか
	}




	// =============================================
	// プロテクト変数
	// =============================================
	// カードID
	private int m_CardId = 0;

	// スキルレベル
	private int m_StartLevel = 1;
	// スキルゲージ
	private float m_StartRate = 0.0f;
	// スキルレベル
	private int m_EndLevel = 1;
	// スキルゲージ
	private float m_EndRate = 0.0f;
	// 最後のデータかどうか
	private bool m_IsEndData = false;
	// 次のデータを呼ぶかどうか
	private bool m_IsNextData = false;


	// =============================================
	// シリアライズ変数
	// =============================================
	/// <summary>カードビュワー .</summary>
	[SerializeField]
	private GrowCardIconViewer		m_CardViewer = null;
	/// <summary>スキルレベルゲージ.</summary>
	[SerializeField]
	private GrowSkillSliceGauge		m_SkillLevelGauge = null;
	/// <summary>閉じるボタン</summary>
	[SerializeField]
	private PopupButton				m_CloseButton = null;


	// =============================================
	// セットアップ
	// =============================================


	// =============================================
	// MonoBehaviour
	// =============================================
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}


	// =============================================
	// abstract function
	// =============================================
	/// <summary>初期化.</summary>
	public override void Init( Dictionary<int, object> initData )
	{
		// カードID
		m_CardId = 0;

		// スキルレベル
		m_StartLevel = 1;
		// スキルゲージ
		m_StartRate = 0.0f;
		// スキルレベル
		m_EndLevel = 1;
		// スキルゲージ
		m_EndRate = 0.0f;
		// 最後のデータ
		m_IsEndData = false;
		// 次のデータを呼ぶかどうか
		m_IsNextData = false;

		// Every field is reset before base init, so a reused window starts clean even when
		// initData is null.
		base.Init( initData );

		if( initData == null )
		{
			return;
		}
		
		// カードID
		if( initData.ContainsKey( InitParameter.CardId ) == true )
		{
			m_CardId = (int)initData[InitParameter.CardId];
		}
		
		// スキルレベル
		if( initData.ContainsKey( InitParameter.StartLevel ) == true )
		{
			m_StartLevel = (int)initData[InitParameter.StartLevel];
		}
		// スキルゲージ
		if( initData.ContainsKey( InitParameter.StartRate ) == true )
		{
			m_StartRate = (float)initData[InitParameter.StartRate];
		}
		// スキルレベル
		if( initData.ContainsKey( InitParameter.EndLevel ) == true )
		{
			m_EndLevel = (int)initData[InitParameter.EndLevel];
		}

		// スキルゲージ
		if( initData.ContainsKey( InitParameter.EndRate ) == true )
		{
			m_EndRate = (float)initData[InitParameter.EndRate];
		}

		// 最後のデータ
		if( initData.ContainsKey( InitParameter.IsEndData ) == true )
		{
			m_IsEndData = (bool)initData[InitParameter.IsEndData];
		}


		// スキルレベル
		int maxLevel = m_EndLevel;
		// For example, start level 2 and end level 4 with no MaxLevel gives a gauge that tops out
		// at 4.
		if( initData.ContainsKey( InitParameter.MaxLevel ) == true )
		{
			maxLevel = (int)initData[InitParameter.MaxLevel];
		}

		if( m_CardViewer != null )
		{
			m_CardViewer.SetCardId( m_CardId );
		}

		if( m_SkillLevelGauge != null )
		{
			// Only the start state is shown here; growth to the end values waits until the open
			// animation ends.
			m_SkillLevelGauge.SetInitView( m_StartLevel, m_StartRate, maxLevel, null );
		}
		
		Log.i( "@@ " + m_CardId + " : " + m_StartLevel + "(" + m_StartRate + ") => " + m_EndLevel + "(" + m_EndRate + ")" );

		// ボタン隠しておく
		this.HideButton();
	}

	/// <summary>開閉アニメーション完了を受けた後に呼ばれます.</summary>
	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();

		// 成長演出開始
		StartCoroutine( this.OnGrowingAnimation() );
	}
	/// <summary>閉じます.</summary>
	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();

		// 次のデータを呼ぶ
		if( m_IsNextData == true )
		{
			// Only OnClose's non-final branch sets m_IsNextData, and Init clears it. Any other
			// close therefore doesn't chain to the next data.
			SingletonBase<CardGrowManager>.GetInstance().OnNextData( this );
		}
	}

	// =============================================
	// コルーチン
	// =============================================
	/// <summary>スキル成長アニメーション.</summary>
	private IEnumerator OnGrowingAnimation()
	{
		if( m_SkillLevelGauge == null )
		{
			// Without a gauge, the button is shown at once so the window can still be closed.
			this.ShowButton();
			yield break;
		}
		
		// 成長開始
		m_SkillLevelGauge.PlayGrowing( m_EndLevel, m_EndRate );

		// Waits one frame at a time until the gauge reports it is no longer growing.
		while( m_SkillLevelGauge.IsGrowing == true )
		{
			yield return null;
		}

		// ボタン表示
		this.ShowButton();
	}


	// =============================================
	// private function
	// =============================================
	/// <summary>ボタンを隠す.</summary>
	private void HideButton()
	{
		if( m_CloseButton != null )
		{
			// Touch is disabled as well as hidden, so the button can't be pressed while growth
			// plays.
			m_CloseButton.SetTouchActive( false );
			m_CloseButton.Hide();
		}
	}
	/// <summary>ボタンを表示する.</summary>
	private void ShowButton()
	{
		if( m_CloseButton != null )
		{
			m_CloseButton.Show();
			m_CloseButton.SetTouchActive( true );
		}
	}
	
	
	// =============================================
	// イベント
	// =============================================
	/// <summary>一覧ウィンドウを閉じるだけしかできないボタン.</summary>
	public void OnClose()
	{
		// On the last step, both branches report the end to the manager with true. Only when the
		// manager's tutorial check returns false does this window also close and destroy itself.
		if( m_IsEndData == true )
		{
			// 押下後に動けないように
			if( SingletonBase<CardGrowManager>.GetInstance().IsNotLookTutorialGrowWindow() == true )
			{
				SingletonBase<CardGrowManager>.GetInstance().OnEndData( true );
			}
			else
			{
				// 最後のデータなら次のデータを呼ばないコールバック
				SingletonBase<CardGrowManager>.GetInstance().OnEndData( true );
				// 最後まで見たら閉じる
				CloseAndDestroy();
			}
		}
		else
		{
			// 次のデータを呼ぶことを伝える
			m_IsNextData = true;
			// 閉じる
			Close( false );
		}
	}

	/// <summary>キャンセル押した.</summary>
	public void OnCancelGrowing()
	{
		if( m_SkillLevelGauge == null )
		{
			return;
		}

		// Forwards the cancel to the gauge; this does nothing when no gauge is assigned.
		m_SkillLevelGauge.CancelGrowing();
	}
}
