/*
 * Chooses pieces inside an area centered on the first normal piece of the target color and
 * registers them, in slices, as skill targets. InitExecuteTargetSub fixes that center once in
 * m_SkillCenterIndex. ReserveExecuteTarget can fetch m_RandomTargetNum indexes up front, and
 * AddExecuteTarget walks through them with reserveTargetUseIndex, or searches again when nothing
 * was reserved.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・指定色軸中心を中心とした範囲から指定数ランダムに列挙
/// ・エリア指定なし
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget100 : SkillExecuteColorInAreaTargetBase
{
    // スキル起動時に計算しておくとくえるターゲットの中心
    int m_SkillCenterIndex;

    protected override void InitExecuteTargetSub()
    {
        base.InitExecuteTargetSub();

        // 対象数
        executeNum = m_RandomTargetNum;

        if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait)
        {
            // 待たないスキルなら変える対象数は１
            executeNum = 1;
        }

        // 探す
        int[] normalIndexes = m_BoardManager.GetNormalColorPieceIndexes(m_TargetColor, 1);
        // -1 marks that no piece of the target color was found; it is still passed to
        // SetTargetAreaIndexes and later used as the batch center.
        m_SkillCenterIndex = -1;
        if (normalIndexes != null && normalIndexes.Length > 0)
        {
            // エリアを計算して設定
            m_SkillCenterIndex = ConvertCenterIndex(normalIndexes[0]);
        }
        SetTargetAreaIndexes(m_SkillCenterIndex);
    }


    List<int> GetTargetCenterIndexes(int targetNum)
    {
        if (targetNum <= 0)
        {
            return null;
        }

        return SearchRandomTargetIndexes(targetNum);
    }



    // 実行対象の予約
    protected override void ReserveExecuteTarget()
    {
        int targetNum = m_RandomTargetNum;
        searchTargetNum = targetNum;

        // Example: m_RandomTargetNum 3 without NoWait gives three calls of one index each.
        if (executeNum > 1)
        {
            // ターゲットをスキルで個別取得する場合は１つずつ検索する
            searchTargetNum = 1;
        }

        // デッキトップを参照する場合は使わない
        // 先に検索すると消されてしまうかも
        if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall)
        {
            reserveTargetIndexes = GetTargetCenterIndexes(m_RandomTargetNum);
        }

    }





    // 対象追加
    public override void AddExecuteTarget()
    {
        // リミット判定
        if (executeTargetDatas.Count >= executeNum)
        {
            // isTargetError is not reset in this method, so a call that returns here keeps the
            // value from the previous call.
            return;
        }

        // ターゲット数リミット処理
        int checkTargetNum = searchTargetNum;

        List<int> targetCenterIndexes = reserveTargetIndexes;
        int startIndex = reserveTargetUseIndex;
        if (targetCenterIndexes == null)
        {
            // 予約済みリストが見つからなかったら毎回計算する
            targetCenterIndexes = GetTargetCenterIndexes(checkTargetNum);
            startIndex = 0;
        }

        // Example: 2 reserved with startIndex 2 leaves no index, so the batch stays empty and is
        // flagged as an error.
        if (targetCenterIndexes == null || targetCenterIndexes.Count <= startIndex)
        {
            // これ以上見つからないので、データなしで終了する
            checkTargetNum = 0;
        }
        else if (targetCenterIndexes.Count < checkTargetNum + startIndex)
        {
            // ターゲット数は足りないときは少なくする
            checkTargetNum = targetCenterIndexes.Count - startIndex;
        }
        if (checkTargetNum < 0)
        {
            // ターゲット見つからない
            checkTargetNum = 0;
        }

        // 使用済みターゲットNOのインクリメント
        reserveTargetUseIndex += checkTargetNum;

        SkillTargetsData targetData = new SkillTargetsData();
        if (checkTargetNum > 0)
        {
            // ターゲットの中心を設定
            targetData.SetCenter(m_SkillCenterIndex);

            // ターゲットの対象を設定
            for (int i = 0; i < checkTargetNum; ++i)
            {
                targetData.AddTargetIndex(targetCenterIndexes[startIndex + i]);
            }
        }
        // Set on every call that passes the limit check, true when the slice was empty.
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }
    }




}
