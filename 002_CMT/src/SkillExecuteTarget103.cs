/*
 * Registers, as one batch, every piece the search returns in an area centered on the first fixed
 * index from the master data. With executeNum 1, AddExecuteTarget adds at most one batch, and the
 * center stays -1 when the master data lists no fixed index.
 */
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・全体の固定エリア中心から１つ
/// ・エリア指定あり
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget103 : SkillExecuteColorInAreaTargetBase
{
    // スキル起動時に計算しておくとくえるターゲットの中心
    int m_SkillCenterIndex;

    protected override void InitExecuteTargetSub()
    {
        base.InitExecuteTargetSub();

        // 対象数
        executeNum = 1;

        // アイテムを探す
        m_SkillCenterIndex = -1;
        if (m_MasterData.FixedTargetIndexes != null && m_MasterData.FixedTargetIndexes.Count > 0)
        {
            // 指定インデックスを取得
            m_SkillCenterIndex = m_MasterData.FixedTargetIndexes[0];
        }

        // エリアを計算して設定
        SetTargetAreaIndexes(m_SkillCenterIndex);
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

        // Once a batch is registered, later calls return without an error.
        if (executeTargetDatas.Count >= executeNum)
        {
            return;
        }
        // Preset to true so that a null search result counts as an error.
        isTargetError = true;

        List<int> foundIndexes = GetTargetCenterIndexes();
        if (foundIndexes == null)
        {
            return;
        }
        int targetNum = foundIndexes.Count;

        SkillTargetsData targetData = new SkillTargetsData();
        if (targetNum > 0)
        {
            // ターゲットの中心を設定
            targetData.SetCenter(m_SkillCenterIndex);

            // ターゲットの対象を設定
            for (int i = 0; i < targetNum; ++i)
            {
                targetData.AddTargetIndex(foundIndexes[i]);
            }
        }
        // Stays true when the search returned an empty list.
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }

    }


}
