/// <summary>
/// スキル対象取得関数
/// ・全体の右下上限指定カラー方向から１つ
/// ・エリア指定なし
///
/// ・カラー指定無し
/// 
/// </summary> 
public class SkillExecuteTarget095 : SkillExecuteTarget094
{
    // アイテム方向を取得
    protected override CardSkillDefine.SlillLineKind lineKind
    {
        // This is SkillExecuteTarget094's behaviour with the line set to slanting down.
        get { return CardSkillDefine.SlillLineKind.SlantingDown; }
    }
}
