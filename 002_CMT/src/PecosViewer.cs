/*
 * Shows the user's pecos from GamePlayData's user_info entry minus a display offset, drawing
 * through a NumberViewer and/or a Text. Start draws once; Update redraws only when the computed
 * value differs from the last drawn one, and ChangeAnimationState redraws at once with the new
 * animation setting.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// ペコス表示クラス.
/// </summary>
public class PecosViewer : MonoBehaviour
{
	[SerializeField] private NumberViewer 			m_NumberViewer;		// ペコスビュワー
	[SerializeField] private Text					m_NumberText;		// ペコステキスト


	private int 									m_ViewValue;		// 表示値
	private int										m_SubtractionValue;	// 減算値.

	// アニメーションするかしないか.
	protected bool									m_isAnimation;

	/// <summary>
	/// 始動して初めてのフレーム更新前に呼ばれます.
	/// </summary>
	private void	Start()
	{
		m_ViewValue = -1;
		
		// 現在ペコス数を取得結果を表示.
		UpdateViewer( GetCurrentValue() , m_isAnimation);
	}

	/// <summary>
	/// フレーム更新前に呼ばれます.
	/// </summary>
	private void Update () 
	{
		// 現在ペコス数を取得.
		int value = GetCurrentValue();

		// 表示値に変更がないならreturn.
		if( value == m_ViewValue )
		{
			return;
		}

		// ペコス数を取得結果を表示.
		UpdateViewer(value , m_isAnimation);
	}

	/// <summary>
	/// 表示減算する数字をセットする. 
	/// </summary>	
	public	void	SubDisplayNumber( int value )
	{
		// Takes effect on the next Update, which sees a new value and redraws.
		m_SubtractionValue = value;
	}

	/// <summary>
	/// ペコスメーター内アニメ中か調べる. 
	/// </summary>	
	public bool IsPlayingAddAnimation()
	{
		// False when no number viewer is assigned.
		if(m_NumberViewer != null)
		{
			return m_NumberViewer.IsPlaying;
		}

		return false;
	}

	/// <summary>
	/// アニメーションするしないを変えて再計算する. 
	/// </summary>
	public	void	ChangeAnimationState( bool state )
	{
		m_isAnimation = state;

		int value = GetCurrentValue();
		UpdateViewer( value , m_isAnimation );
	}

	/// <summary>
	/// 現在所持ペコス量を取得します.
	/// </summary>
	private int GetCurrentValue()
	{
		// With no api data or no user_info entry the result is 0 and the offset is not subtracted.
		if( SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData == null )
		{
			return 0;
		}

		// ユーザー情報を取得.
		if( SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey
			( ApiDataType.user_info ) == false )
		{
			return 0;
		}

		// Example: pecos 500 with offset 120 shows 380.
		UserInfo userInfo = 
			( UserInfo ) SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

		return ( userInfo.pecos - m_SubtractionValue );
	}

	/// <summary>
	/// 表示情報を更新します.
	/// </summary>
	protected	virtual	void	UpdateViewer( int value , bool isAnimation = false)
	{
		// Recorded so Update skips frames where the value is unchanged.
		m_ViewValue = value;

        if( m_NumberViewer != null )
        {
			m_NumberViewer.SetValue(value, isAnimation, true);
        }

        if( m_NumberText != null )
		{
			m_NumberText.text = value.ToString();
		}
	}
}
