/*
 * Runs a player's swap of two cells from input to outcome, plus the per-frame loop around it.
 * DoReplacePiece validates the request and starts ReplaceProcess. That coroutine swaps the pieces,
 * builds MatchingData for both cells, and can hold while the piece stays selected. It then either
 * commits into MatchCheck and DoMatch or swaps back. Execute runs each frame, and its CheckPhase
 * moves the phase between Matching and WaitingInput from CheckBoard, ending turns once the board
 * settles. Falls, refills, shuffles, skills, the clear bonus and tutorial focus share
 * m_boardPhase, the release-wait state and the match checker's reused lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AltaviaExtensionMethod;

public partial class PuzzleBoardManager {
    #region 入替操作
    /// <summary>
    /// Release-wait state. OnSelectPiece sets 0, SetWaitingRelease turns 0 into 1 after a swap,
    /// OnReleasePiece and ForcedCancelReplace set 2, and ReplaceProcess puts it back to -1 once its
    /// wait ends. Only 1 makes IsWaitingReleasePoint true.
    /// </summary>
    private int m_ReleaseOnReplacePiece = -1;
    /// <summary>
    /// Cell the held swap went to. While waiting, DoReplacePiece answers false only for a repeat
    /// request whose objectIndex equals it.
    /// </summary>
    private int m_WaitReleaseTargetIndex = -1;
    /// <summary>
    /// Slot 0 holds the piece at the held cell and slot 1 the other swapped piece. Both get
    /// ChangeWaitingMatch(1) when the feedback starts and ChangeWaitingMatch(-1) in
    /// StopReleaseWaitingAnimation, so the two calls stay paired.
    /// </summary>
    private BasePiece[] m_ReleaseWaitingReplacePieces = new BasePiece[2];
    /// <summary>
    /// Pieces that will play the waiting-match motion. A non-empty list keeps
    /// IsPlayingReleaseWaitingAnimation true even after the flag drops, until the coroutine empties
    /// it.
    /// </summary>
    private List<BasePiece> m_ReleaseWaitingPieces = new List<BasePiece>();

    /// <summary>
    /// コマの選択を解除できない状態か
    /// </summary>
    public bool IsWaitingReleasePoint() {
        // Only state 1 blocks. State 0 (selected, no swap yet) and state 2 (released) do not.
        return m_ReleaseOnReplacePiece == 1;
    }

    /// <summary>
    /// Arms the wait only when a selection is still active (state 0). Example: select sets 0, the
    /// swipe's swap arrives, the state becomes 1 and the target is recorded. If the piece was
    /// already released (2) or never selected (-1), the state resets to -1 and ReplaceProcess does
    /// not wait at all.
    /// </summary>
    private void SetWaitingRelease(int targetIndex) {
        if (m_ReleaseOnReplacePiece == 0) {
            m_ReleaseOnReplacePiece = 1;
            m_WaitReleaseTargetIndex = targetIndex;
        } else {
            m_ReleaseOnReplacePiece = -1;
            m_WaitReleaseTargetIndex = -1;
        }
    }

    //! 盤面上のコマ押下
    public void OnClickPiece(int index)
    {
        // Clicks are ignored whenever Inputtable is false, for instance during an event, after the
        // clear lock, or while a question box holds input.
        if (!Inputtable) {
            return;
        }

        BasePiece targetPiece = GetPieceByIndex(index);
        // Only skill pieces react to a plain click; the cast relies on the category check before
        // it.
        if (targetPiece != null && targetPiece.IsSameCategory(BasePiece.PieceCategory.Skill)) {
            ((SkillPiece)targetPiece).OnStartSkill();
        }
    }

    //! 盤面上のコマ押下
    public void OnSelectPiece(int index)
    {
        // Selection highlights a replaceable piece. The state is set to 0 even on an empty or
        // fixed cell, so a swipe started there can still arm the release wait.
        BasePiece targetPiece = GetPieceByIndex(index);
        if (targetPiece != null && targetPiece.IsReplaceable()) {
            targetPiece.Select();
        }
        m_ReleaseOnReplacePiece = 0;
    }

    //! 盤面上のコマ解放
    public void OnReleasePiece(int index)
    {
        // Release stops the highlight and sets state 2. This ends the wait loop in ReplaceProcess
        // and makes a later SetWaitingRelease reset instead of arm.
        BasePiece targetPiece = GetPieceByIndex(index);
        if (targetPiece != null && targetPiece.IsReplaceable()) {
            targetPiece.StopSelect();
        }
        m_ReleaseOnReplacePiece = 2;
    }

    /// <summary>
    /// Ends a held swap from outside the selection flow, and a second call while a cancel is
    /// pending returns at once. When a swap is waiting, the flag makes ReplaceProcess treat it as
    /// unmatched and swap back, and state 2 lets its wait loop exit. The waiting motion is stopped
    /// immediately whenever the call gets past the first check.
    /// </summary>
    public void ForcedCancelReplace() {
        if (m_ForcedWaitReleaseCancelFlag) {
            return;
        }
        if (IsWaitingReleasePoint()) {
            m_ForcedWaitReleaseCancelFlag = true;
            m_ReleaseOnReplacePiece = 2;
        }
        ForcedStopReleaseWaitingAnimation();
    }

    //! 盤面状態が変化するオペレーションで、盤面上のコマを入れ替える
    public bool DoReplacePiece(int baseIndex, int targetIndex, int objectIndex, bool isCheckRelease)
	{
        // Returns true on every rejection and whenever the swap needs no hold. Returns false only
        // while a held swap waits: either it was just armed at the end, or the same objectIndex
        // asks again while it is pending.
        if (!Inputtable) {
            return true;
        }
        // No swap starts with zero or fewer moves left.
        if (m_UIManager.GetMove() <= 0) {
            return true;
        }
        // While a forced cancel is pending, new swaps are refused until ReplaceProcess clears the
        // flag.
        if (m_ForcedWaitReleaseCancelFlag) {
            return true;
        }

        // A swap already waiting for release blocks any second swap.
        if (IsWaitingReleasePoint()) {
            return (m_WaitReleaseTargetIndex == objectIndex) ? false : true;
        }

        // In tutorial focus mode only the scripted pair of cells may be swapped.
        if (!CheckEnableTutorialReplace(baseIndex, targetIndex)) {
            return true;
        }

		// エラー時はコマ差し替えを行わない
		BaseBoard baseBoard		= GetBoardByIndex(baseIndex);
        if (baseBoard == null || !baseBoard.IsReplaceablePiece()) {
            return true;
        }

        // When the target cell cannot take part, the base piece plays the refusal shake instead of
        // swapping.
        BaseBoard targetBoard		= GetBoardByIndex(targetIndex);
        if (targetBoard == null || !targetBoard.IsReplaceablePiece()) {
            RegisterSubProcess(OnPlayUnableReplacePiece(baseBoard.Piece));
            return true;
        }

        BasePiece basePiece    = baseBoard.Piece;

        // An empty base cell has nothing to move.
        if (basePiece == null) {
            return true;
        }

        // 交換対象コマがSTONEだったらコマ差し替えを行わない
        if (!basePiece.IsReplaceable() || basePiece.Moving) {
            // A piece still moving from an earlier swap or fall is also refused.
            return true;
        }

        BasePiece targetPiece    = targetBoard.Piece;

        // An empty target cell is allowed, so a piece can move into a gap; only an existing target
        // piece is checked.
        if (targetPiece != null) {
            // 移動交換対象コマがSTONEだったらコマ差し替えを行わない
            if (!targetPiece.IsReplaceable() || targetPiece.Moving) {
                RegisterSubProcess(OnPlayUnableReplacePiece(basePiece));
                return true;
            }
        }

        // Walls between the two cells refuse the swap silently, without the shake.
        if (!IsEnablePass(baseIndex, targetIndex)) {
            return true;
        }

        // 効果音再生
        PuzzlePointData baseData = new PuzzlePointData(baseIndex);
        PuzzlePointData targetData = new PuzzlePointData(targetIndex);
        // Equal x means a vertical swipe, otherwise a horizontal one; only the sound differs.
        if (baseData.m_Point.x == targetData.m_Point.x) {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_PieceSwipeV);
        } else {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_PieceSwipeH);
        }

		// 入れ替えボードの検索
        ChangePhase(BoardPhase.Matching);

        ShuffleManager.Reset();

        // With isCheckRelease the swap may be held, but the state only goes to 1 if a selection is
        // still active.
        if (isCheckRelease) {
            SetWaitingRelease(targetIndex);
        }

		// 入替え処理を行うコルーチンを登録
        RegisterSubProcess(ReplaceProcess(baseIndex, targetIndex));

        return !IsWaitingReleasePoint();
    }

    /// <summary>
    /// Handles a swipe with no valid target. It runs the same input, move, cancel and tutorial
    /// checks as DoReplacePiece, with -1 as the second cell. A movable piece then only plays the
    /// refusal shake, and nothing is swapped.
    /// </summary>
    public void DoUnReplacePiece(int pieceIndex)
    {
        if (!Inputtable) {
            return;
        }
        if (m_UIManager.GetMove() <= 0) {
            return;
        }
        if (m_ForcedWaitReleaseCancelFlag) {
            return;
        }
        if (!CheckEnableTutorialReplace(pieceIndex, -1)) {
            return;
        }

		// エラー時はコマ差し替えを行わない
        BasePiece piece = GetPieceByIndex(pieceIndex);
        
        if (piece == null) {
            return;
        }

        // 交換対象コマがSTONEだったらコマ差し替えを行わない
        if (!piece.IsReplaceable() || piece.Moving) {
            return;
        }

        RegisterSubProcess(OnPlayUnableReplacePiece(piece));

        return;	//コマ入替なし
    }

    /// <summary>
    /// Set by ForcedCancelReplace and cleared near the end of ReplaceProcess. While it is set, both
    /// swap entry points refuse input and ReplaceProcess forces the swap-back path.
    /// </summary>
    private bool m_ForcedWaitReleaseCancelFlag = false;
    
    /// <summary>
    /// True from PlayReleaseWaitingAnimation until EndReleaseWaitingAnimation;
    /// OnPlayReleaseWaitingAnimation watches it.
    /// </summary>
    private bool m_IsPlayingReleaseWaitingAnimation = false;

    /// <summary>
    /// Shakes a refused piece for 0.3 seconds; a null piece ends at once.
    /// </summary>
    private IEnumerator OnPlayUnableReplacePiece(BasePiece piece) {
        if (piece == null) {
            yield break;
        }
        piece.PlayUnableMove();

        yield return new WaitForSeconds(0.3f);

        piece.StopUnableMove();

        yield break;
    }

    //! 入替え処理（盤面のクラスレベルでの入替えのみ行う）名前替えらしい
    private IEnumerator ReplaceProcess(int baseIndex, int targetIndex)
    {
        // Every piece is told a turn is being prepared before anything moves, and the piece at the
        // target cell is shown as selected while the swap animates.
        OnPrepareTurn();
        OnReplacePiece(targetIndex);
        // Waits for the swap animation to finish, because matching must read the pieces at their
        // new cells.
        yield return RegisterSubProcess(ReplacePiece(baseIndex, targetIndex));

        // After the swap, the piece that started at baseIndex sits at targetIndex. The first call
        // judges that moved piece with pair and bomb synthesis enabled. The second judges the
        // other piece with synthesis off, so a combination of two pieces is reported only once,
        // through baseMatches.
        MatchingData baseMatches = MatchingByInput(targetIndex, baseIndex, true);
        MatchingData targetMatches = MatchingByInput(baseIndex, targetIndex, false);

        // This merged list drives the waiting motion; overlapping runs found from both cells
        // collapse through OverlapCheck.
        List<MatchingData> matches = new List<MatchingData>();
        if (baseMatches.IsMatch) {
            matches = OverlapCheck(matches, baseMatches);
        }
        if (targetMatches.IsMatch) {
            matches = OverlapCheck(matches, targetMatches);
        }
        // targetIndex is passed as the held cell because the moved piece now sits there.
        PlayReleaseWaitingAnimation(targetIndex, baseIndex, matches);

        // Polls each frame until OnReleasePiece or ForcedCancelReplace moves the state off 1;
        // without a hold this loop exits at once.
        while (IsWaitingReleasePoint()) {
            yield return null;
        }

        // The flag is cleared and the state reset before waiting, so the coroutine can stop the
        // motion and a new selection starts fresh.
        EndReleaseWaitingAnimation();
        m_ReleaseOnReplacePiece = -1;

        // Waits until OnPlayReleaseWaitingAnimation has stopped the pieces and emptied its list.
        while (IsPlayingReleaseWaitingAnimation) {
            yield return null;
        }

        if (!m_ForcedWaitReleaseCancelFlag) {
            List<MatchingData> tmpMatches = new List<MatchingData>();
            if (baseMatches.IsMatch) {
                tmpMatches.Add(baseMatches);
            }
            if (targetMatches.IsMatch && baseMatches.bombColor != targetMatches.bombColor) {
                tmpMatches.Add(targetMatches);
            }

            // コマ組み合わせは手動リプレイスでないと発動しない
            if (baseMatches.synthesizedPair) {
                // Combination rules replace the ordinary lists. A pair synthesis wins over
                // everything, then a color bomb, and each leaves exactly one entry in matches.
                // Example: when the moved piece is a color bomb and the other a qualifying normal
                // piece of color C, baseMatches.usedColorBomb is set, matches holds only that
                // entry, and the bomb at baseMatches.index is given C as its target.
                matches.Clear();
                tmpMatches.Clear();
                matches.Add(baseMatches);
            } else if (baseMatches.usedColorBomb || targetMatches.usedColorBomb) {
                matches.Clear();
                tmpMatches.Clear();
                if (baseMatches.usedColorBomb) {
                    matches.Add(baseMatches);
                    ((ColorBombPiece)GetPieceByIndex(baseMatches.index)).SetTargetColor(baseMatches.colorBombColor);
                } else if (targetMatches.usedColorBomb) {
                    matches.Add(targetMatches);
                    ((ColorBombPiece)GetPieceByIndex(targetMatches.index)).SetTargetColor(targetMatches.colorBombColor);
                }
            }
        }

        // A match exists when the merged list is non-empty; baseMatches.IsMatch also covers pair
        // and bomb synthesis.
        bool isMatching = (matches.Count > 0) || baseMatches.IsMatch;

        // A forced cancel always takes the swap-back path, even for a free swap.
        if (m_ForcedWaitReleaseCancelFlag) {
            isMatching = false;
            IsFreeReplace = false;
        }
        // Cleared here so the next swap request is accepted again.
        m_ForcedWaitReleaseCancelFlag = false;

        //! マッチング判定を行い成立していれば入替えを確定方向に持っていく
		// マッチング判定
		
        if (isMatching) {
            // Commit order: the pieces settle, the tutorial is told, focus ends, the turn begins
            // and decides whether a move is spent, pair and bomb synthesis run, and only then are
            // the matches deleted.
            EndReplacePiece(baseIndex, targetIndex);
            TutorialOnReplacedPiece(baseIndex, targetIndex);
            FocusTutorialReplaceModeOff();
            OnBeginReplaceTurn();
            SynthesizePair(baseMatches, targetMatches);
            SynthesizeBomb(baseMatches, targetMatches);
            MatchCheck(matches);
        } else if (IsFreeReplace) {
            // A free swap keeps the new positions without a match and lets both cells fall into
            // any gaps. This matters when a piece was moved into an empty cell.
            EndReplacePiece(baseIndex, targetIndex);
            FallCheck(baseIndex, null);
            FallCheck(targetIndex, null);
        } else {
            //＊現状は入れ替え前に戻す
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ReplaceFailed);
            // The pieces are animated back, and both cells are re-checked as if pieces had just
            // fallen there.
            yield return RegisterSubProcess(ReplacePiece(targetIndex, baseIndex));
            EndReplacePiece(baseIndex, targetIndex);
            MatchCheck(baseIndex, targetIndex);
        }

        // Free replace lasts for one swap only.
        IsFreeReplace = false;
    }

    /// <summary>
    /// Every piece on the board gets OnPrepareTurn; empty cells are skipped.
    /// </summary>
    private void OnPrepareTurn() {
        for (int i = 0, iNum = m_boardsLength; i < iNum; i++) {
            BasePiece targetPiece = m_boards[i].Piece;
            if(targetPiece == null) continue;
            targetPiece.OnPrepareTurn();
        }
    }

    private void OnReplacePiece(int targetIndex) {
        BasePiece replacedPiece = GetPieceByIndex(targetIndex);
        if (replacedPiece == null) {
            return;
        }
        GetPieceByIndex(targetIndex).Select();
    }

    //! 入替え処理（盤面のクラスレベルでの入替えのみ行う）名前替えらしい
    public IEnumerator ReplacePiece(int baseIndex, int targetIndex)
	{
		// The board at baseIndex drives the swap, so nothing happens when that cell is empty, even
		// if the target holds a piece.
		if (m_boards[baseIndex].Piece == null) {
            yield break;
        }

        m_boards[baseIndex].ReplacePiece(m_boards[targetIndex]);

        // Waits until neither cell holds a moving piece. && binds tighter than ||, so each side
        // checks its own cell for a piece first.
        while (m_boards[baseIndex].Piece != null && m_boards[baseIndex].Piece.Moving || m_boards[targetIndex].Piece != null && m_boards[targetIndex].Piece.Moving) {
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// 移動処理無しで強制入替（グリッドループ専用）
    /// </summary>
    private void ReplacePieceMoment(int baseIndex, int targetIndex) {

        // Instant swap with no animation, used by the shuffle arrangement; swapping a cell with
        // itself is skipped.
        if (baseIndex == targetIndex) {
            return;
        }

        m_boards[baseIndex].ReplacePieceMoment(m_boards[targetIndex]);
    }

    /// <summary>
    /// Both cells are told the swap is over, whether it was kept or undone.
    /// </summary>
    private void EndReplacePiece(int baseIndex, int targetIndex) {
        if (m_boards[baseIndex] != null) {
            m_boards[baseIndex].EndReplacePiece();
        }
        if (m_boards[targetIndex] != null) {
            m_boards[targetIndex].EndReplacePiece();
        }
    }
    #endregion

    /// <summary>
    /// Stays true after the flag is cleared until StopReleaseWaitingAnimation empties the list, so
    /// ReplaceProcess waits for the pieces to stop.
    /// </summary>
    private bool IsPlayingReleaseWaitingAnimation {
        get {
            return m_IsPlayingReleaseWaitingAnimation || m_ReleaseWaitingPieces.Count > 0;
        }
    }

    /// <summary>
    /// Starts the hold feedback once; a call while it is playing does nothing. Without matches only
    /// the held piece is listed; otherwise every piece in any delete list is listed, each once. The
    /// coroutine starts only when the list ends up non-empty.
    /// </summary>
    private void PlayReleaseWaitingAnimation(int holdIndex, int targetIndex, List<MatchingData> matches) {
        if (m_IsPlayingReleaseWaitingAnimation) {
            return;
        }

        m_ReleaseWaitingPieces.Clear();

        m_ReleaseWaitingReplacePieces[0] = null;
        m_ReleaseWaitingReplacePieces[1] = null;

        m_ReleaseWaitingReplacePieces[0] = GetPieceByIndex(holdIndex);
        m_ReleaseWaitingReplacePieces[1] = GetPieceByIndex(targetIndex);
        for (int k = 0; k < 2; k++) {
            if (m_ReleaseWaitingReplacePieces[k] != null) {
                m_ReleaseWaitingReplacePieces[k].ChangeWaitingMatch(1);
            }
        }

        if (matches == null || matches.Count <= 0) {
            m_ReleaseWaitingPieces.Add(m_ReleaseWaitingReplacePieces[0]);
        } else {
            foreach (MatchingData matchData in matches) {
                if (matchData.deleteTargetList == null) {
                    continue;
                }
                foreach (int index in matchData.deleteTargetList) {
                    BasePiece targetPiece = GetPieceByIndex(index);
                    if (targetPiece == null) {
                        continue;
                    }
                    if (m_ReleaseWaitingPieces.Contains(targetPiece)) {
                        continue;
                    }
                    m_ReleaseWaitingPieces.Add(targetPiece);
                }
            }
        }

        if (m_ReleaseWaitingPieces.Count <= 0) {
            return;
        }

        m_IsPlayingReleaseWaitingAnimation = true;
        RegisterSubProcess(OnPlayReleaseWaitingAnimation());
    }

    /// <summary>
    /// Only drops the flag; the coroutine notices and does the actual stop.
    /// </summary>
    private void EndReleaseWaitingAnimation() {
        m_IsPlayingReleaseWaitingAnimation = false;
    }

    /// <summary>
    /// Stops every listed piece, empties the list, and takes back the ChangeWaitingMatch(1) given
    /// to both swapped pieces.
    /// </summary>
    private void StopReleaseWaitingAnimation() {
        if (m_ReleaseWaitingPieces.Count > 0) {
            foreach (BasePiece matchPiece in m_ReleaseWaitingPieces) {
                if (matchPiece == null) {
                    continue;
                }
                matchPiece.StopWaitingMatch();
            }
            m_ReleaseWaitingPieces.Clear();
        }

        for (int i = 0; i < 2; i++) {
            if (m_ReleaseWaitingReplacePieces[i] == null) {
                continue;
            }
            m_ReleaseWaitingReplacePieces[i].ChangeWaitingMatch(-1);
            m_ReleaseWaitingReplacePieces[i] = null;
        }
    }

    /// <summary>
    /// Stops everything at once instead of waiting for the coroutine's next frame.
    /// </summary>
    private void ForcedStopReleaseWaitingAnimation() {
        EndReleaseWaitingAnimation();
        StopReleaseWaitingAnimation();
    }
    
    /// <summary>
    /// Drops the references without calling StopWaitingMatch or ChangeWaitingMatch(-1) on the
    /// pieces, and acts only while the flag is set.
    /// </summary>
    private void ClearReleaseWaitingAnimation() {
        if (!m_IsPlayingReleaseWaitingAnimation) {
            return;
        }
        m_ReleaseWaitingPieces.Clear();
        m_ReleaseWaitingReplacePieces[0] = null;
        m_ReleaseWaitingReplacePieces[1] = null;
        EndReleaseWaitingAnimation();
    }

    /// <summary>
    /// The motion starts only after the selection has been held for one second of frame time.
    /// Example: at 60 frames per second, about 60 frames after PlayReleaseWaitingAnimation every
    /// listed piece starts PlayWaitingMatch; a release before that skips the motion. Either way the
    /// pieces are stopped once the flag drops.
    /// </summary>
    private IEnumerator OnPlayReleaseWaitingAnimation() {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float delayTime = 0.0f;
        while (m_IsPlayingReleaseWaitingAnimation) {
            yield return wait;
            delayTime += Time.deltaTime;
            if (delayTime >= 1.0f) {
                foreach (BasePiece matchPiece in m_ReleaseWaitingPieces) {
                    if (matchPiece == null) {
                        continue;
                    }
                    matchPiece.PlayWaitingMatch();
                }
                break;
            }
        }

        while (m_IsPlayingReleaseWaitingAnimation) {
            yield return wait;
        }
        StopReleaseWaitingAnimation();
    }

    #region ザコマッチング判定

	/// <summary>
	/// Scans every cell holding a live piece, as after falls, and merges the results. Each member
	/// of a run reports the same run, and OverlapCheck keeps one of them.
	/// </summary>
	private List<MatchingData> MatchingAll() {
        List<MatchingData> matches = new List<MatchingData>();
        for (int i = 0; i < m_boardsLength; ++i) {
            BasePiece parent = m_boards[i].Piece;
            if (parent == null || parent.IsDeleted) {
                continue;
            }
            MatchingData tmpMatchData = MatchingByFallProcess(i);
            if (tmpMatchData.IsMatch) {
                matches = OverlapCheck(matches, tmpMatchData);
            }
        }
        return matches;
    }

    /// <summary>
    /// Merges target into matches and returns the same list. For each entry, overlapCnt counts the
    /// entry's cells that also appear in target. The first entry with any overlap decides: an equal
    /// count drops target, a smaller count lets target replace the entry, and a larger one keeps
    /// both but cancels the bomb of the side whose bombKind is not higher. With no overlap, target
    /// is appended.
    /// </summary>
    private List<MatchingData> OverlapCheck(List<MatchingData> matches, MatchingData target) {
        // Example: matches holds the line {10,11,12}. A target from cell 11 with the same line
        // gives overlapCnt 3, equal to targetCnt 3, and is dropped. A crossing shape
        // {10,11,12,20,29} gives 3 < 5 and replaces the line.
        int matchListCnt = matches.Count;
        int targetCnt = target.deleteTargetList.Count;
        for (int i = 0; i < matchListCnt; i++) {
            int overlapCnt = 0;
            for (int j = 0, matchListDenominatorCnt = matches[i].deleteTargetList.Count; j < matchListDenominatorCnt; j++) {
                for (int k = 0; k < targetCnt; k++) {
                    if (matches[i].deleteTargetList[j] == target.deleteTargetList[k]) {
                        overlapCnt++;
                        break;
                    }
                }
            }

            //! 重複要素あり (num 1以上)
            if (overlapCnt > 0) {
                //! 判定中の方が同等のときは処理を打ち切る
                if (overlapCnt == targetCnt) {
                    return matches;
                }

                //! 同じブロック存在
                //! 判定中のマッチング情報の方が多い場合
                if (overlapCnt < targetCnt) {
                    matches[i] = target;
                    return matches;
                }

                //! 判定中のマッチング情報の方が少ない場合

                //! 生成するブロックの量を比較
                if (target.bombKind > matches[i].bombKind) {
                    // MatchingData is a struct, so the list entry has to be copied, changed and
                    // written back.
                    MatchingData match = matches[i];
                    match.createdBombIndex = -1;
                    matches[i] = match;
                }
                //bombの生成キャンセル
                else {
                    // target is a local copy here, and the copy appended below carries the
                    // cancelled bomb.
                    target.createdBombIndex = -1;
                }
                break;
            }
        }

        matches.Add(target);
        return matches;
    }

    /// <summary>
    /// Judges the piece now at index against its partner at targetIndex; an empty cell gives no
    /// match. With synthesizeBomb set, a pairing piece or two special pieces return at once with an
    /// empty delete list. A color bomb against a normal colored target returns with only its own
    /// cell to delete. Otherwise the row and column through index are measured.
    /// </summary>
    private MatchingData MatchingByInput(int index, int targetIndex, bool synthesizeBomb) {
        MatchingData matchData = new MatchingData();
        matchData.deleteTargetList = new List<int>();
        matchData.index = index;
        matchData.convergeTargetIndex = index;
        matchData.synthesizedPair = false;
        matchData.synthesizedBomb = false;
        matchData.usedColorBomb = false;

        BasePiece piece = GetPieceByIndex(index);
        if (piece == null) {
            return matchData;
        }

        BasePiece targetPiece = GetPieceByIndex(targetIndex);
        if(targetPiece != null) {
            if (synthesizeBomb) {
                if (piece.IsPairing(targetPiece)) {
                    matchData.synthesizedPair = true;
                    matchData.pairKind = piece.GetPieceKind;
                    return matchData;
                }
                else if (piece.IsSPPiece && targetPiece.IsSPPiece) {
                    matchData.synthesizedBomb = true;
                    matchData.baseKind = piece.GetPieceKind;
                    matchData.targetKind = targetPiece.GetPieceKind;
                    return matchData;
                }
            }

            if (piece.IsColorBomb && !targetPiece.IsSPPiece && targetPiece.IsTargetOfColorOrSynthsize) {
                matchData.usedColorBomb = true;
                matchData.colorBombColor = targetPiece.ThisPieceColor;
                matchData.deleteTargetList.Add(matchData.index);
                return matchData;
            }
        }

        // In this path the bomb cell is always index; the out values written here are read only by
        // MatchingByFallProcess's version of the call.
        int tmp = 0;
        int tmp2 = 0;
        m_matchChecker.MatchingInHorizonal(index, ref tmp);
        m_matchChecker.MatchingInVertical(index, ref tmp2);
        //! 水平方向、垂直方向の列の長さをカウント
        matchData.matchesX = m_matchChecker.HorizontalList.Count;
        matchData.matchesY = m_matchChecker.VerticalList.Count;

        //! マッチング情報の余分を排除
        m_matchChecker.HorizontalList.Remove(index);
        m_matchChecker.VerticalList.Remove(index);

        //! 水平方向のマッチング情報の判定
        if (matchData.matchesX >= 3) {
            matchData.deleteTargetList.AddRange(m_matchChecker.HorizontalList);
        }

        //! 垂直方向のマッチング情報判定
        if (matchData.matchesY >= 3) {
            matchData.deleteTargetList.AddRange(m_matchChecker.VerticalList);
        }

        //! マッチ成立要素が存在する場合、余分を除いたマッチング情報に最初に操作した要素を追加
        if (matchData.deleteTargetList.Count > 0) {
            matchData.deleteTargetList.Add(index);
        }

        //! 生成される爆弾情報の判定
        matchData.createdBombIndex = index;
        matchData.bombColor = piece.ThisPieceColor;
        // Bomb kind by priority: 5 or more in either line gives a color bomb, 3 or more in both
        // lines gives Wrapping, exactly 4 across gives Stripe, exactly 4 down gives Border, and
        // anything else gives no bomb (-1). Example: 4 across with 3 down already passes the
        // Wrapping test, so it never reaches Stripe.
        if (matchData.matchesX >= 5 || matchData.matchesY >= 5) {
            matchData.bombKind = PuzzleSetting.BoardBitType.ColorBomb;
            matchData.bombColor = BasePiece.PieceColor.ColorBomb;
        }
        else if (matchData.matchesX >= 3 && matchData.matchesY >= 3) {
            matchData.bombKind = PuzzleSetting.BoardBitType.Wrapping;
        }
        else if (matchData.matchesX == 4) {
            matchData.bombKind = PuzzleSetting.BoardBitType.Stripe;
        }
        else if (matchData.matchesY == 4) {
            matchData.bombKind = PuzzleSetting.BoardBitType.Border;
        }
        else {
            matchData.createdBombIndex = -1;
            matchData.bombKind = PuzzleSetting.BoardBitType.Normal;
        }

        return matchData;
    }

    /// <summary>
    /// Judges a cell after pieces have fallen, with no synthesis; the cell must hold a piece
    /// because its color is read. Unlike MatchingByInput, the bomb and converge cells come from the
    /// checker's out values: tmp for the row and tmp2 for the column.
    /// </summary>
    private MatchingData MatchingByFallProcess(int index) {
        MatchingData matchData = new MatchingData();
        matchData.index = index;
        matchData.convergeTargetIndex = index;

        int tmp = 0;
        int tmp2 = 0;
        m_matchChecker.MatchingInHorizonal(index, ref tmp);
        m_matchChecker.MatchingInVertical(index, ref tmp2);
        //! 水平方向、垂直方向の列の長さをカウント
        matchData.matchesX = m_matchChecker.HorizontalList.Count;
        matchData.matchesY = m_matchChecker.VerticalList.Count;

        //! マッチング情報の余分を排除
        m_matchChecker.HorizontalList.Remove(index);
        m_matchChecker.VerticalList.Remove(index);

        matchData.deleteTargetList = new List<int>();

        //! 水平方向のマッチング情報の判定
        if (matchData.matchesX >= 3) {
            matchData.deleteTargetList.AddRange(m_matchChecker.HorizontalList);
            matchData.convergeTargetIndex = tmp;
        }

        //! 垂直方向のマッチング情報判定
        if (matchData.matchesY >= 3) {
            matchData.deleteTargetList.AddRange(m_matchChecker.VerticalList);
            // When both lines match, the column's cell replaces the row's converge cell, and the
            // bomb branch below may replace it again.
            matchData.convergeTargetIndex = tmp2;
        }

        //! マッチ成立要素が存在する場合、余分を除いたマッチング情報に最初に操作した要素を追加
        if (matchData.deleteTargetList.Count > 0) {
            matchData.deleteTargetList.Add(index);
        }

        //! 生成される爆弾情報の判定
        matchData.bombColor = GetPieceByIndex(index).ThisPieceColor;
        // Here the row is checked before the column for 5 or more, and a cross puts the Wrapping
        // bomb on index itself. Example: a column of exactly 4 alone puts a Border bomb and the
        // converge cell on tmp2.
        if (matchData.matchesX >= 5) {
            matchData.createdBombIndex = tmp;
            matchData.convergeTargetIndex = tmp;
            matchData.bombColor = BasePiece.PieceColor.ColorBomb;
            matchData.bombKind = PuzzleSetting.BoardBitType.ColorBomb;
        } 
        else if (matchData.matchesY >= 5) {
            matchData.createdBombIndex = tmp2;
            matchData.convergeTargetIndex = tmp2;
            matchData.bombColor = BasePiece.PieceColor.ColorBomb;
            matchData.bombKind = PuzzleSetting.BoardBitType.ColorBomb;
        }
        else if (matchData.matchesX >= 3 && matchData.matchesY >= 3) {
            matchData.createdBombIndex = index;
            matchData.convergeTargetIndex = index;
            matchData.bombKind = PuzzleSetting.BoardBitType.Wrapping;
        }
        else if (matchData.matchesX == 4) {
            matchData.createdBombIndex = tmp;
            matchData.convergeTargetIndex = tmp;
            matchData.bombKind = PuzzleSetting.BoardBitType.Stripe;
        }
        else if (matchData.matchesY == 4) {
            matchData.createdBombIndex = tmp2;
            matchData.convergeTargetIndex = tmp2;
            matchData.bombKind = PuzzleSetting.BoardBitType.Border;
        }   
        else {
            matchData.createdBombIndex = -1;
            matchData.bombKind = PuzzleSetting.BoardBitType.Normal;
        }

        return matchData;
    }

    /// <summary>
    /// Numbers the entries of one MatchCheck batch. MatchCheck resets it to 0, and
    /// GetMatchBombCounter hands out 0, 1, 2 and so on, returning each value before incrementing.
    /// </summary>
    private int m_MatchAndBombCounter = 0;

	public int GetMatchBombCounter() {
		return m_MatchAndBombCounter++;
	}

    /// <summary>
    /// Value type: copies share only deleteTargetList, so a change to any other field must be
    /// written back into the list holding it. createdBombIndex -1 means no bomb; MatchingByInput's
    /// early returns leave the bomb fields unset.
    /// </summary>
    private struct MatchingData {
        public int          index;              // AddScoreを呼ぶときに最初にマッチしたピースのindexを渡したいのでバックアップ
        /// <summary>
        /// Cell passed to each matched board's OnMatched and used as the score position.
        /// </summary>
        public int          convergeTargetIndex;
        public int          matchesX, matchesY;
        public List<int>    deleteTargetList;
        public int          createdBombIndex;
        public BasePiece.PieceColor bombColor;
        public PuzzleSetting.BoardBitType bombKind;
        public bool synthesizedBomb;
        public PuzzleSetting.BoardBitType baseKind;
        public PuzzleSetting.BoardBitType targetKind;
        public bool synthesizedPair;
        public PuzzleSetting.BoardBitType pairKind;
        public bool usedColorBomb;
        public BasePiece.PieceColor colorBombColor;

        /// <summary>
        /// A line of three either way, or any combination, counts as a match, even with an empty
        /// delete list.
        /// </summary>
        public bool IsMatch {
            get {
                return matchesX >= 3 || matchesY >= 3 || synthesizedBomb || synthesizedPair || usedColorBomb;
            }
        }
    }

    /// <summary>
    /// Four directions in order, left, right, down and up, which DoMatch walks when the planned
    /// bomb cell cannot take a new piece.
    /// </summary>
    private static readonly int[] MATCH_CHECK_DIR_X_TABLE = new int[]{   -1, 1, 0, 0 };
    private static readonly int[] MATCH_CHECK_DIR_Y_TABLE = new int[]{   0, 0, -1, 1 };

    //入替操作終了時の処理
	private bool MatchCheck(List<MatchingData> matches) {
        // Deletes every entry in order. Each entry gets the next counter value, and
        // processedIndexList is shared so a cell named by two entries is matched only once. The
        // combo sound is reserved for this frame, and the result is true whenever the list is
        // non-empty.
        if (matches == null || matches.Count <= 0) {
            return false;
        }
        List<int> processedIndexList = new List<int>();
        m_MatchAndBombCounter = 0;
        bool retMatch = false;
        foreach (MatchingData matchData in matches) {
            int cnt = GetMatchBombCounter();
            retMatch |= DoMatch(matchData, cnt, processedIndexList);
        }

        ReservePlayFrameSE(FrameSEId.Combo);
        return true;
    }

    /// <summary>
    /// Re-checks the two cells of a swap that was undone; only matchable pieces are judged.
    /// </summary>
    private bool MatchCheck(int index1, int index2) {
        List<MatchingData> matches = new List<MatchingData>();
        MatchingData tmpMatchData;
        BasePiece piece = GetPieceByIndex(index1);
        if (piece != null && piece.IsMatchable()) {
            tmpMatchData = MatchingByFallProcess(index1);
            if (tmpMatchData.IsMatch) {
                matches = OverlapCheck(matches, tmpMatchData);
            }
        }
        piece = GetPieceByIndex(index2);
        if (piece != null && piece.IsMatchable()) {
            tmpMatchData = MatchingByFallProcess(index2);
            if (tmpMatchData.IsMatch) {
                matches = OverlapCheck(matches, tmpMatchData);
            }
        }
        return MatchCheck(matches);
    }

    private bool MatchCheck(int index) {
        return MatchCheck(GetPieceByIndex(index));
    }

    /// <summary>
    /// Judges the piece's cell, then every other cell of its run, so a crossing line through a
    /// member of the run is found too. OverlapCheck merges the duplicates.
    /// </summary>
    public bool MatchCheck(BasePiece piece) {
        if (piece == null || !piece.IsMatchable()) {
            return false;
        }
        List<MatchingData> matches = new List<MatchingData>();

        MatchingData tmpMatchData;
        tmpMatchData = MatchingByFallProcess(piece.GetIndex);
        if (tmpMatchData.IsMatch) {
            matches = OverlapCheck(matches, tmpMatchData);
            if (tmpMatchData.deleteTargetList != null && tmpMatchData.deleteTargetList.Count > 0) {
                foreach (int index in tmpMatchData.deleteTargetList) {
                    if (index == piece.GetIndex) {
                        continue;
                    }
                    MatchingData matchDataSub = MatchingByFallProcess(index);
                    if (matchDataSub.IsMatch) {
                        matches = OverlapCheck(matches, matchDataSub);
                    }
                }
            }
        }
        return MatchCheck(matches);
    }

    /// <summary>
    /// Deletes one entry and returns false only when it has nothing to delete. The combo goes up
    /// once per entry, before the count used for scoring is read.
    /// </summary>
    private bool DoMatch(MatchingData matchData, int matchCount, List<int> processedIndexList)
	{
        if (matchData.deleteTargetList == null || matchData.deleteTargetList.Count <= 0) {
            return false;
        }

        m_UIManager.AddCombo(1);
        int comboCount = ComboView.Combo;
        foreach (int index in matchData.deleteTargetList) {
            // Cells already handled by an earlier entry of the same batch, empty cells and already
            // deleted pieces are skipped.
            if (processedIndexList != null && processedIndexList.Contains(index)) {
                continue;
            }
            BasePiece piece = GetPieceByIndex(index);
            if (piece == null) {
                continue;
            }
            if (piece.IsDeleted) {
                continue;
            }
            if (processedIndexList != null) {
                processedIndexList.Add(index);
            }

            // Each matched cell is told where its group converges, and its four neighbours are
            // told a match happened beside them. The direction passed points from the neighbour
            // toward the matched cell; for example, the cell above (y + 1) gets Down.
            m_boards[index].OnMatched(matchData.convergeTargetIndex);
            int x = PuzzlePointData.GetLineX(index);
            int y = PuzzlePointData.GetLineY(index);
            TellMatchedAdjacentPiece(x, y + 1, matchCount, matchData.convergeTargetIndex, AppUtils.Direction.Down, piece.ThisPieceColor);
            TellMatchedAdjacentPiece(x, y - 1, matchCount, matchData.convergeTargetIndex, AppUtils.Direction.Up, piece.ThisPieceColor);
            TellMatchedAdjacentPiece(x - 1, y, matchCount, matchData.convergeTargetIndex, AppUtils.Direction.Right, piece.ThisPieceColor);
            TellMatchedAdjacentPiece(x + 1, y, matchCount, matchData.convergeTargetIndex, AppUtils.Direction.Left, piece.ThisPieceColor);
        }

        // The bomb goes on its planned cell if that cell can take a new piece, replacing any piece
        // still there. Otherwise the four directions are tried in table order along cells of the
        // same run, and the first creatable cell gets it.
        if (matchData.createdBombIndex >= 0) {
			//爆弾出現
            if (m_boards[matchData.createdBombIndex].IsCreatableNewPiece(true)) {
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePiece);
                if (m_boards[matchData.createdBombIndex].Piece == null) {
                    CreatePiece(matchData.createdBombIndex, matchData.bombColor, matchData.bombKind, true);
                } else {
                    ForcedDeletePieceAndCreatePiece(matchData.createdBombIndex, matchData.bombColor, matchData.bombKind);
                }
            } else {
                int x = PuzzlePointData.GetLineX(matchData.createdBombIndex);
                int y = PuzzlePointData.GetLineY(matchData.createdBombIndex);
                for (int i = 0; i < 4; i++) {
                    if (FindCreatableSPPiecePositionAndCreatePiece(x, y, MATCH_CHECK_DIR_X_TABLE[i], MATCH_CHECK_DIR_Y_TABLE[i], matchData)) {
                        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePiece);
                        break;
                    }
                }
            }
        }

        // Synthesized bombs and color bombs score a single BombSynthesize. Plain runs score by
        // their delete count with the combo read above, and a pair scores nothing here.
        if (matchData.synthesizedBomb || matchData.usedColorBomb) {
            AddScore(matchData.convergeTargetIndex, ScoreUtils.ScorePointKind.BombSynthesize, 1);
        } else if (!matchData.synthesizedBomb && !matchData.synthesizedPair) {
            ScoreUtils.ScorePointKind scorePointKind = ScoreUtils.GetScorePointKindByMatchCount(matchData.deleteTargetList.Count);
            AddScore(matchData.convergeTargetIndex, scorePointKind, matchData.deleteTargetList.Count, comboCount);
        }

		return true;
	}

    /// <summary>
    /// Off-board coordinates give a negative index and are skipped.
    /// </summary>
    private void TellMatchedAdjacentPiece(int x, int y, int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor centerColor) {
        int index = PuzzlePointData.GetBoardIndexByPoint(x, y);
        if (index >= 0) {
            m_boards[index].OnMatchedAdjacentPiece(matchId, matchIndex, matchDir, centerColor);
        }
    }
    #endregion

    #region 入替終了後
    /// <summary>
    /// Settles the board after an event or a skill step. In tutorial mode an event phase is left
    /// alone. Otherwise the phase becomes Matching unless an event is running, fall state is reset,
    /// every cell from index 0 upward tries to fall, and the whole board is then matched.
    /// </summary>
    public void DoMatchingAndFallProcess() {
        if (PuzzleTutorialController.CheckTutorialMode() > 0 && m_boardPhase == BoardPhase.Event) {
            return;
        }

        if (m_boardPhase != BoardPhase.Event) {
            ChangePhase(BoardPhase.Matching);
        }

        OnEndFallProcess();
        for (int i = 0, iNum = m_boardsLength; i < iNum; ++i) {
            FallCheck(i, null);
        }
        MatchCheck(MatchingAll());
    }
    #endregion

    //! シーンの更新関数
    public void Execute(float time) {

        // Per-frame order: pieces update, ponds grow outside events, the phase is checked, skills,
        // endless mode and question boxes may queue work, queued tasks run, the shuffle countdown
        // ticks, and reserved sounds play once.
        PieceUpdate();

        if (m_boardPhase != BoardPhase.Event) {
            PondGimic.UpdateDelayGrowth(time);
        }

        CheckPhase();

        // パズルスキルが使える状態になったのかをチェックする。
        // （オートで要求されるスキル回数に達したか、或いは歌姫のスキルのように、プレイヤーの操作で実行されるか）
        CheckSkillOn();

        CheckInfinity();
        CheckQuestionBox();

        taskExecuter.Update();
        ExecuteShuffleCheckWaiting(time);
        PlayFrameSE();
    }

    /// <summary>
    /// Guards PlayWaitInputAction and StopWaitInputAction so each runs once per WaitingInput
    /// period.
    /// </summary>
    private bool m_IsPlayWaitInputAction = false;

    // アニメーション再生開始までの時間
    const float WAITING_ANIMATION_DELAY = 6.0f;

    // 入力待ち状態の演出を開始する
    private void PlayWaitInputAction() {
        // Starts the idle feedback once per WaitingInput phase. The hint is refreshed, a shuffle
        // check is armed for 0.1 seconds later, the hint plays, and the idle wave is scheduled 6
        // seconds ahead.
        if (!IsWaitingInputPhase()) {
            return;
        }
        if (m_IsPlayWaitInputAction) {
            return;
        }
        m_IsPlayWaitInputAction = true;
        UpdateHint();
        SetShuffleCheckWaiting();
        m_hintManager.Play();
        m_WaitingAnimationTimer.OnStopEvent = OnPlayWaitiongAnimation;
        m_WaitingAnimationTimer.Play(WAITING_ANIMATION_DELAY);
    }

    // 入力待ち状態の演出を停止する
    private void StopWaitInputAction() {
        // Stops the idle feedback, and with it whatever coroutine is currently the main process,
        // along with the shuffle countdown, the hint and the timer.
        if (!m_IsPlayWaitInputAction) {
            return;
        }
        m_IsPlayWaitInputAction = false;
        StopExecutingProcess();
        CancelShuffleCheckWaiting();
        if (SingletonMonoBehaviour<HintView>.IsExist) {
            m_hintManager.Stop();
        }
        m_WaitingAnimationTimer.OnStopEvent = null;
        m_WaitingAnimationTimer.Stop();
    }

    /// <summary>
    /// Timer callback; it is ignored once input waiting has ended.
    /// </summary>
    private void OnPlayWaitiongAnimation() {
        if (!m_IsPlayWaitInputAction) {
            return;
        }
        RegisterProcess(OnWaitingAnimation());
    }

    // 盤面を斜めに順番に待機アニメーションさせる
    private IEnumerator OnWaitingAnimation() {
        // Plays PlayWait along diagonals 0.1 seconds apart over rows 1 to 9. The first pass starts
        // at (i, 9) and steps down-left, so i = 2 gives (2,9), (1,8), (0,7). The second pass
        // starts at (i, 1) and steps up-right, so i = 7 gives (7,1), (8,2). The flag is checked
        // between diagonals, and the 6-second timer is re-armed at the end, so the wave repeats
        // while input waits.
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        int length = 9;

        for (int i = 0; i < length; i++) {
            if (!m_IsPlayWaitInputAction) {
                yield break;
            }
            for (int x = i, y = length; x >= 0 && y > 0; x--, y--) {
                BasePiece piece = GetPieceByIndex(PuzzlePointData.GetBoardIndexByPoint(x, y));
                if (piece != null) {
                    piece.PlayWait();
                }
            }
            yield return wait;
        }

        for (int i = 1; i < length; i++) {
            if (!m_IsPlayWaitInputAction) {
                yield break;
            }
            for (int x = i, y = 1; x < length && y <= length; x++, y++) {
                BasePiece piece = GetPieceByIndex(PuzzlePointData.GetBoardIndexByPoint(x, y));
                if (piece != null) {
                    piece.PlayWait();
                }
            }
            yield return wait;
        }

        if (!m_IsPlayWaitInputAction) {
            yield break;
        }
        m_WaitingAnimationTimer.OnStopEvent = OnPlayWaitiongAnimation;
        m_WaitingAnimationTimer.Play(WAITING_ANIMATION_DELAY);
    }

    private void CheckQuestionBox() {
		// Queues a question box task only while input waits, no bonus runs, no other task is
		// queued and the generator is not at zero. The queue is then non-empty, so the next frame
		// adds nothing.
		if (m_boardPhase != BoardPhase.WaitingInput) {// 入力をハンドリングしているフェーズでのみ有効.
			return;
		}
        // ボーナス最中であれば早期リターン
        if (SingletonMonoBehaviour<PuzzleManager>.GetInstance().IsBonus()) {
            return;
        }

        // 次のタスクがないなら早期リターン
		if (!taskExecuter.IsZero()) {
            return;
        }

        if (!questionBoxGenerater.IsZero()) {
            taskExecuter.Add(new VALMEBEX.PuzzleTaskQuestionBox(questionBoxGenerater));

        }

    }
    /// <summary>
    /// Entering WaitingInput is checked first: it resets the combo, starts the idle feedback,
    /// enables the buttons and runs the tutorial check. Otherwise, leaving WaitingInput stops the
    /// feedback and disables the buttons, and leaving Init disables the buttons. Every other change
    /// only sets the phase.
    /// </summary>
    private void ChangePhase(BoardPhase phase) {
        if (m_boardPhase == phase) {
            return;
        }

        BoardPhase old = m_boardPhase;
        m_boardPhase = phase;

        if (phase == BoardPhase.WaitingInput) {
            m_UIManager.ResetCombo();
            PlayWaitInputAction();
            m_UIManager.SetButtonTouchEnable(true);
            PuzzleTutorialController.CheckTutorialMode();
            return;
        }
        if (old == BoardPhase.WaitingInput) {
            StopWaitInputAction();
            m_UIManager.SetButtonTouchEnable(false);
            return;
        }
        if (old == BoardPhase.Init) {
            m_UIManager.SetButtonTouchEnable(false);
            return;
        }

        return;
    }

    private void CheckPhase() {
        // The clear lock latches once the clear condition holds and then blocks input. On endless
        // stages it is lifted again while moves, including reserved ones, remain.
        if (!m_ClearLock) {
            m_ClearLock = SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckGameClearCondition();
        } else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage && m_UIManager.GetMoveWithReserve() > 0) {
            m_ClearLock = false;
        }

        // Phase changes are decided only in WaitingInput, Matching and EndEvent, and never while a
        // swap waits for release.
        if (m_boardPhase != BoardPhase.WaitingInput
            && m_boardPhase != BoardPhase.Matching
            && m_boardPhase != BoardPhase.EndEvent) {

            return;
        }

        if (IsWaitingReleasePoint()) {
            return;
        }

        // A busy board means Matching; a settled one ends the turn. From Matching or EndEvent, a
        // settled board ends through OnEndReplaceTurn after a player swap and through OnEndTurn
        // otherwise. In WaitingInput a settled board changes nothing.
        BoardPhase nextPhase = BoardPhase.WaitingInput;
        bool isEndTurn = true;
        if (CheckBoard()) {
            nextPhase = BoardPhase.Matching;
            isEndTurn = false;
        }

        if (m_boardPhase != nextPhase) {
            if (isEndTurn) {
                if (m_IsUserReplace) {
                    OnEndReplaceTurn();
                } else {
                    OnEndTurn();
                }
            } else {
                ChangePhase(nextPhase);
            }
        }
    }

    /// <summary>
    /// True while any cell is busy. After the first executing cell is found, the second loop still
    /// asks that cell and every later one IsCreateAndFallNewPiece.
    /// </summary>
    bool CheckBoard() {
        bool isExecutingFrom = false;
        int i = 0;
        for (i = 0; i < m_boardsLength; i++) {
            if (m_boards[i] == null) {
                continue;
            }
            if (m_boards[i].IsExecuting()) {
                isExecutingFrom = true;
                break;
            }
            if (m_boards[i].IsCreateAndFallNewPiece()) {
                isExecutingFrom = true;
            }
        }
        for (; i < m_boardsLength; i++) {
            if (m_boards[i].IsCreateAndFallNewPiece()) {
                isExecutingFrom = true;
            }
        }
        return isExecutingFrom;
    }

    /// <summary>
    /// Only one main coroutine runs. Registering a new one stops the old one first, and null just
    /// clears the slot.
    /// </summary>
    private void RegisterProcess(IEnumerator processIE) {

        StopExecutingProcess();

        m_MainExecutingProcess = processIE;

        if (m_MainExecutingProcess != null) {
            StartCoroutine(m_MainExecutingProcess);
        }
    }

    /// <summary>
    /// Sub coroutines run side by side and are not stopped by RegisterProcess. The returned
    /// Coroutine lets a caller yield until it ends; a null argument returns null, which as a yield
    /// value waits one frame.
    /// </summary>
    private UnityEngine.Coroutine RegisterSubProcess(IEnumerator subProcessIE) {
        if (subProcessIE != null) {
            return StartCoroutine(subProcessIE);
        }
        return null;
    }

    /// <summary>
    /// The main coroutine, kept so StopExecutingProcess can stop it.
    /// </summary>
    private IEnumerator m_MainExecutingProcess = null;

    public void StopExecutingProcess() {
        if (m_MainExecutingProcess != null) {
            StopCoroutine(m_MainExecutingProcess);
        }
        m_MainExecutingProcess = null;
    }

    /// <summary>
    /// Each reserved sound plays once per frame however many falls or matches reserved it, and its
    /// reservation is then cleared.
    /// </summary>
    private void PlayFrameSE() {
        if (m_IsPlaySeIds[(int)FrameSEId.Fall]) {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_Fall);
            m_IsPlaySeIds[(int)FrameSEId.Fall] = false;
        }
        if (m_IsPlaySeIds[(int)FrameSEId.Combo]) {
            if (ComboView.IsExist) {
                // コンボSE
                ComboView.GetInstance().PlayComboSE();
            }
            m_IsPlaySeIds[(int)FrameSEId.Combo] = false;
        }
    }

    /// <summary>
    /// Ids at or past Max are ignored, and a second reservation in the same frame changes nothing.
    /// </summary>
    private void ReservePlayFrameSE(FrameSEId seId) {
        if (seId >= FrameSEId.Max) {
            return;
        }
        int index = (int)seId;
        if (m_IsPlaySeIds[index]) {
            return;
        }
        m_IsPlaySeIds[index] = true;
    }

    public bool IsGoalBoard(int index) {
        if (m_boardMarkChecker == null) {
            return false;
        }
        return m_boardMarkChecker.IsExistGoal(index);
    }

    /// <summary>
    /// True only when a drop object is about to move into a goal cell.
    /// </summary>
    private bool IsDropAndGoal(int from, int to) {
        if (!IsGoalBoard(to)) {
            return false;
        }
        BasePiece piece = GetPieceByIndex(from);
        if (piece == null) {
            return false;
        }
        return piece.IsDropObject;
    }

    /// <summary>
    /// A line bomb passes a cell only when both its piece and its gimmick allow it. An empty or
    /// deleted piece and a missing gimmick count as passable.
    /// </summary>
    public bool IsPossibleThroughBoard(int index) {
        if (!IsPossibleThroughPiece(index)) {
            return false;
        }
        if (!IsPossibleThroughGimic(index)) {
            return false;
        }
        return true;
    }
    public bool IsPossibleThroughPiece(int index) {
        BasePiece piece = GetPieceByIndex(index);
        return (piece == null || piece.IsDeleted || piece.IsPossibleThroughLineBomb);
    }

    public bool IsPossibleThroughGimic(int index) {
        BaseGimic gimic = GetGimicOnBoard(index, BaseGimic.Kind.None);
        if (gimic == null) {
            return true;
        }
        return gimic.IsPossibleThroughLineBomb;
    }

    /// <summary>
    /// Counts boards whose kind equals kind; empty slots are skipped.
    /// </summary>
    public int GetBoardCount(PuzzleSetting.BoardBitType kind) {
        int num = 0;
        foreach (BaseBoard masu in m_boards) {
            if (masu != null && masu.BoardKind == kind) {
                num++;
            }
        }
        return num;
    }

    public int GetPieceCount(PuzzleSetting.BoardBitType kind) {
        int num = 0;
        foreach (BaseBoard masu in m_boards) {
            if (masu == null) {
                continue;
            }
            if (masu.Piece == null) {
                continue;
            }
            if (masu.Piece.IsSameKind(kind)) {
                num++;
            }
        }
        return num;
    }

    public List<BasePiece> GetPiecesByKind(PuzzleSetting.BoardBitType kind) {
        List<BasePiece> list = new List<BasePiece>();
        foreach (BaseBoard masu in m_boards) {
            if (masu == null) {
                continue;
            }
            if (masu.Piece == null) {
                continue;
            }
            if (masu.Piece.IsSameKind(kind)) {
                list.Add(masu.Piece);
            }
        }
        return list;
    }

	/// <summary>
	/// Returns null for a missing array, an out-of-range index or an empty slot, so callers can
	/// pass computed indexes such as -1 directly.
	/// </summary>
	public BasePiece GetPieceByIndex(int index)
	{
        if (m_boards == null) {
            return null;
        }
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
			return null;
		}
        if (m_boards[index] == null) {
			return null;
		}

        return m_boards[index].Piece;
    }

    /// <summary>
    /// The range is checked, but the slot returned may still be null.
    /// </summary>
    public BaseBoard GetBoardByIndex(int index) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return null;
        }
        return m_boards[index];
    }

    public bool IsWaitingInputPhase() {
        return m_boardPhase == BoardPhase.WaitingInput;
    }

    /// <summary>
    /// Tests walls only, not adjacency, and checks each axis on its own. Moving right needs no
    /// Right brick on the source and no Left brick on the destination; left, up and down mirror
    /// this, so a diagonal move must pass both axes. Example: from (3,5) to (4,5), a Right brick on
    /// (3,5) or a Left brick on (4,5) blocks.
    /// </summary>
    public bool IsEnablePass(int fromIndex, int toIndex) {
        int fromX = PuzzlePointData.GetLineX(fromIndex);
        int fromY = PuzzlePointData.GetLineY(fromIndex);

        int toX = PuzzlePointData.GetLineX(toIndex);
        int toY = PuzzlePointData.GetLineY(toIndex);
        
        if (fromX != toX) {
            if (fromX < toX) {
                if (m_boardMarkChecker.IsExistBrick(fromIndex, (int)BoardMarkChecker.BrickType.Right)   || // 右壁
                    m_boardMarkChecker.IsExistBrick(toIndex,   (int)BoardMarkChecker.BrickType.Left)    ) { // 左壁

                    return false;
                }
            } else {
                if (m_boardMarkChecker.IsExistBrick(fromIndex, (int)BoardMarkChecker.BrickType.Left)    || // 左壁
                    m_boardMarkChecker.IsExistBrick(toIndex,   (int)BoardMarkChecker.BrickType.Right)   ) { // 右壁

                    return false;
                }
            }
        }

        if (fromY != toY) {
            if (fromY < toY) {
                if (m_boardMarkChecker.IsExistBrick(fromIndex, (int)BoardMarkChecker.BrickType.Top)     || // 上壁
                    m_boardMarkChecker.IsExistBrick(toIndex,   (int)BoardMarkChecker.BrickType.Bottom)  ) {// 下壁

                    return false;
                }
            } else {
                if (m_boardMarkChecker.IsExistBrick(fromIndex, (int)BoardMarkChecker.BrickType.Bottom)  || // 下壁
                    m_boardMarkChecker.IsExistBrick(toIndex,   (int)BoardMarkChecker.BrickType.Top)     ) { // 上壁
                    return false;
                }
            }
        }
        return true;
    }
    #region スキル
    [SerializeField, HeaderAttribute("スキル")]
    private Animator _skillReadyStartAnimatorPrefab = null;
    [SerializeField]
    private float _skillReadyStartAnimatorTime = 1.0f;
    /// <summary>
    /// Hash compared with the animator's current state in OpSkillReadyStart.
    /// </summary>
    readonly int AnimStateSkillReadyStart = Animator.StringToHash("SkillReadyStart");

    /// <summary>
    /// ユーザー操作やアルゴリズムの影響を受け、スキルコマが生成可と判断されるタイミングが発生した際にチェックしたい場合。
    /// </summary>
    public void ForcedSkillOn() {
        // Starts the skill piece check on demand, only while input waits.
        if (m_boardPhase != BoardPhase.WaitingInput) {
            return;
        }
        RegisterSubProcess(OnCheckSKillPieceCreate());
    }

    /// <summary>
    /// スキルコマ生成のタイミングを待機しつつ、
    /// ターン終了時委ねられたタイミングもしくはスキルゲージがMAX到達で、スキルコマの生成を行わせる。
    /// </summary>
    public void CheckSkillOn() {
        // Called every frame and starts only when the gauge is full. StartCoroutine runs up to the
        // first yield at once, so BeginEvent inside switches the phase to Event in the same frame,
        // and the phase test keeps a second check from starting.
        if (m_boardPhase != BoardPhase.WaitingInput) {
            return;
        }
        if (!SingletonMonoBehaviour<PuzzleManager>.GetInstance().IsSkillGaugeFull()) {
            return;
        }
        RegisterSubProcess(OnCheckSKillPieceCreate());
    }

    /// <summary>
    /// Steps the manager's enumerator by hand, once per end of frame, so values it yields are not
    /// awaited as waits. It then plays the first-turn display, waits for the countdown, and
    /// EndEvent settles the board.
    /// </summary>
    private IEnumerator OnCheckSKillPieceCreate() {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        BeginEvent();
        IEnumerator checkEnumerator = SingletonMonoBehaviour<PuzzleManager>.GetInstance().OnAutoCreateSkillPiece(false);
        if (checkEnumerator != null) {
            while (checkEnumerator.MoveNext()) {
                yield return wait;
            }
        }

        m_UIManager.PlayFirstTurn();
        while(m_UIManager.IsVillainsCountdown()) {
            yield return wait;
        }
        EndEvent();
    }
    #endregion
    #region エンドレス
	/// <summary>
	/// One-shot request, set by PrepareCheckInfinityExchangeParty and consumed by the next
	/// CheckInfinity that gets past its guards.
	/// </summary>
	bool m_IsInfinityExchangeCheck = false;
    public void PrepareCheckInfinityExchangeParty() {
        m_IsInfinityExchangeCheck = true;
    }
	/// <summary>
	/// エンドレスパズル専用のチェック
	/// </summary>
	public void CheckInfinity() {
        // Runs each frame on endless stages only, when no bonus runs, input waits and no task is
        // queued. Any task it queues therefore blocks further checks until it is done.
        if (!SingletonMonoBehaviour<InfinitySettingController>.IsExist) {
            return;
        }
        if (SingletonMonoBehaviour<PuzzleManager>.GetInstance().IsBonus()) {
			return;
		}
        if (m_boardPhase != BoardPhase.WaitingInput) {
            return;
        }
		if (!taskExecuter.IsZero()) {
			return;
		}

        // With no skill piece on the board, the party exchange view opens inside an event whose
        // end is the view's callback.
        if (m_IsInfinityExchangeCheck) {
            m_IsInfinityExchangeCheck = false;
            // スキル所持チェック
            if (SearchAnySkillPieceIndex() < 0) {
                BeginEvent();
                PuzzlePartyViewBase ccUI = m_UIManager.PlayExchangePlayableCharactor(EndEvent);
                if (ccUI != null) {
                    return;
                }
            }
        }

        int currentScore = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();
        
    	// 色数を増やす
        if (SingletonMonoBehaviour<InfinitySettingController>.GetInstance().CheckNextColor(currentScore)) {
            // Once the score passes a step, the palette is rebuilt and the refill buffer
            // regenerated, so new pieces use the larger color set.
            BasePiece.InitializePieceColors(SingletonMonoBehaviour<InfinitySettingController>.GetInstance().GetCurrentColorNum());
            CreateRandomPieceBuffer();
        }
        if (SingletonMonoBehaviour<InfinitySettingController>.GetInstance().IsEnableCreateTurnPlusPiece(currentScore)) {
            ObstacleSpownGauge gauge = m_UIManager.GetObstacleSpownGauge();
            if (gauge.IsViewMax()) {
                taskExecuter.Add(new VALMEBEX.PuzzleTaskTurnPlus());
            }
        }
       
        // The O key also queues a hindrance task.
        if (SingletonMonoBehaviour<InfinitySettingController>.GetInstance().IsEnableCreateGimic(currentScore) || Input.GetKeyDown(KeyCode.O))
        {   
           taskExecuter.Add(new VALMEBEX.PuzzleTaskHindrance());
        }       
        
        if (SingletonMonoBehaviour<InfinitySettingController>.GetInstance().CheckBomGenerationBonus(currentScore)) {
            taskExecuter.Add(SingletonMonoBehaviour<InfinitySettingController>.GetInstance().GenerateTaskBomeBonus());
        }
        
	}
    #endregion

    #region 落下処理関連関数
    /// <summary>
    /// Starts one piece falling. downPiece defaults to the piece one row below (index - 9). When
    /// the piece really falls, the fall sound is reserved and its old cell may spawn a refill at
    /// once.
    /// </summary>
    private bool FallPiece(BasePiece piece, BasePiece downPiece) {
        if (piece == null) {
            return false;
        }

        if (!piece.IsFallable()) {
            return false;
        }

        int fromIndex = piece.GetIndex;

        if (downPiece == null) {
            downPiece = GetPieceByIndex(fromIndex - 9);
        }

        piece.Fall(downPiece);
        bool isFalling = piece.IsFalling;
        if (isFalling) {
            ReservePlayFrameSE(FrameSEId.Fall);
            CheckCreatePiece(fromIndex);
        }

        return isFalling;
    }

    /// <summary>
    /// Assumes every slot of the board array holds a board.
    /// </summary>
    private void OnEndFallProcess() {
        int maxIndex = PuzzlePointData.MaxLength;
        for (int i = 0; i < maxIndex; i++) {
            m_boards[i].OnEndFallProcess();
        }
    }

    /// <summary>
    /// Walks the column from fromIndex toward row ey in steps of 9, through pass-through cells, and
    /// returns the first ordinary cell reached. It gives -1 for bad input, a start already on row
    /// ey, a wall, leaving the board, a pass-through cell holding a piece, a non-normal stop cell,
    /// or reaching row ey only through pass-through cells. Example: toward ey 0 from (4,5), an
    /// empty pass-through (4,4) is passed and a normal (4,3) is returned.
    /// </summary>
    private int GetThroughEndIndex(int fromIndex, int ey) {
        if (fromIndex < 0 || fromIndex >= PuzzlePointData.MaxLength) {
            return -1;
        }
        if (ey < 0 || ey >= 11) {
            return -1;
        }
        int data_y = PuzzlePointData.GetLineY(fromIndex);
        if (data_y == ey) {
            return -1;
        }

        int shiftY = 9;
        if (data_y > ey) {
            shiftY = -shiftY;
        }
        
        int endIndex = PuzzlePointData.GetBoardIndexByPoint(PuzzlePointData.GetLineX(fromIndex), ey);

        int curIndex = fromIndex + shiftY;

        while (fromIndex != endIndex) {
            if (curIndex < 0 || curIndex >= PuzzlePointData.MaxLength) {
                return -1;
            }
            if (!IsEnablePass(fromIndex, curIndex)) {
                return -1;
            }

            if (m_boards[curIndex].PossibleThrough) {
                if (m_boards[curIndex].IsExistEnablePiece(false)) {
                    return -1;
                }
                fromIndex = curIndex;
                curIndex = fromIndex + shiftY;
                continue;
            }

            if (!m_boards[curIndex].IsNormalBoard) {
                return -1;
            }

            return curIndex;
        }
        return -1;
    }

    /// <summary>
    /// Picks where the piece at index falls next, or -1. The bottom row, a warping piece and a
    /// fixed piece never fall. Straight down is used when no bottom wall blocks and the cell below
    /// takes a piece or a drop object enters a goal. Next come an empty warp entrance below whose
    /// exit can fall, then a pass-through gap whose far cell takes a piece. Warp exits never slide,
    /// and the two diagonals come last.
    /// </summary>
    public int GetFallTargetBoard(int index) {
        int x = PuzzlePointData.GetLineX(index);
        int y = PuzzlePointData.GetLineY(index);
        int fallY = y - 1;
        if (fallY < 0) {
            return -1;
        }
        
        BasePiece piece = GetPieceByIndex(index);
        if ((piece != null) && piece.IsWarp(index)) {
            return -1;
        }
        if ((piece != null) && !piece.IsFallable()) {
            return -1;
        }
        int fallIndex = PuzzlePointData.GetBoardIndexByPoint(x, fallY);
        if (!m_boardMarkChecker.IsExistBrick(index, (int)BoardMarkChecker.BrickType.Bottom)) {
            if (m_boards[fallIndex].IsFallablePiece() || IsDropAndGoal(index, fallIndex)) {
                return fallIndex;
            }
        }

        // ワープイン落下
        if (m_boardMarkChecker.IsWarpInIndex(fallIndex)) {
            // ワープイン上の降下チェック
            if (GetPieceByIndex(fallIndex) != null) {
                return -1;
            }
            int warpOut = m_boardMarkChecker.GetWarpOutIndex(fallIndex);
            // The recursion tests the exit cell as a fall source. On success the piece is marked
            // to warp and falls into the entrance.
            if (GetFallTargetBoard(warpOut) >= 0) {
                if (piece != null) {
                    piece.SetWarp(fallIndex, warpOut);
                }
                return fallIndex;
            }
        }

        // 落下スルー判定
        int getPassEndIndex = GetThroughEndIndex(index, 0);
        if (getPassEndIndex >= 0 && m_boards[getPassEndIndex].IsFallablePiece()) {
            return fallIndex;
        }

        // ワープアウトは斜め落下不可
        if (m_boardMarkChecker.IsWarpOutIndex(index)) {
            return -1;
        }

        // The first diagonal tried is SlideFallDir, because the sign flips once before the loop
        // and once at its start. Success flips the board's direction so the other side comes first
        // next time. Example: SlideFallDir 1 at (4,5) tries (5,4), then (3,4).
        int xDirection = m_boards[index].SlideFallDir;
        xDirection *= -1;
        for (int i = 0; i < 2; i++) {
            xDirection *= -1;
            int slideX = x + xDirection;
            if (slideX < 0 || slideX >= 9) {
                continue;
            }
            int slideIndex = PuzzlePointData.GetBoardIndexByPoint(slideX, fallY);

            if (!IsSlideFallableByBrick(index, slideIndex, xDirection)) {
                continue;
            }

            if (m_boards[slideIndex].IsFallablePiece() && IsSlideFallable(slideIndex)) {
                if (m_boardMarkChecker.IsWarpInIndex(slideIndex)) {
                    return -1;
                }
                m_boards[index].FlipSlideFallDir();
                return slideIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// Refuses a diagonal when walls close the corner: a bottom wall on the source with a top wall
    /// on the destination, or facing side walls. If the cell beside the source cannot hold a piece
    /// (missing, not placeable, a spawn cell or a warp), a wall on the destination's near side also
    /// blocks. Example: dir -1 from (4,5) to (3,4); if (3,5) cannot hold a piece, a Right wall on
    /// (3,4) blocks.
    /// </summary>
    private bool IsSlideFallableByBrick(int from, int to, int dir) {
        if (m_boardMarkChecker.IsExistBrick(from,   (int)BoardMarkChecker.BrickType.Bottom) &&
            m_boardMarkChecker.IsExistBrick(to,     (int)BoardMarkChecker.BrickType.Top)    ) {
            return false;
        }

        BaseBoard targetSlideBoard = null;
        int slideTargetIndex = PuzzlePointData.ShiftBoardIndex(from, dir, 0);
        if (!m_boardMarkChecker.IsPieceCreatePosition(slideTargetIndex) && !m_boardMarkChecker.IsWarpIndex(slideTargetIndex)) {
            targetSlideBoard = GetBoardByIndex(slideTargetIndex);
        }
        
        if (dir < 0) {
            if (m_boardMarkChecker.IsExistBrick(from, (int)BoardMarkChecker.BrickType.Left)  &&
                m_boardMarkChecker.IsExistBrick(to,   (int)BoardMarkChecker.BrickType.Right) ) {
                return false;
            }
            if (targetSlideBoard == null || !targetSlideBoard.IsPlaceablePiece()) {
                if (m_boardMarkChecker.IsExistBrick(to, (int)BoardMarkChecker.BrickType.Right)) {
                    return false;
                }
            }
        } else {
            if (m_boardMarkChecker.IsExistBrick(from, (int)BoardMarkChecker.BrickType.Right) &&
                m_boardMarkChecker.IsExistBrick(to,   (int)BoardMarkChecker.BrickType.Left) ) {
                return false;
            }
            if (targetSlideBoard == null || !targetSlideBoard.IsPlaceablePiece()) {
                if (m_boardMarkChecker.IsExistBrick(to, (int)BoardMarkChecker.BrickType.Left)) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Allows a diagonal fill of index only when nothing will come down its own column. Scanning
    /// upward, the first piece found decides: a fixed piece allows it and a falling one refuses. A
    /// warp continues the scan from the entrance + 9 unless that cell cannot hold a piece, a spawn
    /// cell refuses, and a top wall, a cell that cannot hold a piece or the board's top allows it.
    /// </summary>
    private bool IsSlideFallable(int index) {
        int maxIndex = PuzzlePointData.MaxLength;
        for (int i = index; i < maxIndex; i += 9) {

            BasePiece piece = GetPieceByIndex(i);
            if (piece != null) {
                if (!piece.FallableObject) {
                    return true;
                }
                return false;
            }

            int warpIn = m_boardMarkChecker.GetWarpInIndex(i);
            if (warpIn >= 0) {
                int warpOut = warpIn + 9;
                if (!m_boards[warpOut].PlaceablePiece) {
                    return true;
                }
                return IsSlideFallable(warpOut);
            }

            if (m_boardMarkChecker.IsPieceCreatePosition(i)) {
                return false;
            }
            if (m_boardMarkChecker.IsExistBrick(i, (int)BoardMarkChecker.BrickType.Top)) {
                return true;
            }

            if (!m_boards[i].IsPlaceablePiece()) {
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Moves a piece from one cell to another. A drop object entering a goal leaves the board but
    /// stays in m_outsidePieceList, so PieceUpdate keeps driving it. Otherwise the piece is placed
    /// at to, and any refill spawned for the vacated cell is set falling onto it.
    /// </summary>
    public void Fall(int from, int to) {

        if (IsDropAndGoal(from, to)) {
            BasePiece piece = m_boards[from].RemovePiece();
            if (piece != null) {
                piece.UpdateIndex(to);
                m_outsidePieceList.Add(piece);
            }
        }
        else {
            BasePiece piece = m_boards[from].RemovePiece();
            m_boards[to].SetPiece(piece);

            int createdIndex = CheckCreatePiece(from);
            if (createdIndex >= 0) {
                piece = GetPieceByIndex(createdIndex);
                if (piece != null) {
                    piece.Fall(GetPieceByIndex(to));
                }
            }
        }
    }

    /// <summary>
    /// Spawns a refill for a freed cell and returns the cell it was spawned at, or -1. Boards that
    /// cannot create pieces, boards under a binding gimmick and warps refuse. The spawn row slideY
    /// comes from the mark checker and must lie above index. Every cell from one above index to
    /// slideIndex must be free of pieces and warps and, below the spawn row, able to hold a piece;
    /// the scan stops at the first spawn cell. Example: index (4,3) with spawn row 9 checks (4,4)
    /// through (4,9).
    /// </summary>
    public int CheckCreatePiece(int index) {
        if (!m_boards[index].IsCreatableNewPiece(false)) {
            return -1;
        }

        if (m_boards[index].IsBindGimicOnPiece) {
            return -1;
        }

        if (m_boardMarkChecker.IsWarpIndex(index)) {
            return -1;
        }

        int x = PuzzlePointData.GetLineX(index);
        int y = PuzzlePointData.GetLineY(index);
        int slideY = m_boardMarkChecker.GetPieceCreatePositionY(x, y);
        if (y >= slideY) {
            return -1;
        }

        int targetIndex = index + 9;
        int slideIndex = PuzzlePointData.GetBoardIndexByPoint(x, slideY);
        for (int i = targetIndex; i <= slideIndex; i += 9) {
            if (i != slideIndex && !m_boards[i].IsPlaceablePiece() && !m_boardMarkChecker.IsPieceCreatePosition(i) 
                || m_boards[i].IsExistEnablePiece(false) || m_boardMarkChecker.IsWarpIndex(i)) {
                return -1;
            }
            if (m_boardMarkChecker.IsPieceCreatePosition(i)) {
                break;
            }
        }

        // A drop object comes first, when the spawn cell is a dropping position and the checker
        // picks one for the elapsed turns; then an obstacle; otherwise a normal piece.
        if (m_boardMarkChecker.IsDroppingPosition(x, slideY)) {
            PuzzleSetting.BoardBitType createKind = m_randomPieceFallChecker.CreateDropObject(m_UIManager.ElapsedTurn);
            if (createKind != PuzzleSetting.BoardBitType.None) {
                CreatePiece(slideIndex, BasePiece.PieceColor.None, createKind, true);
                return slideIndex;
            }
        }

        PuzzleSetting.BoardBitType obstacleObjectKind = m_randomPieceFallChecker.CreateObstacleObject();
        if (obstacleObjectKind != PuzzleSetting.BoardBitType.None) {
            CreatePiece(slideIndex, BasePiece.PieceColor.None, obstacleObjectKind, true);
            return slideIndex;
        }

        // 生成色を決定
        List<BasePiece.PieceColor> buffer = GetPieceColorFromBuffer(x, 1);
        // The normal piece gets the next buffered color for column x, and the buffer then shifts
        // down so the column's next refill gets the following entry.
        BasePiece piece = PieceFactory.CreatePiece(slideIndex, BasePiece.PieceColor.None, PuzzleSetting.BoardBitType.Normal);
        if (piece != null) {
            piece.ThisRenderer.SetParent(m_cubeParent);
            piece.SetDefault(PuzzlePointData.GetBoardPosition(slideIndex));
            piece.Initialize(slideIndex, null, buffer[0]);
        }
        m_boards[slideIndex].SetPiece(piece);

        return slideIndex;
    }
    #endregion

    #region 落下チェック
    public bool FallCheck(int index, BasePiece downPiece) {
        return FallCheck(GetPieceByIndex(index), downPiece);
    }

    /// <summary>
    /// During a skill, falls are allowed only while SkillMatchingAndFall runs.
    /// </summary>
    public bool FallCheck(BasePiece piece, BasePiece downPiece) {
        if (!IsEnableFallInSkill()) {
            return false;
        }

        return FallPiece(piece, downPiece);
    }

    /// <summary>
    /// Wakes pieces above a cell that just emptied. It first tries a piece reached through
    /// pass-through cells up to row 10. Failing that, it tries the piece above the warp entrance
    /// whose exit sits directly above. Otherwise it checks the three cells of the row above, which
    /// covers diagonal fallers.
    /// </summary>
    public void FallCheckByUnderPiece(int index, BasePiece downPiece) {
        int findTargetIndex = GetThroughEndIndex(index, 10);
        if (findTargetIndex >= 0 && m_boards[findTargetIndex].IsExistEnablePiece(false)) {
            BasePiece piece = GetPieceByIndex(findTargetIndex);
            if (piece != null) {
                piece.Fall(downPiece);
            }
            return;
        }
        int warpTarget = PuzzlePointData.ShiftBoardIndex(index, 0, 1);
        if (m_boardMarkChecker.IsWarpOutIndex(warpTarget)) {
            SendFallOverWarpIn(warpTarget);
            return;
        }

        int x = PuzzlePointData.GetLineX(index) - 1;
        int y = PuzzlePointData.GetLineY(index) + 1;
        for (int i = 0; i < 3; i++) {
            int fallIndex = PuzzlePointData.GetBoardIndexByPoint(x + i, y);
            if (fallIndex < 0) {
                continue;
            }
            FallCheck(fallIndex, downPiece);
        }
    }

    /// <summary>
    /// The piece just above the matching entrance starts falling.
    /// </summary>
    private void SendFallOverWarpIn(int outIndex) {
        int inIndex = m_boardMarkChecker.GetWarpInIndex(outIndex);
        int overIn = PuzzlePointData.ShiftBoardIndex(inIndex, 0, 1);
        if (overIn >= 0 && GetPieceByIndex(overIn) != null) {
            GetPieceByIndex(overIn).Fall(null);
        }
    }
    #endregion

    #region コマ増殖関連
    /// <summary>
    /// Lists the four neighbours whose cell allows growth and whose piece can grow and is special
    /// exactly when withSpBomb is; off-board neighbours are skipped.
    /// </summary>
    public List<int> GrowthCandidateCheck(int index, bool withSpBomb) {
        List<int> candidate = new List<int>();
        int x = PuzzlePointData.GetLineX(index);
        int y = PuzzlePointData.GetLineY(index);

        System.Action<int, int, bool> pushCandidate = (tx, ty, isSpBomb) => {
            int tIndex = PuzzlePointData.GetBoardIndexByPoint(tx, ty);
            if (tIndex >= 0) {
                BasePiece piece = GetPieceByIndex(tIndex);
                if (m_boards[tIndex].IsGrowthCandidate &&
                    piece != null && piece.IsPossibleGrowth && piece.IsSPPiece == isSpBomb) {
                    candidate.Add(tIndex);
                }
            }
        };
        pushCandidate(x, y + 1, withSpBomb);
        pushCandidate(x, y - 1, withSpBomb);
        pushCandidate(x - 1, y, withSpBomb);
        pushCandidate(x + 1, y, withSpBomb);

        return candidate;
    }
    #endregion

    /// <summary>
    /// A negative index or an empty slot gives null.
    /// </summary>
    public BaseGimic GetGimicOnBoard(int index, BaseGimic.Kind gimicKind) {
        if (index < 0 || m_boards[index] == null) {
            return null;
        }
        return m_boards[index].GetGimic(gimicKind);
    }

    public BaseGimic GetGimicOnBoard(int index, PuzzleSetting.BoardBitType gimicBit) {
        if (index < 0 || m_boards[index] == null) {
            return null;
        }
        return m_boards[index].GetGimic(gimicBit);
    }

    #region クリア時のボーナスイベントコード
    /// <summary>
    /// Coroutine started when the bonus finishes, at most once, then cleared.
    /// </summary>
    private IEnumerator m_OnEndClearBonusCallBack;
    private bool m_IsExistBonus;

    /// <summary>
    /// Forces all-color mode for the whole bonus and starts the loop as the main process inside an
    /// event.
    /// </summary>
    public void DoClearBonus(IEnumerator onEndCallback) {
        m_OnEndClearBonusCallBack = onEndCallback;
        m_IsExistBonus = false;

        BasePiece.IsForceAllColor = true;
        BeginEvent();
        RegisterProcess(BonusSpecialBombProcess());
    }
    
    /// <summary>
    /// Repeats while any bomb fired. Each round shows the bonus logo once, waits for the board to
    /// settle, matches and refills, waits again, resets fall state and waits for the UI reserve.
    /// When no bomb fires, OnEndBonusSpecialBombProcess decides whether more pieces are converted.
    /// </summary>
    private IEnumerator BonusSpecialBombProcess() {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

		m_UIManager.ResetCombo();

        while (ForceExecuteBomb(false)) {
            if (!m_IsExistBonus) {
                m_IsExistBonus = true;
                SingletonMonoBehaviour<PuzzleManager>.GetInstance().PlayBonusLogo();
            }

            yield return wait;
            while (CheckBoard()) {
                yield return wait;
            }

            DoMatchingAndFallProcess();
            yield return wait;
            while (CheckBoard()) {
                yield return wait;
            }

            OnEndFallProcess();

			while (m_UIManager.IsReserve()) {
				yield return wait;
			}
        }
        OnEndBonusSpecialBombProcess();
    }

    /// <summary>
    /// With isOne false, every eligible piece is triggered in one pass; pieces under a binding
    /// gimmick are skipped.
    /// </summary>
    private bool ForceExecuteBomb(bool isOne) {
        bool ret = false;
        foreach (BaseBoard board in m_boards) {
            if (board == null) {
                continue;
            }
            if (board.Piece == null) {
                continue;
            }
            if (board.IsBindGimicOnPiece) {
                continue;
            }

            ret |= board.Piece.ForceExecuteBomb(false);
            if (ret && isOne) {
                break;
            }
        }
        return ret;
    }

    private const int SPECIAL_CHANGE_MAX = 30;
    private const float SKILL_TO_LINE_TIME = 0.1f;
    private const float SPECIAL_CHANGE_TIME = 0.05f;

    /// <summary>
    /// Alternates with BonusChangeBombProcess until no skill pieces and no moves remain, then
    /// starts the callback and turns all-color mode off.
    /// </summary>
    private void OnEndBonusSpecialBombProcess() {
        if (GetPieceCount(PuzzleSetting.BoardBitType.Skill) > 0 || m_UIManager.GetMove() > 0) {
            RegisterProcess(BonusChangeBombProcess());
        }
        else {
            if (m_OnEndClearBonusCallBack != null) {
                StartCoroutine(m_OnEndClearBonusCallBack);
            }
            m_OnEndClearBonusCallBack = null;
            BasePiece.IsForceAllColor = false;
        }
    }

    /// <summary>
    /// Skill pieces are converted first, one every 0.1 seconds. Only when none exist are leftover
    /// moves turned into line bombs, one per 0.05 seconds, at most 30 per round, each spending a
    /// move. Example: 40 moves convert 30, those bombs fire, and the next round converts the other
    /// 10.
    /// </summary>
    private IEnumerator BonusChangeBombProcess() {
        WaitForSeconds changeTime = null;
        int skillCount = GetPieceCount(PuzzleSetting.BoardBitType.Skill);
        if (skillCount > 0) {
            changeTime = new WaitForSeconds(SKILL_TO_LINE_TIME);
            while (skillCount > 0) {
                if (!ChangeSkillToLineBomb()) {
                    break;
                }
                skillCount--;
                yield return changeTime;
            }
            yield return changeTime;
        }
        else {
            changeTime = new WaitForSeconds(SPECIAL_CHANGE_TIME);
            int changedCount = 0;
            while (m_UIManager.GetMove() > 0) {
                if (changedCount >= SPECIAL_CHANGE_MAX) {
                    break;
                }
                if (!ChangeToLineBomb()) {
                    break;
                }
                changedCount++;
                m_UIManager.SubMove(1);
                yield return changeTime;
            }
        }
        RegisterProcess (BonusSpecialBombProcess());
    }

    /// <summary>
    /// First skill piece in index order, or -1.
    /// </summary>
    private int SearchAnySkillPieceIndex() {
        for (int i = 0, iNum = m_boardsLength; i < iNum; i++) {
            BasePiece targetPiece = GetPieceByIndex(i);
            if (targetPiece != null && targetPiece.IsSameKind(PuzzleSetting.BoardBitType.Skill)) {
                return i;
            }
        }
        return -1;
    }

    private bool ChangeSkillToLineBomb() {
        PuzzleSetting.ClearCondition mission = MissionView.CurrentMission;
        ScoreUtils.ScorePointKind scorePointKind = ScoreUtils.GetScorePointKindByGoalKind(mission);

        int spindex = SearchAnySkillPieceIndex();
        if (spindex >= 0) {
            ChangeNormalToLinePiece(spindex, BasePiece.PieceColor.RandomColor, false);
            AddScore(spindex, scorePointKind, 1, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts at a random cell and walks the board circularly, so every cell is tried once. The
    /// first normal piece on a placeable cell becomes a line bomb in its own color.
    /// </summary>
    private bool ChangeToLineBomb() {
        PuzzleSetting.ClearCondition mission = MissionView.CurrentMission;
        ScoreUtils.ScorePointKind scorePointKind = ScoreUtils.GetScorePointKindByGoalKind(mission);
        
        int maxNum = m_boardsLength;
        int tryNum = 0;
        int index = AppUtils.GetRandom(0, maxNum); 
        for (; tryNum < maxNum; tryNum++) {
            BasePiece piece = GetPieceByIndex(index);
            if (piece != null && piece.IsNormalPiece && m_boards[index].PlaceablePiece) {
                ChangeNormalToLinePiece(index, piece.ThisPieceColor, false);
                AddScore(index, scorePointKind, 1, false);
                return true;
            }
            index = (index + 1) % maxNum;
        }
        return false;
    }
    #endregion

    #region シャッフル処理

    /// <summary>
    /// Countdown in seconds until the shuffle check; 0 means off.
    /// </summary>
    private float m_ShuffleWaitTime = 0;

    private const int SEARCH_FOR_SHUFFLE_MAX = 3;

    private void SetShuffleCheckWaiting() {
        m_ShuffleWaitTime = WAITING_TIME_OF_SHUFFLE;
    }
    private void CancelShuffleCheckWaiting() {
        m_ShuffleWaitTime = 0;
    }
    // マッチ演出の待ち時間
    const float WAITING_TIME_OF_SHUFFLE = 0.1f;
    /// <summary>
    /// Returns true only when the countdown ran out and the check shuffled the board or ended the
    /// game.
    /// </summary>
    private bool ExecuteShuffleCheckWaiting(float deltaTime) {
        if (m_ShuffleWaitTime <= 0) {
            return false;
        }
        m_ShuffleWaitTime -= deltaTime;
        if (m_ShuffleWaitTime > 0) {
            return false;
        }
        CancelShuffleCheckWaiting();
        return CheckShuffleAndExecute();
    }
    // シャッフルイベントを開始する
    private void DoShuffleProcess() {
        // The shuffle animation's first state plays while ShuffleProcess runs as the main process
        // inside an event.
        BeginEvent();
        if (m_ShuffleEventAnimation != null) {
            m_ShuffleEventAnimation.Play(0, -1f, 1, 0f, 0f);
        }
        OnStartShuffleProcess ();
    }

    // シャッフル演出を開始するイベント
    private void OnStartShuffleProcess() {
        RegisterProcess(ShuffleProcess());
    }

    [SerializeField]
    private MecanimAnimation m_ShuffleEventAnimation = null;

    /// <summary>
    ///  時間をかけずに、即座にシャッフルを行う。
    /// </summary>
    private void NoTimeShuffle() {
        // Does the same work as ShuffleProcess within one frame. Replaceable normal pieces are
        // grouped by color and one playable set is arranged. Each remaining replaceable piece then
        // steps to the next color until it forms no line of three, trying each color at most once.
        // Example: with 5 colors, a piece of color index 2 tries 3, 4, 0, 1 and 2, ending on its
        // own color if every one matches.
        BeginEvent();

        Dictionary<BasePiece.PieceColor, List<int>> replaceableColorList = new Dictionary<BasePiece.PieceColor, List<int>>(6);
        Dictionary<BasePiece.PieceColor, List<int>> unReplacableColorList = new Dictionary<BasePiece.PieceColor, List<int>>(6);
        List<int> replacableIndexList = new List<int>();

        for (int i = 0, iNum = m_boardsLength; i < iNum; i++) {
            BasePiece piece = GetPieceByIndex(i);
            if (piece != null && piece.MatchableObject) {
                BasePiece.PieceColor col = piece.ThisPieceColor;
                if (piece.ReplaceableObject && piece.IsNormalPiece) {
                    replacableIndexList.Add(i);

                    if (!replaceableColorList.ContainsKey(col)) {
                        replaceableColorList.Add(col, new List<int>());
                    }
                    replaceableColorList[col].Add(i);
                } else {
                    if (!unReplacableColorList.ContainsKey(col)) {
                        unReplacableColorList.Add(col, new List<int>());
                    }
                    unReplacableColorList[col].Add(i);
                }
            }
        }

        // ReplacableShuffle removes the cells it arranges from replacableIndexList, so the recolor
        // loop leaves them alone.
        ForcedSetReplaceMatchPosition(replacableIndexList, replaceableColorList, unReplacableColorList);

        int maxColorNum = BasePiece.GetMaxColorNum();

        for (int i = 0, iNum = replacableIndexList.Count; i < iNum; i++) {
            int matchingNum = 0;
            int changeColorCount = 0;
            BasePiece piece = GetPieceByIndex(replacableIndexList[i]);
            BasePiece.PieceColor col = piece.ThisPieceColor;
            int colIndex = BasePiece.GetPieceColorIndex(col);

            do {
                colIndex = (colIndex + 1) % maxColorNum;
                col = BasePiece.GetPieceColorByIndex(colIndex);
                changeColorCount++;

                piece.InitializePieceColor(col);

                m_matchChecker.MatchingInHorizonal(replacableIndexList[i], ref matchingNum);
                m_matchChecker.MatchingInVertical(replacableIndexList[i], ref matchingNum);

                if (m_matchChecker.HorizontalList.Count < 3 && m_matchChecker.VerticalList.Count < 3) {
                    break;
                }
            }
            while (changeColorCount < maxColorNum);

        }

        EndEvent();
    }

    /// <summary>
    /// もうすぐ揃いそうな普通コマを探す
    /// </summary>
    /// <param name="num">コマの数</param>
    /// <returns></returns>
    public List<BasePiece> AlmostCountSearchNormalPiece(int num)
    {
        // Picks up to num matchable normal pieces, following the order the Shuffle extension
        // leaves in ret_indexes; no other test is made.
        List<BasePiece> ret = new List<BasePiece>();
        int count = 0;
        
        // 変更時に、かたよらないように
        int boardLength=m_boardsLength;
        List<int> ret_indexes=Enumerable.ToList(Enumerable.Range(0,boardLength));
        ret_indexes.Shuffle(boardLength);

        for (int i = 0, iNum = boardLength; i < iNum; ++i)
        {
            if (count >= num) 
            {
                break;
            }

            BasePiece cubeObj = GetPieceByIndex(ret_indexes[i]);
            if (cubeObj == null) 
            {
                continue;
            }

            if (!cubeObj.MatchableObject) 
            {
                continue;
            }

            if (!cubeObj.IsNormalPiece) 
            {
                continue;
            }

            ret.Add(cubeObj);
            count++;
        }

        return ret;
    }
    /// <summary>
    /// delayTime is waited before recoloring starts, and time is the span over which recoloring is
    /// spread.
    /// </summary>
    [System.Serializable]
    private class ShuffleSetting
    {
        public float delayTime = 0.5f;
        public float time = 1f;
    }

    [SerializeField,HeaderAttribute("シャッフル")]
    private ShuffleSetting _ShuffleSetting = null;

    //! シャッフル処理の実行
    private IEnumerator ShuffleProcess()
    {
        // Recolors the replaceable pieces gradually. The rate is count / time pieces per second,
        // kept as baseUnitCount per 1/60 second and scaled by real elapsed time. Whole pieces are
        // recolored each frame and the fraction is carried over. Example: 60 pieces over 1 second
        // at 30 frames per second gives 2 pieces per frame. With no pieces, the loop yields once
        // and ends.
        yield return new WaitForSeconds(_ShuffleSetting.delayTime);

        Dictionary<BasePiece.PieceColor, List<int>> replaceableColorList = new Dictionary<BasePiece.PieceColor, List<int>>(6);
        Dictionary<BasePiece.PieceColor, List<int>> unReplacableColorList = new Dictionary<BasePiece.PieceColor, List<int>>(6);
        List<int> replacableIndexList = new List<int>();

        for (int i = 0, iNum = m_boardsLength; i < iNum; i++)
        {
            BasePiece piece = GetPieceByIndex(i);
            if (piece != null && piece.MatchableObject) 
            {
                BasePiece.PieceColor col = piece.ThisPieceColor;
                if (piece.ReplaceableObject && piece.IsNormalPiece) {
                    replacableIndexList.Add(i);

                    if (!replaceableColorList.ContainsKey(col)) {
                        replaceableColorList.Add(col, new List<int>());
                    }
                    replaceableColorList[col].Add(i);
                } else {
                    if (!unReplacableColorList.ContainsKey(col)) {
                        unReplacableColorList.Add(col, new List<int>());
                    }
                    unReplacableColorList[col].Add(i);
                }
            }
        }

        ForcedSetReplaceMatchPosition (replacableIndexList, replaceableColorList, unReplacableColorList);

        int maxColorNum =
                                          BasePiece.GetMaxColorNum();
        float maxTime = _ShuffleSetting.time;
        int count = replacableIndexList.Count;
        // One frame at 60 frames per second; baseUnitCount is the number of pieces per such frame.
        float baseDeltaTime = (float)1 / 60;
        float baseUnitCount = count / maxTime * baseDeltaTime;
        int changePieceCount = 0;

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // Real time is used, so the pace does not depend on Time.timeScale.
        float beginTime = Time.realtimeSinceStartup;
        Debug.Log("Begin Shuffle:" + beginTime + " pieceCount:" + replacableIndexList.Count);

        float unitCountF = 0;
        float prevTime = Time.realtimeSinceStartup;
        do {
            float deltaTime = Time.realtimeSinceStartup - prevTime;
            prevTime = Time.realtimeSinceStartup;
            unitCountF += baseUnitCount * (deltaTime* 60);
            int unitCount = (int)unitCountF;
            if(unitCount == 0){
                Debug.Log("wait");
                yield return wait;
            }else{
                unitCountF -= unitCount;
                int remainCount = count - changePieceCount;
                unitCount = Mathf.Clamp(unitCount, 0, remainCount);
                Debug.Log("unitCount:" + unitCount + " changeCount:" + changePieceCount + " remainCount:" + remainCount);
                for (int i = 0; i < unitCount; i++)
                {
                    int arrayIndex = changePieceCount + i;
                    int matchingNum = 0;
                    int changeColorCount = 0;
                    BasePiece piece = GetPieceByIndex(replacableIndexList[arrayIndex]);
                    BasePiece.PieceColor col = piece.ThisPieceColor;
                    int colIndex = BasePiece.GetPieceColorIndex(col);

                    do {
                        colIndex = (colIndex + 1) % maxColorNum;
                        col = BasePiece.GetPieceColorByIndex(colIndex);
                        changeColorCount ++;

                        piece.InitializePieceColor(col);

                        m_matchChecker.MatchingInHorizonal(replacableIndexList[arrayIndex],ref matchingNum);
                        m_matchChecker.MatchingInVertical(replacableIndexList[arrayIndex],ref matchingNum);

                        if (m_matchChecker.HorizontalList.Count < 3 && m_matchChecker.VerticalList.Count < 3)
                        {
                            break;
                        }
                    }
                    while (changeColorCount < maxColorNum);
                }
                changePieceCount = Mathf.Min(changePieceCount + unitCount, count);
                yield return wait;
            }
        }while(changePieceCount < count);

		Debug.Log("End Shuffle:" + (Time.realtimeSinceStartup - beginTime));
        // The end animation state calls OnEndShuffleProcess when it stops; without an animation it
        // is called at once.
        if (m_ShuffleEventAnimation != null) {
            m_ShuffleEventAnimation.OnStopEvent = OnEndShuffleProcess;
            m_ShuffleEventAnimation.Play(1, -1f, 1, 0f, 0f);
        } else {
            OnEndShuffleProcess();
        }
        yield break;
    }

    /// <summary>
    /// Tries color on the piece and reports whether it would form a line of three. The old color is
    /// restored on a match, or always when withChangeColor is false, so with true a non-matching
    /// color stays.
    /// </summary>
    private bool CheckMatchColorInBoard(int boardIndex, BasePiece.PieceColor color, bool withChangeColor) {
        BasePiece piece = GetPieceByIndex(boardIndex);
        if (piece == null) {
            return false;
        }
        BasePiece.PieceColor col = piece.ThisPieceColor;
        piece.InitializePieceColor(color);
        
        int matchingNum = 0;

        m_matchChecker.MatchingInHorizonal(boardIndex, ref matchingNum);
        m_matchChecker.MatchingInVertical(boardIndex, ref matchingNum);

        bool isMatch = m_matchChecker.HorizontalList.Count >= 3 || m_matchChecker.VerticalList.Count >= 3;
        if (isMatch || !withChangeColor) {
            piece.InitializePieceColor(col);
        }
        return isMatch;
    }

    // 指定したコマが３つマッチしない色になるまで変更する
    private void ChangePieceNoMatchColor(int boardIndex, BasePiece.PieceColor color) {
        // Starting from color, steps through the palette until the piece forms no line. Every
        // matching try restores the previous color, so if every color matches, the piece keeps the
        // color it had.
        BasePiece piece = GetPieceByIndex(boardIndex);
        if (piece == null) {
            return;
        }
        BasePiece.PieceColor col = color;
        int changeLimitNum = 0;
        int colIndex = BasePiece.GetPieceColorIndex(col);
        while (CheckMatchColorInBoard(boardIndex, col, true) && changeLimitNum < BasePiece.GetMaxColorNum()) {
            changeLimitNum++;

            // 次の色にチェンジする
            colIndex = (colIndex + 1) % BasePiece.GetMaxColorNum();
            col = BasePiece.GetPieceColorByIndex(colIndex);
        }
    }

    /// <summary>
    /// Arranges one set of three cells that a single swap would line up, so the board has a move.
    /// Colors are tried in turn. First comes a set built from replaceable cells, when the color has
    /// 3 or more replaceable pieces. Then comes a set anchored on a fixed piece, when the color has
    /// fixed pieces and more than 3 in total. Searches start at a random cell, trying leftward runs
    /// and then downward runs; the first success places pieces and ends everything.
    /// </summary>
    private void ForcedSetReplaceMatchPosition(List<int> replacableIndexList, Dictionary<BasePiece.PieceColor, List<int>> replaceableColorList, Dictionary<BasePiece.PieceColor, List<int>> unReplacableColorList) {

        int[] baseIndexes = new int[3];
        int lastBaseIndex = baseIndexes.Length - 1;
        foreach (KeyValuePair<BasePiece.PieceColor, List<int>> replacablePosition in replaceableColorList) {
            int replacableLength = replacablePosition.Value.Count;
            if (replacableLength >= 3) {
                int randomIndex = AppUtils.GetRandom(0, replacableIndexList.Count);

                for (int i = 0, iNum = replacableIndexList.Count; i < iNum; i++) {
                    SearchSpaceForReplacableShuffle(replacableIndexList[randomIndex], replacableIndexList, -1, 0, ref baseIndexes, 0);
                    if (baseIndexes[lastBaseIndex] >= 0) {
                        break;
                    }
                    SearchSpaceForReplacableShuffle(replacableIndexList[randomIndex], replacableIndexList, 0, -1, ref baseIndexes, 0);
                    if (baseIndexes[lastBaseIndex] >= 0) {
                        break;
                    }
                    randomIndex = (randomIndex + 1) % iNum;
                }
                if (baseIndexes[lastBaseIndex] >= 0) {
                    ReplacableShuffle(baseIndexes, replacablePosition.Key, replacablePosition.Value, replacableIndexList);
                    break;
                }
            }
            if (!unReplacableColorList.ContainsKey(replacablePosition.Key)) {
                continue;
            }
            int unReplacableLength = unReplacableColorList[replacablePosition.Key].Count;
            // Fixed pieces of the color can anchor the set: runs start at a fixed piece and are
            // completed with replaceable cells.
            if (replacableLength + unReplacableLength > 3) {
                List<int> tempIndexList = unReplacableColorList[replacablePosition.Key];
                int count = (tempIndexList != null) ? tempIndexList.Count : 0;
                int randomIndex = AppUtils.GetRandom(0, count);
                for (int i = 0; i < count; i++) {
                    SearchSpaceForUnReplacableShuffle(tempIndexList[randomIndex], tempIndexList, -1, 0, ref baseIndexes, replacableIndexList);
                    if (baseIndexes[lastBaseIndex] >= 0) {
                        break;
                    }
                    SearchSpaceForUnReplacableShuffle(tempIndexList[randomIndex], tempIndexList, 0, -1, ref baseIndexes, replacableIndexList);
                    if (baseIndexes[lastBaseIndex] >= 0) {
                        break;
                    }
                    randomIndex = (randomIndex+1) % count;
                }
                if (baseIndexes[lastBaseIndex] >= 0) {
                    ReplacableShuffle(baseIndexes, replacablePosition.Key, replacablePosition.Value, replacableIndexList);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Cells that already hold the color are kept and dropped from the lists. If fewer pieces of
    /// the color remain than cells to fill, nothing moves. Otherwise each open cell receives a
    /// piece of that color by instant swap and is dropped from replacableIndexList, and the
    /// displaced piece is recolored so it forms no line.
    /// </summary>
    private void ReplacableShuffle(int[] placableIndex, BasePiece.PieceColor color, List<int> colorIndexes, List<int> replacableIndexList) {
        int count = 0;
        for (int i = 0; i < SEARCH_FOR_SHUFFLE_MAX; i++) {
            if (placableIndex[i] < 0) {
                continue;
            }
            if (GetPieceByIndex(placableIndex[i]).IsSameColor(color)) {
                replacableIndexList.Remove(placableIndex[i]);
                colorIndexes.Remove(placableIndex[i]);
                placableIndex[i] = -1;
            } else {
                count++;
            }
        }
        if (colorIndexes.Count < count) {
            return;
        }
        count = 0;
        for (int i = 0; i < SEARCH_FOR_SHUFFLE_MAX; i++) {
            if (placableIndex[i] < 0) {
                continue;
            }

            ReplacePieceMoment (colorIndexes[count], placableIndex[i]);
            replacableIndexList.Remove(placableIndex[i]);
            
            BasePiece piece = GetPieceByIndex(colorIndexes[count]);
            if (piece != null) {
                ChangePieceNoMatchColor(colorIndexes[count], piece.ThisPieceColor);
            }
            count++;
        }
    }
    /// <summary>
    /// シャッフル用に入替可能な配置位置を探す
    /// </summary>
    private void SearchSpaceForReplacableShuffle(int searchTargetIndex, List<int> replacableIndexList, int shiftX, int shiftY, ref int[] placableIndex, int offset) {
        // Fills slots offset to 2 with cells at steps of shiftX, shiftY from searchTargetIndex
        // while they are replaceable, and gives up if slot 2 stays empty. Then, from a random
        // slot, one slot is moved one cell across the run (up or down for a row, right or left for
        // a column) when that cell is replaceable. Example: leftward from (5,3) the slots are
        // (5,3), (4,3), (3,3), and slot 1 may become (4,4) or (4,2).
        for (int i = offset; i < 3; i++) {
            placableIndex[i] = -1;
        }
        for (int i = offset; i < 3; i++) {
            int searchIndex = PuzzlePointData.ShiftBoardIndex(searchTargetIndex, i*shiftX, i*shiftY);
            if (searchIndex < 0 || !replacableIndexList.Contains(searchIndex)) {
                break;
            }
            placableIndex[i] = searchIndex;
        }
        if (placableIndex[2] < 0) {
            return;
        }

        int randomIndex = AppUtils.GetRandom(0, 3);
        for (int i = 0; i < 3; i++) {
            if (placableIndex[randomIndex] >= 0) {
                if (shiftX != 0) {
                    int searchIndex = PuzzlePointData.ShiftBoardIndex(placableIndex[randomIndex], 0, 1);
                    if (searchIndex >= 0 && replacableIndexList.Contains(searchIndex)) {
                        placableIndex[randomIndex] = searchIndex;
                        break;
                    }
                    searchIndex = PuzzlePointData.ShiftBoardIndex(placableIndex[randomIndex], 0, -1);
                    if (searchIndex >= 0 && replacableIndexList.Contains(searchIndex)) {
                        placableIndex[randomIndex] = searchIndex;
                        break;
                    }
                } else {
                    int searchIndex = PuzzlePointData.ShiftBoardIndex(placableIndex[randomIndex], 1, 0);
                    if (searchIndex >= 0 && replacableIndexList.Contains(searchIndex)) {
                        placableIndex[randomIndex] = searchIndex;
                        break;
                    }
                    searchIndex = PuzzlePointData.ShiftBoardIndex(placableIndex[randomIndex], -1, 0);
                    if (searchIndex >= 0 && replacableIndexList.Contains(searchIndex)) {
                        placableIndex[randomIndex] = searchIndex;
                        break;
                    }
                }
            }
            randomIndex = (randomIndex + 1) % 3;
        }
    }
    
    /// <summary>
    /// Leading cells that already hold a fixed piece of the color keep slot -1, and the replaceable
    /// search takes over at the first other cell. ReplacableShuffle skips -1 slots, so those fixed
    /// pieces stay where they are as part of the set.
    /// </summary>
    private void SearchSpaceForUnReplacableShuffle(int searchTargetIndex, List<int> unReplacableIndexList, int shiftX, int shiftY, ref int[] placableIndex, List<int> replacableIndexList) {
        for (int i = 0; i < 3; i++) {
            placableIndex[i] = -1;
        }
        for (int i = 0; i < 3; i++) {
            int searchIndex = PuzzlePointData.ShiftBoardIndex(searchTargetIndex, i*shiftX, i*shiftY);

            if (searchIndex >= 0 && unReplacableIndexList.Contains(searchIndex)) {
                continue;
            }
            SearchSpaceForReplacableShuffle(searchTargetIndex, replacableIndexList, shiftX, shiftY, ref placableIndex, i);
            break;
        }
    }

    /// <summary>
    /// Clears the stop callback so it fires once, stops the animation and ends the event, which
    /// settles the board.
    /// </summary>
    private void OnEndShuffleProcess() {
        if (m_ShuffleEventAnimation != null) {
            m_ShuffleEventAnimation.OnStopEvent = null;
            m_ShuffleEventAnimation.Stop();
        }
        EndEvent();
    }

    /// <summary>
    /// A hint means a move exists, so the shuffle manager is reset.
    /// </summary>
    private void UpdateHint() {
        m_hintManager.UpdateHint(m_matchChecker);
        if (m_hintManager.ExistHint) {
            ShuffleManager.Reset();
        }
    }

    /// <summary>
    /// Without a hint, the board is shuffled if the shuffle manager allows it, otherwise the
    /// game-over check runs. true means one of the two happened.
    /// </summary>
    private bool CheckShuffleAndExecute() {
        if (!EnableShuffle) {
            return false;
        }
        if (!m_hintManager.ExistHint) {
            if (ShuffleManager.Shuffle()) {
                DoShuffleProcess();
            } else {
                CheckGameEnd(true);
            }
            return true;
        }
        return false;
    }
    #endregion

    #region スキル発動
    /// <summary>
    /// Skill state: executing covers UseSkillProcess, animation covers the skill animator's
    /// playback, and match-and-fall covers SkillMatchingAndFall.
    /// </summary>
    protected bool m_IsSkillExecuting;
    protected bool m_IsSkillAnimation;
    protected bool m_IsSkillMatchAndFallChecking;

    private bool IsEnableFallInSkill() {
        if (!m_IsSkillExecuting) {
            return true;
        }
        return m_IsSkillMatchAndFallChecking;
    }

    /// <summary>
    /// OnBeginReplaceTurn runs for a skill just as for a committed swap, so the turn and
    /// m_IsUserReplace are set the same way.
    /// </summary>
    public void UsedSkill(int cardId, SkillAnimator skillAnimator, System.Action cbEndSkill) {
        OnBeginReplaceTurn();
        BeginEvent();

        RegisterProcess(UseSkillProcess(cardId, skillAnimator, cbEndSkill));
    }

    /// <summary>
    /// Effects are stored for cells from index 9 on, so callers pass the board index minus 9. An
    /// effect already playing is left alone.
    /// </summary>
    private void PlaySkillTargetBackEffect(int effectIndex) {
        if (m_SkillTargetAnimations == null) {
            return;
        }
        if (effectIndex < 0 || effectIndex >= m_SkillTargetAnimations.Length) {
            return;
        }
        if (m_SkillTargetAnimations[effectIndex] == null) {
            return;
        }
        if (m_SkillTargetAnimations[effectIndex].IsPlaying) {
            return;
        }

        m_SkillTargetAnimations[effectIndex].gameObject.SetActive(true);
        m_SkillTargetAnimations[effectIndex].Play(0, -1f, -1, 0f, 0f);
    }

    private void StopSkillTargetBackEffect(int effectIndex) {
        if (m_SkillTargetAnimations == null) {
            return;
        }
        if (effectIndex < 0 || effectIndex >= m_SkillTargetAnimations.Length) {
            return;
        }
        if (m_SkillTargetAnimations[effectIndex] == null
            || !m_SkillTargetAnimations[effectIndex].gameObject.activeSelf) {
            return;
        }

        m_SkillTargetAnimations[effectIndex].Stop();
        m_SkillTargetAnimations[effectIndex].gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs a skill. It plays the sound (rarity 1 uses the special one), damages the skill cell,
    /// resets the combo and notifies the tutorial, then waits for the background change and the
    /// ready-start animation. While the skill animator plays, each raised IsMatchingTime runs one
    /// match-and-fall step to completion before lowering it. Afterwards the skill piece is
    /// released, the board settles plus 0.5 seconds, and the event ends.
    /// </summary>
    private IEnumerator UseSkillProcess(int cardId, SkillAnimator skillAnimator, System.Action cbEndSkill) {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        SoundFileSettingMasterData.SoundFileIds skillSeId = SoundFileSettingMasterData.SoundFileIds.SE_SkillUsed_N;
        if (CardMasterData.GetMasterData(cardId).rare == 1) {
            skillSeId = SoundFileSettingMasterData.SoundFileIds.SE_SkillUsed_SP;
        }
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlayLoopSE(skillSeId, 3f, 6f);

        int pIndex = SkillPiece.ExecutePointData.m_Index;
        if (pIndex >= 0 && m_boards[pIndex] != null) {
            m_boards[pIndex].OnPieceDamagedBySkill();
        }

        m_UIManager.ResetCombo();
        
        // チュートリアル中にスキルが使われた
        if (PuzzleTutorialController.IsTutorialPlaying) {
            SingletonBase<PuzzleTutorialController>.GetInstance().OnUsedSkill();
        }

        FocusTutorialReplaceModeOff(); // チュートリアル中のスキル発動フォーカスをリセット

        while (m_UIManager.IsChangeCharaBg) {
            yield return wait;
        }

        bool isReadyStartEnd = false;
        StartCoroutine(OpSkillReadyStart(m_boards[pIndex].Piece, () => {
            isReadyStartEnd = true; // スキル発動演出が終わるまでここで待たせる
        }));
        while (isReadyStartEnd == false) {
            yield return null;
        }

        m_IsSkillExecuting = true;

        m_IsSkillAnimation = false;
        m_IsSkillMatchAndFallChecking = false;

        if (skillAnimator != null) {
            // スキル演出があれば再生
            m_IsSkillAnimation = true;
            skillAnimator.Play(0, this.OnEndSkillAnimation);
        }

        // With no animator the flag stays false and this loop is skipped.
        while (m_IsSkillAnimation) {
            if (skillAnimator.IsMatchingTime) {
                yield return RegisterSubProcess(SkillMatchingAndFall());
                skillAnimator.IsMatchingTime = false;
            }
            yield return wait;
        }

        SingletonBase<PuzzlePlayLogInfo>.GetInstance().SkillUseCountUp(SingletonMonoBehaviour<PuzzleCharaManager>.GetInstance().ViewIndex);

        SkillPiece.ReleaseExecPiece();
        m_UIManager.HideSkillEffectOnUI();

        SingletonMonoBehaviour<SoundManager>.GetInstance().StopSE(skillSeId);

        while (m_UIManager.IsChangeCharaBg) {
            yield return wait;
        }
        while(CheckBoard()) {
            yield return wait;
        }
        yield return new WaitForSeconds(0.5f);

        m_IsSkillExecuting = false;
        OnEndSkillProcess(cbEndSkill);
    }
    
    /// <summary>
    /// Spawns the ready-start animator under the piece and waits until it is active and in the
    /// SkillReadyStart state. It signals onNext once normalizedTime reaches the configured point,
    /// waits for one full pass and destroys the animator. With the default 1.0, both happen when
    /// the first pass ends.
    /// </summary>
    private IEnumerator OpSkillReadyStart(BasePiece basePiece, System.Action onNext) {
        var animSkillReadyStart = Instantiate(_skillReadyStartAnimatorPrefab, basePiece.transform, false);
        
        animSkillReadyStart.Play(0);

        while (!animSkillReadyStart.isActiveAndEnabled) {
            yield return null;
        }

        while (animSkillReadyStart.GetCurrentAnimatorStateInfo(0).shortNameHash != AnimStateSkillReadyStart) {
            yield return null;
        }

        while (animSkillReadyStart.GetCurrentAnimatorStateInfo(0).normalizedTime < _skillReadyStartAnimatorTime) {
            yield return null;
        }

        onNext();

        while(animSkillReadyStart.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
            yield return null;
        }

        Destroy(animSkillReadyStart.gameObject);
    }

    /// <summary>
    /// Opens the fall gate, waits for the board to settle, matches and refills, waits again, and
    /// closes the gate.
    /// </summary>
    private IEnumerator SkillMatchingAndFall() {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        m_IsSkillMatchAndFallChecking = true;

        yield return wait;
        while (CheckBoard()) {
            yield return wait;
        }

        DoMatchingAndFallProcess();
        yield return wait;
        while (CheckBoard()) {
            yield return wait;
        }

        m_IsSkillMatchAndFallChecking = false;
    }

    private void OnEndSkillAnimation() {
        m_IsSkillAnimation = false;
    }

    private void OnEndSkillProcess(System.Action cbEndSkill) {
        PondGimic.UpdatePondTotalNumber();
        EndEvent();
        if (cbEndSkill != null) {
            cbEndSkill();
        }
    }
    #endregion

    #region チュートリアル
    /// <summary>
    /// Tutorial focus state: the index fields use -1 for none, and m_TutorialReplaceData names the
    /// one swap allowed.
    /// </summary>
    private bool m_IsFocusTutorialMode;
    private bool m_IsFocusButtonMode;
    private PuzzleTutorialConditionReplace.ReplaceIndexData m_TutorialReplaceData;
    private int m_TutorialFocusIndex = -1;
    private int m_TutorialFocusIndexShovel = -1;

    /// <summary>
    /// Restores every cell's layer and clears all focus fields; does nothing outside focus mode.
    /// </summary>
    public void FocusTutorialReplaceModeOff() {
        if (!m_IsFocusTutorialMode) {
            return;
        }
        ChangePieceLayerOnDefaultView();
        ItemUsedView.Off();
        m_IsFocusTutorialMode = false;
        m_IsFocusButtonMode = false;
        m_TutorialReplaceData = null;
        m_TutorialFocusIndex = -1;
        m_TutorialFocusIndexShovel = -1;
    }
    /// <summary>
    /// null data turns focus off and returns false. Otherwise the touch, replace and extra focus
    /// cells are raised to the item view layer.
    /// </summary>
    public bool FocusTutorialReplaceModeOn(PuzzleTutorialConditionReplace.ReplaceIndexData data) {
        if (data == null) {
            FocusTutorialReplaceModeOff();
            return false;
        }

        ItemUsedView.On();
        m_IsFocusTutorialMode = true;
        m_TutorialReplaceData = data;
        ChangePieceLayerOnItemView(data.touchIndex);
        ChangePieceLayerOnItemView(data.replaceIndex);
        ChangePieceLayerOnItemView(data.focusIndexes);

        return true;
    }
    public void FocusTutorialModeOn(int targetIndex) {
        ItemUsedView.On();
        m_IsFocusTutorialMode = true;
        m_TutorialFocusIndex = targetIndex;
        ChangePieceLayerOnItemView(m_TutorialFocusIndex);
    }
    public void FocusTutorialShovelModeOn(int targetIndex) {
        ItemUsedView.On();
        m_IsFocusTutorialMode = true;
        m_TutorialFocusIndexShovel = targetIndex;
        ChangePieceLayerOnItemView(m_TutorialFocusIndexShovel);
    }
    /// <summary>
    /// アイテムボタンをタッチ可能なオン状態にする。
    /// そのラインが優先的にタッチ可能になるが、その他のクリック操作も可能な状態。
    /// </summary>
    public void FocusTutorialItemButtonModeOn(PuzzleItemView.ItemType itemType) {
        Log.i(" ==>> FocusTutorialItemButtonModeOn(" + itemType + ")");

        ItemUsedView.On();
        m_IsFocusTutorialMode = true;
        m_IsFocusButtonMode = true;
        m_UIManager.FocusItemButton(itemType);
    }
    /// <summary>
    /// チュートリアルでターゲットの位置指定があり、それと異なる行操作を行おうとした場合ブロックする
    /// </summary>
    public bool CheckEnableTutorialReplace(int index1, int index2) {
        Log.i("@@ m_TutorialReplaceData = " + m_TutorialReplaceData + "/" + m_TutorialFocusIndex + "/" + m_IsFocusTutorialMode);

        // Rules in order: a playing tutorial effect refuses, no focus allows, button focus
        // refuses, shovel focus allows and single-cell focus refuses. A replace focus allows only
        // its two cells, in either order.
        if (PuzzleTutorialController.IsTutorialEffectPlaying) {
            return false;
        }
        if (!m_IsFocusTutorialMode) { // 基本的に常時スルーだが、もしフォーカスモードならプレイヤー操作はできない。
            return true;
        }
        if (m_IsFocusButtonMode) { // ゲームそのものの操作を受け付けない。
            return false;
        }
        if (m_TutorialFocusIndexShovel >= 0) { // スコップはスルー
            return true;
        }
        if (m_TutorialFocusIndex >= 0) {
            return false;
        }
        
        if (m_TutorialReplaceData.replaceIndex == index1 && m_TutorialReplaceData.touchIndex == index2) {
            return true;
        }
        if (m_TutorialReplaceData.replaceIndex == index2 && m_TutorialReplaceData.touchIndex == index1) {
            return true;
        }

        return false;
    }
    private void TutorialOnReplacedPiece(int baseIndex, int targetIndex) {
        if (PuzzleTutorialController.IsTutorialPlaying) {
            SingletonBase<PuzzleTutorialController>.GetInstance().OnReplacedPiece(baseIndex, targetIndex);
        }
    }
    public void ChangePieceLayerOnItemView(int[] boardIndexes) {
        if (boardIndexes == null) {
            return;
        }
        for (int i = 0, iNum = boardIndexes.Length; i < iNum; i++) {
            ChangePieceLayer(boardIndexes[i], ItemUsedView.CanvasKind);
        }
    }
    public void ChangePieceLayerOnItemView(int boardIndex) {
        ChangePieceLayer(boardIndex, ItemUsedView.CanvasKind);        
    }
    public void ChangePieceLayer(int[] boardIndexes, CanvasOrderList.CanvasKind canvasKind, bool bySkill = false) {
        if (boardIndexes == null) {
            return;
        }
        for (int i = 0, iNum = boardIndexes.Length; i < iNum; i++) {
            ChangePieceLayer(boardIndexes[i], canvasKind, bySkill);
        }
    }
    /// <summary>
    /// With bySkill, only cells that allow skill blinking change, and each gets its back effect at
    /// board index minus 9.
    /// </summary>
    public void ChangePieceLayer(int boardIndex, CanvasOrderList.CanvasKind canvasKind, bool bySkill = false) {
        if (boardIndex < 0 || boardIndex >= PuzzlePointData.MaxLength) {
            return;
        }
        if (m_boards[boardIndex] != null) {
            if (bySkill && !m_boards[boardIndex].IsEnableBlinkBySkill) {
                return;
            }
            m_boards[boardIndex].ChangeLayer(canvasKind);
            if (bySkill) {
                PlaySkillTargetBackEffect(boardIndex - 9);
            }
        }
    }
    public void ChangePieceLayer(CanvasOrderList.CanvasKind canvasKind, bool bySkill = false) {
        for(int i = 0, iNum = PuzzlePointData.MaxLength; i < iNum; i++) {
            ChangePieceLayer(i, canvasKind, bySkill);
        }
    }
    /// <summary>
    /// Returns one cell to its default layer and stops its back effect.
    /// </summary>
    public void ChangePieceLayerOnDefaultView(int boardIndex) {
        if (boardIndex < 0 || boardIndex >= PuzzlePointData.MaxLength) {
            return;
        }
        if (m_boards[boardIndex] != null) {
            m_boards[boardIndex].ChangeDefaultLayer();
            StopSkillTargetBackEffect(boardIndex - 9);
        }
    }
    public void ChangePieceLayerOnDefaultView(int[] boardIndexes) {
        if (boardIndexes == null) {
            return;
        }
        for (int i = 0, iNum = boardIndexes.Length; i < iNum; i++) {
            ChangePieceLayerOnDefaultView(boardIndexes[i]);
        }
    }
    public void ChangePieceLayerOnDefaultView() {
        for (int i = 0, iNum = PuzzlePointData.MaxLength; i < iNum; i++) {
            if (m_boards[i] != null) {
                m_boards[i].ChangeDefaultLayer();
                StopSkillTargetBackEffect(i);
            }
        }
    }

    /// <summary>
    /// Returns null rather than an empty array when no cell qualifies.
    /// </summary>
    public int[] GetEnableUsedItemBoardIndexes(PuzzleItemBase itemController) {
        List<int> enableInstallBoardIndexes = new List<int>();
        for (int i = 0, iNum = PuzzlePointData.MaxLength; i < iNum; i++) {
            if (IsEnableUsedItemBoard(i, itemController)) {
                enableInstallBoardIndexes.Add(i);
            }
        }

        int[] ret = null;
        if (enableInstallBoardIndexes.Count > 0) {
            ret = enableInstallBoardIndexes.ToArray();
        }
        enableInstallBoardIndexes.Clear();
        enableInstallBoardIndexes = null;

        return ret;
    }

    /// <summary>
    /// A tutorial or shovel focus on one cell limits items to that cell; the item decides the rest.
    /// </summary>
    public bool IsEnableUsedItemBoard(int boardIndex, PuzzleItemBase itemContoller) {
        if (boardIndex < 0 || boardIndex >= PuzzlePointData.MaxLength) {
            return false;
        }
        if (itemContoller == null) {
            return false;
        }
        if (m_TutorialFocusIndex >= 0 && m_TutorialFocusIndex != boardIndex) {
            return false;
        }
        if (m_TutorialFocusIndexShovel >= 0 && m_TutorialFocusIndexShovel != boardIndex) {
            return false;
        }
        return itemContoller.IsEnableUsedForBoard(m_boards[boardIndex], GetPieceByIndex(boardIndex));
    }

    /// <summary>
    /// Deletes through the bomb path with no exec id and the Item kind, resetting the shuffle
    /// manager when something was deletable.
    /// </summary>
    public bool PieceDamagedByItem(int targetIndex) {

        BasePiece piece = GetPieceByIndex(targetIndex);
        if ((piece != null && piece.DeletablePiece) || m_boards[targetIndex].DeletableGimic) {
            ShuffleManager.Reset();
            PieceDamagedByBomb(-1, targetIndex, -1, PuzzleSetting.ObjectDeleteKind.Item);
            return true;
        }
        
        return false;
    }

    #endregion

    #region イベント
    /// <summary>
    /// From WaitingInput, ChangePhase also stops the idle feedback and disables the buttons.
    /// </summary>
    public void BeginEvent() {
        if (m_boardPhase == BoardPhase.Event) {
            return;
        }
        ChangePhase(BoardPhase.Event);
    }

    /// <summary>
    /// Moves to EndEvent and settles the board; CheckPhase ends the turn once the board is idle.
    /// </summary>
    public void EndEvent() {
        if (m_boardPhase != BoardPhase.Event) {
            return;
        }
        ChangePhase(BoardPhase.EndEvent);
        DoMatchingAndFallProcess();
    }
    #endregion

    #region ゲームロジックからだと呼び名がことなる関数群
    /// <summary>
    /// Conditional drops calls unless DEBUG_UNITY is defined. Forces a clear with starNum stars and
    /// no moves, or five moves on drop stages.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_UNITY")]
    public void OnForcedClear(int starNum) {
        if (!IsWaitingInputPhase()) {
            return;
        }
        m_UIManager.ForcedClearAllMission();
        m_UIManager.ForcedSetClearScore(starNum);
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().LockBgm();
        m_UIManager.LockMoveAlert(true);
        m_UIManager.SetMove(0);
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage) {
            m_UIManager.SetMove(5);
        }

        if (CheckGameEnd(false)) {
            BeginEvent();
        }
    }

    [System.Diagnostics.Conditional("DEBUG_UNITY")]
    public void OnDebugShuffle()
    {
        if (PuzzleTutorialController.IsTutorialPlaying) {
            return;
        }
        if (!Inputtable) {
            return;
        }
        DoShuffleProcess();
    }

    [System.Diagnostics.Conditional("DEBUG_UNITY")]
    public void OnDebugAddNumberOfMoves(int addNum)
    {
        m_UIManager.AddMove(addNum);
    }

    [System.Diagnostics.Conditional("DEBUG_UNITY")]
    public void OnDebugAddScore()
    {
        m_UIManager.AddScore(10000, 0);
    }

    /// <summary>
    /// Passes the free flag to the UI's turn allowance and starts the random drop checker's turn.
    /// m_IsUserReplace is set only for non-free swaps, so a free swap skips end-of-swap turn
    /// processing.
    /// </summary>
    private void OnBeginReplaceTurn() {
        m_UIManager.AllowedToElapseTurn(m_IsFreeReplace);
        m_randomPieceFallChecker.OnBeginTurn();
        m_IsUserReplace = !m_IsFreeReplace;
    }

    /// <summary>
    /// Clears the flag and ends the game if it is cleared; otherwise runs EndReplaceTurnProcess as
    /// the main process.
    /// </summary>
    private void OnEndReplaceTurn() {
        if (!m_IsUserReplace) {
            OnEndTurn();
            return;
        }
        m_IsUserReplace = false;
        if (CheckGameEnd(false)) {
            return;
        }
        RegisterProcess(EndReplaceTurnProcess());
    }

    /// <summary>
    /// Stops the main process, resets fall state and returns to WaitingInput unless the game ended.
    /// </summary>
    private void OnEndTurn() {
        StopExecutingProcess();
        OnEndFallProcess();

        if (CheckGameEnd(false)) {
            return;
        }

        DryLeavesGimic.CreateCheck();

        ChangePhase(BoardPhase.WaitingInput);
    }

    /// <summary>
    /// withGameOver uses the full end check, otherwise only the clear check. Either way, a true
    /// result enters an event phase.
    /// </summary>
    private bool CheckGameEnd(bool withGameOver) {

        if (withGameOver) {
            if (!SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckGameEnd()) {
                return false;
            }
        }
        else {
            if (!SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckGameClearWithEvent()) {
                return false;
            }
        }

        BeginEvent();

        return true;
    }

    /// <summary>
    /// Waits frame by frame until no board reports IsInterferingWithOperation.
    /// </summary>
    private IEnumerator WaitingEndOfGimicInterferingWithOperation()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        int maxIndex = PuzzlePointData.MaxLength;
        bool isLoop = true;
        while (isLoop)
        {
            yield return wait;
            isLoop = false;
            for (int i = 0; i < maxIndex; i++)
            {
                if (m_boards[i].IsInterferingWithOperation)
                {
                    isLoop = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// End-of-turn work inside an event. Score and move effects end, moles move and are waited for,
    /// leaves and ponds update, and every board gets OnEndTurn. Then EndEvent settles the board
    /// unless the game ended.
    /// </summary>
    IEnumerator EndReplaceTurnProcess() {
        BeginEvent();

        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        int maxIndex = PuzzlePointData.MaxLength;

        ScoreGetEffect.EndTurn();
        MoveGetEffect.EndTurn();

        if (MoleLineGimic.MoveMoleLine()) {
            while (MoleLineGimic.IsMoving) {
                yield return wait;
            }
        }

        DryLeavesGimic.Movecheck();
        PondGimic.GrowthCheck();
        for (int i = 0; i < maxIndex; i++) {
            m_boards[i].OnEndTurn();
        }

        if (!CheckGameEnd(true)) {
            EndEvent();
        }
    }

    /*! 盤面削除処理
    * @param[in] cube			削除対象コマ
    * @param[in] disable		指定したコマを強制的に非表示状態にする
    */
    public void DeletePiece(BasePiece cube, bool disable)
    {
        // The board deletes the piece only while it still holds that same piece.
        if (cube == null) {
            return;
        }
        int index = cube.GetIndex;
        // GetPieceByIndex(index)がcubeと異なる時は、index位置への追加操作が行われた。
        if (GetPieceByIndex(index) == cube) {
			m_boards[index].DeletePiece(disable);
            
        } else if (disable) {				// 削除対象コマを代行しない場合で、隠蔽エフェクト中のコマを置き換えたらキャッシュに格納しない
			cube.Push();
		}
    }
    /// <summary>
    /// The refill check runs for the deleted piece's cell.
    /// </summary>
    public void DeletePieceAndCreate(BasePiece cube, bool disable) {
        DeletePiece(cube, disable);
		CheckCreatePiece(cube.GetIndex);
    }

    public void ForcedDeletePiece(int index, bool isCheckTargetError = false) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return;
        }
        ForcedDeletePiece(GetPieceByIndex(index), isCheckTargetError);
    }

    /// <summary>
    /// A piece no longer on its board goes to the factory cache or is destroyed.
    /// </summary>
    public void ForcedDeletePiece(BasePiece cube, bool isCheckTargetError = false) {
        if (cube == null) {
            return;
        }
        int index = cube.GetIndex;
        if (GetPieceByIndex(index) == cube) {
			m_boards[index].ForcedDeletePiece(isCheckTargetError);
		} else {
			PieceFactory.CasheOrDestroyPiece(cube);
		}
    }

	/// <summary>
	/// A piece off its board is pushed, then cached or destroyed by the factory.
	/// </summary>
	public void CashePiece(BasePiece cube)
	{
        if (cube == null) {
            return;
        }
        int index = cube.GetIndex;
        if (GetPieceByIndex(index) == cube) {
			m_boards[index].CashPiece(true);
		} else {
			cube.Push();
			PieceFactory.CasheOrDestroyPiece(cube);
		}
	}

    /// <summary>
    /// Only indexes 9 to 89 are handled. When the cell reports damage, its four neighbours are
    /// told: vertical ones at ±9 and horizontal ones from the x, y coordinates. Out-of-range
    /// neighbours are dropped.
    /// </summary>
    public bool PieceDamagedByBomb(int execId, int index, int convergeTargetIndex = (-1), PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None) {
        if (index < 9) {
            return false;
        }
        if (index >= 90) {
            return false;
        }

        bool ret = false;
        if (m_boards[index] != null) {
            ret = m_boards[index].OnDamagedByBomb(execId, convergeTargetIndex, kindOfDamagedPiece);
        }

        if (ret) {
            TellDamagedAdjacentByBomb(execId, index + 9, kindOfDamagedPiece);
            TellDamagedAdjacentByBomb(execId, index - 9, kindOfDamagedPiece);
            TellDamagedAdjacentByBomb(execId, PuzzlePointData.GetBoardIndexByPoint(PuzzlePointData.GetLineX(index) - 1, PuzzlePointData.GetLineY(index)), kindOfDamagedPiece);
            TellDamagedAdjacentByBomb(execId, PuzzlePointData.GetBoardIndexByPoint(PuzzlePointData.GetLineX(index) + 1, PuzzlePointData.GetLineY(index)), kindOfDamagedPiece);
        }

        return ret;
    }

    private void TellDamagedAdjacentByBomb(int execId, int index, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece) {
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return;
        }

        m_boards[index].OnDamagedAdjucentPieceByBomb(execId, kindOfDamagedPiece);
    }

    public bool PieceDamagedBySkill(int index) {
        if (index < 9) {
            return false;
        }
        if (index >= 90) {
            return false;
        }

        bool ret = false;
        if (m_boards[index] != null) {
            ret = m_boards[index].OnDamagedBySkill();
        }

        return ret;
    }



    /// <summary>
    /// Groups cells around index into rings by the larger of the two offsets: ring d holds cells
    /// with max(|dx|, |dy|) = d, and ring 0 holds the center. Mirrored offsets are added only for
    /// nonzero parts, so no cell appears twice, and empty rings are stored as null. Example: range
    /// 1 gives the center plus up to 8 cells in ring 1.
    /// </summary>
    public AreaPieceDeleteData GetPiecesDamagedByWrappingBomb(int index, int range) {
        AreaPieceDeleteData ret = new AreaPieceDeleteData();
        ret.m_TotalCount = 0;
        ret.m_BombIndexes = null;

        if (range <= 0) {
            return ret;
        }

        List<int>[] dataList = new List<int>[range + 1];
        for (int i = 0, iNum = range + 1; i < iNum; i++) {
            dataList[i] = new List<int>();
        }
        dataList[0].Add(index);

        int oriX = PuzzlePointData.GetLineX(index);
        int oriY = PuzzlePointData.GetLineY(index);

        for (int vert = 0; vert < range + 1; vert++) {
            for (int hole = 0; hole < range + 1; hole++) {
                if (hole == 0 && vert == 0) {
                    continue;
                }
                int iHole = hole;
                if (hole < vert) {
                    iHole = vert;
                }
                int id = PuzzlePointData.ShiftBoardIndex(oriX, oriY, hole, vert);
                if (id >= 0) {
                    dataList[iHole].Add(id);
                }
                if (hole > 0) {
                    id = PuzzlePointData.ShiftBoardIndex(oriX, oriY, -hole, vert);
                    if (id >= 0) {
                        dataList[iHole].Add(id);
                    }
                }
                if (vert > 0) {
                    id = PuzzlePointData.ShiftBoardIndex(oriX, oriY, hole, -vert);
                    if (id >= 0) {
                        dataList[iHole].Add(id);
                    }
                }
                if (hole > 0 && vert > 0) {
                    id = PuzzlePointData.ShiftBoardIndex(oriX, oriY, -hole, -vert);
                    if (id >= 0) {
                        dataList[iHole].Add(id);
                    }
                }
            }
        }

        ret.m_BombIndexes = new List<int[]>();
        ret.m_TotalCount = 0;
        for (int i = 0, iNum = dataList.Length; i < iNum; i++) {
            ret.m_TotalCount += dataList[i].Count;
            if (dataList[i].Count <= 0) {
                ret.m_BombIndexes.Add(null);
            } else {
                ret.m_BombIndexes.Add(dataList[i].ToArray());
            }
        }

        return ret;
    }

    /// <summary>
    /// Indexes of normal board cells whose piece matches col.
    /// </summary>
    public List<int> GetPieceIndexsDamagedByColorBomb(BasePiece.PieceColor col) {

        List<int> ret = new List<int>();
        for (int i = m_boardsLength, index = 0; index < i; ++index) {
            if (!m_boards[index].IsNormalBoard) {
                continue;
            }
            if (m_boards[index].IsMatchingPiece(col)) {
                ret.Add(index);
            }
        }
        return ret;
    }


    public List<BasePiece> GetPiecesDamagedByColorBomb(BasePiece.PieceColor col) {

        List<BasePiece> ret = new List<BasePiece>();
        for (int i = m_boardsLength, index = 0; index < i; ++index) {
            if (!m_boards[index].IsNormalBoard) {
                continue;
            }
            if (m_boards[index].IsMatchingPiece(col)) {
                ret.Add(m_boards[index].Piece);
            }
        }
        return ret;
    }

    //! コマペア成立時の処理
    private void SynthesizePair(MatchingData baseMatches, MatchingData targetMatches) {
        // baseMatches.index is where the moved piece now sits; its piece runs the pair with the
        // other swapped piece.
        if (!baseMatches.synthesizedPair) {
            return;
        }

        GetPieceByIndex(baseMatches.index).ExecutePairs(GetPieceByIndex(targetMatches.index));
    }

	//! 爆弾合成時の処理
    private void SynthesizeBomb(MatchingData baseMatches, MatchingData targetMatches)
    {
        // The cell returned by the synthesis takes the synthesis damage.
        if (!baseMatches.synthesizedBomb) {
            return;
        }

        int convergeIndex = GetPieceByIndex(baseMatches.index).ExecuteSynthsizeBomb(GetPieceByIndex(targetMatches.index));
        if (convergeIndex >= 0) {
            m_boards[convergeIndex].OnDamagedBySynthsize();
        }
    }

    /// <summary>
    /// 条件に適合する呼出コマをリストアップする
    /// </summary>
    /// <param name="col">指定コマ色</param>
    /// <returns>配置位置一覧</returns>
	public int[] GetNormalColorPieceIndexes(BasePiece.PieceColor col) {
		return GetNormalColorPieceIndexes(col, -1);
	}
	/// <summary>
	/// 条件に適合する呼出コマをリストアップする
	/// </summary>
	/// <param name="col">指定コマ色</param>
	/// <param name="num">リストアップするコマの数</param>
    /// <returns>配置位置一覧</returns>
    private List<int> m_TempNormalColorPieceIndexes = new List<int>(128);
	/// <summary>
	/// Normal pieces of col on normal cells without binding. A positive num narrows the list with
	/// PickupRandomBoardIndexes; 0 or less keeps all.
	/// </summary>
	public int[] GetNormalColorPieceIndexes(BasePiece.PieceColor col, int num) {

        m_TempNormalColorPieceIndexes.Clear();
        for (int i = m_boardsLength, j = 0; j < i; ++j) {
            if(m_boards[j] == null || m_boards[j].Piece == null) continue;

            if (m_boards[j].IsNormalBoard && m_boards[j].IsMatchingPieceWithoutBinding(col) && m_boards[j].Piece.IsNormalPiece) {
                m_TempNormalColorPieceIndexes.Add(j);
            }
        }
        // 数が要求より多ければ ランダムに数を絞り込む
        if (num > 0 && m_TempNormalColorPieceIndexes.Count > num) {
            PickupRandomBoardIndexes(ref m_TempNormalColorPieceIndexes, num);
        }

        return m_TempNormalColorPieceIndexes.ToArray();
    }

    public int[] GetUnNormalColorPieceIndexes(BasePiece.PieceColor col) {
        return GetUnNormalColorPieceIndexes(col, -1);
    }
    /// <summary>
    /// Special pieces, or bound normal pieces, matching col.
    /// </summary>
    public int[] GetUnNormalColorPieceIndexes(BasePiece.PieceColor col, int num) {

        m_TempNormalColorPieceIndexes.Clear();
        for (int i = m_boardsLength, j = 0; j < i; ++j) {
            if (m_boards[j] == null || m_boards[j].Piece == null) continue;

            if (!m_boards[j].IsNormalBoard) continue;

            if (!m_boards[j].IsMatchingPiece(col)) continue;

            if (m_boards[j].Piece.IsSPPiece || (m_boards[j].Piece.IsNormalPiece && m_boards[j].Piece.IsBind) ) {
                m_TempNormalColorPieceIndexes.Add(j);
            }
        }

        if (num > 0 && m_TempNormalColorPieceIndexes.Count > num) {
            PickupRandomBoardIndexes(ref m_TempNormalColorPieceIndexes, num);
        }

        return m_TempNormalColorPieceIndexes.ToArray();
    }

    public int[] GetNormalWithoutColorPieceIndexes(BasePiece.PieceColor col) {
        return GetNormalWithoutColorPieceIndexes(col, -1);
    }

    /// <summary>
    /// Normal pieces without col and without a binding gimmick.
    /// </summary>
    public int[] GetNormalWithoutColorPieceIndexes(BasePiece.PieceColor col, int num) {

        m_TempNormalColorPieceIndexes.Clear();
        for (int i = m_boardsLength, j = 0; j < i; ++j) {
            if(m_boards[j] == null || m_boards[j].Piece == null) continue;

            if (m_boards[j].IsNormalBoard && m_boards[j].Piece.IsNormalPiece) {
                if (!m_boards[j].IsMatchingPiece(col) && !m_boards[j].IsBindGimicOnPiece) {
                    m_TempNormalColorPieceIndexes.Add(j);
                }
            }
        }

        if (num > 0 && m_TempNormalColorPieceIndexes.Count > num) {
            PickupRandomBoardIndexes(ref m_TempNormalColorPieceIndexes, num);
        }

        return m_TempNormalColorPieceIndexes.ToArray();
    }

    public int[] GetUnNormalWithoutColorPieceIndexes(BasePiece.PieceColor col) {
        return GetUnNormalWithoutColorPieceIndexes(col, -1);
    }

    /// <summary>
    /// Special or bound pieces not matching col.
    /// </summary>
    public int[] GetUnNormalWithoutColorPieceIndexes(BasePiece.PieceColor col, int num) {

        m_TempNormalColorPieceIndexes.Clear();
        for (int i = m_boardsLength, j = 0; j < i; ++j) {
            if (m_boards[j] == null || m_boards[j].Piece == null) continue;

            if (!m_boards[j].IsNormalBoard) continue;

            if (m_boards[j].IsMatchingPiece(col)) continue;

            if (m_boards[j].Piece.IsSPPiece || (m_boards[j].Piece.IsNormalPiece && m_boards[j].Piece.IsBind)) {
                m_TempNormalColorPieceIndexes.Add(j);
            }
        }

        if (num > 0 && m_TempNormalColorPieceIndexes.Count > num) {
            PickupRandomBoardIndexes(ref m_TempNormalColorPieceIndexes, num);
        }

        return m_TempNormalColorPieceIndexes.ToArray();
    }


	/// <summary>
	/// Ordinary pieces first, topped up with special or bound ones. Example: num 5 with 3 ordinary
	/// matches asks the second query for 2. A negative num returns all of both, and num 0 returns
	/// every ordinary one.
	/// </summary>
	public int[] GetColorPieceIndexes(BasePiece.PieceColor col, int num)
	{
		int[] normalPositionArray = GetNormalColorPieceIndexes (col, num);
		int normalPositionArrayLength = 0;
		if (normalPositionArray != null) {
			normalPositionArrayLength = normalPositionArray.Length;
		}
        if (num >= 0 && normalPositionArrayLength >= num) {
            return normalPositionArray;
        }
        if (num >= 0) {
            num -= normalPositionArrayLength;
        }

		List<int>positionList = new List<int>(normalPositionArray);

		normalPositionArray = GetUnNormalColorPieceIndexes (col, num);
        if (normalPositionArray != null && normalPositionArray.Length > 0) {
		    positionList.AddRange(normalPositionArray);
		}

        return positionList.ToArray();
    }

    /// <summary>
    /// Same fill rule as GetColorPieceIndexes, for pieces without col.
    /// </summary>
    public int[] GetWithoutColorPieceIndexes(BasePiece.PieceColor col, int num) {
        int[] normalPositionArray = GetNormalWithoutColorPieceIndexes(col, num);
        int normalPositionArrayLength = 0;
        if (normalPositionArray != null) {
            normalPositionArrayLength = normalPositionArray.Length;
        }
        if (num >= 0 && normalPositionArrayLength >= num) {
            return normalPositionArray;
        }
        if (num >= 0) {
            num -= normalPositionArrayLength;
        }

        List<int>positionList = new List<int>(normalPositionArray);

        normalPositionArray = GetUnNormalWithoutColorPieceIndexes(col, num);
        if (normalPositionArray != null && normalPositionArray.Length > 0) {
            positionList.AddRange(normalPositionArray);
        }

        return positionList.ToArray();
    }

    // Gimicが置かれている配置位置の配列を返却する
    public int[] GetExistGimicIndexes(PuzzleSetting.BoardBitType gimic)
    {
        return GetExistGimicIndexes(gimic, -1);
    }

    // Gimicが置かれている配置位置の配列を指定配置数分返却する
    public int[] GetExistGimicIndexes(PuzzleSetting.BoardBitType gimic, int num)
    {
        // Normal cells whose gimmick has the kind converted from gimic.
        m_TempNormalColorPieceIndexes.Clear();

        BaseGimic.Kind kind = BaseGimic.ConvertBoardBitToKind(gimic);

        for (int maxIndex = m_boardsLength, index = 0; index < maxIndex; ++index) {
            if (m_boards[index] == null) {
                continue;
            }
            if (!m_boards[index].IsNormalBoard) {
                continue;
            }
            if (!m_boards[index].ExistGimic()) {
                continue;
            }
            if (m_boards[index].GetGimic(BaseGimic.Kind.None).IsSameGimicKind(kind)) {
                m_TempNormalColorPieceIndexes.Add(index);
            }
        }

        // 数が要求より多ければ ランダムに数を絞り込む
        if (num > 0 && m_TempNormalColorPieceIndexes.Count > num) {
            PickupRandomBoardIndexes(ref m_TempNormalColorPieceIndexes, num);
        }

        return m_TempNormalColorPieceIndexes.ToArray();
    }

    /// <summary>
    /// Returns candidate cells in priority blocks: empty or normal-piece cells first, then
    /// special-piece cells, then grass cells (only when kind is not None). Each insert goes to the
    /// front of its block, so the blocks stay contiguous. Other gimmicks and other pieces are left
    /// out, and the out counts give the block sizes.
    /// </summary>
    public int[] GetEnableAddGimicIndexes(
        BaseGimic.Kind kind,
        out int normalCnt,
        out int spCnt,
        out int gimicCnt) {
        m_TempNormalColorPieceIndexes.Clear();

        normalCnt = 0;
        spCnt = 0;
        gimicCnt = 0;

        for (int maxIndex = m_boardsLength, index = 0; index < maxIndex; ++index) {
            if (m_boards[index] == null) {
                continue;
            }
            if (!m_boards[index].IsNormalBoard) {
                continue;
            }
            if (m_boards[index].ExistGimic()) {
                if ((kind != BaseGimic.Kind.None) && m_boards[index].GetGimic(BaseGimic.Kind.None).IsSameGimicKind(BaseGimic.Kind.Grass)) {
                    m_TempNormalColorPieceIndexes.Insert(normalCnt + spCnt, index);
                    gimicCnt++;
                }
                continue;
            }
            if ((m_boards[index].Piece == null) || m_boards[index].Piece.IsNormalPiece || m_boards[index].Piece.IsSPPiece) {
                if ((m_boards[index].Piece == null) || m_boards[index].Piece.IsNormalPiece) {
                    m_TempNormalColorPieceIndexes.Insert(0, index);
                    normalCnt++;
                } else {
                    m_TempNormalColorPieceIndexes.Insert(normalCnt, index);
                    spCnt++;
                }
                continue;
            }
        }

        return m_TempNormalColorPieceIndexes.ToArray();
    }

    /// <summary>
    /// createNum below 0 gives null, and a request larger than the candidates returns them all.
    /// Otherwise slots are filled at random from the normal block, then the special block, then the
    /// grass block.
    /// </summary>
    public int[] GetCreatableGimicIndexes(BaseGimic.Kind kind, int createNum) {
        if (createNum < 0) { // 要求なしなら
            return null;
        }

        int normalCnt = 0, spCnt = 0, gimicCnt = 0;
        int[] retOrg=GetEnableAddGimicIndexes(kind, out normalCnt, out spCnt, out gimicCnt);
        if (retOrg == null || retOrg.Length<0) { // 生成できる位置がないなら
            return null;
        }
        if (createNum > retOrg.Length) { // 要求数が生成できる位置数より多いなら
            return retOrg; // 全部返す
        }

        int[] ret = new int[createNum];
        
        int retIndex = 0;

        int setCnt = SetCreatableGimicIndexes(createNum, retOrg, 0, normalCnt, ref ret, retIndex);
        createNum -= setCnt;
        retIndex += setCnt;
        if (createNum > 0) {
            setCnt = SetCreatableGimicIndexes(createNum, retOrg, normalCnt, spCnt, ref ret, retIndex);
            createNum -= setCnt;
            retIndex += setCnt;
        }
        if (createNum > 0) {
            setCnt = SetCreatableGimicIndexes(createNum, retOrg, normalCnt + spCnt, gimicCnt, ref ret, retIndex);
            createNum -= setCnt;
            retIndex += setCnt;
        }

        return ret;
    }

    /// <summary>
    /// Picks up to createNum entries at random from indexes[startIndex, startIndex + count). A
    /// random start is probed forward with wrap-around to an unused entry, which is then marked -1
    /// in the caller's array so it is not picked twice. Stops when ret is full or the range is used
    /// up, and returns how many were placed.
    /// </summary>
    private int SetCreatableGimicIndexes(int createNum, int[] indexes, int startIndex, int count, ref int[] ret, int retIndex) {
        if (indexes == null || indexes.Length <= 0) { // 生成位置がなかったら
            return 0;
        }
        if (ret == null || ret.Length <= 0) {
            return 0;
        }

        if (startIndex + count > indexes.Length) {
            count = indexes.Length - startIndex;
        }

        int setCnt = 0;
        int endIndex = startIndex + count;

        for (; setCnt < createNum; setCnt++) {
            if (retIndex + setCnt >= ret.Length) {
                break;
            }
            int index = AppUtils.GetRandom(startIndex, endIndex); // 使われていない位置を探す。
            for (int i = 0; i < count; i++) {
                if (indexes[index] >= 0) {
                    break;
                }
                index++;
                if (index >= endIndex) {
                    index = startIndex + (index - endIndex);
                }
            }
            if (indexes[index] < 0) {
                break;
            }
            ret[retIndex + setCnt] = indexes[index];
            indexes[index] = -1;
        }

        return setCnt;
    }
    /// <summary>
    /// 通常コマから『たて』or『よこ』の,ボムアイテムに差し替える
    /// </summary>
    /// <param name="index">配置位置</param>
    /// <param name="col">差し替える通常コマの色</param>
    /// <returns>通常コマの存在有無</returns>
    public bool ChangeNormalToLinePiece(int index, BasePiece.PieceColor col, bool bySkill)
    {
        // Stripe or Border, chosen by whether a random value exceeds 0.5.
        PuzzleSetting.BoardBitType changeBit = PuzzleSetting.BoardBitType.Stripe;
        if(AppUtils.GetRandom(0f,1f) > 0.5f) {
            changeBit = PuzzleSetting.BoardBitType.Border;
        }
        return ChangePiece( index, col, changeBit, bySkill);
    }

    /// <summary>
    /// 通常コマからコマ種類指定で,特殊コマに差し替える
    /// </summary>
    public bool ChangeNormalToSpecialPiece(int index, PuzzleSetting.BoardBitType changeBit, bool bySkill) {
        // Keeps the piece's color; empty or deleted cells fail.
        BasePiece piece = GetPieceByIndex(index);
        if (piece == null) {
            return false;
        }
        if (piece.IsDeleted) {
            return false;
        }
        BasePiece.PieceColor col = piece.ThisPieceColor;

        return ChangePiece(index, col, changeBit, bySkill);
    }

    /// <summary>
    /// An empty cell gets a new piece, settled at once; otherwise only normal pieces change.
    /// Already having the wanted color and kind returns false here, whereas ChangePiece returns
    /// true for it.
    /// </summary>
    public bool ChangeOrCreateNormapPieceTo(int index, BoardObjectData pieceData, bool bySkill) {
        if (pieceData == null) {
            return false;
        }
        BasePiece piece = GetPieceByIndex(index);
        if (piece == null) {
            CreatePiece(index, pieceData, true);
            piece = GetPieceByIndex(index);
            if (piece != null) {
                if (bySkill) {
                    SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePieceBySkill);
                } else {
                    SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePiece);
                }
                piece.OnEndFallProcess();
                return true;
            }
            return false;
        }
        if (!piece.IsNormalPiece) {
            return false;
        }

        if (piece.IsSameColor(BasePiece.ConvertBitToColor(pieceData.Color)) && piece.IsSameKind(pieceData.BitType)) {
            return false;
        }

        return ChangePiece(index, pieceData, bySkill);
    }

    /// <summary>
    /// Tries index, then walks every cell once circularly, starting again at index and skipping
    /// empty cells, until one change succeeds.
    /// </summary>
    public bool ChangeOrCreateNormapPieceToWithRandom(int index, BoardObjectData pieceData, bool bySkill) {
        if (pieceData == null) {
            return false;
        }
        
        if (ChangeOrCreateNormapPieceTo(index, pieceData, bySkill)) {
            return true;
        }

        int findIndex = index;
        for (int i = 0, iNum = m_boardsLength; i < iNum; i++) {
            BasePiece piece = GetPieceByIndex(findIndex);
            if (piece == null) {
                findIndex = (findIndex + 1) % iNum;
                continue;
            }

            if (ChangeOrCreateNormapPieceTo(findIndex, pieceData, bySkill)) {
                return true;
            }

            findIndex = (findIndex + 1) % iNum;
        }
        return false;
    }

    /// <summary>
    /// ChangePiece without sounds or range check; piece must not be null.
    /// </summary>
    public bool ChangeNoSound(BasePiece piece, BoardObjectData pieceData) {
        int index = piece.GetIndex;
        piece.EndChangePiece();  //! コマを差し替える場合は先に置換終了シグナルを送る
        if (piece.IsDeleted) {
            return false;
        }

        //! 既に変更したい状態に置き換わっている場合は抜ける
        if (piece.IsSameColor(BasePiece.ConvertBitToColor(pieceData.Color)) && piece.IsSameKind(pieceData.BitType)) {
            return true;
        }

        //! 一旦削除を行う
        ForcedDeletePiece(piece);

        //! コマを生成する
        CreatePiece(index, pieceData, true);
        piece = GetPieceByIndex(index);
        if (piece != null) {
            piece.OnEndFallProcess();
        }
        return true;
    }
    /// <summary>
    /// コマの種類変更処理
    /// </summary>
    /// <param name="index">配置位置</param>
    /// <param name="col">変化後の色</param>
    /// <param name="changeBit">変化後の種類</param>
    /// <returns>対象コマがいなかった</returns>
    public bool ChangePiece(int index, BasePiece.PieceColor col, PuzzleSetting.BoardBitType changeBit, bool bySkill) {
		// Builds the object data from the kind and the color's board flag.
		BoardObjectData pieceData = new BoardObjectData(changeBit, BasePiece.GetBoardColorFlag(col));
		return ChangePiece(index, pieceData, bySkill);
	}

    /// <summary>
    /// コマの種類変更処理
    /// </summary>
    public bool ChangePiece(int index, BoardObjectData pieceData, bool bySkill) {
        // An unchanged request returns true with no work. Otherwise the piece is deleted, the
        // sound plays, a new piece is created with its appear animation, and OnEndFallProcess
        // settles it in place.
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return false;
        }

        BasePiece piece = GetPieceByIndex(index);
        if (piece == null) {
            return false;
        }

        piece.EndChangePiece();  //! コマを差し替える場合は先に置換終了シグナルを送る
        if (piece.IsDeleted) {
            return false;
        }

        //! 既に変更したい状態に置き換わっている場合は抜ける
        if (piece.IsSameColor(BasePiece.ConvertBitToColor(pieceData.Color)) && piece.IsSameKind(pieceData.BitType)) {
            return true;
        }

        //! 一旦削除を行う
        ForcedDeletePiece(piece);

        if (bySkill) {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePieceBySkill);
        } else {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePiece);
        }

        //! コマを生成する
        CreatePiece(index, pieceData, true);
        piece = GetPieceByIndex(index);
        if (piece != null) {
            piece.OnEndFallProcess();
        }
        return true;
    }

    /// <summary>
    /// コマの内部情報だけ いろ のみ変更する
    /// </summary>
    public bool ChangePieceColor(int index, BasePiece.PieceColor col, bool bySkill) {
        // Changes the color only. A deleted piece is left as it is, and the sound plays only for
        // skills.
        BasePiece piece = GetPieceByIndex(index);
        if (piece == null) {
            return false;
        }

        if (piece.IsDeleted) {// 削除状態は、色を変更せず抜ける
            return false;
        }

        piece.InitializePieceColor(col);
        if (bySkill) {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePieceBySkill);
        }
        return true;
    }

    #endregion

    /// <summary>
    /// Nine row groups for PickupRandomBoardIndexes, plus the count of non-empty groups after
    /// ArrangementTempPickup.
    /// </summary>
    private List<TempPickupBoardIndexGroup> m_TempPickupBoardIndexes;
    private int m_TempPickupBoardLine;

    /// <summary>
    /// 並びよく再配置
    /// </summary>
    private void ArrangementTempPickup() {

        // Moves non-empty groups to the front by swapping and counts them. Example: lengths 0, 2,
        // 0, 1 become 2, 1, 0, 0 with a count of 2.
        if (m_TempPickupBoardIndexes == null)
        {
            return;
        }
        m_TempPickupBoardLine = 0;
        for (int tmp = 0; tmp < 9 ; tmp++) {
            if (m_TempPickupBoardIndexes[tmp].Length > 0) {
                m_TempPickupBoardLine++;
            } else {
                for (int i = tmp+1; i < 9 ; i++) {
                    if (m_TempPickupBoardIndexes[i].Length > 0) {
                        TempPickupBoardIndexGroup tmpGroup = m_TempPickupBoardIndexes[tmp];
                        m_TempPickupBoardIndexes[tmp]      = m_TempPickupBoardIndexes[i];
                        m_TempPickupBoardIndexes[i]        = tmpGroup;
                        m_TempPickupBoardLine++;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 行区分し(0-8)、たまり単位でバラバラ配置にNumする処理
    /// </summary>
    private void PickupRandomBoardIndexes(ref List<int> indexes, int num)
    {
        // Narrows indexes in place to num entries spread over rows. Cells go into groups by row:
        // row 0 is ignored, and rows 1 to 9 use groups 0 to 8. Groups are compacted, shuffled
        // inside and reordered, then the first entry of each group is taken in turn until num are
        // taken. Example: num 3 over rows holding {a, b}, {c}, {d, e} takes one cell from each
        // row.
        if (indexes == null) {
            return;
        }
        if (indexes.Count <= num) {
            return;
        }

        if (m_TempPickupBoardIndexes == null) {
            m_TempPickupBoardIndexes = new List<TempPickupBoardIndexGroup>();

            for (int i = 0; i < 9; i++) {
                m_TempPickupBoardIndexes.Add(new TempPickupBoardIndexGroup());
            }
        }

        for (int i = 0; i < 9; i++) {
            m_TempPickupBoardIndexes[i].Clear();
        }

        m_TempPickupBoardLine = 0;
        foreach (int index in indexes) {
            if (index < 0) {
                continue;
            }
            int y = PuzzlePointData.GetLineY(index);
            if (y <= 0) {
                continue;
            }
            y--;
            m_TempPickupBoardIndexes[y].Add(index);
        }

        ArrangementTempPickup();

        for (int i = 0; i < 9; i++) {
            m_TempPickupBoardIndexes[i].Shuffle();
        }
		ShuffleTempPickupBoardLine();

		indexes.Clear();

        for (int i = 0; i < 9; i++) {
            for (int ii = 0; ii < 9; ii++) {
                if (m_TempPickupBoardIndexes[ii].Length <= 0) {
                    continue;
                }
                indexes.Add(m_TempPickupBoardIndexes[ii].RemoveAt(0));
                num--;
                if (num <= 0) {
                    break;
                }
            }
            if (num <= 0) {
                break;
            }
        }
    }
	/// <summary>
	/// 取り出しに関する行をランダム化する
	/// </summary>
	private void ShuffleTempPickupBoardLine()
	{
		// Two or fewer lines stay as they are. Otherwise the first half (rounded up) and the rest
		// are shuffled separately. The second-half groups are then moved into positions 1, 3, 5
		// and so on. Example: halves A B C and D E become A D B E C, so picks alternate between
		// the halves.
		if (m_TempPickupBoardLine <= 2) {
			return;
		}

		int harfLine = (m_TempPickupBoardLine >> 1);
		if ((m_TempPickupBoardLine & 0x01) != 0) {
			harfLine++;
		}

		for (int i = 0; i < harfLine; i++) {
			int targetLine = AppUtils.GetRandom(0, harfLine);
            if (i == targetLine) {
                continue;
            }

			TempPickupBoardIndexGroup tmpGroup = m_TempPickupBoardIndexes [i];
            m_TempPickupBoardIndexes[i] 		= m_TempPickupBoardIndexes[targetLine];
            m_TempPickupBoardIndexes[targetLine] = tmpGroup;
        }

		for (int i = harfLine; i < m_TempPickupBoardLine; i++) {
			int targetLine = AppUtils.GetRandom(0, harfLine - 1) + harfLine;
			if (i == targetLine) {
				continue;
			}

			TempPickupBoardIndexGroup tmpGroup = m_TempPickupBoardIndexes [i];
			m_TempPickupBoardIndexes [i]		= m_TempPickupBoardIndexes [targetLine];
			m_TempPickupBoardIndexes [targetLine] = tmpGroup;
		}

		int targetIndex = 1;
		for (int i = harfLine; i < m_TempPickupBoardLine; i++) {
			if (targetIndex >= m_TempPickupBoardLine) {
				break;
			}

			TempPickupBoardIndexGroup moveGroup = m_TempPickupBoardIndexes[i];
			m_TempPickupBoardIndexes.RemoveAt (i);

			m_TempPickupBoardIndexes.Insert (targetIndex, moveGroup);
			targetIndex += 2;
		}
	}

    #region スコア加算処理
    /// <summary>
    /// コンボ数、その他条件に基づくスコア加算
    /// </summary>
    public void AddScore(int index, ScoreUtils.ScorePointKind kind, int delnum, int combo) {
        // The score is computed by ScoreUtils and sent to the UI with the cell as its position.
        AddScore(index, ScoreUtils.CalculateScore(kind, delnum, combo));
    }
    public void AddScore(int index, ScoreUtils.ScorePointKind kind, int delnum, bool isAddCombo = false)
    {
        AddScore(index,ScoreUtils.CalculateScore(kind,delnum,isAddCombo));
    }

    public void AddScore(int index, int score)
    {
        m_UIManager.AddScore(score, index);
    }

    public void AddScore(Vector3 position, ScoreUtils.ScorePointKind kind, int delnum, int combo) {
        AddScore(position, ScoreUtils.CalculateScore(kind, delnum, combo));
    }
    public void AddScore(Vector3 position, ScoreUtils.ScorePointKind kind, int delnum, bool isAddCombo = false) {
        AddScore(position, ScoreUtils.CalculateScore(kind, delnum, isAddCombo));
    }

    public void AddScore(Vector3 position, int score) {
        m_UIManager.AddScore(score, position);
    }
    #endregion

    #region チュートリアル（コマ配置、爆弾等）
    /// <summary>
    /// Plays the tutorial event animation as the main process inside an event.
    /// </summary>
    public void DoTutorialEventProcess() {
        BeginEvent();
        RegisterProcess(TutorialEventProcess());
    }

    IEnumerator TutorialEventProcess() {
        yield return RegisterSubProcess(PlayTutorialEventAnimation());
        OnEndTutorialEventProcess();
    }


    void OnEndTutorialEventProcess() {
        // Outside tutorial mode the method returns without EndEvent, so the phase stays Event.
        if (PuzzleTutorialController.CheckTutorialMode() == 0) {
            // チュートリアルモードでない場合 ハートプレゼント演出は自前で行う。
            SingletonMonoBehaviour<PuzzleManager>.GetInstance().PlayFinishEffect(true);
            return;
        }
        EndEvent();
    }

    IEnumerator PlayTutorialEventAnimation() {
        // One frame is waited after Play so IsPlaying reflects the started animation.
        if (m_TutorialAnimation == null) {
            yield break;
        }

        m_TutorialAnimation.Play(0, -1f, 1, 0f, 0f);

        yield return null;

        while (m_TutorialAnimation.IsPlaying) {
            yield return null;
        }

        m_TutorialAnimation.Stop();

        yield break;
    }

    [SerializeField, HeaderAttribute("各レイヤーごとの盤面に関するオブジェクト表示親リスト")]
    private AppLayoutAnchor[] m_boardViewGroupLayouts;

    [SerializeField, HeaderAttribute("盤面表示する高さ(画面下部を基準とする)")]
    Vector3 m_boardViewGroupOffset = new Vector3(0, 432, 0);

    /// <summary>
    /// Only during a tutorial: forces a three-star clear with no moves left.
    /// </summary>
    public void OnSkipTutorial() {
        if (!PuzzleTutorialController.IsTutorialPlaying) {
            return;
        }

        m_UIManager.ForcedClearAllMission();
        m_UIManager.ForcedSetClearScore(3);
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().LockBgm();
        m_UIManager.LockMoveAlert(true);
        m_UIManager.SetMove(0);
        if (CheckGameEnd(false)) {
            BeginEvent();
        }
    }
    #endregion

    /// <summary>
    /// コマから ギミックに 変化させる
    /// </summary>
    public bool ChangeGimicFromPiece(int index, BoardObjectData pieceData, bool bySkill) {
        // The piece is deleted unless the gimmick data keeps it; the gimmick is then created on
        // the same cell.
        if (index < 0 || index >= PuzzlePointData.MaxLength) {
            return false;
        }

        BasePiece piece = GetPieceByIndex(index);
        if (piece == null) {
            return false;
        }

        piece.EndChangePiece();  //! コマを差し替える場合は先に置換終了シグナルを送る
        if (piece.IsDeleted) {
            return false;
        }
        if (!pieceData.IsWithPiece()) {
            ForcedDeletePiece(piece);
        }

        if (bySkill) {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePieceBySkill);
        } else {
            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ChangePiece);
        }
        CreateGimic(index, pieceData.BitType, pieceData);
        return true;
    }

    #region デバック関係
    [System.Diagnostics.Conditional ("DEBUG_UNITY")]
	public void OnDebugFreeReplace(PuzzleDebug.PuzzleDebugButton e)
    {
    }

    [System.Diagnostics.Conditional("DEBUG_UNITY")]
    public void OnDebugMoveTo(int setMove) {
        m_UIManager.SetMove(setMove);
    }

    [System.Diagnostics.Conditional("DEBUG_UNITY")]
    public void OnDebugDumpPieceStatus() {
    }

	//デバッグ用オブジェクトを破棄する
	public void InitializeDebugObject()
	{
        // Destroys the serialized debug object, if any, and clears the field.
        if (m_DebugObjects != null) {
            Object.Destroy(m_DebugObjects);
		}
        m_DebugObjects = null;
    }
    #endregion
}
