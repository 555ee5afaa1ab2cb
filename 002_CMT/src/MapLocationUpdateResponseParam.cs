/*
 * Reads the map location update result flag and returns it; nothing is stored.
 */
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// マップロケーション更新
//------------------------------
public class MapLocationUpdateResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MapLocationUpdateResponseParam() : base()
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
        // The flag is read under the fixed key map_location_update, not the api value's name. It
        // must be a boxed bool for the unboxing cast to succeed.
        bool result = (bool)api_return["map_location_update"];

        return result;
    }
}
