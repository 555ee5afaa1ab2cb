/*
 * Loads an item thumbnail into an Image through a lazily created ThumbnailLoader, either by object
 * kind and id or by present kind, item category and kind id. The present-kind fields are
 * serialized, so Awake shows the configured icon, and SetIcon replaces those fields and reloads.
 * m_ShowsObjIcon records that the last load came from an object kind, which turns off the
 * skip-if-unchanged check.
 */
using UnityEngine;

public class ItemIconViewer : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.UI.Image m_Image;

	private ThumbnailLoader m_IconLoader = null;
	private bool m_ShowsObjIcon = false;

	[SerializeField]
	AppDefine.ItemCategory m_ItemCategory;
	[SerializeField]
	int m_ItemKindId;
	[SerializeField]
	AppDefine.PresentKind m_PresentKind = AppDefine.PresentKind.Item;

	private void Awake()
	{
		if (m_Image == null)
		{
			m_Image = gameObject.GetComponent<UnityEngine.UI.Image>();
		}

		UpdateIcon();

		// Only this component is disabled after loading; the Image is a separate component and
		// keeps showing the icon.
		enabled = false;
	}

	public virtual void Show()
	{
		if (m_Image != null)
		{
			m_Image.enabled = true;
		}
	}

	public virtual void Hide()
	{
		if (m_Image != null)
		{
			m_Image.enabled = false;
		}
	}

    /// <summary>
    /// アイテム取得
    /// </summary>
    public void SetIcon(ObjectSet obj)
    {
        if (obj == null)
        {
            return;
        }
        SetIcon((ObjKind)obj.obj_kind, obj.obj_id);
    }

	/// <summary>
	/// アイテム取得情報からSet
	/// </summary>
	public virtual void SetIcon(ObjKind obj_kind, int obj_id)
	{
		UpdateIcon(obj_kind, obj_id);
	}

    /// <summary>
    /// プレゼントアイテム取得情報からSet
    /// </summary>
    public void SetIcon(AppDefine.PresentKind presentKind, int itemId)
    {
        // For Item presents the id packs both category and kind and is split apart; other kinds
        // keep category Max and pass the id through as the kind id.
        AppDefine.ItemCategory category = AppDefine.ItemCategory.Max;
        int kindId = itemId;
        if( presentKind == AppDefine.PresentKind.Item )
        {
            ItemMasterData.ParseCategoryAndKind(itemId, out category, out kindId);
        }

        SetIcon(presentKind, category, kindId);
    }

	public virtual void SetIcon(AppDefine.PresentKind presentKind, AppDefine.ItemCategory category, int kindId)
	{
		// Reloading is skipped only when kind, category and kind id all match and the image still
		// shows that present icon rather than an object icon.
		if (m_PresentKind == presentKind && !m_ShowsObjIcon)
		{
			if (m_ItemCategory == category)
			{
				if (m_ItemKindId == kindId)
				{
					return;
				}
			}
		}

		m_PresentKind = presentKind;
		m_ItemCategory = category;
		m_ItemKindId = kindId;
		m_ShowsObjIcon = false;

		UpdateIcon();
	}

	public virtual void UpdateIcon(ObjKind obj_kind, int obj_id)
	{
		if (m_Image == null)
		{
			return;
		}
		if (m_IconLoader == null)
		{
			m_IconLoader = new ThumbnailLoader();
			m_IconLoader.SetTarget(m_Image);
		}

        m_IconLoader.LoadThumbnail(obj_kind, obj_id);
        m_ShowsObjIcon = true;
    }

	/// <summary>
	/// イメージ更新
	/// </summary>
    protected virtual void UpdateIcon()
    {
        if (m_Image == null)
        {
            return;
        }
        if (m_IconLoader == null)
        {
            m_IconLoader = new ThumbnailLoader();
            m_IconLoader.SetTarget(m_Image);
        }

        m_IconLoader.LoadThumbnail(m_PresentKind, m_ItemCategory, m_ItemKindId);
    }

    public void SetAlpha(float a)
    {
        if (m_Image != null)
        {
            Helper.SetAlpha(m_Image, a);
        }
    }
}
