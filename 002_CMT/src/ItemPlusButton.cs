/*
 * Opens the item shop for the configured puzzle item kind. Each time it is enabled, it disables
 * its own touch when the user holds 9 or more of that item. If the shop data, the matching items
 * or the user item data is null, it returns early and leaves touch as the base class set it.
 */
using System.Linq;
using UnityEngine;

public class ItemPlusButton : ExclusionButton
{
    [SerializeField, Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow = false;

    [SerializeField]
    private AppDefine.PuzzleItemKind m_PuzzleItemKind = AppDefine.PuzzleItemKind.Wand;

    public void OnItemPlus()
    {
        // m_IsCashWindow is passed on, with null as the third argument.
        ItemsShopWindow.ConnectAndOpen(m_IsCashWindow, m_PuzzleItemKind, null);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // 陳列する情報
        var shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
        if (shopData == null)
        {
            return;
        }

        var items = shopData.FetchShopItems(ShopID.NormalShop);
        if (items == null)
        {
            return;
        }

        // Converts the client kind into the server's obj_kind and obj_id pair that is used both to
        // filter and to count.
        var binder = ClientServerEnumConversion.Convert(m_PuzzleItemKind);
        var shopItems = items.Where(x => x.obj_kind == binder.obj_kind && x.obj_id == binder.obj_id).ToList();

        if (shopItems == null)
        {
            return;
        }

        var userItemData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
        if (userItemData == null)
        {
            return;
        }

        var itemCount = userItemData.PuzzleItemCount((PuzzleItem)binder.obj_id);

        // For example, 9 items disable touch and 8 leave it enabled.
        bool isOver = 9 <= itemCount;
        SetTouchActive(!isOver);
    }
}
