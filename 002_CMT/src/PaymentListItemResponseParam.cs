/*
 * Parses the item shop list into ShopItemData records and merges them into a ShopData object kept
 * under item_shop_data. The ShopData is created on the first response and updated in place by
 * later ones. The method returns the parsed list itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ショップアイテム一覧取得
//------------------------------
public class PaymentListItemResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PaymentListItemResponseParam() : base()
    {}

    /// <summary>
    /// JSONアンパック
    /// </summary>
    /// <param name="api"></param>
    /// <param name="json"></param>
    /// <returns></returns>
    public override object Unpack(AppDefine.ApiDefine api, string json)
    {
        if (base.Unpack(api, json) == null)
        {
            return null;
        }
        if (IsDict() == false)
        {
            return null;
        }
        IDictionary data = (IDictionary)m_Data;
        IDictionary api_return = Utility.GetChildAsDict(data, "api_return");
        IList api_data = Utility.GetChildAsList(api_return, api.ToString());
        // Only a missing list returns null; an empty one still reaches UpdateShopData.
        if (api_data == null)
        {
            return null;
        }

        Type target_type = AppUtils.StringToType("ShopItemData");
        Type generic_type = Utility.CreateGenericType(typeof(List<>), new Type[] { target_type });
        List<ShopItemData> results = (List<ShopItemData>)DataTableUtil.ParseFromObject(api_data, generic_type);

        // Creating the container first guarantees that the indexer on the next lines finds the
        // key.
        if (!GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.item_shop_data))
        {
            GamePlayData.GetInstance().UpdateApiData(ApiDataType.item_shop_data, new ShopData());
        }
        ShopData shopData = (ShopData)GamePlayData.GetInstance().apiData[ApiDataType.item_shop_data];
        // The returned value is the freshly parsed list; the merged state lives in the stored
        // ShopData.
        shopData.UpdateShopData(results);
        return results;
    }
}
