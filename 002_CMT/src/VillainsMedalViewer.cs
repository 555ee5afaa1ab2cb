/*
 * Shows the count of MedalItem.Villains from GamePlayData's user_item_data entry, polling each
 * frame and redrawing only when the count changes; the text form uses digit grouping.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 悪役メダル表示クラス.
/// </summary>
public class VillainsMedalViewer : MonoBehaviour
{
    private const string END_DATE_FORMAT	=	"メダル有効期限 MM/dd HH:mmまで";

	[SerializeField] Text					m_EndDate;          // メダル期限
	[SerializeField] private NumberViewer 	m_NumberViewer;		// メダルビュワー
	[SerializeField] private Text			m_NumberText;		// メダルテキスト


	private int								m_ViewValue;		// 表示値

	/// <summary>
	/// 始動して初めてのフレーム更新前に呼ばれます.
	/// </summary>
	private void	Start()
	{
		m_ViewValue = -1;
		
		// 現在悪役メダル数を取得結果を表示.
		UpdateViewer( GetCurrentValue() );
	}

	/// <summary>
	/// フレーム更新前に呼ばれます.
	/// </summary>
	private void Update () 
	{
		// 現在悪役メダル数を取得.
		int value = GetCurrentValue();

		// 表示値に変更がないならreturn.
		if( value == m_ViewValue )
		{
			return;
		}

		// 悪役メダル数を取得結果を表示.
		UpdateViewer(value);
	}

	/// <summary>
	/// 現在所持悪役メダル量を取得します.
	/// </summary>
	private int GetCurrentValue()
	{
        // Expects api data holding a user_item_data entry; this lookup has no ContainsKey check.
        UserItemData userItemData = (UserItemData) SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];

		// A null entry shows as 0.
		if(userItemData == null)
		{
			return 0;
		}

		return userItemData.MedalCount(MedalItem.Villains);
	}

	/// <summary>
	/// 表示情報を更新します.
	/// </summary>
	protected	virtual	void	UpdateViewer( int value )
	{
		// Recorded so Update skips frames where the count is unchanged.
		m_ViewValue = value;

		if( m_NumberViewer != null )
		{
			m_NumberViewer.SetValue( value , false , true );
		}

		if( m_NumberText != null )
		{
			// N0 formats with no decimals and the current culture's group separator, e.g. 12345 as
			// "12,345".
			m_NumberText.text = string.Format( "{0:N0}", value) ;
		}
	}
}
