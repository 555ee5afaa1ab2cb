/// <summary>
/// USER情報 不正登録 API　リクエストパラメータ検証
/// </summary>
public class UserIllegalRegisterRequestParam : RequestPack
{
}
