/// <summary>
/// スキル対象取得関数
/// ・全体の下限関数の指定カラー方向から１つ
/// ・エリア指定なし
///
/// ・カラー指定無し
/// 
/// </summary> 
public class SkillExecuteTarget092 : SkillExecuteTarget001
{
    // アイテム方向を取得
    protected override CardSkillDefine.SlillLineKind lineKind
    {
        // This is SkillExecuteTarget001's behaviour with the line set to slanting up.
        get { return CardSkillDefine.SlillLineKind.SlantingUp; }
    }
}
