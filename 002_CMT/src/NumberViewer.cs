/*
 * Draws an integer as a row of sprite glyphs laid out right to left: one preassigned object per
 * digit, optional comma objects between groups of three digits, and an optional sign object.
 * CreateNumberViewData wraps the serialized GameObjects in NumberViewData once, after the flag is
 * reset in Awake. SetViewValue, driven by the base class, then picks the digit sprites and shows
 * or hides zero padding, commas and the sign. It relays out only when the shown digit count or
 * sign visibility changes. UpdateNumberPositioning places the glyphs leftward from the origin and
 * records the total width, which SetViewPosition uses to shift the transform for right, center or
 * left alignment.
 */
using UnityEngine;

public class NumberViewer : NumberViewerBase
{
	public enum ViewMode
	{
		None,
		SpriteRenderer,
		Image,
	};

	/// <summary>
	/// The numeric value matters: SetViewPosition multiplies by it, which gives shifts of none,
	/// half the width and the full width for Right, Center and Left.
	/// </summary>
	public enum ViewAlign
	{
		Right,
		Center,
		Left,
	}

	public enum ViewUnit
	{
		_2D,
		_3D,
	}

	[SerializeField]
	protected ViewMode					m_ViewMode						= ViewMode.SpriteRenderer;
	[SerializeField]		
	protected CanvasOrderList.CanvasKind	m_CanvasKind					= CanvasOrderList.CanvasKind.Back;
	[SerializeField]		
	protected int						m_SorintOrder					= 0;
	[SerializeField, Header( "解像度を保って表示するか" )]
	protected bool						m_KeepAspect					= true;
	[SerializeField, Header( "1文字あたりの表示サイズ" )]
	protected Vector2					m_FontSize;
	[SerializeField, Header( "表示用数字画像:0～9" )]
	protected Sprite[]	m_NumberSprites = new Sprite[10] {null, null, null, null, null, null, null, null, null, null};

	[SerializeField, Header( "表示用記号画像:+" )]
	protected Sprite					m_PlusSprite					= null;
	[SerializeField, Header( "表示用記号画像:-" )]
	protected Sprite					m_MinusSprite					= null;
	[SerializeField, Header( "表示用記号画像:," )]
	protected Sprite					m_CommaSprite					= null;
	[SerializeField, Header( ", の表示倍率(数字画像と比べて)" ), Range( 0.1f, 1.0f )]
	protected float						m_CommmaViewScale				= 1.0f;
	[SerializeField, Header( ", の表示オフセット(数字画像と比べて)" )]
	protected Vector2					m_CommaViewOffset				= Vector2.zero;
	[SerializeField, Header( ", の両端の数字とのスペースの割合(カンマの画像サイズの何割分画像と被るか" ), Range( 0.0f, 0.4f )]
	protected float						m_CommmaViewSpace				= 0.0f;
	[SerializeField, Header( "数字間の割合(何割分被せるか" ), Range( 0.0f , 0.4f )]
	protected float						m_NumberViewSpace				= 0.0f;
	[SerializeField, Header( "表示位置" )]
	protected Vector3					m_ViewPosition					= Vector3.zero;
	[SerializeField, Header( "X軸整列位置" )]
	protected ViewAlign					m_ViewAlign						= ViewAlign.Right;
	[SerializeField, Header( "表示位置の倍率(3D=0.01f, 2d=1f)" )]
	protected ViewUnit					m_ViewPositionUnit				= ViewUnit._2D;

	[HideInInspector]
	public ViewMode						m_OldViewMode					= ViewMode.None;

	/// <summary>
	/// Size of the laid-out glyphs; x grows as UpdateNumberPositioning places each glyph, and
	/// SetViewPosition reads it for alignment.
	/// </summary>
	protected Vector2					m_MaxViewAreaSize				= Vector2.zero;
	/// <summary>
	/// Cached local scale, so the alignment shift in SetViewPosition matches the transform's scale.
	/// </summary>
	protected Vector3					m_ViewScale						= Vector3.one;

