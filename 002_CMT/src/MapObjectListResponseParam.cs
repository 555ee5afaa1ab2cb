using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// マップオブジェクト一覧取得
//------------------------------
public class MapObjectListResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MapObjectListResponseParam() : base()
    {

    }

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
        // A missing list returns null and skips both the store and SetCustomMapObj.
        if (api_data == null)
        {
            return null;
        }

        Type target_type = AppUtils.StringToType("CustomMapObject");
        List<CustomMapObject> results = new List<CustomMapObject>();
        foreach (IDictionary item in api_data)
        {
            results.Add((CustomMapObject)DataTableUtil.ParseFromObject(item, target_type));
        }
        // Stored first, then handed to CustomMapObject, so both hold the same list instance.
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.map_object_list, results);

        // Runs also when the list is empty, so removed objects are cleared.
        CustomMapObject.SetCustomMapObj(results);

        return results;
    }
}
