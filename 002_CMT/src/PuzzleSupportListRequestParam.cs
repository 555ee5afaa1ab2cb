/// <summary>
/// お助けキャラ取得API リクエストパラメータ検証
/// </summary>
public class PuzzleSupportListRequestParam : RequestPack
{
}
