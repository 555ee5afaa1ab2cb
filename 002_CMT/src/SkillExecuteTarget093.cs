/// <summary>
/// スキル対象取得関数
/// ・全体の右下下限指定カラー方向から１つ
/// ・エリア指定なし
///
/// ・カラー指定無し
/// 
/// </summary> 
public class SkillExecuteTarget093 : SkillExecuteTarget092
{
    // アイテム方向を取得
    protected override CardSkillDefine.SlillLineKind lineKind
    {
        // This is SkillExecuteTarget092's behaviour with the line set to slanting down.
        get { return CardSkillDefine.SlillLineKind.SlantingDown; }
    }
}
