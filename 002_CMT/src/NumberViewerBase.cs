/*
 * Base class for number displays that can animate toward a target value. Every instance registers
 * in one static AppExecuteList in Awake and leaves it in OnDestroy, and UpdateViewer runs Execute
 * on each registered viewer. SetValue stores the target in m_CurrentNum and then either draws it
 * at once or starts an animation. During an animation, Execute steps m_ViewNum toward the target
 * and hands each step to the subclass's SetViewValue.
 */
using UnityEngine;

public abstract class NumberViewerBase : MonoBehaviour, IAppExecuteListNode
{
	protected Transform					m_Transform						= null;
	[SerializeField, Header( "表示値" )]
	protected int						m_ViewNum						= 0;
	protected int						m_CurrentNum					= 0;
	[SerializeField, Header( "数値追加アニメーション速度" ), Range( 0.1f, 10f )]
	protected float						m_AnimationSpeed					= 1f;
	protected int						m_ViewMaxNum					= 0;
	[SerializeField, Header( "表示最大桁数" )]
	protected int						m_MaxDigit						= 0;
	protected int					m_ViewDigit						= 0;
	[SerializeField, Header( "0埋めするか" )]
	protected bool						m_IsZero						= false;
	
	protected bool						m_InitializeInPlay				= false;
	private bool						m_IsPlaying						= false;

	public Transform ThisTransform
	{
		get
		{
			if (m_Transform == null)
			{
				m_Transform = gameObject.transform;
			}
			return m_Transform;
		}
	}

	public int ViewNum
	{
		get
		{
			return m_ViewNum;
		}
	}

	public int CurrentNum
	{
		get
		{
			return m_CurrentNum;
		}
	}

	public bool IsPlaying
	{
		get
		{
			return m_IsPlaying;
		}
	}

	/// <summary>
	/// m_CurrentNum starts at -1 so that a first SetValue(0) is not skipped as unchanged; updates
	/// arrive through UpdateViewer rather than the component being enabled.
	/// </summary>
	protected virtual void Awake()
	{
		m_InitializeInPlay	= false;
		m_IsPlaying			= false;
		enabled				= false;
		m_CurrentNum			= -1;
		AddViewer(this);
	}

	protected virtual void OnDestroy()
	{
		RemoveViewer(this);
	}

	public abstract void SetEnable(bool flag);
	public abstract void SetSortingCanvas(CanvasOrderList.CanvasKind canvasKind);
	public abstract void SetSortingOrder(int sortingOrder);
	public abstract void SetSortingOrder(CanvasOrderList.CanvasKind canvasKind, int sortingOrder);

	public void Execute(float deltaTime)
	{
		// Until the subclass has built its data, the serialized m_ViewNum is copied as the target
		// and drawn, so a value set in the Inspector shows without a SetValue call.
		if (!m_InitializeInPlay)
		{
			m_CurrentNum = ViewNum;
			SetViewValue(m_CurrentNum);
		}

		if (!m_IsPlaying)
		{
			return;
		}

		int diff = m_CurrentNum - m_ViewNum;
		int viewValue = m_ViewNum;

		if (diff != 0)
		{
			// The step is a fraction of the remaining gap, with at least 1 per frame; for example,
			// a gap of 1000 at speed 1 and deltaTime 0.016 steps 16, and the check below stops
			// overshoot.
			int addValue = (int)(diff * (m_AnimationSpeed * deltaTime));

			if (addValue < 1 && addValue > -1)
			{
				if (diff > 0)
				{
					addValue = 1;
				}
				else
				{
					addValue = -1;
				}
			}

			viewValue	+= addValue;

			if ((viewValue < m_CurrentNum && diff < 0) || (viewValue > m_CurrentNum && diff > 0))
			{
				viewValue = m_CurrentNum;
			}
		}

		// This compares m_ViewNum from before this step, so the frame that reaches the target
		// still draws it. The next frame then ends playback and resets m_ViewDigit to force a
		// final relayout.
		m_IsPlaying = !(m_CurrentNum == m_ViewNum);
		if (!m_IsPlaying)
		{
			m_ViewDigit = 0;
		}
		SetViewValue(viewValue);
	}

	public static void UpdateViewer(float deltaTime)
	{
		m_ViewerList.Execute(deltaTime);
	}

	private static void AddViewer(NumberViewerBase viewer)
	{
		m_ViewerList.Add(viewer);
	}

	private static void RemoveViewer(NumberViewerBase viewer)
	{
		m_ViewerList.Remove(viewer);
	}

	public void SetValue(int value, bool isAnimation = false, bool isForced = false)
	{
		// A repeat of the current target is ignored unless isForced is set.
		if (!isForced && m_CurrentNum == value)
		{
			return;
		}

		m_CurrentNum = value;
		m_IsPlaying = isAnimation;

		if (!isAnimation)
		{
			m_ViewDigit = 0;
			SetViewValue(m_CurrentNum);
		}
	}

	public void AddValue(int value, bool isAnimation = false, bool isForced = false)
	{
		SetValue(m_CurrentNum + value, isAnimation, isForced);
	}

	protected abstract void SetViewValue(int value);

	/// <summary>
	/// Counts decimal digits; 0 gives 1, and any negative input also gives 1 because the loop exits
	/// after one division.
	/// </summary>
	public static int GetDigit(int value)
	{
		int digit = 0;
		do
		{
			value /= 10;
			digit++;
		}
		while (value > 0);

		return digit;
	}

	/// <summary>
	/// Returns 10 to the power of digit, minus 1; for example, 3 gives 999 and 0 gives 0.
	/// </summary>
	public static int GetMaxValue(int digit)
	{
		int value = 1;
		for (int index = 0; index < digit; index++)
		{
			value *= 10;
		}
		return value - 1;
	}

	/// <summary>
	/// Commas for a digit count: 1 to 3 give 0, 4 to 6 give 1, and 7 to 9 give 2.
	/// </summary>
	public static int GetCommaLength(int digit)
	{
		if (digit < 4)
		{
			return 0;
		}
		return (digit - 4) / 3 + 1;
	}

	#region IAppExecuteListNode methods

	/// <summary>
	/// Slot index that AppExecuteList reads and writes through the two methods below; starts at -1.
	/// </summary>
	private int						m_ListIndex						= -1;
	
	public int GetListIndex()
	{
		return m_ListIndex;
	}
	
	public void SetListIndex(int index)
	{
		m_ListIndex						= index;
	}
	
	#endregion // IAppExecuteListNode methods
	
	/// <summary>
	/// One list shared by the instances of every subclass.
	/// </summary>
	private static AppExecuteList	m_ViewerList					= new AppExecuteList(256);

	public abstract void SetColor(float r, float g, float b);
	public abstract void SetAlpha(float a);
	public abstract void ForcedUpdate();
}
