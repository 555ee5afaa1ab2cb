/*
 * Registers, as a single batch, all pieces the search returns in an area centered on the first
 * normal piece of the target color. The center is computed once at init, and executeNum 1 lets
 * AddExecuteTarget add at most one batch.
 */
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・指定色軸中心を中心とした範囲から指定数ランダムに
/// ・エリア指定なし
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget101 : SkillExecuteColorInAreaTargetBase
{
    // スキル起動時に計算しておくとくえるターゲットの中心
    int m_SkillCenterIndex;


    protected override void InitExecuteTargetSub()
    {
        base.InitExecuteTargetSub();

        // 対象数
        executeNum = 1;

        // 探す
        int[] normalIndexes = m_BoardManager.GetNormalColorPieceIndexes(m_TargetColor, 1);
        // -1 when no piece of the target color exists; it is still used to set the area and as the
        // batch center.
        m_SkillCenterIndex = -1;
        if (normalIndexes != null && normalIndexes.Length > 0)
        {
            // エリアを計算して設定
            m_SkillCenterIndex = ConvertCenterIndex(normalIndexes[0]);
        }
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

        // Once a batch exists, later calls return without an error.
        if (executeTargetDatas.Count >= executeNum)
        {
            return;
        }
        // Preset to true so that a null search result, which returns right after, counts as an
        // error.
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
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }

    }


}
