/// <summary>
/// 技に必須なピース名取得API リクエストパラメータ検証
/// </summary>
public class SkillNeedPieceRequestParam : RequestPack
{
}
