/// <summary>
/// ユーザの誕生日情報
/// </summary>
public class UserBirthday
{
    /// <summary>
    /// 誕生日（年）
    /// </summary>
    public int year {get; set;}

    /// <summary>
    /// 誕生日（月）
    /// </summary>
    public int month { get; set; }

    /// <summary>
    /// 誕生日（日）
    /// </summary>
    public int day { get; set; }
}
