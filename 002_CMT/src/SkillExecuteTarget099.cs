/*
 * Registers, as one batch, every piece the search returns inside the area around the skill piece's
 * position, with the area center as the batch center. executeNum is set to 1, but AddExecuteTarget
 * has no limit check of its own and searches afresh on each call.
 */
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・指定色軸中心を中心とした範囲から１つ
/// ・エリア指定なし
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget099 : SkillExecuteColorInAreaTargetBase
{

    protected override void InitExecuteTargetSub()
    {
        base.InitExecuteTargetSub();

        // 対象数
        executeNum = 1;

        // ターゲットパラメータ
        SetTargetAreaIndexes(ConvertCenterIndex(m_SkillPieceIndex));
    }





    List<int> GetTargetCenterIndexes()
    {
        // スキャンしてランダムで指定色のターゲットを探す
        return SearchRandomTargetIndexes(-1);
    }





    // 対象追加
    public override void AddExecuteTarget()
    {
        isTargetError = false;

        List<int> foundIndexes = GetTargetCenterIndexes();
        // A null result returns with isTargetError still false, so no error is reported.
        if (foundIndexes == null)
        {
            return;
        }
        int targetNum = 0;
        if (foundIndexes != null)
        {
            targetNum = foundIndexes.Count;
        }

        SkillTargetsData targetData = new SkillTargetsData();
        if (targetNum > 0)
        {
            // ターゲットの中心を設定
            targetData.SetCenter(m_TargetAreaCenterIndex);

            // ターゲットの対象を設定
            for (int i = 0; i < targetNum; ++i)
            {
                targetData.AddTargetIndex(foundIndexes[i]);
            }
        }
        // Error only when the search returned an empty list.
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }
        
    }


}
