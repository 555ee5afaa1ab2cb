/*
 * Pairs a UI Toggle with a view-order sort type, so callers can read which sort a toggle stands
 * for and read or set its on state.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------
// @brief カード表示順用トレグルオブジェクト.
//----------------------------------------------------------------------
public class CardViewOrderToggleObject : MonoBehaviour
{
	[SerializeField]
	private Toggle	            m_Toggle;			// Toggle本体.
	[SerializeField]
	private CardSceneLayouter.ViewOrderSortType m_ViewOrderSortType = CardSceneLayouter.ViewOrderSortType.None;	

//---<プロパティ>---------------------------------
	// @brief 表示オーダー種別.
	public CardSceneLayouter.ViewOrderSortType ViewOrderSortType
	{
		get
		{
			return m_ViewOrderSortType;
		}
		set
		{
			m_ViewOrderSortType = value;
		}
	}
		
	// @brief Toggle操作で使用する.

	public bool IsOn
	{
		get
		{
			return m_Toggle.isOn;
		}
		set
		{
			m_Toggle.isOn = value;
		}
	}
}
