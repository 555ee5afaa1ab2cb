/*
 * List node for one card. SetCardId passes the id and size to its CardIconViewer and makes the
 * node tappable only for real cards. OnSelected opens the card-detail popup after
 * PrepareDetailWindowParameter fills the shared TempInitParam, and subclasses can override either
 * step. The list index starts at -1 until the list sets it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// カード生成基底.
/// </summary>
public class CardNode : MonoBehaviour, IAppListNode
{
	[SerializeField]protected CardIconViewer	m_CardViewer;
	[SerializeField] protected Graphic			m_TouchGraphics;
	protected int								m_CardId;
	/// <summary>
	/// リスト上のインデックス
	/// </summary>
	private int									m_ListIndex = -1;

	public int CardId
	{
		get
		{
			return this.m_CardId;
		}
	}
	
	public Action<int> OnSelectedCardCallback { get; set; }



	//マスターかどうかを取得
	public bool IsMaster
	{
		set
		{
			if(m_CardViewer == null) return;
			m_CardViewer.IsMaster = value;
		}
	}

	public virtual void SetCardId(int cardId, Vector2 cardSize)
	{
		// Without a viewer or its image, the method returns before m_CardId is stored, so CardId
		// keeps its previous value.
		if( m_CardViewer == null) return;
		if( m_CardViewer.CardImage == null) return;
		
		m_CardId = cardId;
		m_CardViewer.SetCardId(cardId);
		m_CardViewer.SetCardSize(cardSize);
		
		// An id of zero or below turns raycastTarget off, so empty slots ignore taps.
		if (this.m_TouchGraphics != null) this.m_TouchGraphics.raycastTarget = (cardId > 0);
	}
	
	public virtual void OnSelected()
	{
		if( m_CardViewer == null) return;
		// Taps on an empty viewer are ignored.
		if( m_CardViewer.m_CardId <= 0) return;

		Log.i("@@ OnSelected():" + m_CardViewer.m_CardId );
		
		this.PrepareDetailWindowParameter();
		
		CardDetailWindow win = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
			PopupWindowManager.PopupKind.CardDetail,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default
			) as CardDetailWindow;
	}
	
	protected virtual void PrepareDetailWindowParameter()
    {
        // The shared parameters are cleared first so values from an earlier popup are not carried
        // over.
        PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add( 2, m_CardViewer.m_CardId );
		PopupWindowManager.TempInitParam.Add( 4, true );
    }

	/// <summary>
	/// リスト上のインデックスを取得する. 
	/// </summary>
	public int GetListIndex()
	{
		return m_ListIndex;
	}

	/// <summary>
	/// リスト上のインデックス設定. 
	/// </summary>
	public void SetListIndex( int index )
	{
		m_ListIndex = index;	
	}
}
