/*
 * Displays one row of the item shop. Init stores the parent window and item, writes the amount and
 * cost, and loads the icon; a click passes the item to the parent's OnPurchase. CheckOverNum greys
 * out and disables the row when buying would take the user's count past 9.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPurchaseNode : MonoBehaviour
{
	private ItemsShopWindow m_ParentWindow;

	private ShopItemData m_Info;

	[SerializeField]
	private Text m_NumText;

	[SerializeField]
	private Text m_CostText;

	[SerializeField]
	private Image m_ItemIcon;

	private ThumbnailLoader m_IconLoader;

	[SerializeField]
	private Image m_BackImage;

	[SerializeField]
	private ExclusionButton m_Button;

	public void Init(ItemsShopWindow window, ShopItemData info)
	{
		m_ParentWindow = window;
		m_Info = info;
		if (m_NumText != null)
		{
			m_NumText.text = $"{m_Info.obj_value}";
		}
		if (m_CostText != null)
		{
			m_CostText.text = $"{m_Info.purchase_value}";
		}
		Log.i("@@ Init(" + info.obj_kind + "/" + info.obj_id + ")");
		if (m_ItemIcon != null)
		{
			// The loader is created once and reused, so a later Init with another item only
			// reloads the thumbnail.
			if (m_IconLoader == null)
			{
				m_IconLoader = new ThumbnailLoader();
				m_IconLoader.SetTarget(m_ItemIcon);
			}
			m_IconLoader.LoadThumbnail((ObjKind)info.obj_kind, info.obj_id);
		}
	}

	public void CheckOverNum()
	{
		int userItemNum = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(m_Info.obj_id);
		// Example: owning 8 with a pack of 2 gives 10, which is over 9, so the row is greyed out;
		// owning 7 gives exactly 9, which is still allowed. m_Info must already be set by Init.
		if (m_Info.obj_value + userItemNum > 9)
		{
			if (m_BackImage != null)
			{
				m_BackImage.color = Color.gray;
			}
			if (m_Button != null)
			{
				m_Button.SetTouchActive(flag: false);
			}
		}
		else
		{
			if (m_BackImage != null)
			{
				m_BackImage.color = Color.white;
			}
			if (m_Button != null)
			{
				m_Button.SetTouchActive(flag: true);
			}
		}
	}

	public void OnClickForPurchase()
	{
		// A click before Init, or after the parent window is destroyed, does nothing.
		if (!(m_ParentWindow == null))
		{
			m_ParentWindow.OnPurchase(m_Info);
		}
	}
}
