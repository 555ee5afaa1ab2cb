/*
 * Recolors pieces of the target color on the whole board to the execute color, one target batch at
 * a time. InitExecuteTargetSub reads the count from SkillEffectParam[2] and both colors from
 * SkillEffectParam[0] and [1]. ReserveExecuteTarget can search once up front, and each
 * AddExecuteTarget call then hands out the next slice of that list by advancing
 * reserveTargetUseIndex, or searches anew when no list is reserved. Registered slices collect in
 * executeTargetDatas, and ExecuteTargetIndexes applies the color change through
 * PuzzleBoardManager.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// スキルのターゲット取得関数
/// ・全体の指定カラーからランダム
/// ・指定色が足りなかったら1マスずつ横方向に広げてマスを探す
/// ・エリア指定なし
///
/// ・消す色パラメータ＋効果パラメータ
/// </summary> 
public class SkillExecuteTarget091 : SkillExecuteColorTargetBase
{
    protected override void InitExecuteTargetSub()
    {
        base.InitExecuteTargetSub();

        // 対象数
        executeNum = m_MasterData.SkillEffectParam[2];

        // NoWait caps the batches at one, so AddExecuteTarget stops after its first successful
        // registration.
        if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait)
        {
            // 待たないスキルなら変える対象数は１
            executeNum = 1;
        }

        // ターゲットパラメータ
        m_TargetColor = GetTargetColor(m_MasterData.SkillEffectParam[0], -1);

        // 実行パラメータ
        m_ExecuteColor = GetTargetColor(m_MasterData.SkillEffectParam[1], m_MasterData.SkillEffectParam[0]);
    }


    /// <summary>
    /// The search hands back a color through its out parameter, which replaces m_TargetColor, so
    /// any later search uses that color instead of the one read from the parameters.
    /// </summary>
    List<int> GetTargetCenterIndexes(int targetNum)
    {
        // スキャンしてランダムで指定色のターゲットを探す
        BasePiece.PieceColor nextColor;
        int[] centerIndexes = SkillExecUtils.GetTargetColorIndexes(m_TargetColor, targetNum, false, out nextColor);
        m_TargetColor = nextColor;
        return new List<int>(centerIndexes);
    }

    // 実行対象の予約
    protected override void ReserveExecuteTarget()
    {
        base.ReserveExecuteTarget();

        // The count comes from the parameter, not from executeNum, so a NoWait skill still
        // reserves the full count.
        int targetNum = m_MasterData.SkillEffectParam[2];
        searchTargetNum = targetNum;

        // Example: a count of 3 without NoWait gives executeNum 3 and searchTargetNum 1, so three
        // calls each register one piece.
        if (executeNum > 1)
        {
            // ターゲットをスキルで個別取得する場合は１つずつ検索する
            searchTargetNum = 1;
        }

        // デッキトップを参照する場合は使わない
        // 先に検索すると消されてしまうかも
        if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall)
        {
            // For MatchAndFall no list is stored here; while reserveTargetIndexes stays null,
            // AddExecuteTarget searches on each call.
            reserveTargetIndexes = GetTargetCenterIndexes(targetNum);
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

        // Example: 5 reserved indexes, startIndex 4 and searchTargetNum 3 give 4 + 3 > 5, so only
        // 1 index is taken.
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
        // The first index of the slice also serves as the batch center.
        if (checkTargetNum > 0)
        {
            // ターゲットの中心を設定
            targetData.SetCenter(targetCenterIndexes[startIndex]);

            // ターゲットの対象を設定
            for (int i = 0; i < checkTargetNum; ++i)
            {
                targetData.AddTargetIndex(targetCenterIndexes[startIndex + i]);
            }
        }
        // Error when the slice was empty, in which case nothing is registered.
        isTargetError = targetData.targetNum <= 0;

        // 実行対象を登録。１つのデータ処理を複数登録も行けるように。
        if (!isTargetError)
        {
            executeTargetDatas.Add(new SkillTargetsData[] { targetData });
        }
    }


    // 変化処理
    public override void ExecuteTargetIndexes(int[] index)
    {
        if (index == null)
        {
            return;
        }

        for (int i = 0, max = index.Length; i < max; ++i)
        {
            // 指定対象の色を指定色に変える
            SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceColor(index[i], m_ExecuteColor, true);
        }
    }





}
