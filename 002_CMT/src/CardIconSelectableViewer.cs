/*
 * Base for card icons that can show a selection. It adds the set-icon and choice-mark images, and
 * after the base card setup it sets the NEW badge from the user's own card data.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CardIconSelectableViewer : CardIconViewer
{
	/// <summary>
	/// 選択表示
	/// </summary>
	[SerializeField]protected Image	m_SetIcon;
	[SerializeField]protected Image	m_ChoiceMark;
	
	//-----------------------------------------------

	public override void SetCardId( int cardId )
	{
		base.SetCardId( cardId );
		// A negative CardId in the user data marks a card the user does not own, so the NEW badge
		// is forced off.
		UserCardData ucd = UserCardData.GetUserCardData( cardId );
		//NEWアイコンの表示非表示をセットする
		if (ucd.CardId >= 0)
		{
			SetActiveNewIcon( ucd.IsNewCard );
		}
		else
		{
			SetActiveNewIcon( false );
		}
	}
	
	/// <summary>
	/// カード選択中表示セット.
	/// </summary>
	public abstract void SetSelectedOrder(int order);
}
