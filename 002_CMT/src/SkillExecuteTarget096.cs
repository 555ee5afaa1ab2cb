/// <summary>
/// スキル対象取得関数
/// ・全体の上限範囲の指定カラー内の指定カラー方向から１つ
/// ・エリア指定なし
///
/// ・カラー指定あり
/// 
/// </summary> 
public class SkillExecuteTarget096 : SkillExecuteTarget019
{
    // アイテム方向を取得
    protected override CardSkillDefine.SlillLineKind lineKind
    {
        // This is SkillExecuteTarget019's behaviour with the line set to slanting up.
        get { return CardSkillDefine.SlillLineKind.SlantingUp; }
    }
}
