using System.Collections.Generic;

/// <summary>
/// ユーザー情報
/// </summary>
public class UserInfo
{
    /// <summary>
    /// ユーザーID
    /// </summary>
    public string user_id { get; set; }

    /// <summary>
    /// ユーザー名
    /// </summary>
    public string user_name { get; set; }

    /// <summary>
    /// 無償モンガル
    /// </summary>
    public int free_gem { get; set; }

    /// <summary>
    /// 有償モンガル
    /// </summary>
    public int paid_gem { get; set; }

    /// <summary>
    /// ペコス
    /// </summary>
    public int pecos { get; set; }

    /// <summary>
    /// メインカードID
    /// </summary>
    public int main_card_id { get; set; }

    /// <summary>
    /// サブカードID
    /// </summary>
    public int sub_card_id { get; set; }

    /// <summary>
    /// ライフ
    /// </summary>
    public int life { get; set; }

    /// <summary>
    /// ライフ回復日時
    /// </summary>
    public string last_life_recover_date { get; set; }

    /// <summary>
    /// 無限ライフ終了日
    /// </summary>
    public string infinity_life_end_Date { get; set; }

    /// <summary>
    /// チュートリアルステップ
    /// </summary>
    public int tutorial_step { get; set; }

    /// <summary>
    /// 暗号化ユーザーID
    /// </summary>
    public string crypted_user_id { get; set; }

    /// <summary>
    /// 年齢制限タイプ
    /// </summary>
    public int age_type { get; set; }

    /// <summary>
    /// 引継ぎコードリスト
    /// </summary>
    public List<string> transfer_code { get; set; }


    //-----------------------
    /// <summary>
    /// プロパティ:合計モンガル
    /// </summary>
    public int totalGem
    {
        get
        {
            // Sum of both currencies; spending order between free and paid is not decided here.
            return free_gem + paid_gem;
        }
    }

    /// <summary>
    /// プロパティ:BNID 引継ぎコードあり
    /// </summary>
    public static bool LinkedBNID
    {
        get
        {
            if (SingletonMonoBehaviour<GamePlayData>.IsExist == false || !GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
                return false;

            UserInfo userInfo = (UserInfo)GamePlayData.GetInstance().apiData[ApiDataType.user_info];
            // Throws if transfer_code is null; a linked account is recognised only by the "bnid:"
            // prefix inside any code.
            return userInfo.transfer_code.Exists(t => t.Contains("bnid:"));
        }
    }

    /// <summary>
    /// プロパティ:Facebook 引継ぎコードあり
    /// </summary>
    public static bool LinkedFacebook
    {
        get
        {
            if (SingletonMonoBehaviour<GamePlayData>.IsExist == false || !GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
                return false;

            UserInfo userInfo = (UserInfo)GamePlayData.GetInstance().apiData[ApiDataType.user_info];
            // Same check with the "facebook:" prefix.
            return userInfo.transfer_code.Exists(t => t.Contains("facebook:"));
        }
    }

    /// <summary>
    /// プロパティ:Twitter 引継ぎコードあり
    /// </summary>
    public static bool LinkedTwitter
    {
        get
        {
            if (SingletonMonoBehaviour<GamePlayData>.IsExist == false || !GamePlayData.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
                return false;

            UserInfo userInfo = (UserInfo)GamePlayData.GetInstance().apiData[ApiDataType.user_info];
            // Same check with the "twitter:" prefix.
            return userInfo.transfer_code.Exists(t => t.Contains("twitter:"));
        }
    }
}