	[SerializeField, Header( "*編集禁止" )]
	protected GameObject[]				m_ViewNumberObjects				= null;
	/// <summary>
	/// Built from m_ViewNumberObjects in CreateNumberViewData; index 0 is the ones digit, index 1
	/// the tens, and so on.
	/// </summary>
	protected NumberViewData[]			m_ViewNumberList				= null;
	[SerializeField, Header( "*編集禁止" )]
	protected GameObject[]				m_ViewCommaObjects				= null;
	protected NumberViewData[]			m_ViewCommaList					= null;
	[SerializeField, Header( "*編集禁止" )]
	protected GameObject				m_ViewSignObject				= null;
	protected NumberViewData			m_ViewSign						= null;

#region MonoBehaviour methods

	protected override void Awake()
	{
		base.Awake();
		// Captures the scale set in the scene before any SetViewScale call.
		m_ViewScale = ThisTransform.localScale;
	}

	public override void SetEnable(bool flag)
	{
		// Makes sure the wrappers exist before toggling them; the digit loop runs up to
		// m_MaxDigit, so m_ViewNumberObjects must hold at least that many entries.
		CreateNumberViewData();
		if (m_ViewNumberList != null)
		{
			for (int index = 0; index < m_MaxDigit; index++ )
			{
				m_ViewNumberList[index].SetEnable(flag);
			}
		}

		if (m_ViewCommaList != null)
		{
			for (int index = 0, count = m_ViewCommaList.Length; index < count; index++)
			{
				m_ViewCommaList[index].SetEnable(flag);
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.SetEnable(flag);
		}
	}
#endregion // MonoBehaviour methods

	protected override void SetViewValue(int value)
	{
		CreateNumberViewData();
		bool isSignUpdate = false;
		// The sign change is detected against the previously shown value before m_ViewNum is
		// overwritten, because a sign flip can change the width without changing the digit count.
		if ((m_ViewNum < 0 && value >= 0) || (m_ViewNum >= 0 && value < 0))
		{
			isSignUpdate = true;
		}
		m_ViewNum = value;
		// Only the upper bound is clamped; for example, with m_MaxDigit 3 the value 1234 becomes
		// 999.
		if (m_ViewNum > m_ViewMaxNum)
		{
			m_ViewNum = m_ViewMaxNum;
			value = m_ViewNum;
		}

		int dataIndex = 0;

		if (m_ViewNumberList != null)
		{
			if (value < 0)
			{
				value = -value;
			}
			// A do-while loop is used so that a value of 0 still writes one '0' digit. Digits are
			// taken from the least significant upward: 507 sets index 0 to 7, index 1 to 0 and
			// index 2 to 5, leaving dataIndex at 3. The loop stops early if the value has more
			// digits than there are objects.
			do
			{
				int number = value % 10;
				if (m_ViewNumberList.Length <= dataIndex)
				{
					break;
				}
				m_ViewNumberList[dataIndex].SetSprite(m_NumberSprites[number]);
				m_ViewNumberList[dataIndex].SetVisible(true);
				value /= 10;
				dataIndex++;
			} while (value > 0);
			// Remaining slots show sprite 0 and are visible only when zero padding is on;
			// dataIndex then counts them too, so padded zeros get commas and layout width.
			for (int index = dataIndex; index < m_MaxDigit; index++)
			{
				m_ViewNumberList[index].SetSprite(m_NumberSprites[0]);
				m_ViewNumberList[index].SetVisible(m_IsZero);
				if (m_IsZero)
				{
					dataIndex++;
				}
			}
		}

		if (m_ViewCommaList != null)
		{
			// Commas needed for the counted digits: 4 to 6 digits give 1, and 7 to 9 give 2. Extra
			// comma objects are hidden, and all of them are hidden if no comma sprite is set.
			int commaLength = GetCommaLength(dataIndex);
			for (int index = 0, count = m_ViewCommaList.Length; index < count; index++)
			{
				m_ViewCommaList[index].SetSprite(m_CommaSprite);
				m_ViewCommaList[index].SetVisible((m_CommaSprite != null) && (index < commaLength));
			}
		}

		if (m_ViewSign != null)
		{
			// Zero counts as non-negative and shows the plus sprite if one is set.
			if (m_ViewNum >= 0)
			{
				m_ViewSign.SetSprite(m_PlusSprite);
				m_ViewSign.SetVisible(m_PlusSprite != null);
			}
			else
			{
				m_ViewSign.SetSprite(m_MinusSprite);
				m_ViewSign.SetVisible(m_MinusSprite != null);
			}

			// A sign change keeps forcing a relayout only when the new sign glyph is visible; for
			// example, going from 5 to -5 with no minus sprite set leaves isSignUpdate false.
			if (isSignUpdate)
			{
				isSignUpdate = m_ViewSign.IsVisible;
			}
		}
		else
		{
			isSignUpdate	= false;
		}

		// Relayout is skipped when the digit count and sign are unchanged; NumberViewerBase sets
		// m_ViewDigit to 0 before some calls, which forces this branch.
		if (m_ViewDigit != dataIndex || isSignUpdate)
		{
			m_ViewDigit = dataIndex;
			UpdateNumberPositioning();
		}
	}

	/// <summary>
	/// Values are passed on to SetColor255 unchanged; nothing happens until CreateNumberViewData
	/// has built the wrappers.
	/// </summary>
	public override void SetColor(float r, float g, float b)
	{
		if (m_ViewNumberList != null)
		{
			for (int index = m_ViewNumberList.Length - 1; index >= 0; index--)
			{
				m_ViewNumberList[index].SetColor(r, g, b);
			}
		}

		if (m_ViewCommaList != null)
		{
			for (int index = m_ViewCommaList.Length - 1; index >= 0; index--)
			{
				m_ViewCommaList[index].SetColor(r, g, b);
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.SetColor(r, g, b);
		}
	}

	public override void SetAlpha(float a)
	{
		CreateNumberViewData();
		if (m_ViewNumberList != null)
		{
			for (int index = m_ViewNumberList.Length - 1; index >= 0; index--)
			{
				m_ViewNumberList[index].SetAlpha(a);
			}
		}

		if (m_ViewCommaList != null)
		{
			for (int index = m_ViewCommaList.Length - 1; index >= 0; index--)
			{
				m_ViewCommaList[index].SetAlpha(a);
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.SetAlpha(a);
		}
	}

	public void SetFontSize(Vector2 size)
	{
		m_FontSize	= size;
		UpdateFontSize();
	}

	/// <summary>
	/// Commas get the font size times m_CommmaViewScale, so a 40x60 font at scale 0.5 gives a 20x30
	/// comma area, while digits and the sign get the full size. Since sizes change widths, the
	/// layout is redone at the end.
	/// </summary>
	private void UpdateFontSize()
	{
		if (m_ViewNumberList != null)
		{
			for (int index = m_ViewNumberList.Length - 1; index >= 0; index--)
			{
				if (m_ViewNumberList[index] == null)
				{
					continue;
				}
				m_ViewNumberList[index].SetSize(m_FontSize);
			}
		}

		if (m_ViewCommaList != null)
		{
			for (int index = m_ViewCommaList.Length - 1; index >= 0; index--)
			{
				if (m_ViewCommaList[index] == null)
				{
					continue;
				}
				m_ViewCommaList[index].SetSize(m_FontSize * m_CommmaViewScale);
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.SetSize(m_FontSize);
		}
		UpdateNumberPositioning();
	}
	                                        
	private void UpdateNumberPositioning()
	{
		// Layout starts at x = 0 and walks left. Each glyph's center goes at minus (width so far +
		// half its width - overlap), and then its width minus twice the overlap is added.
		m_MaxViewAreaSize.x		= 0.0f;
		m_MaxViewAreaSize.y		= m_FontSize.y;
		Vector2 viewSize		= Vector2.zero;
		float space				= 0.0f;
		int currentComma			= 0;

		for (int index = 0; index < m_ViewDigit; index++)
		{
			// A comma goes before digit index 3, 6, 9 and so on, to the left of each group of
			// three. For 1234 with 30-wide digits and no overlap, digits 0 to 2 sit at -15, -45
			// and -75 and the width reaches 90; then the comma is placed, then digit 3.
			if (m_CommaSprite != null && m_ViewCommaList != null && index >= 3 && (index - 3) % 3 == 0)
			{
				viewSize			= m_ViewCommaList[currentComma].ViewSize;
				space				= viewSize.x * m_CommmaViewSpace;

				// The comma offset moves only this comma's position and is not added to the
				// accumulated width.
				m_ViewCommaList[currentComma].SetPosition(new Vector3(
					-(m_MaxViewAreaSize.x + viewSize.x * 0.5f - space) + m_CommaViewOffset.x,
					m_CommaViewOffset.y, 0.0f));
				m_MaxViewAreaSize.x += viewSize.x - (space * 2);
				currentComma++; 
			}

			viewSize		= m_ViewNumberList[index].ViewSize;
			space			= viewSize.x * m_NumberViewSpace;

			m_ViewNumberList[index].SetPosition(new Vector3(
				-(m_MaxViewAreaSize.x + viewSize.x * 0.5f - space),
				0.0f, 0.0f));

			m_MaxViewAreaSize.x += viewSize.x - (space * 2);
		}

		// The sign sits left of the last digit with no overlap, and only when it is visible, so a
		// hidden sign takes no room.
		if (m_ViewSign != null && m_ViewSign.IsVisible)
		{
			viewSize = m_ViewSign.ViewSize;

			m_ViewSign.SetPosition(new Vector3(
				-(m_MaxViewAreaSize.x + viewSize.x * 0.5f),
				0.0f, 0.0f));

			m_MaxViewAreaSize.x += viewSize.x;
		}

		SetViewPosition(m_ViewPosition);
	}

	public void SetViewPosition(Vector3 position)
	{
		m_ViewPosition = position;
		// Layout extends left from the origin, so Right adds nothing, Center shifts right by half
		// the scaled width and Left by the full width; for example, width 90 at scale 1 with
		// Center adds 45 to x.
		position.x				+= m_MaxViewAreaSize.x * m_ViewScale.x * 0.5f * (int)m_ViewAlign; 

		if (m_ViewPositionUnit == ViewUnit._3D)
		{
			// _3D scales the whole position, including the alignment shift, by 0.01;
			// m_ViewPosition stays unscaled, so repeated calls do not compound.
			position			*= 0.01f;
		}

		ThisTransform.localPosition	= position;
	}

	public void SetViewScale(Vector3 scale)
	{
		m_ViewScale					= scale;
		// Position is recomputed because the alignment shift depends on the scale.
		ThisTransform.localScale	= scale;

		SetViewPosition(m_ViewPosition);
	}

	// 強制的に更新させる
	public override void ForcedUpdate()
	{
		if (m_ViewNumberList != null)
		{
			for (int index = 0, count = m_ViewNumberList.Length; index < count; index++)
			{
				m_ViewNumberList[index].UpdateView();
			}
		}

		if (m_ViewCommaList != null)
		{
			for (int index = 0, count = m_ViewCommaList.Length; index < count; index++)
			{
				m_ViewCommaList[index].UpdateView();
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.UpdateView();
		}
	}

	public void ReSetSortingOrder()
	{
		// Asks each renderer to recompute its own sorting, then copies the first digit's canvas
		// and order into the fields so that later SetSortingCanvas or SetSortingOrder calls start
		// from them.
		if (m_ViewNumberList != null && m_ViewNumberList.Length > 0)
		{
			for (int index = 0, count = m_ViewNumberList.Length; index < count; index++ )
			{
				if (m_ViewNumberList[index] == null)
				{
					continue;
				}
				m_ViewNumberList[index].ReSetSortingOrder();
			}
			m_CanvasKind = m_ViewNumberList[0].CanvasKind;
			m_SorintOrder = m_ViewNumberList[0].SortingOrder;
		}

		if (m_ViewCommaList != null && m_ViewCommaList.Length > 0)
		{
			for (int index = 0, count = m_ViewCommaList.Length; index < count; index++ )
			{
				if (m_ViewCommaList[index] == null)
				{
					continue;
				}
				m_ViewCommaList[index].ReSetSortingOrder();
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.ReSetSortingOrder();
		}
	}

	/// <summary>
	/// Changes only the canvas and keeps the stored order; the single-argument overload below
	/// likewise keeps the stored canvas.
	/// </summary>
	public override void SetSortingCanvas(CanvasOrderList.CanvasKind canvasKind)
	{
		SetSortingOrder(canvasKind, m_SorintOrder);
	}

	public override void SetSortingOrder(int sortingOrder)
	{
		SetSortingOrder(m_CanvasKind, sortingOrder);
	}

	public override void SetSortingOrder(CanvasOrderList.CanvasKind canvasKind, int sortingOrder)
	{
		// Stored even before the wrappers exist, so CreateNumberViewData applies these values when
		// it builds them.
		m_CanvasKind							= canvasKind;
		m_SorintOrder							= sortingOrder;

		if (m_ViewNumberList != null && m_ViewNumberList.Length > 0)
		{
			for (int index = 0, count = m_ViewNumberList.Length; index < count; index++ )
			{
				if (m_ViewNumberList[index] == null)
				{
					continue;
				}
				m_ViewNumberList[index].SetSortingOrder(m_CanvasKind, m_SorintOrder);
			}
		}

		if (m_ViewCommaList != null && m_ViewCommaList.Length > 0)
		{
			for (int index = 0, count = m_ViewCommaList.Length; index < count; index++ )
			{
				if (m_ViewCommaList[index] == null)
				{
					continue;
				}
				m_ViewCommaList[index].SetSortingOrder(m_CanvasKind, m_SorintOrder);
			}
		}

		if (m_ViewSign != null)
		{
			m_ViewSign.SetSortingOrder(m_CanvasKind, m_SorintOrder);
		}
	}

	private void CreateNumberViewData()
	{
		// Runs once until NumberViewerBase.Awake resets the flag; the flag is set before any work
		// is done.
		if (m_InitializeInPlay)
		{
			return ;
		}

		m_InitializeInPlay	= true;

		m_ViewNumberList = null;
		if (m_ViewNumberObjects != null && m_ViewNumberObjects.Length > 0)
		{
			m_ViewNumberList = new NumberViewData[m_ViewNumberObjects.Length];
			for (int index = 0, count = m_ViewNumberObjects.Length; index < count; index++)
			{
				// Each listed object needs an AppRenderer; GetComponent returns null otherwise,
				// and the wrapper then ignores every call.
				m_ViewNumberList[index] = new NumberViewData(m_ViewNumberObjects[index].GetComponent<AppRenderer>());
				m_ViewNumberList[index].KeepAspect = m_KeepAspect;
				m_ViewNumberList[index].SetSortingOrder(m_CanvasKind, m_SorintOrder);
			}
		}

		m_ViewCommaList = null;
		if (m_ViewCommaObjects != null && m_ViewCommaObjects.Length > 0)
		{
			m_ViewCommaList = new NumberViewData[m_ViewCommaObjects.Length];
			for (int index = 0, count = m_ViewCommaObjects.Length; index < count; index++ )
			{
				m_ViewCommaList[index] = new NumberViewData(m_ViewCommaObjects[index].GetComponent<AppRenderer>());
				m_ViewCommaList[index].KeepAspect = m_KeepAspect;
				m_ViewCommaList[index].SetSortingOrder(m_CanvasKind, m_SorintOrder);
			}
		}

		m_ViewSign = null;
		if (m_ViewSignObject != null)
		{
			m_ViewSign = new NumberViewData(m_ViewSignObject.GetComponent<AppRenderer>());
			m_ViewSign.KeepAspect = m_KeepAspect;
			m_ViewSign.SetSortingOrder(m_CanvasKind, m_SorintOrder);
		}
		// The clamp limit comes from the digit count; for example, 4 digits give 9999.
		m_ViewMaxNum = GetMaxValue(m_MaxDigit);
		
		// Applies sizes and runs the first layout; SetViewValue lays out again afterwards if its
		// digit count differs from m_ViewDigit.
		SetFontSize(m_FontSize);
	}
}
