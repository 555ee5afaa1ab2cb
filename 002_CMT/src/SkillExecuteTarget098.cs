/*
 * Chooses pieces from an area built around the skill piece's own position and registers them, in
 * slices, as skill targets. InitExecuteTargetSub sizes the work from m_RandomTargetNum and sets
 * the area from ConvertCenterIndex(m_SkillPieceIndex). ReserveExecuteTarget can fetch the search
 * result once, and AddExecuteTarget either hands out the next slice of it or searches again when
 * no list was reserved. Every registered batch uses m_TargetAreaCenterIndex as its center rather
 * than one of its pieces.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・指定色軸中心を中心とした３×３の範囲から１つ
/// ・エリア指定なし
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget098 : SkillExecuteColorInAreaTargetBase
{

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

        // ターゲットパラメータ
        SetTargetAreaIndexes(ConvertCenterIndex(m_SkillPieceIndex));
    }


    List<int> GetTargetCenterIndexes(int targetNum)
    {
        // A count of zero or less yields null, which AddExecuteTarget treats as no targets found.
        if (targetNum <= 0)
        {
            return null;
        }

        // スキャンしてランダムで指定色のターゲットを探す
        return SearchRandomTargetIndexes(targetNum);
    }


    // 実行対象の予約
    protected override void ReserveExecuteTarget()
    {
        int targetNum = m_RandomTargetNum;
        searchTargetNum = targetNum;

        // With several batches, each AddExecuteTarget call takes one index from the reserved list.
        if (executeNum > 1)
        {
            // ターゲットをスキルで個別取得する場合は１つずつ検索する
            searchTargetNum = 1;
        }

        // デッキトップを参照する場合は使わない
        // 先に検索すると消されてしまうかも
        if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall)
        {
            // The whole m_RandomTargetNum is fetched at once, even when NoWait has set executeNum
            // to 1.
            reserveTargetIndexes = GetTargetCenterIndexes(m_RandomTargetNum);
        }

    }





    // 対象追加
    public override void AddExecuteTarget()
    {
        isTargetError = false;

        // リミット判定
        if (executeTargetDatas.Count >= executeNum)
        {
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

        // Example: 4 reserved, startIndex 2 and searchTargetNum 3 give 2 + 3 > 4, so
        // checkTargetNum becomes 2.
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
            targetData.SetCenter(m_TargetAreaCenterIndex);

            // ターゲットの対象を設定
            for (int i = 0; i < checkTargetNum; ++i)
            {
                targetData.AddTargetIndex(targetCenterIndexes[startIndex + i]);
            }
        }
        // An empty batch is flagged and not registered.
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }
    }


}
