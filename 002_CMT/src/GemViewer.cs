/*
 * Shows the player's paid, free or combined gem count from the shared user info, polling each
 * frame and redrawing only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemViewer : MonoBehaviour
{
	[SerializeField]
	private NumberViewer m_NumberViewer;
	[SerializeField]
	private UnityEngine.UI.Text m_NumberText;

	private int m_ViewValue = 0;

	[SerializeField]
	private GemKind m_Kind = GemKind.Total;
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		m_ViewValue = -1;
		UpdateViewer(GetCurrentValue());
	}

	/// <summary>
	/// 現在を見て、更新する
	/// </summary>
	private void Update()
	{
		int value = GetCurrentValue();
		if (value == m_ViewValue)
		{
			return;
		}

		UpdateViewer(value);
	}

	// 値取得
	private int GetCurrentValue()
	{
		// Without a user_info entry, the display falls back to 0.
		if(!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))		// 無かったら.
		{
			//ないから表示リセット
			return 0;
		}

		UserInfo user =  SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info] as UserInfo;

		if( m_Kind == GemKind.Paid )
		{
			return user.paid_gem;
		}
		else
		if( m_Kind == GemKind.Free )
		{
			return user.free_gem;
		}

		// Total, like any kind other than Paid or Free, sums both counts, so 30 paid and 70 free
		// show 100.
		return user.paid_gem + user.free_gem;
	}

	/// <summary>
	/// 実際の表示更新
	/// </summary>
	/// <param name="value">Value.</param>
	protected virtual void UpdateViewer(int value)
	{
		m_ViewValue = value;

		if (m_NumberViewer != null)
		{
			m_NumberViewer.SetValue(value, false, true);
		}

		if (m_NumberText != null)
		{
			// Unlike the N0 format used by the point viewers, this adds no group separators.
			m_NumberText.text = value.ToString();
		}
	}

	public enum GemKind : byte
	{
		Paid,// 有料	
		Free,// 無料
		Total,// 合計
	}
}
