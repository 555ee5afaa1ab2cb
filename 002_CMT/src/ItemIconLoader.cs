/*
 * Loads an item's icon sprite from a fixed atlas. The category-and-kind overload first converts to
 * an item id. Both overloads then read the item's master data and ask ResourceManager for the
 * sprite named by its IconName.
 */
using UnityEngine;

public class ItemIconLoader
{
    /// <summary>
    /// アウトゲームアイテムのアイコンアトラスのパス
    /// </summary>
    private const string ATLAS_PATH = "Images/ItemIconAtlas";

    /// <summary>
    /// アウトゲームアイテムのアイコン取得
    /// </summary>
    /// <param name="category">アイテムのカテゴリ</param>
    /// <param name="kind">アイテムの種類</param>
    public static Sprite GetIconSprite(AppDefine.ItemCategory category, int kind)
    {
        return GetIconSprite(ItemMasterData.ConvertToItemId(category, kind));
    }

    /// <summary>
    /// アウトゲームアイテムのアイコン取得
    /// </summary>
    /// <param name="itemId"></param>
    public static Sprite GetIconSprite(int itemId)
    {
        ItemMasterData master_data = ItemMasterData.GetMasterData(itemId);

        return SingletonBase<ResourceManager>.GetInstance().LoadSprite(ATLAS_PATH, master_data.IconName);
    }
}
