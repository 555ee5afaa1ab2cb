/*
 * Shows the life-recovery countdown from the LifeManager singleton as minutes and seconds, or a
 * max label in place of the numbers when life is neither infinite nor recovering and forced
 * display is off. Start sets the visible widgets and draws once. Update then re-checks visibility
 * each frame and passes the infinity timer, the recovery timer or zero to UpdateViewer.
 * UpdateViewer splits the seconds into two fields and writes a widget only when its field changed,
 * keeping the last written values in m_Minuts and m_Seconds.
 */
using UnityEngine.UI;
using UnityEngine;
/// <summary>
/// 命回復時刻表示クラス.
/// </summary>
public class LifeRecoverTimeViewer : MonoBehaviour
{
	[SerializeField] private NumberViewer 	m_MinutesNumber;
	[SerializeField] private NumberViewer 	m_SecondsNumber;
	[SerializeField] private GameObject 	m_ColonImage;
	[SerializeField] private GameObject 	m_MaxText;

	[SerializeField] private Text			m_MinutesText;
	[SerializeField] private Text			m_SecondsText;


	protected bool 							m_IsShowRecoverCount = true;			//!< 回復時刻を表示する場合はTrue false表示する場合はFalse.
	protected bool							m_IsForciblyShowRecoverCount = false;	//!< 強制的に全回復時刻を表示する場合はTrue　しない場合はFalse.
	
	/// <summary>
	/// Both start at 0, so a first UpdateViewer(0) writes nothing and widgets keep their scene
	/// values until a non-zero time arrives.
	/// </summary>
	private int 							m_Seconds;				            // 秒.
	private int 							m_Minuts;				            // 分.

	/// <summary>
	/// 始動して初めてのフレーム更新前に呼ばれます.
	/// </summary>
	private void	Start()
	{
		// 回復メッセージ表
		InitShowRecoverCount();

		// プレイヤー命情報を取得.
		if( SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife )
		{
			UpdateViewer( ( int )SingletonMonoBehaviour<LifeManager>.GetInstance().InfinityTimerSeconds );
		}
		else
		{
			UpdateViewer( ( int )SingletonMonoBehaviour<LifeManager>.GetInstance().TimerSeconds );
		}
	}

	/// <summary>
	/// 全回復メッセージ表示初期化.
	/// </summary>
	protected	void	InitShowRecoverCount()
	{
		// Unlike CheckShowChange, this applies the widget state on every call, whatever
		// m_IsShowRecoverCount already holds, so Start always sets all four widgets.
		if( SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife == false &&
		    SingletonMonoBehaviour<LifeManager>.GetInstance().IsRecover == false &&
            m_IsForciblyShowRecoverCount == false )
		{
			m_IsShowRecoverCount = false;
			if( m_MinutesNumber != null )
			{
				m_MinutesNumber.SetEnable(false);
			}
			if( m_SecondsNumber != null )
			{
				m_SecondsNumber.SetEnable(false);
			}
			if( m_ColonImage != null )
			{
				m_ColonImage.SetActive(false);
			}
			if( m_MaxText != null )
			{
				m_MaxText.SetActive(true);
			}
		}
		else
		{
			m_IsShowRecoverCount = true;
			if( m_MinutesNumber != null )
			{
				m_MinutesNumber.SetEnable(true);
			}
			if( m_SecondsNumber != null )
			{
				m_SecondsNumber.SetEnable(true);
			}
			if( m_ColonImage != null )
			{
				m_ColonImage.SetActive(true);
			}
			if( m_MaxText != null )
			{
				m_MaxText.SetActive(false);
			}
		}
	}

	/// <summary>
	/// フレーム更新前に呼ばれます.
	/// </summary>
	private void Update () 
	{
		// 回復メッセージ表示設定チェック.
		CheckShowChange();

		// プレイヤー命情報を取得.
		if( SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife )
		{
			UpdateViewer( ( int )SingletonMonoBehaviour<LifeManager>.GetInstance().InfinityTimerSeconds );
		}
		else
		{
			if( SingletonMonoBehaviour<LifeManager>.GetInstance().IsRecover == false )
			{
				// Resets the display to 0:00 once when recovery stops; later frames skip the call
				// because both cached fields are already zero.
				if( m_Seconds != 0 || m_Minuts != 0 )
				{
					UpdateViewer( 0 );
				}
			}
			else
			{
				UpdateViewer( ( int )SingletonMonoBehaviour<LifeManager>.GetInstance().TimerSeconds );
			}
		}
	}

	/// <summary>
	/// メータを更新します.
	/// </summary>
	protected	virtual	void	UpdateViewer( int totalSeconds )
	{
		int minuts = 0 ;
		int seconds = 0;

		// Zero or negative input leaves both fields at 0, showing 0:00.
		if( totalSeconds > 0 )
		{
			// From one hour up the two fields hold hours and minutes instead: 3725 s becomes 62,
			// giving 1 and 2 (1 h 2 min); below an hour, 125 s gives 2 and 5.
			if( totalSeconds >= (60*60) )
			{
				// 分だけ表示する.
				totalSeconds = totalSeconds / 60 ;
			}

			minuts = totalSeconds / 60 ;
			seconds = totalSeconds % 60 ;
		}

		// Writes only on change, so an unchanged field does not restart the NumberViewer each
		// frame.
		if( m_Minuts != minuts )
		{
			m_Minuts = minuts;
			if( m_MinutesNumber != null )
			{
				m_MinutesNumber.SetValue( minuts , false , true );
			}
			if(m_MinutesText != null)
			{
				m_MinutesText.text = minuts.ToString();
			}
		}

		if( m_Seconds != seconds )
		{
			m_Seconds = seconds;
			if( m_SecondsNumber != null )
			{
				m_SecondsNumber.SetValue( seconds , false , true );
			}
			if(m_SecondsText != null)
			{
				m_SecondsText.text = seconds.ToString();
			}
		}
	}

	/// <summary>
	/// 回復メッセージ表示の変化をチェックする.
	/// </summary>
	protected	void	CheckShowChange()
	{
		if( SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife == false && 
		    SingletonMonoBehaviour<LifeManager>.GetInstance().IsRecover == false &&
            m_IsForciblyShowRecoverCount == false )
		{
			// Switches widgets only on a change of state, so nothing is re-activated every frame.
			if( m_IsShowRecoverCount == true )
			{
				m_IsShowRecoverCount = false;
				if( m_MinutesNumber != null )
				{
					m_MinutesNumber.SetEnable(false);
				}
				if( m_SecondsNumber != null )
				{
					m_SecondsNumber.SetEnable(false);
				}
				if( m_ColonImage != null )
				{
					m_ColonImage.SetActive(false);
				}
				if( m_MaxText != null )
				{
					m_MaxText.SetActive(true);
				}
			}
		}
		else
		{
			if( m_IsShowRecoverCount == false )
			{
				m_IsShowRecoverCount = true;
				if( m_MinutesNumber != null )
				{
					m_MinutesNumber.SetEnable(true);
				}
				if( m_SecondsNumber != null )
				{
					m_SecondsNumber.SetEnable(true);
				}
				if( m_ColonImage != null )
				{
					m_ColonImage.SetActive(true);
				}
				if( m_MaxText != null )
				{
					m_MaxText.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// 強制的に全回復時刻を表示する状態にするのかのフラグをセットする. 
	/// </summary>	
	public	void	SetForciblyShowRecoverCountFlag( bool flag )
	{
		// Not applied at once; the next Update's CheckShowChange reads it and switches the
		// widgets.
		m_IsForciblyShowRecoverCount = flag;
	}
}
