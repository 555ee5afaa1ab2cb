/*
 * Parses the user item list and merges it into a shared UserItemData kept in GamePlayData under
 * user_item_data. The object is created on first use, and later responses update it in place
 * through UpdateUserItemData. The method returns true rather than the parsed list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// アイテム情報取得
//------------------------------
public class ItemListResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public ItemListResponseParam() : base(){}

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
        Type target_type = AppUtils.StringToType("UserItem");
        Type generic_type = Utility.CreateGenericType(typeof(List<>), new Type[] { target_type });
        // One parse call converts the whole list by asking for List<UserItem>, which is built at
        // runtime from the UserItem type found by name.
        List<UserItem> results = (List<UserItem>)DataTableUtil.ParseFromObject(api_data, generic_type);

        // The container is created on the first call, so the indexer lookup below finds an entry.
        if (!GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.user_item_data))
        {
            GamePlayData.GetInstance().UpdateApiData(ApiDataType.user_item_data, new UserItemData());
        }
        UserItemData userItemData = (UserItemData)GamePlayData.GetInstance().apiData[ApiDataType.user_item_data];
        userItemData.UpdateUserItemData(results);

        return true;
    }
}
