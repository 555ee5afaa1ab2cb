/// <summary>
/// ユーザープロフィール情報
/// </summary>
public class UserProfile
{
    /// <summary>
    /// フレンド数
    /// </summary>
    public int friend_count{get;set;}

    /// <summary>
    /// カード収集数
    /// </summary>
    public int card_collection{get;set;}

    /// <summary>
    /// クリアステージ数
    /// </summary>
    public int stage_clear{get;set;}

    /// <summary>
    /// ステージ挑戦回数
    /// </summary>
    public int play_count{get;set;}

    /// <summary>
    /// 現在所持しているアチーブメント（バッジ）の数
    /// </summary>
    public int achivement_count{get;set;}

    /// <summary>
    /// 獲得可能本数
    /// </summary>
    public int max_achivement{get;set;}

    /// <summary>
    /// 指定名称の表示タイプ
    /// </summary>
    public int name_type{get;set;}

    /// <summary>
    /// 指定名称
    /// </summary>
    public string name {get; set;}

    /// <summary>
    /// Facebook表示名
    /// </summary>
    public string fb_name {get; set;}

    /// <summary>
    /// Facebookイメージ
    /// </summary>
    public string fb_image {get; set;}

    /// <summary>
    /// Twitter表示名
    /// </summary>
    public string tt_name {get; set;}

    /// <summary>
    /// Twitterイメージ
    /// </summary>
    public string tt_image { get; set; }

    /// <summary>
    /// 設定中のカードID
    /// </summary>
    public int card_id { get; set; }

    /// <summary>
    /// 設定中のピンバッジID
    /// </summary>
    public int pinbatch_id { get; set; }

    /// <summary>
    /// 設定中のピンバッジマスタID
    /// </summary>
    public int pinbatch_master_id { get; set; }

    /// <summary>
    /// ピンバッジレベル
    /// </summary>
    public int pinbatch_level { get; set; }

    /// <summary>
    /// 暗号化したユーザID
    /// </summary>
    public string crypted_user_id { get; set; }
}
