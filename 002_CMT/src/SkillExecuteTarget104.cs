/*
 * Chooses pieces around a fixed index from the master data and registers them, in slices, as skill
 * targets, with its own target rule. IsEnableTarget rejects empty cells, pieces that are not
 * deletable and pieces already of m_TargetColor. InitExecuteTargetSub sets the center from
 * FixedTargetIndexes[0], or -1 when there is none. ReserveExecuteTarget can fetch
 * m_RandomTargetNum indexes in advance, and AddExecuteTarget hands them out by advancing
 * reserveTargetUseIndex, or searches anew when none are reserved.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・全体の固定エリア中心から指定数ランダムに列挙
/// ・色指定なし
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget104 : SkillExecuteColorInAreaTargetBase
{
    // スキル起動時に計算しておくとくえるターゲットの中心
    int m_SkillCenterIndex;

    protected override void InitExecuteTargetSub()
    {
        base.InitExecuteTargetSub();

        // 対象数
        executeNum = m_RandomTargetNum;

        // NoWait limits registration to one batch.
        if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait)
        {
            // 待たないスキルなら変える対象数は１
            executeNum = 1;
        }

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


    List<int> GetTargetCenterIndexes(int targetNum)
    {
        if (targetNum <= 0)
        {
            return null;
        }

        // スキャンしてランダムで指定色のターゲットを探す
        return SearchRandomTargetIndexes(targetNum);
    }



    // 指定カラー以外か
    protected override bool IsEnableTarget(int index)
    {
        // アイテム探す
        BasePiece enableCheckPiece = m_BoardManager.GetPieceByIndex(index);
        // No piece at this index means no target.
        if (enableCheckPiece == null)
        {
            return false;
        }

        // 対象が置き換え可能か
        if (!enableCheckPiece.DeletablePiece)
        {
            return false;
        }

        // 既にターゲットカラーなら直近チェック追加しない
        if (enableCheckPiece.IsSameColor(m_TargetColor))
        {
            return false;
        }

        return true;
    }




    // 実行対象の予約
    protected override void ReserveExecuteTarget()
    {
        int targetNum = m_RandomTargetNum;
        searchTargetNum = targetNum;

        // Example: m_RandomTargetNum 4 without NoWait gives four calls of one index each.
        if (executeNum > 1)
        {
            // ターゲットをスキルで個別取得する場合は１つずつ検索する
            searchTargetNum = 1;
        }

        // デッキトップを参照する場合は使わない
        // 先に検索すると消されてしまうかも
        if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall)
        {
            // For MatchAndFall nothing is stored here, so while reserveTargetIndexes is null each
            // AddExecuteTarget call searches on its own.
            reserveTargetIndexes = GetTargetCenterIndexes(m_RandomTargetNum);
        }

    }





    // 対象追加
    public override void AddExecuteTarget()
    {
        // リミット判定
        if (executeTargetDatas.Count >= executeNum)
        {
            // isTargetError is not reset here, so returning at the limit keeps the last call's
            // value.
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

        // Example: 4 reserved, startIndex 3 and searchTargetNum 2 give 3 + 2 > 4, so only 1 index
        // is taken.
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

        // The slice is copied into a new batch centered on m_SkillCenterIndex rather than on any
        // chosen piece.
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
        // An empty slice flags an error and skips registration.
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }
    }




}
