/*
 * Turns a decoration's renderer on or off from which directions have a link, and passes sorting
 * and alpha calls through to that renderer. Awake takes the AppRenderer from the same GameObject
 * when none is assigned. Each public method returns at once if no renderer is present.
 * CheckVisible tests the condition table against an array of link indexes, one per direction.
 */
using UnityEngine;

//================================================================================
// [PondGimicFrameRenderChecker]
// 装飾OBJの描画チェッカ
//================================================================================
public class PondGimicFrameRenderChecker : MonoBehaviour
{
	/// <summary>
	/// One row of the visibility table: the link state wanted for one direction, and whether the
	/// row works as an OR exit.
	/// </summary>
	[System.Serializable]
	public class VisibleConditions
	{
		public bool isLinked;								// 道が在るかどうか
		public bool isOr;									// AND条件or OR条件
		public AppUtils.Direction direct = AppUtils.Direction.None;	// 方向
	}

	[SerializeField] private AppRenderer							m_Renderer;				// レンダラ
	/// <summary>
	/// Added to every default sorting order passed in, so this object can sit above or below its
	/// base layer.
	/// </summary>
	[SerializeField] private int									m_OrderOffset;			// オーダーオフセット
	[SerializeField] private PondGimicFrameRenderChecker.VisibleConditions[]	m_VisibleConditionTable;// 描画条件テーブル
	
	//--------------------------------------------------------------------------------
	// [CheckCondition]
	// 条件チェック
	//--------------------------------------------------------------------------------
	private static bool CheckCondition( PondGimicFrameRenderChecker.VisibleConditions[] conditionTable, int[] linkIndexes )
	{
		// A null table gives false, so the renderer is switched off.
		bool		result		= false;		// 結果
		
		if( conditionTable != null )
		{
			// A null link array counts as length zero, so every direction reads as unlinked.
			int		linkSize	= (linkIndexes != null) ? linkIndexes.Length : 0;
			
			// Rows can only lower this, so an empty table gives true.
			result = true;
			for( int i=0, cnt=conditionTable.Length; i<cnt; ++i )
			{
				// The byte cast makes the index non-negative, so the range check below is about
				// the upper bound.
				int		idx		= (byte)conditionTable[i].direct;
				
				// 道がある
				bool	isLinked = false;
				// A direction past the end of the array counts as unlinked.
				if( idx>=0 && idx<linkSize )
				{
					// A link index of zero or more means a link exists. A negative index means no
					// link.
					isLinked = (linkIndexes[idx] >= 0);
				}
				if( isLinked == conditionTable[i].isLinked )
				{
					// A matching OR row stops the scan with true, and later rows are not checked.
					if( conditionTable[i].isOr )
					{	break;
					}
				}
				else
				{
					// A failing OR row is skipped and does not change the result.
					if( conditionTable[i].isOr )
					{	continue;
					}
					// Example: a row asks for a linked direction, but its index is -1. The row is
					// not OR, so the result is false.
					result = false;
					break;
				}
			}
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	// [Awake]
	// OnStart()前の初期設定処理
	//--------------------------------------------------------------------------------
	void Awake()
	{
		// The lookup runs only when nothing was assigned, so a renderer set in the inspector is
		// kept.
		if( m_Renderer == null )
		{
			m_Renderer = this.gameObject.GetComponent<AppRenderer>();
		}
	}
	
	//--------------------------------------------------------------------------------
	// [CheckVisible]
	// 描画チェック
	//--------------------------------------------------------------------------------
	public void CheckVisible( int[] linkIndexes )
	{
		if( m_Renderer == null )
		{	return;
		}
		m_Renderer.IsRendererEnable = CheckCondition( m_VisibleConditionTable, linkIndexes );
	}
	
	//--------------------------------------------------------------------------------
	// [SetDefaultSortingOrder]
	// ソートオーダーセット
	//--------------------------------------------------------------------------------
	public void SetDefaultSortingOrder( CanvasOrderList.CanvasKind kind, int order )	// sortingOrder
	{
		if( m_Renderer == null )
		{	return;
		}
		// Example: an order of 10 with an offset of -1 sets order 9.
		m_Renderer.SetDefaultSortingOrder( kind, order + m_OrderOffset );
	}
	
	//--------------------------------------------------------------------------------
	// [SetSortingCanvas]
	// ソートキャンバスセット
	//--------------------------------------------------------------------------------
	public void SetSortingCanvas( CanvasOrderList.CanvasKind kind )
	{
		if( m_Renderer == null )
		{	return;
		}
		m_Renderer.SetSortingCanvas( kind );
	}
	
	//--------------------------------------------------------------------------------
	// [ReSetSortingOrder]
	// ソートオーダー再セット
	//--------------------------------------------------------------------------------
	public void ReSetSortingOrder()
	{
		if( m_Renderer == null )
		{	return;
		}
		m_Renderer.ReSetSortingOrder();
	}
    
	//--------------------------------------------------------------------------------
	// [ForcedUpdate]
	// 強制アップデート
	//--------------------------------------------------------------------------------
	public void ForcedUpdate()
	{
		if( m_Renderer == null )
		{	return;
		}
		m_Renderer.ForcedUpdate();
	}
    
	//--------------------------------------------------------------------------------
	// [SetAlpha]
	// αセット
	//--------------------------------------------------------------------------------
	public void SetAlpha( float alpha )
	{
		if( m_Renderer == null )
		{	return;
		}
		m_Renderer.SetAlpha( alpha );
	}
    
	//--------------------------------------------------------------------------------
	// [SetBaseAlpha]
	// ベースαセット
	//--------------------------------------------------------------------------------
	public void SetBaseAlpha( float alpha )
	{
		if( m_Renderer == null )
		{	return;
		}
		m_Renderer.SetBaseAlpha( alpha );
	}
}
