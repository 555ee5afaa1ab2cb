/*
 * Extends the item icon with name, description and acquisition-date texts. Both SetIcon overrides
 * let the base load the icon first and then fill the name and description from ObjectDataGetUtils.
 * The base's ObjectSet and present-item-id overloads call these virtual methods, so they update
 * the texts too.
 */
using UnityEngine;

public class ItemDetailViewer : ItemIconViewer
{
	[SerializeField]
	private UnityEngine.UI.Text m_ItemNameText;// 名前
	[SerializeField]
	private UnityEngine.UI.Text m_ItemDetailText;// 説明文
	[SerializeField]
	private UnityEngine.UI.Text m_GetDateText;// 獲得日時(アイテムボックス用)

	/// <summary>
	/// Only the texts are shown; the base is not called, so the icon image keeps its current
	/// visibility.
	/// </summary>
	public override void Show()
	{
		if (m_ItemNameText != null)
		{
			m_ItemNameText.enabled = true;
		}

        if (m_ItemDetailText != null)
        {
            m_ItemDetailText.enabled = true;
        }

        if (m_GetDateText != null)
        {
            m_GetDateText.enabled = true;
        }
	}

	public override void Hide()
	{
		if (m_ItemNameText != null)
		{
			m_ItemNameText.enabled = false;
		}

        if (m_ItemDetailText != null)
        {
            m_ItemDetailText.enabled = false;
        }

        if (m_GetDateText != null)
        {
            m_GetDateText.enabled = false;
        }
	}

    /// <summary>
    /// obj_kind、obj_idから取得
    /// </summary>
	public  override void SetIcon(ObjKind obj_kind, int obj_id)
	{
        base.SetIcon(obj_kind, obj_id);

		if (m_ItemNameText != null)
		{
			m_ItemNameText.text = ObjectDataGetUtils.GetName(obj_kind, obj_id);
		}
		if (m_ItemDetailText != null)
        {
			m_ItemDetailText.text = ObjectDataGetUtils.GetDetail(obj_kind, obj_id);
        }
    }

	public override void SetIcon(AppDefine.PresentKind presentKind, AppDefine.ItemCategory category, int kindId)
	{
		base.SetIcon(presentKind, category, kindId);

		if (m_ItemNameText != null)
		{
			m_ItemNameText.text = ObjectDataGetUtils.GetName(presentKind, category, kindId);
		}
		if (m_ItemDetailText != null)
		{
			m_ItemDetailText.text = ObjectDataGetUtils.GetDetail(presentKind, category, kindId);
		}
	}

	/// <summary>
	/// This overwrites the description set by SetIcon, so it must be called after SetIcon.
	/// </summary>
	public void SetDetail(string detail)
	{
		if (m_ItemDetailText != null)
		{
			m_ItemDetailText.text = detail;
		}
	}

    /// <summary>
    /// 受け取った日
    /// </summary>
    public void SetGetDate(string date)
    {
        // SetIcon never touches the date text, so it keeps its last value until this sets it
        // again.
        if (m_GetDateText == null)
        {
            return;
        }
        m_GetDateText.text = date;
    }
}
