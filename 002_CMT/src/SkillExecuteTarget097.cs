/// <summary>
/// スキル対象取得関数
/// ・全体の右下全体指定カラー内の指定カラー方向から１つ
/// ・エリア指定なし
///
/// ・カラー指定あり
/// 
/// </summary> 
public class SkillExecuteTarget097 : SkillExecuteTarget096
{
    // アイテム方向を取得
    protected override CardSkillDefine.SlillLineKind lineKind
    {
        // This is SkillExecuteTarget096's behaviour with the line set to slanting down.
        get { return CardSkillDefine.SlillLineKind.SlantingDown; }
    }
}
