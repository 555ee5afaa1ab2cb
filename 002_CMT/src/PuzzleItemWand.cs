/*
 * Runs a swap item: the player picks a board piece, then exchanges it with its left, right, down
 * or up neighbour. Use records the enabled board indexes, turns on IsFreeReplace and calls
 * OnWaitSelect. Picking a board moves to WaitReplace and collects neighbour targets with cursor
 * arrows, and clicking or dragging onto a target moves to Connecting and asks SubItemCount to
 * spend the item. On success its callback exchanges the pieces and calls Finish; otherwise
 * selection restarts. m_ResetLock ties OnSelectBoard, OnClickBoard and OnWaitSelect together, and
 * tutorial checks can hold back individual steps.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シャベル
/// </summary>
public class PuzzleItemWand : PuzzleItemBase
{
    /// <summary>
    /// None between uses, WaitSelect while no center is picked, WaitReplace while a center and its
    /// targets are shown, and Connecting while the item count callback is pending; the select,
    /// click, drag and release handlers all do nothing during Connecting.
    /// </summary>
    private enum State
    {
        None = -1,
        /// <summary>
        /// 選択待ち
        /// </summary>
        WaitSelect,
        /// <summary>
        /// 置き換え待ち
        /// </summary>
        WaitReplace,
        /// <summary>
        /// 置き換え中
        /// </summary>
        Connecting,
    }

    private State m_State = State.None;

    // タイルだけの使用状態
    private bool m_ResetLock = false;
    // 使用時のピースインデックス
    private int[] m_SelectedBoardIndexes = null;
    // 選択したピース
    private int m_SelectedIndex = -1;
    // 入れ替えられるターゲットのピースリスト
    private List<int> m_ReplaceTargetIndexes = new List<int>();

    #region BasePieceItem Functions

    public override ItemInfo.PuzzleItemIndex ItemKind { get { return ItemInfo.PuzzleItemIndex.Wand; } }

    public override bool IsEnableUsedForBoard(BaseBoard board, BasePiece piece)
    {
        if(board == null) return false;
        if(!board.PlaceablePiece) return false;
        if(!board.IsPlaceablePiece()) return false;

        // ピースがないタイルを選んだとき
        if(piece == null)
        {
            // An empty tile can only be a swap target, never the center, since it is accepted only
            // in WaitReplace.
            return m_State == State.WaitReplace;
        }

        return piece.ReplaceableObject;
    }

    public override void Use(PuzzleItemButton trigger)
    {
        // A second Use is ignored while the state is anything other than None; Finish restores
        // None.
        if(m_State != State.None) return;
        base.Use(trigger);
        ItemUsedView.On();

        // Kept for OnWaitSelect, which highlights these boards each time the selection is reset.
        m_SelectedBoardIndexes = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetEnableUsedItemBoardIndexes(this);

        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().IsFreeReplace = true;

        m_ResetLock = false;

        OnWaitSelect();
    }

    public override void Cancel()
    {
        base.Cancel();
        // Undoes the IsFreeReplace set in Use.
        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().IsFreeReplace = false;
    }

    protected override void Finish()
    {
        base.Finish();
        // Resets every field to its initial value so the next Use passes its None check, and hides
        // the cursor and the item view.
        m_State = State.None;
        m_SelectedIndex = -1;
        m_ResetLock = false;
        m_ReplaceTargetIndexes.Clear();
        m_SelectedBoardIndexes = null;
        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayerOnDefaultView();
        ItemUsedView.Off();

        SingletonMonoBehaviour<ItemWandCursor>.GetInstance().SetActive(false);
    }

    private void OnWaitSelect()
    {
        // When the lock is set, the call only clears it and keeps the current selection; for
        // example, after SelecteCenterPiece the first release in WaitReplace leaves the center and
        // targets in place instead of resetting them.
        if(m_ResetLock) {
            m_ResetLock = false;
            return;
        }

        // シャベルの使い方のチュートリアル中
        if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage) {
            // During the tutorial step whose condition is PuzzleTutorialConditionUseShovelUse, the
            // state is not moved to WaitSelect, so SelecteCenterPiece ignores boards until the
            // tutorial advances.
            if(PuzzleTutorialController.IsTutorialPlaying && SingletonBase<PuzzleTutorialController>.GetInstance().IsTargetConditionType<PuzzleTutorialConditionUseShovelUse>()) {
                return;
            }
        }

        m_State = State.WaitSelect;
        m_SelectedIndex = -1;
        m_ReplaceTargetIndexes.Clear();

        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayerOnItemView(m_SelectedBoardIndexes);

        SingletonMonoBehaviour<ItemWandCursor>.GetInstance().SetActive(false);
    }

    public override void OnSelectBoard(int boardIndex)
    {
        if(SelecteCenterPiece(boardIndex))
        {
            // Locks so that OnClickBoard ignores clicks and the next OnWaitSelect does not undo
            // this selection.
            m_ResetLock = true;
            return;
        }
    }

    public override void OnClickBoard(int boardIndex)
    {
        if(m_ResetLock) {
            return;
        }
        if(SelectTargetPiece(boardIndex)) {
            return;
        }
    }

    public override bool OnReplaceBoard(int boardIndex1, int boardIndex2)
    {
        // Only a drag that starts on the selected center counts; its end board is handled like a
        // click on a target.
        if(boardIndex1 != m_SelectedIndex) {
            return false;
        }

        return SelectTargetPiece(boardIndex2);
    }

    public override void OnReleaseBoard(int boardIndex)
    {
        if(m_State != State.WaitReplace) {
            return;
        }

        // シャベルの使い方のチュートリアル中
        if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage && PuzzleTutorialController.IsTutorialPlaying) {
            // The tutorial is told about the release before the selection is reset.
            SingletonBase<PuzzleTutorialController>.GetInstance().OnReleaseBoardByShovel();

            PuzzleTutorialController.CheckTutorialMode();
        }

        OnWaitSelect();
    }

    #endregion

    /// <summary>
    /// 中央のピースを選ぶ
    /// </summary>
    /// <param name="boardIndex"></param>
    /// <returns></returns>
    private bool SelecteCenterPiece(int boardIndex)
    {
        if(m_State == State.WaitSelect)
        {
            PuzzleBoardManager pieceManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

            // ターゲットのラインを見つける
            if(pieceManager.IsEnableUsedItemBoard(boardIndex, this))
            {
                SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().FocusTutorialReplaceModeOff();

                m_State = State.WaitReplace;
                m_SelectedIndex = boardIndex;
                // Clears the highlight of all enabled boards set in OnWaitSelect, then highlights
                // only the center here and each accepted neighbour below.
                pieceManager.ChangePieceLayerOnDefaultView();
                pieceManager.ChangePieceLayerOnItemView(boardIndex);

                // シャベルの使い方のチュートリアル中
                if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage && PuzzleTutorialController.IsTutorialPlaying) {
                    SingletonBase<PuzzleTutorialController>.GetInstance().OnSelectedShovelTarget();
                }

                int targetIndex = -1;

                // カーソル左
                targetIndex = PuzzlePointData.ShiftBoardIndex(boardIndex, -1, 0);
                // A neighbour becomes a target only if the item may be used there and IsEnablePass
                // allows the move from the center; for example, if only left and up pass, two
                // targets are stored and only the Left and Up arrows are shown.
                if(pieceManager.IsEnableUsedItemBoard(targetIndex, this) && pieceManager.IsEnablePass(boardIndex, targetIndex))
                {
                    pieceManager.ChangePieceLayerOnItemView(targetIndex);
                    m_ReplaceTargetIndexes.Add(targetIndex);
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Left, true);
                }
                else
                {
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Left, false);
                }
                // カーソル右
                targetIndex = PuzzlePointData.ShiftBoardIndex(boardIndex, 1, 0);
                if(pieceManager.IsEnableUsedItemBoard(targetIndex, this) && pieceManager.IsEnablePass(boardIndex, targetIndex))
                {
                    pieceManager.ChangePieceLayerOnItemView(targetIndex);
                    m_ReplaceTargetIndexes.Add(targetIndex);
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Right, true);
                }
                else
                {
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Right, false);
                }
                // カーソル下
                targetIndex = PuzzlePointData.ShiftBoardIndex(boardIndex, 0, -1);
                if(pieceManager.IsEnableUsedItemBoard(targetIndex, this) && pieceManager.IsEnablePass(boardIndex, targetIndex))
                {
                    pieceManager.ChangePieceLayerOnItemView(targetIndex);
                    m_ReplaceTargetIndexes.Add(targetIndex);
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Down, true);
                }
                else
                {
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Down, false);
                }
                // カーソル上
                targetIndex = PuzzlePointData.ShiftBoardIndex(boardIndex, 0, 1);
                if(pieceManager.IsEnableUsedItemBoard(targetIndex, this) && pieceManager.IsEnablePass(boardIndex, targetIndex))
                {
                    pieceManager.ChangePieceLayerOnItemView(targetIndex);
                    m_ReplaceTargetIndexes.Add(targetIndex);
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Up, true);
                }
                else
                {
                    SingletonMonoBehaviour<ItemWandCursor>.GetInstance().CursorView(AppUtils.Direction.Up, false);
                }

                SingletonMonoBehaviour<ItemWandCursor>.GetInstance().SetActive(true);
                // The cursor is placed at the center's board position scaled by 0.01.
                SingletonMonoBehaviour<ItemWandCursor>.GetInstance().SetLocalPosition(PuzzlePointData.GetBoardPosition(m_SelectedIndex) * 0.01f);

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 選んだピースを交換する
    /// </summary>
    /// <param name="boardIndex"></param>
    /// <returns></returns>
    private bool SelectTargetPiece(int boardIndex)
    {
        // Returns false outside WaitReplace, so clicks in WaitSelect or Connecting do nothing
        // here.
        if(m_State != State.WaitReplace) {
            return false;
        }

        if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage) {
            // In tutorial stages, input is refused while a tutorial effect plays or while the step
            // with condition PuzzleTutorialConditionUseShovelSelect is active.
            if(PuzzleTutorialController.IsTutorialEffectPlaying) {
                return false;
            }
            if(PuzzleTutorialController.IsTutorialPlaying && SingletonBase<PuzzleTutorialController>.GetInstance().IsTargetConditionType<PuzzleTutorialConditionUseShovelSelect>()) {
                return false;
            }
        }

        // Choosing the center again returns to WaitSelect and reports the input as handled.
        if(m_SelectedIndex == boardIndex) {
            OnWaitSelect();
            return true;
        }

        if(!m_ReplaceTargetIndexes.Contains(boardIndex)) {
            return false;
        }

        // A tutorial target index of 0 or more restricts the swap to that board; a negative index
        // allows any listed target.
        if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage
            && SingletonBase<PuzzleTutorialController>.GetInstance().GetTargetPieceIndex() >= 0
            && boardIndex != SingletonBase<PuzzleTutorialController>.GetInstance().GetTargetPieceIndex()) {
            return false;
        }

        // Copied into locals so the callback exchanges the pair chosen now, even if the fields
        // change before it runs.
        int targetIndex1 = m_SelectedIndex;
        int targetIndex2 = boardIndex;

        m_State = State.Connecting;
        System.Action<bool> OnFinished = (bool success) =>
        {
            if(success)
            {
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_UseWand, 0);
                SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().DoReplacePiece(targetIndex1, targetIndex2, targetIndex2, isCheckRelease:false);
                SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().FocusTutorialReplaceModeOff();
                // シャベルの使い方のチュートリアル中
                if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage && PuzzleTutorialController.IsTutorialPlaying) {
                    SingletonBase<PuzzleTutorialController>.GetInstance().OnUsedShovel();
                }
                Finish();
            }
            else
            {
                // Clearing the lock first makes OnWaitSelect actually reset the selection instead
                // of only clearing the lock.
                m_ResetLock = false;
                OnWaitSelect();
            }
        };
        // The state stays Connecting until SubItemCount invokes the callback.
        SubItemCount(OnFinished);
        return true;
    }
}
