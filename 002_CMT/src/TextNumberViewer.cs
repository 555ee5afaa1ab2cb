/*
 * Shows the number as a UI Text string instead of sprites. On the first draw it builds a composite
 * format string from the zero-padding and comma options and sets the clamp limit. SetViewValue
 * then formats the clamped value, prefixes m_SignOnSymbol for positive values when that option is
 * on, and writes the text. The sorting overrides and ForcedUpdate do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextNumberViewer : NumberViewerBase
{
	[SerializeField]
	private Text			m_NumberText	= null;

	[SerializeField]
	private bool			m_IsSignOn		= false;

	// m_IsZeroとコンマ区切りは同時に使用できません
	[SerializeField, Header("0埋めとカンマ区切りは同時に使用不可")]
	private bool			m_IsCommaOn		= false;

	[SerializeField, Header("編集禁止")]
	private string			m_NumberFormat	= string.Empty;

	[SerializeField]
	private string			m_SignOnSymbol	= "×";
	
	public override void SetEnable(bool flag)
	{
		if (m_NumberText != null)
		{
			m_NumberText.enabled = flag;
		}
	}
	
	public override void SetSortingCanvas(CanvasOrderList.CanvasKind canvasKind)
	{
	}
	
	public override void SetSortingOrder(int sortingOrder)
	{
	}
	
	public override void SetSortingOrder(CanvasOrderList.CanvasKind canvasKind, int sortingOrder)
	{
	}

	/// <summary>
	/// Builds "{0}", "{0:D" plus m_MaxDigit plus "}", or "{0:N0}"; m_MaxDigit 5 with padding gives
	/// {0:D5}, so 42 shows as 00042. Padding wins when both options are set.
	/// </summary>
	protected void UpdateViewFormat()
	{
		m_NumberFormat = string.Empty;
		AppUtils.ClearCommonStringBuilder();
		AppUtils.CommonStringBuilder.Append("{0");

		// m_IsZeroとコンマ区切りは同時に使用できません
		if (m_IsZero)
		{
			AppUtils.CommonStringBuilder.Append(":D" + m_MaxDigit);
		}
		else if (m_IsCommaOn)
		{
			AppUtils.CommonStringBuilder.Append(":N0");
		}

		AppUtils.CommonStringBuilder.Append("}");
		m_NumberFormat = AppUtils.CommonStringBuilder.ToString();
		AppUtils.ClearCommonStringBuilder();
	}

	protected override void SetViewValue(int value)
	{
		m_ViewNum		= value;		// ここはamount到達時にm_ViewNumを丸めるため使用注意
		CreateNumberViewData();

		if (m_ViewNum > m_ViewMaxNum)
		{
			m_ViewNum = m_ViewMaxNum;
		}

		string numText	= string.Format(m_NumberFormat, m_ViewNum);

		int digit		= 0;
		// The digit count uses the argument as passed, before the clamp; with padding it is
		// m_MaxDigit.
		if (value < 0)
		{
			value = -value;
		}
		if (m_IsZero)
		{
			digit		= m_MaxDigit;
		}
		else
		{
			do
			{
				int number = value % 10;
				value /= 10;
				digit++;
			}
			while (value > 0);
		}

		// Zero and negative values get no symbol; negatives keep the minus sign produced by
		// formatting.
		if (m_IsSignOn && m_ViewNum > 0)
		{
			numText = m_SignOnSymbol + numText;
		}

		m_ViewDigit	= digit;
		if (m_NumberText != null)
		{
			m_NumberText.text	= numText;
		}
	}

	public override void SetColor(float r, float g, float b)
	{
		if (m_NumberText == null)
		{
			return;
		}

		Color color				= m_NumberText.color;
		// Input is on the 0 to 255 scale and the existing alpha is kept; SetAlpha takes 0 to 1
		// instead.
		color.r					= r / 255f;
		color.g					= g / 255f;
		color.b					= b / 255f;
		m_NumberText.color		= color;
	}

	public override void SetAlpha(float a)
	{
		if (m_NumberText == null)
		{
			return;
		}

		Color color				= m_NumberText.color;
		color.a					= a;
		m_NumberText.color		= color;
	}
	
	// 強制的に更新させる
	public override void ForcedUpdate()
	{
	}

	private void CreateNumberViewData()
	{
		if (m_InitializeInPlay)
		{
			return ;
		}

		m_InitializeInPlay	= true;
		UpdateViewFormat();
		m_ViewMaxNum = GetMaxValue(m_MaxDigit);
	}
}
