/*
 * Plays the event part of the clear screen for drop stages and point stages. InitScoreView fills
 * in the score and the drop count and hides the score-up display. ReStartPlayEventStartEffect
 * starts OnPlayEventDropEffect, whose first step either slides in a drop board and plays the drop
 * animation, or counts up the point results and advances a point event board. Its second step
 * turns the event reward info into reward popups, with PushPopupWindowByDrop opening one popup per
 * NeedNum value. m_EventGetStarEffectStep moves from 0 to 1 to 2, so each step starts only once,
 * and after the steps the clear effect and the quest complete effect are ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ドロップパズルクリア時表示ウィンドウ制御.
/// </summary>
public class PuzzleDropClearWindow : PuzzleClearWindow
{
    /// <summary>
    /// ドロップクリアロボ用プレハブ
    /// </summary>
    [SerializeField]
    protected GameObject m_DropCompBoardSrcPrefab;

    /// <summary>
    /// ドロップクリアロボ本体
    /// </summary>
    private DropCompBoard m_DropCompBoard;

    /// <summary>
    /// 獲得ドロップ数表示
    /// </summary>
    [SerializeField]
    protected NumberViewerBase m_HighScoreNumber;

    /// <summary>
    /// Point-stage result display, reset and then animated line by line: clear points, special
    /// skill points and total.
    /// </summary>
    [SerializeField]
    PointResultBoard _PointResult;
    /// <summary>
    /// Instantiated once per point-stage result and destroyed after the 2-second fly wait.
    /// </summary>
    [SerializeField]
    GameObject _pointEffect;

    /// <summary>
    /// クリア時獲得アイテム数保持
    /// </summary>
    int m_GetDropNum;

    /// <summary>
    /// Instantiated on first use by SetupPointEventBoard, and the clone is kept in _PointEventBoard
    /// for later calls.
    /// </summary>
    [SerializeField]
    GameObject _PointEventBoardPrefab;
    /// <summary>
    /// Also assigned to m_DropCompBoard, so the shared slide code moves the point board.
    /// </summary>
    PointEventBoard _PointEventBoard;
    /// <summary>
    /// 0 means the open point event has not been looked up yet; after a successful lookup its id is
    /// kept.
    /// </summary>
    int _EventId;

    /// <summary>
    /// クリアしたときに表示するスコアボードの制御.
    /// </summary>
    /// <param name="category">イベントの種別.</param>
    /// <param name="eventId">イベントのID.</param>
    /// <param name="stageId">ステージのID.</param>
    protected override void InitScoreView(AppDefine.EventType category, int eventId, int stageId)
    {
        // スコア表示(獲得ハイスコア)
        if (m_ClearScoreNumber != null)
        {
            // The clear score shown is the Score from the play log.
            m_ClearScoreNumber.SetValue(SingletonBase<PuzzlePlayLogInfo>.GetInstance().Score, false, true);
        }

        // ドロップ獲得数(獲得アイテム)
        m_GetDropNum = SingletonBase<PuzzlePlayLogInfo>.GetInstance().RemainingTurn;
        // The drop count shown comes from the play log's RemainingTurn; OnPlayEventDropEffect may
        // later set m_GetDropNum to 0 so that no drop animation plays.
        if (m_HighScoreNumber != null)
        {
            m_HighScoreNumber.SetValue(m_GetDropNum, false, false);
        }

        // 「ねばるね　ゲット」表示を非表示に
        if (m_UpScoreNumber != null)
        {
            // The score-up number and every non-null score-up text are turned off, because drop
            // results do not use them.
            m_UpScoreNumber.SetEnable(false);
            if (m_UpScoreText != null)
            {
                for (int i = 0, max = m_UpScoreText.Length; i < max; ++i)
                {
                    if (m_UpScoreText[i] != null)
                    {
                        m_UpScoreText[i].enabled = false;
                    }
                }
            }
        }
    }

    protected override bool IsPlayEventStartEffect()
    {
        // Always reports that the event start effect should play for this window.
        return true;
    }

    /// <summary>
    /// スコアとポイント展開の演出
    /// </summary>
    protected override void ReStartPlayEventStartEffect()
    {
        // The enumerator is stored in m_ClearEffectEnumerator before it is started.
        m_ClearEffectEnumerator = this.OnPlayEventDropEffect();
        StartCoroutine(m_ClearEffectEnumerator);
    }

    /// <summary>
    /// Drop stages run the drop board branch and point stages run the point branch; a stage that is
    /// neither skips step 0 and goes straight to the rewards.
    /// </summary>
    protected IEnumerator OnPlayEventDropEffect()
    {
        // A single WaitForEndOfFrame instance is reused for every per-frame wait below.
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // Index 0 holds the friend-total list and index 1 the self list, matching the cast from
        // index to ViewMode in the loop below.
        List<EventRewardInfo>[] lists = new List<EventRewardInfo>[2];
        int check0 = 0;
        int check1 = 0;

        EventReceiveRewardListInfo rewardInfo = SingletonBase<PuzzlePlayLogInfo>.GetInstance().EventRewardInfo;

        // 新規獲得分のスコア表示
        if (m_EventGetStarEffectStep == 0)
        {
            // The step is advanced at the start of the phase, so a restarted coroutine does not
            // replay this phase even if it was interrupted.
            m_EventGetStarEffectStep = 1;

            // ドロップの場合はドロップクリアロボを生成する.
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage)
            {
                // ステージの情報を参考にしてドロップクリアロボの生成
                if (m_DropCompBoardSrcPrefab != null)
                {
                    // A prefab without a DropCompBoard component is destroyed, leaving
                    // m_DropCompBoard null, which skips the board animation below.
                    GameObject clone = Instantiate(m_DropCompBoardSrcPrefab) as GameObject;

                    m_DropCompBoard = clone.GetComponent<DropCompBoard>();
                    if (m_DropCompBoard == null)
                    {
                        // 制御情報が見つからない場合
                        Destroy(clone);
                    }
                    else
                    {
                        // 初期描画はさせないように.
                        CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, clone.transform, false);
                        // The board is parented to the SystemWindow canvas and moved off screen,
                        // so it is not drawn until Slide brings it in.
                        m_DropCompBoard.ScreenOut();
                    }
                }

                check0 = DropViewer.GetDropNum( DropViewer.ViewMode.FriendTotal );
                check1 = DropViewer.GetDropNum( DropViewer.ViewMode.Self );

                lists[0] = (SingletonBase<EventInfoManager>.GetInstance().GetEventRewardList(AppDefine.EventType.Drop, (int)DropViewer.ViewMode.FriendTotal));    // イベントリストを取得する
                lists[1] = (SingletonBase<EventInfoManager>.GetInstance().GetEventRewardList(AppDefine.EventType.Drop, (int)DropViewer.ViewMode.Self));        // イベントリストを取得する

                // メダルシート動作
                if (m_DropCompBoard != null)
                {
                    // 最終アイテムゲットできたかどうか
                    bool isFriendGetEnd = false;
                    bool isSelfGetEnd = false;
                    // Null or empty lists are skipped, leaving their flag false.
                    for (int i = 0; i < lists.Length; i++)
                    {
                        if (lists[i] == null)
                        {
                            continue;
                        }
                        if (lists[i].Count <= 0)
                        {
                            continue;
                        }

                        DropViewer.ViewMode viewMode = (DropViewer.ViewMode)i;
                        // The NeedNum of the last entry is taken as the threshold of the final
                        // reward in that list.
                        int needNum = lists[i][lists[i].Count - 1].NeedNum;

                        // Example: a threshold of 100, a self total of 120 and 15 drops from this
                        // clear gives 120 - 15 = 105 >= 100, so the final reward was already
                        // reached before this clear.
                        bool checkTemp = needNum <= (DropViewer.GetDropNum(viewMode) - m_GetDropNum);
                        if ((int)viewMode == 0) { isFriendGetEnd = checkTemp; } else { isSelfGetEnd = checkTemp; }
                    }
                    // Only when both the friend and the self final rewards were already reached is
                    // the drop count zeroed, and with it the drop animation below is skipped.
                    if (isFriendGetEnd && isSelfGetEnd)
                    {
                        m_GetDropNum = 0;
                    }

                    (m_DropCompBoard as DropEventBoard).InitResultView(lists[(int)DropViewer.ViewMode.Self], m_GetDropNum);
                    // The loop below waits one frame end at a time until the slide finishes.
                    m_DropCompBoard.Slide(true);

                    while (m_DropCompBoard.IsSlidePlaying == true)
                    {
                        yield return wait;
                    }

                    // The drop animation plays only for a positive count, and the loop waits until
                    // it ends.
                    if (m_GetDropNum > 0)
                    {
                        DropEventBoard dropEventBoard = (m_DropCompBoard as DropEventBoard);

                        dropEventBoard.PlayDropAnimation();
                        while (dropEventBoard.IsGetDropPlaying == true)
                        {
                            yield return wait;
                        }
                    }
                }

            }
            else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsPointStage)
            {
                // ポイント加算部分の演出
                PuzzleFinishInfo finishInfo = SingletonBase<PuzzlePlayLogInfo>.GetInstance().FinishInfo;
                int totalPoint = 0;
                if (finishInfo != null)
                {
                    // Each result line is followed by a 1-second wait, except the special-skill
                    // line, which waits only when its points are above 0.
                    _PointResult.Reset();
                    _PointResult.gameObject.SetActive(true);
                    float waitDelay = 1.0f;
                    yield return new WaitForSeconds(waitDelay);

                    _PointResult.Animate(PointResultBoard.TYPE.PUZZLE_CLEAR, finishInfo.point);
                    yield return new WaitForSeconds(waitDelay);

                    _PointResult.Animate(PointResultBoard.TYPE.SPECIAL, finishInfo.spacial_skill_point);
                    if (finishInfo.spacial_skill_point > 0)
                    {
                        yield return new WaitForSeconds(waitDelay);
                    }

                    // Only this total is passed on to the event board; it stays 0 when the finish
                    // info is null.
                    _PointResult.Animate(PointResultBoard.TYPE.TOTAL, finishInfo.total_point);
                    totalPoint = finishInfo.total_point;
                    yield return new WaitForSeconds(waitDelay);

                }

                // イベントボード更新
                SetupPointEventBoard(totalPoint);
                // SetupPointEventBoard has pointed m_DropCompBoard at the point board; if the
                // prefab was missing, it stays as it was, and the slide is skipped when it is
                // null.
                if (m_DropCompBoard != null)
                {
                    m_DropCompBoard.Slide(true);    //画面下からスライド

                    while (m_DropCompBoard.IsSlidePlaying == true)
                    {
                        yield return wait;
                    }
                }

                GameObject effect = Instantiate(_pointEffect) as GameObject;

                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ResultFlyIcon);

                float flyingTime = 2.0f;
                yield return new WaitForSeconds(flyingTime);

                Destroy(effect);
                bool waitAnimate = true;
                if (_PointEventBoard != null)
                {
                    // The completion callback clears waitAnimate, and the loop yields one frame at
                    // a time until then; without a board, no wait happens.
                    _PointEventBoard.PlayCurrentStatus(totalPoint, () => { waitAnimate = false; });
                    while (waitAnimate)
                    {
                        yield return null;
                    }
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        // 報酬表示
        if (m_EventGetStarEffectStep == 1)
        {
            // The reward step also runs when a restart finds step 1, for example after the first
            // step was interrupted.
            m_EventGetStarEffectStep = 2;

            if (rewardInfo != null)
            {
                // Popups are built only when at least one of the group and single lists exists and
                // has entries.
                if ((rewardInfo.group != null && rewardInfo.group.Count > 0) ||
                    (rewardInfo.single != null && rewardInfo.single.Count > 0))
                {
                    List<EventRewardInfo> listGroup = null;
                    List<EventRewardInfo> listSingle = null;

                    if (rewardInfo.group != null)
                    {
                        listGroup = new List<EventRewardInfo>();
                        for(int r=0, max=rewardInfo.group.Count; r<max; ++r)
                        {
                            // group_point is indexed in parallel with group, so it must hold at
                            // least as many entries; the same holds for single_point and single.
                            listGroup.Add(EventRewardInfo.Convert(rewardInfo.group[r], EventRewardInfo.CompKind.Drop, rewardInfo.group_point[r]));
                        }
                    }

                    if( rewardInfo.single != null )
                    {
                        listSingle = new List<EventRewardInfo>();
                        for (int r = 0, max = rewardInfo.single.Count; r < max; ++r)
                        {
                            listSingle.Add(EventRewardInfo.Convert(rewardInfo.single[r], EventRewardInfo.CompKind.Drop, rewardInfo.single_point[r]));
                        }
                    }
                    // 報酬入手ポップアップ
                    if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsPointStage)
                    {
                        // ポイント
                        PushPopupWindowByDrop(DropTotalRewardWindow.RewardType.Point, listSingle);
                        // Point stages use the Point type for both lists, pushing the single
                        // rewards before the group rewards.
                        PushPopupWindowByDrop(DropTotalRewardWindow.RewardType.Point, listGroup);
                    }
                    else
                    {
                        // ドロップ
                        PushPopupWindowByDrop(DropTotalRewardWindow.RewardType.DropSelf, listSingle);
                        // Drop stages map single rewards to DropSelf and group rewards to
                        // DropFriend, again pushing the single rewards first.
                        PushPopupWindowByDrop(DropTotalRewardWindow.RewardType.DropFriend, listGroup);
                    }
                }
            }
        }

        // セリフ表示の前に問答無用でクリア演出を終了.
        // 紐付いているため選択演出完了は、外部で呼ぶ選択欄・セリフの終了を持っている.
        CancelClearEffect();

        // クエスト表示演出終了
        EndPlayQuestCompleteEffect();
    }

    /// <summary>
    /// Opens one reward popup per distinct NeedNum, in the order those values first appear. The
    /// passed list is emptied in the process.
    /// </summary>
    public void PushPopupWindowByDrop(DropTotalRewardWindow.RewardType type, List<EventRewardInfo> list)
    {
        int needNum;
        List<EventRewardInfo> temp = new List<EventRewardInfo>();
        List<EventRewardInfo> lists = new List<EventRewardInfo>();
        // Example: NeedNums [10, 10, 20, 10, 30] give one popup with the three 10 entries, then
        // [20], then [30]; a null or empty list opens nothing.
        while (list != null && list.Count > 0)
        {
            temp.Clear();
            lists.Clear();
            // The first remaining entry sets the value to group on; every non-matching entry is
            // kept, in order, for the next round.
            needNum = list[0].NeedNum;
            for (int num = 0; num < list.Count; num++)
            {
                if (needNum == list[num].NeedNum)
                {
                    temp.Add(list[num]);
                }
                else
                {
                    lists.Add(list[num]);
                }
            }
            PushPopupWindow(type, temp);
            // The caller's list is rebuilt from the leftovers, so it shrinks each round and ends
            // empty.
            list.Clear();
            for( int li=0, max=lists.Count; li<max; ++li)
            {
                list.Add(lists[li]);
            }
        }
    }

    /// <summary>
    /// Does nothing without a prefab, which leaves both _PointEventBoard and m_DropCompBoard
    /// unchanged.
    /// </summary>
    private void SetupPointEventBoard(int totalPoint)
    {
        if (_PointEventBoardPrefab == null)
        {
            return;
        }

        // The board is created only once, and later calls reuse the same instance.
        if (_PointEventBoard == null)
        {
            GameObject clone = Instantiate(_PointEventBoardPrefab) as GameObject;

            _PointEventBoard = clone.GetComponent<PointEventBoard>();
        }
        // Reparenting happens on every call, so a reused board is placed on the SystemWindow
        // canvas again.
        CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, _PointEventBoard.gameObject.transform, false);
        // The open point event's id is fetched only while the cached id is 0; if no event is
        // found, it stays 0 and is looked up again next time.
        if (0 == _EventId)
        {
            var eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
            if (eventInfo != null && eventInfo.m_EventInfo != null)
            {
                _EventId = eventInfo.m_EventInfo.id;
            }
        }
        _PointEventBoard.Setup(_EventId);
        _PointEventBoard.SetupBeforeStatus(totalPoint);
        // Putting the point board into m_DropCompBoard lets the slide code in
        // OnPlayEventDropEffect move it; ScreenOut moves it off screen until that slide.
        m_DropCompBoard = _PointEventBoard;
        m_DropCompBoard.ScreenOut();
    }
}
