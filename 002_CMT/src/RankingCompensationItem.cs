/*
 * Shows one ranking reward: a fixed label per ObjKind, an icon loaded through a ThumbnailLoader
 * made on first use, and the amount prefixed with ×. Each UI reference is optional and is skipped
 * when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingCompensationItem : MonoBehaviour {

	[SerializeField] private Text m_ItemName;
	[SerializeField] private Image m_CompensationIcon;
	private ThumbnailLoader m_IconLoader;
	[SerializeField] private Text m_CompensationItemNum;

	public void SetCompenstationInfo(PresentInfo.Obj obj)
	{
		// A null reward leaves whatever the row showed before unchanged.
		if(obj == null) return;

		if( m_ItemName != null )
		{
			m_ItemName.text = GetItemText((ObjKind)obj.obj_kind);
		}

		if( m_CompensationIcon != null )
		{
			if(m_IconLoader == null)
			{
				m_IconLoader = new ThumbnailLoader();
				m_IconLoader.SetTarget(m_CompensationIcon);
			}
			m_IconLoader.LoadThumbnail((ObjKind)obj.obj_kind,obj.obj_id);
		}

		if( m_CompensationItemNum != null )
		{
			// For example, obj_value 5 is shown as ×5.
			m_CompensationItemNum.text = "×"+obj.obj_value;
		}
	}

	private string GetItemText(ObjKind objkind)
	{
		switch(objkind)
		{
			case ObjKind.Heart:
				return "ハート";
			case ObjKind.Pecos:
				return "ペコス";
			case ObjKind.Gem:
				return "ジェム";
			case ObjKind.Card:
				return "カード";
			case ObjKind.Item:
				return "アイテム";
			case ObjKind.Map:
				return "マップ";
			case ObjKind.Drop:
				return "しずく";
			case ObjKind.Pinbatch:
				return "ピンバッジ";
			case ObjKind.Stock:
				return "ストック";
			default:
				break;
		}
		// Kinds not listed above get an empty label.
		return string.Empty;
	}
}
