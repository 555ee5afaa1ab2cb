/*
 * Runs the server exchanges that follow a finished puzzle as one coroutine registered with
 * AppSystemManager. The steps are the finish report, the item step, then, for a cleared stage
 * only, the stage reward and an event or villains reward. A step field records progress and
 * advances only after a step succeeds, so a failed run that is started again resumes where it
 * stopped. Each request waits while ApiDataManager is busy and then checks its packet with
 * HTTP.PacketSuccession; a failure calls End(false) and stops. End unregisters the coroutine and
 * passes the result to the wrapped caller callback.
 */
using System;
using System.Collections;

/// <summary>
/// パズルクリア通信
/// </summary>
public class PuzzleFinishConnection
{
    // ==============================
    // public
    // ==============================
    // 通信ステップ
    public enum FinishConnectStep : int
    {
        None = 0,
        Finish,		// パズルフィニッシュ
        UsedItem,	// アイテム使用終了
        StageReward,// ステージ報酬受け取り
        MissionReward,// ミッション報酬受け取り
        EventReward,// イベント報酬受け取り
        /// <summary>
        /// The coroutine sets this right after the item step and turns it straight into
        /// StageReward, so the declared order of this enum is not the order the steps run in.
        /// </summary>
        UpdateStep,	// 通信終了

    }
    // ==============================
    // private
    // ==============================
    // 通信ステップ
    private FinishConnectStep	m_FinishConnectStep = FinishConnectStep.None;
    // 通信中のコルーチンオブジェクト
    private IEnumerator			m_ConnectEnumerator = null;

    // 通信後のコールバック
    private Action<bool>		m_Callback = null;

    // =======================================
    // public variable methods
    // =======================================
    /// <summary>
    /// 通信中どうかのフラグ
    /// </summary>
    public bool IsConnecting
    {
        // True from ConnectFinish until End clears the enumerator. End clears it before invoking
        // the callback, so inside the callback this already reads false and a new ConnectFinish
        // can be started from there.
        get { return (m_ConnectEnumerator != null); }
    }

    /// <summary>
    /// ゴールの通信
    /// </summary>
    public void ConnectFinish(Action<bool> callback, bool withRetry)
    {
        // 未開始なら最初のステップから
        if (m_FinishConnectStep == FinishConnectStep.None)
        {
            // Only a fresh run starts at Finish. After a failed run the step keeps the value it
            // failed at, so calling this again resumes from that step instead of resending earlier
            // ones.
            m_FinishConnectStep = FinishConnectStep.Finish;
        }

        // コールバックの設定
        m_Callback = (bool val) =>
        {
            // When PuzzleManager's isFinishToTitle is set, the caller receives true even after a
            // failed step.
            if (SingletonMonoBehaviour<PuzzleManager>.GetInstance().isFinishToTitle)
            {
                val = true;
            }

            if (callback != null)
            {
                callback(val);
            }
        };

        // コルーチンの設定
        m_ConnectEnumerator = OnConnectFinish(withRetry);

        // コルーチンの登録
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(m_ConnectEnumerator);
    }

    // ゴールの通信
    private IEnumerator OnConnectFinish(bool withRetry)
    {
        Connections connection = new Connections();
        // A negative packet number means no request was issued. Each step then skips the wait and
        // the result check and advances as if it had succeeded.
        int packetNumber = -1;

        // ゲーム終了の通信
        if (m_FinishConnectStep == FinishConnectStep.Finish)
        {
            packetNumber = connection.FinishPuzzle();
            if (0 <= packetNumber)
            {
                // Polls every CONNECTION_WAIT seconds until the manager is idle, then waits one
                // more end of frame before the packet's result is read.
                while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                {
                    yield return new UnityEngine.WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                }
                yield return new UnityEngine.WaitForEndOfFrame();
                // 通信成功しているか
                if (!HTTP.PacketSuccession(packetNumber))
                {
                    // The step is left at Finish here, so a later ConnectFinish sends the finish
                    // request again.
                    End(false);
                    yield break;
                }
            }
            // 次のステップへ
            m_FinishConnectStep = FinishConnectStep.UsedItem;
        }

        // アイテムの使用数の通信
        if (m_FinishConnectStep == FinishConnectStep.UsedItem)
        {
            // チュートリアルなら一旦まとめて更新
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage)
            {
                // Tutorial stages refresh all user items with one FetchUserItems call instead of
                // uploading per-item counts.
                packetNumber = connection.FetchUserItems(0);
                if (0 <= packetNumber)
                {
                    while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                    {
                        yield return new UnityEngine.WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                    }
                    yield return new UnityEngine.WaitForEndOfFrame();
                    // 通信成功しているか
                    if (!HTTP.PacketSuccession(packetNumber))
                    {
                        End(false);
                        yield break;
                    }

                    // Runs only after a successful fetch. The entry stored under user_item_data is
                    // cast to UserItemData, so any other type stored there throws.
                    UserItemData userItemData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
                    userItemData.ClearPuzzleUsedItemCount(PuzzleItem.None);
                }
            }
            // それ以外はパズルアイテムだけの通信
            else
            {
                // Each kind is uploaded in turn on one shared PuzzleItemUsedConnection. The wait
                // below must finish before the next Connect, because Connect replaces that
                // object's coroutine.
                PuzzleItem[] itemKinds = new PuzzleItem[]{
                    PuzzleItem.MagicalRod,
                    PuzzleItem.MagicalShovel,
                    PuzzleItem.SkillMax,
                };

                PuzzleItemUsedConnection itemConnections = new PuzzleItemUsedConnection();
                for(int i = 0;i < itemKinds.Length;++i)
                {
                    itemConnections.Connect(itemKinds[i]);
                    while (itemConnections.IsConnecting)
                    {
                        yield return new UnityEngine.WaitForEndOfFrame();
                    }
                    // 失敗があったときは終了
                    if (itemConnections.IsError)
                    {
                        // The step stays at UsedItem, so a retry loops over all three kinds again.
                        // Kinds already sent had their used count cleared on success, so they send
                        // no request the second time.
                        End(false);
                        yield break;
                    }
                }
            }

            // 次のステップへ
            m_FinishConnectStep = FinishConnectStep.UpdateStep;
        }

