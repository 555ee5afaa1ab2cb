/// <summary>
/// スキル強化マスタ取得リストAPI　リクエストパラメータ検証
/// </summary>
public class SkillGrowListRequestParam : RequestPack
{
}
