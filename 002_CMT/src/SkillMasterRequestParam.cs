/// <summary>
/// スキル制作マスタ取得API リクエストパラメータ検証
/// </summary>
public class SkillMasterRequestParam : RequestPack
{
}