        // ステージクリア報酬の受け取りの通信へ
        if(m_FinishConnectStep == FinishConnectStep.UpdateStep)
        {
            m_FinishConnectStep = FinishConnectStep.StageReward;
        }

        // Reward steps run only when the play log status is Cleared. Otherwise control falls
        // through to the reset below and the run ends with success.
        if (SingletonBase<PuzzlePlayLogInfo>.GetInstance().PlayStatus == AppDefine.StagePlayStatus.Cleared)
        {
            // ステージクリア報酬の受け取りの通信
            if (m_FinishConnectStep == FinishConnectStep.StageReward)
            {
                // ペコス数記録しておく
                SingletonMonoBehaviour<PuzzleManager>.GetInstance().PecosNumBeforePuzzleClear = ((UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info]).pecos;

                // The pecos value was stored on PuzzleManager just before this request, so it
                // holds the amount from before the stage reward.
                packetNumber = connection.FetchPuzzleStageReward();
                if (0 <= packetNumber)
                {
                    while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                    {
                        yield return new UnityEngine.WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                    }
                    yield return new UnityEngine.WaitForEndOfFrame();
                    // 通信成功しているか
                    if (!HTTP.PacketSuccession(packetNumber))
                    {
                        End(false);
                        yield break;
                    }
                }
                // 次のステップへ
                m_FinishConnectStep = FinishConnectStep.MissionReward;
            }

            // ミッション報酬の受け取りの通信
            if (m_FinishConnectStep == FinishConnectStep.MissionReward)
            {
                // 次のステップへ
                m_FinishConnectStep = FinishConnectStep.EventReward;
            }

            // イベント報酬の受け取りの通信
            if (m_FinishConnectStep == FinishConnectStep.EventReward)
            {
                // The mission step above sends nothing and only advances. The packet number is
                // reset here so that a stage that is neither an event-reward nor a villains stage
                // skips the wait and ends successfully. If both flags are set, only the event
                // reward is requested.
                packetNumber = -1;
                // イベントステージならイベント報酬を受け取る
                if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventRewardStage)
                {
                    packetNumber = connection.ReceiveEventReward(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
                }
                else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
                {
                    packetNumber = connection.ReceiveVillainsReward(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
                }
                if(0 <= packetNumber)
                {
                    while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                    {
                        yield return new UnityEngine.WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                    }
                    yield return new UnityEngine.WaitForEndOfFrame();
                    // 通信成功しているか
                    if (!HTTP.PacketSuccession(packetNumber))
                    {
                        End(false);
                        yield break;
                    }
                }
            }
        }

        // Resetting to None after every step has succeeded makes the next ConnectFinish start over
        // at Finish.
        m_FinishConnectStep = FinishConnectStep.None;

        // 終了処理
        End(true);
        yield break;
    }

    /// <summary>
    /// Public, so other code can end a run early. It unregisters the coroutine, clears the marker
    /// IsConnecting reads, then reports the result.
    /// </summary>
    public void End(bool isSuccess)
    {
        if (m_ConnectEnumerator != null)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_ConnectEnumerator);
        }
        m_ConnectEnumerator = null;

        // The snapshot lets the callback start a new connection. ConnectFinish would replace
        // m_Callback with a new wrapper, and the check below then leaves that new wrapper in
        // place.
        Action<bool> temp = m_Callback;

        if (m_Callback != null)
        {
            m_Callback(isSuccess);
        }
        if (m_Callback == temp)
        {
            m_Callback = null;
        }
    }
}
