/*
 * Card node for selection screens. A tap reports the card id through OnSelectedCardCallback
 * instead of opening the detail popup. In Vilalins view mode, the detail parameters also carry the
 * selected party number under key 3.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// カード生成基底.
/// </summary>
public class CardSelectNode : CardNode
{
	private CardSceneLayouter.ViewMode m_ViewMode;

	public void SetViewMode(CardSceneLayouter.ViewMode viewMode)
	{
		this.m_ViewMode = viewMode;
	}
	
	public override void OnSelected()
	{
		if( m_CardViewer == null) return;
		if( m_CardViewer.m_CardId <= 0) return;

		Log.i("@@ OnSelected():" + m_CardViewer.m_CardId );

		// With no callback set, a tap on a real card does nothing.
		if (this.OnSelectedCardCallback != null)
		{
			this.OnSelectedCardCallback(this.CardId);
		}
	}
	
	protected override void PrepareDetailWindowParameter()
	{
		base.PrepareDetailWindowParameter();

		if (this.m_ViewMode == CardSceneLayouter.ViewMode.Vilalins)
		{
			PopupWindowManager.TempInitParam.Add(3, PartyCardSelectViewer.SelectPartyNo);
		}
	}

	/// <summary>
	/// カード選択中表示セット.
	/// </summary>
	public void SetSelectedOrder(int order)
	{
		// Viewers that are not CardIconSelectableViewer ignore the order.
		var viewer = this.m_CardViewer as CardIconSelectableViewer;
		if (viewer != null)
		{
			viewer.SetSelectedOrder(order);
		}
	}
}
