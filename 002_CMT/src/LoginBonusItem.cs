/*
 * Shows one login bonus gift: its thumbnail, its name looked up from the object kind and ID, and
 * its count.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusItem : MonoBehaviour
{
    [SerializeField]
    private Image imgIcon;              // 獲得するもの             イメージ

    private ThumbnailLoader iconLoader;

    [SerializeField]
    private Text itemName;              // 獲得するもの             名前

    [SerializeField]
    private Text count;                 // 獲得するもの             個数

    /// <summary>
    /// 現在の設定でアイテムを更新
    /// </summary>
    public void UpdateItemUI(LoginBonusInfo.Gift _gift)
    {
        if (imgIcon != null)
        {
            // The ThumbnailLoader is created once, on first use, and bound to imgIcon; later calls
            // reuse it and only load a new thumbnail.
            if (iconLoader == null)
            {
                iconLoader = new ThumbnailLoader();
                iconLoader.SetTarget(imgIcon);
            }
            iconLoader.LoadThumbnail((ObjKind)_gift.obj_kind, _gift.obj_id);
        }

        // itemName and count are not null-checked the way imgIcon is, so both must be assigned in
        // the inspector.
        itemName.text = ObjectDataGetUtils.GetName((ObjKind)_gift.obj_kind, _gift.obj_id);
        count.text    = _gift.obj_value.ToString();
    }
}
