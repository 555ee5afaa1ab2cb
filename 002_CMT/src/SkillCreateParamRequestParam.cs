/// <summary>
/// リクエストパラメータ
/// </summary>
public class SkillCreateParamRequestParam : RequestPack
{
}
