/// <summary>
/// ユーザアイテム情報
/// </summary>
public class UserItem
{
    /// <summary>
    /// アイテムタイプ
    /// </summary>
    public int item_type {get; set;}

    /// <summary>
    /// オブジェクト番号
    /// </summary>
    public int obj_id {get; set;}

    /// <summary>
    /// ステータス対象の所持数
    /// </summary>
    public int obj_value {get; set;}
}
