/*
 * Runs the stage-clear result popup. Init reads the stage-selection and play-log singletons to
 * fill in the score, stage name, remaining turns, reward icons and window type. When the open
 * animation ends, a coroutine counts the score up and lights the earned stars, then queues
 * tutorial messages and moves on to the mission step. On event stages it then plays the star
 * board, and finally it waits for any queued popups before showing the action buttons.
 * m_WindowStatus moves from None to GetStarEffect, MissionStartEffect, optionally EventStarEffect,
 * and ends at Idle. m_IsSkip, set by OnSkip, cuts the frame-by-frame animations short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overrides Init, OnOpenAnimationEnd and Close of PopupWindowBase; everything else is driven from
/// those three entry points plus the public button handlers.
/// </summary>
public class PuzzleClearWindow : PopupWindowBase
{
    /// <summary>
    /// Set by InitWindowType during Init and read afterwards. It decides whether IP rewards are
    /// split, whether the completion reward popup is pushed, the retry flag, and whether the
    /// villains encounter check runs.
    /// </summary>
    protected ClearWindowType m_WindowType = ClearWindowType.None;
    /// <summary>
    /// OnOpenAnimationEnd starts the clear effect only while this is None, so a repeated
    /// open-animation callback does not start a second coroutine.
    /// </summary>
    protected ClearWindowStatus m_WindowStatus = ClearWindowStatus.None;

    //表示オブジェクト取得用
    [SerializeField]
    protected NumberViewerBase m_ClearScoreNumber = null;
    /// <summary>
    /// Its number and the related texts are shown only when ValueOfScoreUp is greater than zero;
    /// see InitScoreView.
    /// </summary>
    [SerializeField]
    protected NumberViewerBase m_UpScoreNumber = null;
    [SerializeField]
    protected Text[] m_UpScoreText = null;

    /// <summary>
    /// Parent for the reward icons made by CreateStageRewardItemOnWindow; HideGetItemObject
    /// deactivates it as a whole.
    /// </summary>
    [SerializeField]
    protected Transform m_GetItemParent = null;
    /// <summary>
    /// Index 0 is the icon template for normal and IP stage rewards, index 1 for villains rewards,
    /// so both entries must be assigned for those paths.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_GetItemSrcPrefabs = null;
    /// <summary>
    /// Shown in Init and again before the event star board, hidden when the window reaches Idle;
    /// pressing it calls OnSkip.
    /// </summary>
    [SerializeField]
    protected PuzzleResultSkipButton m_SkipButton = null;
    /// <summary>
    /// Activated and configured in ShowPopupButton once all effects and queued popups are done.
    /// </summary>
    [SerializeField]
    private PuzzleWindowButtonViewChecker m_ButtonViewChecker = null;
    [SerializeField]
    protected MecanimAnimation m_ButtonAreaAnim = null;

    /// <summary>
    /// Filled asynchronously by the LoadCompBoard callback in OnPlayEventStarEffect; it stays null
    /// if the callback passes null, and then the board part is skipped.
    /// </summary>
    private IPCompBoard m_CompBoard = null;

    /// <summary>
    /// Holds a template reference from the inspector; Init replaces it with an instantiated copy,
    /// so later calls and Close act on the copy, not the template.
    /// </summary>
    [SerializeField]
    protected PlayerInfoUIAnimation m_PlayerInfoUIAnimation = null;

    /// <summary>
    /// Indexed by m_WindowKind (0 or 1), so when assigned it needs at least two entries.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_ClearStarOnPrefab = null;
    /// <summary>
    /// The instance created from m_ClearStarOnPrefab in Init; Play(index) lights one star and
    /// IsPlayingAnim is polled until all star animations finish.
    /// </summary>
    private ClearStarOnAnimation m_ClearStarOn = null;

    /// <summary>
    /// Instantiated under LifeGetTarget by CreateHeartGetAnimator; the prefab needs an
    /// ItemGetAnimator or creation stops.
    /// </summary>
    [SerializeField]
    protected GameObject m_HeartGetFxPrefab = null;
    /// <summary>
    /// Instantiated under CoinGetTarget by CreatePecosGetAnimator, with the same ItemGetAnimator
    /// requirement.
    /// </summary>
    [SerializeField]
    protected GameObject m_PecosGetFxPrefab = null;

    //獲得アイテムの情報の種類
    protected Dictionary<ObjKind, ResultGetItem> m_ResultGetItem = null;

    //生成したエフェクトを格納しているリスト
    protected List<GameObject> m_ItemGetFxPrefab = null;

    //獲得エフェクト終了判定
    protected bool m_IsEndHeartAnimeCreate = false;
    /// <summary>
    /// Both flags start true in SetItemGetAnimation, a flag turns false when its kind's coroutine
    /// is started, and the coroutine sets it true again when it finishes creating effects.
    /// </summary>
    protected bool m_IsEndPecosAnimeCreate = false;


    /// <summary>
    /// Time window in seconds for the creation loops; once Time.time passes the start plus this
    /// value, no further effect is created.
    /// </summary>
    [SerializeField]
    protected float m_ItemGetAnimationTime = 1.0f;
    [SerializeField]
    protected float m_GetItemIconFadeOutNum = 1.0f;

    [SerializeField]
    protected Text m_StageName = null;
    [SerializeField]
    protected Text m_QuestText = null;

    /// <summary>
    /// Filled once in Init with the remaining turns from the play log.
    /// </summary>
    [SerializeField]
    protected NumberViewerBase m_RemainingTurnNumber = null;

    //風船文セットする場合変更
    [SerializeField]
    protected RectTransform m_ClearInfoBackObj = null;
    //クリアは風船文を使うかどうか
    [SerializeField]
    protected GameObject m_ClearHousyuTextObj = null;

    //ミッションポップアップの表示オブジェクト
    [SerializeField]
    protected RectTransform m_PopupRectTransform = null;

    //パズルに戻るボタン
    [SerializeField]
    protected RectTransform m_ReturnButton;

    //スキップ用のコールチン
    protected IEnumerator m_ClearEffectEnumerator = null;
    //ライフアイテム取得時の判定軽減用コールチン
    protected IEnumerator m_LifeGetEnumerator = null;
    //コイン取得時の判定軽減用コールチン
    protected IEnumerator m_CoinGetEnumerator = null;

    //スキップ判定
    protected bool m_IsSkip = false;
    // 星の数表示用. 
    protected int m_OldStarNum = 0;
    /// <summary>
    /// Star count of this play, copied from the play log's StarNum in Init.
    /// </summary>
    protected int m_NewStarNum = 0;
    /// <summary>
    /// Stars gained over the previous best, clamped at zero: old 1 and new 3 give 2, while a replay
    /// scoring fewer stars than before gives 0 instead of a negative count.
    /// </summary>
    protected int m_GetStarNum = 0;

    /// <summary>
    /// Three star images; Init makes them fully transparent and the clear effect turns each earned
    /// one white. Indexes 0-2 are read, so a serialized array needs at least three entries.
    /// </summary>
    [SerializeField]
    protected Image[] m_Achives = new Image[3];

    //特定パネルを盤面の外に移動し盤面全体を隠すようにする
    // しずくヘッダーを表示する場合他のクリア演出とのバランスが悪くなるため、座標をずらしていく
    [SerializeField]
    [Header("しずくヘッダー表示する場合のオフセットをかけるオブジェクト")]
    private Transform m_WindowOffsetParent = null;

    /// <summary>
    /// 1 when the event header is shown (drop, event or point stage), else 0; it chooses both the
    /// star prefab variant and the vertical offset of the window.
    /// </summary>
    private int m_WindowKind = 0;

    /// <summary>
    /// True when a normal or drop stage clear fills every star in the area and the last stage's map
    /// object is not yet Complete; passed to CheckActiveButton as its third argument.
    /// </summary>
    protected bool m_IsFirstComplete = false;


    private List<MissionReward> displayMissionRewardList = new List<MissionReward>();

    #region Star Enent Reward

    private const int m_MaxStar = 3;
    /// <summary>
    /// 0 means the board part of OnPlayEventStarEffect has not run yet; the coroutine sets it to 1
    /// on entry, so ReStartPlayEventStartEffect skips loading the board and replaying the stars.
    /// </summary>
    protected int m_EventGetStarEffectStep;

    /// <summary>
    /// Only set for an IP event first clear. Index 0 holds the rewards shown as icons in Init, and
    /// index 1 holds the completion rewards pushed as popups after the star board.
    /// </summary>
    private List<EventRewardInfo>[] m_IpEventStageRewards = null;

    #endregion

    #region Init

    /// <summary>
    /// 初期化はクリアを処理はオーバーライドしない
    /// </summary>
    /// <param name="initData"></param>
    public override void Init(Dictionary<int, object> initData)
    {
        // Base initialisation runs first so the popup base state exists before this window writes
        // its own fields.
        base.Init(initData);

        //しずくヘッダー出現時座標変更
        if (IsEnableEventHeader() == true)
        {
            // Event-like stages show the header, so the window is moved further down (-250) and
            // uses the second star prefab; other stages use -100 and the first prefab.
            m_WindowKind = 1;
            ShiftFramePosition(-250);
        }
        else
        {
            m_WindowKind = 0;
            ShiftFramePosition(-100);
        }

        // Recreated on every Init so a reused window starts with no reward entries or effect
        // objects left over.
        m_ResultGetItem = new Dictionary<ObjKind, ResultGetItem>();
        m_ItemGetFxPrefab = new List<GameObject>();

        // A snapshot of the selection is read once; later code re-reads the singleton directly, so
        // both must refer to the same stage.
        AppDefine.EventType selEventType = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
        int selEventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
        int selStageId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;

        if (m_StageName != null)
        {
            m_StageName.text = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSelectStageName();
        }

        if ( m_QuestText != null)
        {
            // Normal, IP and Villains stages show no quest name; every other event type looks the
            // name up from StageMasterData by event type, event id and stage id.
            if ((selEventType == AppDefine.EventType.Normal)
             || (selEventType == AppDefine.EventType.IP)
             || (selEventType == AppDefine.EventType.Villains))
            {
                m_QuestText.text = string.Empty;
            }
            else
            {
                m_QuestText.text = StageMasterData.GetData(selEventType, selEventId, selStageId).quest_name;
            }

        }

        //現在のプレイログを取得
        PuzzlePlayLogInfo playLogInfo = SingletonBase<PuzzlePlayLogInfo>.GetInstance();

        //残り手数を更新
        if (m_RemainingTurnNumber != null)
        {
            m_RemainingTurnNumber.SetValue(playLogInfo.RemainingTurn, false, true);
        }

        m_OldStarNum = SingletonBase<PuzzlePlayLogInfo>.GetInstance().OldStarNum;
        m_NewStarNum = SingletonBase<PuzzlePlayLogInfo>.GetInstance().StarNum;
        // Example: OldStarNum 2 and StarNum 3 give 1 new star; OldStarNum 3 and StarNum 2 give -1,
        // which the next line clamps to 0.
        m_GetStarNum = m_NewStarNum - m_OldStarNum;
        if (m_GetStarNum < 0) m_GetStarNum = 0;

        Log.i("@@ GetStar ("+m_NewStarNum+") new "+m_GetStarNum);

        //星の数は一旦すべて非表示にして演出とともに表示
        for (int i = 0; i < 3; i++)
        {
            if (m_Achives[i] == null)
            {
                continue;
            }

            m_Achives[i].color = new Color(1, 1, 1, 0);
        }

        //アニメーションはオブジェクト生成
        if (m_ClearStarOnPrefab != null)
        {
            GameObject newObject;
            // The prefab variant matches the header offset chosen above, so the star effect lines
            // up with the shifted window.
            newObject = Instantiate(m_ClearStarOnPrefab[m_WindowKind]) as GameObject;
            if (newObject != null)
            {
                m_ClearStarOn = newObject.GetComponent<ClearStarOnAnimation>();

                //エフェクトは最前面にくるようにオブジェクトの階層を変更
                CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, m_ClearStarOn.transform);
            }
        }


        //アチーブメント:
        m_IsFirstComplete = false;
        // Only normal and drop stages take part in the area-completion check; for other stage
        // types m_IsFirstComplete stays false.
        if( (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsNormalStage == true )
          ||(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage == true ) )
        {
            int starNum = StageList.GetInstance().GetStarNumInArea(AppDefine.EventType.Normal, 0, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectWorldId, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectAreaId);
            int totalStar = StageMasterData.GetTotalStarInArea(AppDefine.EventType.Normal, 0, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectWorldId, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectAreaId);

            Log.i("@@@ starNum = " + starNum, "blue");

            //このrの次のステージのステージがまだ開放されていない => エリアのの冒険ボードが表示されていない
            if (starNum >= totalStar)
            {
                int stageId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;
                int lastStageId = StageMasterData.GetLastStageIdInArea(AppDefine.EventType.Normal, 0, stageId);

                //MapObjectGetStatus Neverで取得済みか判定
                var status = StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.Normal, 0, lastStageId);

                Log.i("@@@ MapObjectGetStatus = " + status, "blue");

                if (status != AppDefine.MapObjectGetStatus.Complete)
                {
                    m_IsFirstComplete = true;



                }


            }

        }



        //初期化
        InitScoreView(selEventType, selEventId, selStageId);

        //予め表示しているボタンを非表示にする
        m_WindowStatus = ClearWindowStatus.None;

        //スコアの表示はクリア前から
        InitWindowType(selEventId, selStageId);

        Log.i(" >>> PuzzleClearWindow Type = " + m_WindowType);

        //クリア演出(1)
        if(SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage == true)
        {
            EventReceiveRewardListInfo villainsData = SingletonBase<PuzzlePlayLogInfo>.GetInstance().EventRewardInfo;

            if (villainsData != null)
            {
                if (villainsData.villains != null)
                {
                    int max3 = villainsData.villains.Count;
                    for (int i = 0; i < max3; i++)
                    {
                        CreateStageRewardItemOnWindow(m_GetItemSrcPrefabs[1], villainsData.villains[i]);
                    }
                }
            }

        }
        else
        { 
            StageRewardInfo rewardInfo = null;
            if (SingletonBase<PuzzlePlayLogInfo>.GetInstance().RewardInfo != null)
            {
                rewardInfo = SingletonBase<PuzzlePlayLogInfo>.GetInstance().RewardInfo;
            }

            if (rewardInfo != null)
            {
                if (rewardInfo.reward_list != null)
                {

                        //イベントならイベントアイテム取得テーブルを作成してアイテムを取得
                        if (selEventType == AppDefine.EventType.IP && m_WindowType == ClearWindowType.EventFirstClear)
                        {
                            m_IpEventStageRewards = SingletonBase<EventInfoManager>.GetInstance().GetIPEventStageRewardLists(selEventId, selStageId, rewardInfo.reward_list);

                            int max1 = m_IpEventStageRewards[0].Count;
                            for (int i = 0; i < max1; i++)
                            {
                                CreateStageRewardItemOnWindow(m_GetItemSrcPrefabs[0], m_IpEventStageRewards[0][i].PresentObject);
                            }
                        }
                        else
                        {
                            // Otherwise every entry of reward_list gets an icon, one entry per
                            // ObjKind surviving in m_ResultGetItem.
                            int max1 = rewardInfo.reward_list.Count;
                            for (int i = 0; i < max1; i++)
                            {
                                CreateStageRewardItemOnWindow(m_GetItemSrcPrefabs[0], rewardInfo.reward_list[i]);
                            }
                        }


                }

            }

        }

        //クリア獲得アイコンの表示設定
        //Logの確認も入っているため、処理内容の変更は非常に慎重に編集！！！！！
        if (m_SkipButton != null)
        {
            // The skip button is available from the start, so OnSkip can cut the score count-up.
            m_SkipButton.Show();
        }

        if (m_PlayerInfoUIAnimation != null)
        {
            GameObject newObject;
            // The inspector reference is replaced by this new copy; Close later destroys the copy
            // through PlayAndDestroy.
            newObject = Instantiate(m_PlayerInfoUIAnimation.gameObject) as GameObject;
            if (newObject != null)
            {
                this.m_PlayerInfoUIAnimation = newObject.GetComponent<PlayerInfoUIAnimation>();

                //書き込み
                if (m_PlayerInfoUIAnimation != null)
                {
                    m_PlayerInfoUIAnimation.Play(0, -1, 1, 0, 0);
                }
            }
        }
    }

    #endregion

    #region Util

    //X方向の移動しない
    private void ShiftFramePosition(int posY)
    {
        if (m_WindowOffsetParent == null)
        {
            return;
        }

        // Assigns the Y value instead of adding to it, so calling this again does not stack
        // offsets; X and Z keep their current values.
        Vector3 localPosition = m_WindowOffsetParent.localPosition;
        localPosition.y = posY;
        m_WindowOffsetParent.localPosition = localPosition;
    }

  

    /// <summary>
    /// ゲット報酬を生成
    /// </summary>
    /// <param name="getItemSrcPrefab">.</param>
    /// <param name="present">.</param>
    protected void CreateStageRewardItemOnWindow(GameObject getItemSrcPrefab, PresentInfo present)
    {
        // Wraps the present's obj in an ObjectSet and passes it to the overload that does the
        // work.
        CreateStageRewardItemOnWindow(getItemSrcPrefab, new ObjectSet(present.obj));
    }

    /// <summary>
    /// ゲット報酬を生成
    /// </summary>
    /// <param name="getItemSrcPrefab">.</param>
    /// <param name="objectSet">.</param>
    protected void CreateStageRewardItemOnWindow(GameObject getItemSrcPrefab, ObjectSet objectSet)
    {
        // A missing template creates nothing, which leaves the reward without an icon and out of
        // m_ResultGetItem.
        if (getItemSrcPrefab == null)
        {
            return;
        }

        //コインの場合は、手動でカンストチェック
        if (objectSet.obj_kind == (int)ObjKind.Pecos)
        {
            int setCoin = SingletonMonoBehaviour<PuzzleManager>.GetInstance().PecosNumBeforePuzzleClear;
            int configMax = ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.COIN_MAX);

            if (setCoin + objectSet.obj_value > configMax)
            {
                return; // コインがカンストするなら真似しない.
            }
        }

        GameObject tempObj = Instantiate(getItemSrcPrefab) as GameObject;
        // The template must carry ResultGetItem; without it the method returns before the entry is
        // stored.
        ResultGetItem resultGetItem = tempObj.GetComponent<ResultGetItem>();
        if (resultGetItem == null)
        {
            return;
        }

        resultGetItem.Set(objectSet);
        // worldPositionStays is false, so the icon keeps its local layout values under the item
        // parent.
        resultGetItem.gameObject.transform.SetParent(m_GetItemParent, false);

        // A later reward of the same ObjKind replaces the earlier entry, so one fly-in effect is
        // played per kind.
        m_ResultGetItem[(ObjKind)objectSet.obj_kind] = resultGetItem;
    }

    #endregion

    #region Effect

    /// <summary>
    /// Called by the base class when the popup's open animation finishes, which is the earliest
    /// point the star effect may start.
    /// </summary>
    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();

        if (m_WindowStatus == ClearWindowStatus.None)
        {
            //ポップアップも開き終わったから星演出を開始して良いよ
            m_WindowStatus = ClearWindowStatus.GetStarEffect;

            // The enumerator is kept so CancelClearEffect can stop this coroutine later.
            m_ClearEffectEnumerator = OnPlayClearEffect();
            StartCoroutine(m_ClearEffectEnumerator);
        }
    }


    /// <summary>
    /// パネル取得リザルトの初期化を行う
    /// </summary>
    /// <param name="category">.</param>
    /// <param name="eventId">.</param>
    /// <param name="stageId">.</param>
    protected virtual void InitScoreView(AppDefine.EventType category, int eventId, int stageId)
    {
        // Virtual so subclasses can change what the score area shows; the number is set from the
        // play log's Score.
        if (m_ClearScoreNumber != null)
        {
            m_ClearScoreNumber.SetValue(SingletonBase<PuzzlePlayLogInfo>.GetInstance().Score, false, true); //TextureMeterに数値を渡す

        }

        //スコアアップ量
        if (m_UpScoreNumber != null)
        {
            // Zero or a negative score-up hides the score-up number and every score-up text
            // together.
            bool isUpScoreScale = (SingletonBase<PuzzlePlayLogInfo>.GetInstance().ValueOfScoreUp > 0);

            m_UpScoreNumber.SetValue(SingletonBase<PuzzlePlayLogInfo>.GetInstance().ValueOfScoreUp, false, true); //TextureMeterに数値を渡す

            m_UpScoreNumber.SetEnable(isUpScoreScale);

            if (m_UpScoreText != null)
            {
                for (int i = 0, max = this.m_UpScoreText.Length; i < max; ++i)
                {
                    if (m_UpScoreText[i] != null)
                    {
                        m_UpScoreText[i].enabled = isUpScoreScale;
                    }
                }
            }
        }

    }


    /// <summary>
    /// ウィンドウの表示パターンを初期化する
    /// </summary>
    /// <param name="eventId">.</param>
    /// <param name="stageId">.</param>
    protected virtual void InitWindowType(int eventId, int stageId)
    {
        // Reset first so an earlier result cannot carry over when Init runs again.
        m_WindowType = ClearWindowType.None;

        // A stage that was already cleared before this play, or any villains stage, counts as a
        // replay clear. Otherwise event stages become EventFirstClear and all others
        // NormalFirstClear.
        if ((SingletonBase<PuzzlePlayLogInfo>.GetInstance().OldPlayStatus == AppDefine.StagePlayStatus.Cleared)
          || (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage == true))
        {
            //クリア済み
            m_WindowType = ClearWindowType.Clear;
        }
        else
        {
            //NORMAL / EVENT どちらもExtra用のウィンドウ表示
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage)
            {
                m_WindowType = ClearWindowType.EventFirstClear;
            }
            else
            {
                m_WindowType = ClearWindowType.NormalFirstClear;
            }
        }
    }

    /// <summary>
    /// Counts the displayed score up from zero and lights stars at score thresholds, then hands
    /// over to the tutorial and mission steps. It runs as a coroutine started from
    /// OnOpenAnimationEnd.
    /// </summary>
    private IEnumerator OnPlayClearEffect()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        if (m_ClearScoreNumber != null)
        {
            int starIndex = 0;

            int starNum = SingletonBase<PuzzlePlayLogInfo>.GetInstance().StarNum;
            float getScore = SingletonBase<PuzzlePlayLogInfo>.GetInstance().Score;

            // Half the final score per second, so the count-up takes about two seconds: a score of
            // 3,000 rises by 1,500 per second.
            float addScore = getScore * 0.5f; //秒あたりのスコア
            // A step with magnitude below 1 is raised to ±1 so the loop still ends; a score of 0
            // leaves the step at 0, and the loop exits after one pass because 0 is not below 0.
            if (addScore > -1 && addScore < 1)
            {
                if (addScore > 0)
                { //動いてなかったら無限ループになるので
                    addScore = 1;
                }
                else if (addScore < 0)
                {
                    addScore = -1;
                }
            }

            float[] animationPoints = new float[3];
            // Example: a score of 3,000 gives timing 1,000 and thresholds 999, 1,999 and 2,999.
            float timing = getScore / 3.0f;

            //遷移タイミング計算
            for (int i = 0; i < animationPoints.Length; i++)
            {
                animationPoints[i] = (i + 1) * timing - 1;
            }

            float score = 0.0f; //加算前のスコア
            do
            {
                // Skip leaves the loop before the next frame wait; the loop below then lights
                // every star not yet shown.
                if (m_IsSkip)
                {
                    break;
                }

                yield return wait;

                score += addScore * Time.deltaTime;

                // Clamps the last step so the displayed value stops exactly at the final score.
                if (score > getScore)
                {
                    score = getScore;
                }

                // 星取得演出
                int target = 3 - (starNum - starIndex);
                if (starIndex < starNum && score >= animationPoints[target])
                {
                    if (m_Achives[starIndex] != null)
                    {
                        m_Achives[starIndex].color = Color.white;

                        if (m_ClearStarOn != null)
                        {
                            m_ClearStarOn.Play(starIndex);
                        }
                    }

                    ++starIndex;
                }

            } while (score < getScore);


            m_UpScoreNumber.SetValue(SingletonBase<PuzzlePlayLogInfo>.GetInstance().ValueOfScoreUp, false, false);

            //得点追加の星取得エフェクト終了前にスキップが押されたら
            //ここで発火する保険
            for (int i = starIndex; i < starNum; i++)
            {
                if (m_Achives[i] != null)
                {
                    m_Achives[i].color = Color.white;

                    if (m_ClearStarOn != null)
                    {
                        m_ClearStarOn.Play(i);
                    }
                }
            }
        }

        //星取得演出
        if (m_ClearStarOn != null)
        {
            //2frame後から呼ばないとAwakeが呼ばれないパターン
            yield return wait;
            yield return wait;

            while (m_ClearStarOn.IsPlayingAnim)
            {
                yield return wait;
            }
        }

        // チュートリアルメッセージ.
        CheckTutorialMessage();

        // ミッション演出の再生開始.
        StartPlayMissionEffect();
    }

    /// <summary>
    /// Drop, event and point stages show the event header; Init uses this to pick the window offset
    /// and star prefab.
    /// </summary>
    private bool IsEnableEventHeader()
    {
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage
          || SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage
          || SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsPointStage)
        {
            return true;
        }

        return false;
    }
    #region Item Get Effect

    /// <summary>
    /// 報酬のアニメーション開始処理を呼ぶ
    /// </summary>
    protected void SetItemGetAnimation()
    {
        // Flags start true so a kind with no reward counts as finished; on skip the method returns
        // here with both true and no effects started.
        m_IsEndHeartAnimeCreate = true;
        m_IsEndPecosAnimeCreate = true;

        if (m_IsSkip)
        {
            return;
        }

        // m_ResultGetItem holds at most one entry per ObjKind, so at most one heart and one coin
        // coroutine are started; each flies from its icon's position.
        foreach (KeyValuePair<ObjKind, ResultGetItem> itemInfo in m_ResultGetItem)
        {
            switch (itemInfo.Key)
            {
                case ObjKind.Heart:
                    m_IsEndHeartAnimeCreate = false;
                    m_LifeGetEnumerator = CreateHeartGetAnimator(m_ItemGetAnimationTime, itemInfo.Value.gameObject.GetComponent<Transform>().position, 1);
                    StartCoroutine(m_LifeGetEnumerator);
                    break;

                case ObjKind.Pecos:
                    m_IsEndPecosAnimeCreate = false;
                    m_CoinGetEnumerator = CreatePecosGetAnimator(m_ItemGetAnimationTime, itemInfo.Value.gameObject.GetComponent<Transform>().position, 1);
                    StartCoroutine(m_CoinGetEnumerator);
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 増分吸い込みエフェクトが最初に終わったタイミングの更新メソッド
    /// </summary>
    protected void FirstEndHeartGetAnimation()
    {
        // Passed as the finish callback of the first heart effect; it switches the life display
        // into its animated state and turns off the forced recover-count display.
        if (m_PlayerInfoUIAnimation != null)
        {
            if (m_PlayerInfoUIAnimation.LifeTextViewer != null)
            {
                //アニメーションの値が戻ってなさそうかつ何のライフが表示されていないため、手動で表示調整を行う
                m_PlayerInfoUIAnimation.LifeTextViewer.SubDisplayNumber(0);
                m_PlayerInfoUIAnimation.LifeTextViewer.ChangeAnimationState(true);

            }

            if (m_PlayerInfoUIAnimation.LifeRecoverTimeViewer != null)
            {
                m_PlayerInfoUIAnimation.LifeRecoverTimeViewer.SetForciblyShowRecoverCountFlag(false);
            }
        }
    }

    /// <summary>
    /// 増分吸い込みエフェクトが最初に終わったタイミングの更新メソッド(ペコス)
    /// </summary>
    protected void FirstEndPecosGetAnimation()
    {
        // Finish callback of the first coin effect; it returns early when the player info copy or
        // its coin viewer is missing.
        if (m_PlayerInfoUIAnimation == null)
        {
            return;
        }

        if (m_PlayerInfoUIAnimation.PecosViewer == null)
        {
            return;
        }

        //アニメーションの値が戻ってなさそうかつ何かしらのペコスが表示されていないため、手動で表示調整を行う
        m_PlayerInfoUIAnimation.PecosViewer.SubDisplayNumber(0);
        m_PlayerInfoUIAnimation.PecosViewer.ChangeAnimationState(true);

    }

    /// <summary>
    /// 増分吸い込みエフェクトが終わった時の更新メソッド
    /// </summary>
    protected void EndGetItemAnimation()
    {
        // Puts the life and coin displays back into their non-animated state, but only for kinds
        // that had a reward icon.
        foreach (KeyValuePair<ObjKind, ResultGetItem> itemInfo in m_ResultGetItem)
        {
            switch (itemInfo.Key)
            {
                case ObjKind.Heart:
                    if (m_PlayerInfoUIAnimation != null)
                    {
                        if (m_PlayerInfoUIAnimation.LifeTextViewer != null)
                        {
                            //アニメーションの値が戻ってなさそうかつ何かしらのライフが表示されていないため、手動で表示調整を行う
                            m_PlayerInfoUIAnimation.LifeTextViewer.SubDisplayNumber(0);
                            m_PlayerInfoUIAnimation.LifeTextViewer.ChangeAnimationState(false);

                        }
                    }
                    break;

                case ObjKind.Pecos:
                    if (m_PlayerInfoUIAnimation != null)
                    {
                        if (m_PlayerInfoUIAnimation.PecosViewer != null)
                        {
                            //アニメーションの値が戻ってなさそうかつ何かしらのペコスが表示されていないため、手動で表示調整を行う
                            m_PlayerInfoUIAnimation.PecosViewer.SubDisplayNumber(0);
                            m_PlayerInfoUIAnimation.PecosViewer.ChangeAnimationState(false);

                        }
                    }
                    break;

                default:
                    break;

            }
        }
    }

    /// <summary>
    /// 獲得一覧の非表示処理を呼ぶ
    /// </summary>
    protected void HideGetItemObject()
    {
        // Deactivates the whole reward icon area at once; an already inactive area is left
        // untouched.
        if (m_GetItemParent == null)
        {
            return;
        }

        if (m_GetItemParent.gameObject.activeSelf == true)
        {
            m_GetItemParent.gameObject.SetActive(false);
        }

    }

    public void EndItemGetAnimator(GameObject gameObject)
    {
        // Stops the ItemGetAnimator before destroying its object; the object must carry that
        // component.
        ItemGetAnimator itemAnimator = gameObject.GetComponent<ItemGetAnimator>();
        itemAnimator.Stop();
        Destroy(gameObject);
        gameObject = null;
    }

    /// <summary>
    /// ハートを獲得する演出生成メソッド
    /// </summary>
    /// <param name="time">.</param>
    /// <param name="moveStartPosition">.</param>
    /// <param name="getItemNum">.</param>
    private IEnumerator CreateHeartGetAnimator(float time, Vector3 moveStartPosition, int getItemNum)
    {
        // Creation is allowed only until endTime. The loop also stops on skip, a missing prefab or
        // target, or a prefab without ItemGetAnimator.
        float endTime = Time.time + time;
        bool isFirstAdd = true;

        for (int loopCount = 0; loopCount < getItemNum; ++loopCount)
        {
            if (endTime - Time.time <= 0.0f)
            {
                break;
            }

            if (m_IsSkip == true)
            {
                break;
            }

            if (m_HeartGetFxPrefab == null)
            {
                break;
            }

            if (m_PlayerInfoUIAnimation == null)
            {
                break;
            }

            if (m_PlayerInfoUIAnimation.LifeGetTarget == null)
            {
                break;
            }

            GameObject tempObj = Instantiate(m_HeartGetFxPrefab) as GameObject;
            ItemGetAnimator itemGetAnimator = tempObj.GetComponent<ItemGetAnimator>();
            if (itemGetAnimator == null)
            {
                break;
            }

            tempObj.transform.SetParent(m_PlayerInfoUIAnimation.LifeGetTarget, false);
            itemGetAnimator.Init();

            // Only the first created effect gets the FirstEndHeartGetAnimation callback, so the
            // life display is switched once even with several effects.
            if (isFirstAdd == true)
            {
                isFirstAdd = false;
                //最初に終わるタイミングを登録
                itemGetAnimator.MoveByTime(moveStartPosition, FirstEndHeartGetAnimation);
            }
            else
            {
                itemGetAnimator.MoveByTime(moveStartPosition, null);
            }

            m_ItemGetFxPrefab.Add(tempObj);

            // Leaves after one effect, so at most one heart effect is created whatever getItemNum
            // is.
            break; // 演出サンプル用に１つで抜ける.
        }

        // Reached on every exit from the loop, so the creation flag always ends true; the
        // coroutine ends without waiting a frame.
        m_IsEndHeartAnimeCreate = true;
        yield break;
    }

    /// <summary>
    /// ペコスを獲得する演出生成メソッド
    /// </summary>
    /// <param name="time">.</param>
    /// <param name="moveStartPosition">.</param>
    /// <param name="getItemNum">.</param>
    private IEnumerator CreatePecosGetAnimator(float time, Vector3 moveStartPosition, int getItemNum)
    {
        // Same flow as the heart version, with the coin prefab, CoinGetTarget and
        // FirstEndPecosGetAnimation.
        float endTime = Time.time + time;
        bool isFirstAdd = true;

        for (int loopCount = 0; loopCount < getItemNum; ++loopCount)
        {
            if (endTime - Time.time <= 0.0f)
            {
                break;
            }

            if (m_IsSkip == true)
            {
                break;
            }

            if (m_PecosGetFxPrefab == null)
            {
                break;
            }

            if (m_PlayerInfoUIAnimation == null)
            {
                break;
            }

            if (m_PlayerInfoUIAnimation.CoinGetTarget == null)
            {
                break;
            }

            GameObject tempObj = Instantiate(m_PecosGetFxPrefab) as GameObject;
            ItemGetAnimator itemGetAnimator = tempObj.GetComponent<ItemGetAnimator>();

            if (itemGetAnimator == null)
            {
                break;
            }

            tempObj.transform.SetParent(m_PlayerInfoUIAnimation.CoinGetTarget, false);

            //最初に終わるタイミングの処理を登録
            itemGetAnimator.Init();
            if (isFirstAdd == true)
            {
                isFirstAdd = false;
                itemGetAnimator.MoveByTime(moveStartPosition, FirstEndPecosGetAnimation);
            }
            else
            {
                itemGetAnimator.MoveByTime(moveStartPosition, null);
            }

            m_ItemGetFxPrefab.Add(tempObj);

            break; // 演出サンプル用に１つで抜ける.
        }

        // Reached on every exit from the loop, so the coin creation flag always ends true.
        m_IsEndPecosAnimeCreate = true;
        yield break;
    }

    /// <summary>
    /// パズル完了時に表示されるチュートリアルメッセージのチェック
    /// </summary>
    protected void CheckTutorialMessage()
    {
        // The tutorial prefabs come from PuzzleManager; a null array means no tutorial windows are
        // queued.
        GameObject[] tutorialClearMessage = SingletonMonoBehaviour<PuzzleManager>.GetInstance().TutorialClearMessage;
        if (tutorialClearMessage == null)
        {
            return;
        }

        foreach (GameObject tutorialMessagePrefab in tutorialClearMessage)
        {
            if (tutorialMessagePrefab == null)
            {
                continue;
            }

            // Each non-null prefab is instantiated and handed to its own PuzzleTutorialWindow
            // entry as the data pack.
            GameObject tutorialMessageObj = Instantiate(tutorialMessagePrefab) as GameObject;
            if (tutorialMessageObj == null)
            {
                continue;
            }

            // ウィンドウのオープンコールバック関数.
            PopupWindowManager.TempInitParam.Clear();
            // TempInitParam is shared and cleared before each fill, so keys from an earlier window
            // do not leak into this one.
            PopupWindowManager.TempInitParam[PuzzleTutorialWindow.InitParameter.CbEnd] = new Action(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.CallBackOpenWindowWithoutClearLog);
            PopupWindowManager.TempInitParam[PuzzleTutorialWindow.InitParameter.DataPack] = tutorialMessageObj;
            // 別版のキー LockTimer(false) は PuzzleTutorialWindow に無い。閉じ方は既定 (SelfDestroy なし) のまま.

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.PushInfo(PopupWindowManager.PopupKind.PuzzleTutorialWindow, PopupWindowManager.TempInitParam);
        }
    }

    #endregion

    #endregion

    #region Mission

    /// <summary>
    /// Marks the mission step, resets skip and hides the skip button, then goes straight on to
    /// EndPlayMissionEffect; no mission popup is pushed here.
    /// </summary>
    protected void StartPlayMissionEffect()
    {
        this.m_WindowStatus = ClearWindowStatus.MissionStartEffect;
        this.m_IsSkip = false;


        if (m_SkipButton != null)
        {
            m_SkipButton.Hide();
        }

        EndPlayMissionEffect();
    }

    /// <summary>
    /// Groups the rewards by mission category in AppDefine.MissionKind order and pushes one
    /// MissionClear popup per category that has entries. Example: rewards in two categories give
    /// two popups, and empty categories are skipped.
    /// </summary>
    protected void SetMissionClearWindowInfo(List<MissionReward> infoList)
    {
        foreach (int missionKind in Enum.GetValues(typeof(AppDefine.MissionKind)))
        {
            List<MissionReward> kindRewardList = infoList.Where(r => r.mission.category == missionKind).ToList();
            if (kindRewardList.Count <= 0)
            {
                continue;
            }

            Dictionary<int, object> tempParam = new Dictionary<int, object>();
            // MissionClearListWindow はクリア通知の形 (MissionNoticeClear) で受け取る。カテゴリは一覧側で分けたので渡さない.
            tempParam.Add(MissionClearListWindow.InitParameter.ListInfo, kindRewardList.Select(r => new MissionNoticeClear
            {
                id = r.mission.id, game_id = r.mission.game_id, category = r.mission.category, text = r.mission.text,
                control_id = r.mission.control_id, check_1 = r.mission.check_1, check_2 = r.mission.check_2, check_3 = r.mission.check_3,
                check_4 = r.mission.check_4, target_id = r.mission.target_id, from_date = r.mission.from_date, to_date = r.mission.to_date,
                obj_kind = r.mission.obj_kind, obj_id = r.mission.obj_id, obj_value = r.mission.obj_value, clear_id = r.mission.clear_id,
            }).ToList());
            tempParam.Add(MissionClearListWindow.InitParameter.Cb, new Action(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.CallBackOpenWindowWithoutClearLog));
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.PushInfo(PopupWindowManager.PopupKind.MissionClear, tempParam);
        }
    }

    protected void EndPlayMissionEffect()
    {
        // Event stages show the skip button again and play the star board; all other stages go
        // straight to the final step.
        if (IsPlayEventStartEffect())
        {
            this.m_IsSkip = false;

            if (m_SkipButton != null)
            {
                m_SkipButton.Show();
            }

            //星取得演出開始
            this.m_WindowStatus = ClearWindowStatus.EventStarEffect;

            StartPlayEventStartEffect();
        }
        else
        {
            EndPlayQuestCompleteEffect();
        }
    }

    /// <summary>
    /// Virtual so subclasses can decide which stages play the event star board.
    /// </summary>
    protected virtual bool IsPlayEventStartEffect()
    {
        return SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage;
    }

    #endregion

    #region UI

    /// <summary>
    /// Resets the step so the board is loaded and played; a later ReStartPlayEventStartEffect keeps
    /// the step and skips that part.
    /// </summary>
    protected void StartPlayEventStartEffect()
    {
        m_EventGetStarEffectStep = 0;
        ReStartPlayEventStartEffect();
    }

    protected virtual void ReStartPlayEventStartEffect()
    {

        // Stored in m_ClearEffectEnumerator, so CancelClearEffect can stop it.
        m_ClearEffectEnumerator = OnPlayEventStarEffect();
        StartCoroutine(m_ClearEffectEnumerator);
    }

    protected IEnumerator OnPlayEventStarEffect()
    {
        WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();

        List<EventRewardInfo> ipEventRewardInfo = null;

        if (m_EventGetStarEffectStep == 0)
        {
            m_EventGetStarEffectStep = 1;

            bool isBoardLoading = true;
            // The board loads asynchronously; the callback stores it and clears isBoardLoading,
            // which the loop below polls once per frame.
            IPResourceLoadUtils.LoadCompBoard(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId, null, (IPCompBoard compBoard) =>
            {
                m_CompBoard = compBoard;
                isBoardLoading = false;
                return;
            });

            while (isBoardLoading)
            {
                yield return waitEndOfFrame;
            }

            // Without a board, the star animations and the mission star rewards are skipped, but
            // the completion rewards below are still handled.
            if (m_CompBoard != null)
            {
                CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SystemWindow, m_CompBoard.gameObject.transform);

                //イベント報酬情報取得
                ipEventRewardInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventRewardList( AppDefine.EventType.IP, 0 );

                //// 獲得星もここに統合する
                List<MissionReward> missionRewards = SingletonBase<PuzzlePlayLogInfo>.GetInstance().MissionRewardList;
                List<EventRewardInfo> getMissionRewardsList = new List<EventRewardInfo>();
                if (missionRewards != null)
                {
                    int currentEventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;

                    int count = missionRewards.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // ミッション設定によるスペシャル報酬
                        if (missionRewards[i].mission.game_id != currentEventId)
                        {
                            continue;
                        }

                        // トータルは除外
                        if (missionRewards[i].mission.check_1 != (int)MissionMasterData.Check1.TOTAL_IP_STAR)
                        {
                            continue;
                        }

                        getMissionRewardsList.Add( new EventRewardInfo(
                            0,
                            EventRewardInfo.CompKind.Star,
                            missionRewards[i].mission.check_3,
                            new ObjectSet(missionRewards[i].present.obj),
                            missionRewards[i].present.comment,
                            true,
                            string.Empty,
                            true
                            ) );
                    }
                }

                int newTotalNum = StageList.GetInstance().GetTotalStarNum(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
                // The board starts from the total before this play: a new total of 25 with 2
                // gained stars starts it at 23.
                int oldTotalNum = newTotalNum - m_GetStarNum;

                Log.i(" @@@ " + newTotalNum + "/" + oldTotalNum, "green");
                m_CompBoard.InitView(ipEventRewardInfo, oldTotalNum, false);
                m_CompBoard.SlideIn();

                while (m_CompBoard.IsSlideInPlaying)
                {
                    yield return waitEndOfFrame;
                }

                if (m_GetStarNum > 0)
                {
                    m_CompBoard.ShowBackground();

                    // Each gained star animates in turn, indexed from m_OldStarNum: old 1 and 2
                    // gained play indexes 1 and 2, each waiting for the previous one to finish.
                    for( int i = 0; i < m_GetStarNum; ++i )
                    {
                        m_CompBoard.PlayStarAnimation(m_OldStarNum + i);
                        while (m_CompBoard.IsGetStarPlaying)
                        {
                            yield return waitEndOfFrame;
                        }
                    }

                    m_CompBoard.HideBackground();
                }

                // Mission star rewards are queued only after the star animations finish, so they
                // open with the other queued popups.
                if( getMissionRewardsList.Count > 0 )
                {
                    PushPopupWindow(DropTotalRewardWindow.RewardType.IpStar, getMissionRewardsList);
                }
            }
        }

        // イベントはコンプ
        if (m_WindowType == ClearWindowType.EventFirstClear )
        {
            List<EventRewardInfo> rewardInfo = null;
            if( m_IpEventStageRewards != null )
            {
                rewardInfo = m_IpEventStageRewards[1];
            }

            if (rewardInfo != null && rewardInfo.Count > 0)
            {
                m_WindowStatus = ClearWindowStatus.Idle;

                PushPopupWindow(DropTotalRewardWindow.RewardType.IpPuzzle, rewardInfo);
            }
            else
            {
                m_WindowStatus = ClearWindowStatus.Idle;
            }

        }

        // Clears the stored coroutine references, stopping any that still run, before the final
        // step.
        CancelClearEffect();

        EndPlayQuestCompleteEffect();

        yield break;
    }

    protected void EndPlayQuestCompleteEffect()
    {
        //エリス報酬などの表示を待つ
        if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.m_WindowInfoList.Count > 0)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.SetEndCallback(() =>
            {
                if (m_SkipButton != null)
                {
                    m_SkipButton.Hide();
                }
                m_WindowStatus = ClearWindowStatus.Idle;

                ShowPopupButton(true);
            });
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.OpenWithNewLayer();
        }
        else
        {
            if (m_SkipButton != null)
            {
                m_SkipButton.Hide();
            }

            m_WindowStatus = ClearWindowStatus.Idle;

            // 幹部
            if (m_WindowType == ClearWindowType.Clear && VillainsEncounter.CheckVillainsEncountPopup())
            {
                return;
            }

            ShowPopupButton(true);
        }
    }
    
    /// <summary>
    /// Stops and clears the clear-effect, life and coin coroutines; null references are skipped, so
    /// it can be called more than once.
    /// </summary>
    protected void CancelClearEffect()
    {
        if (m_ClearEffectEnumerator != null)
        {
            StopCoroutine(m_ClearEffectEnumerator);
        }
        m_ClearEffectEnumerator = null;
        if (m_LifeGetEnumerator != null)
        {
            StopCoroutine(m_LifeGetEnumerator);
        }
        m_LifeGetEnumerator = null;
        if (m_CoinGetEnumerator != null)
        {
            StopCoroutine(m_CoinGetEnumerator);
        }
        m_CoinGetEnumerator = null;
    }

    /// <summary>
    /// 妖精ポップアップ表示
    /// </summary>
    /// <param name="flag">かどうか.</param>
    private void ShowPopupButton(bool flag)
    {
        if (m_ButtonViewChecker != null)
        {
            // The checker object is activated whatever flag is, so Hide below acts on an active
            // object.
            m_ButtonViewChecker.gameObject.SetActive(true);
        }

        if (flag == true)
        {
            // 次のステージを決定しておく
            int eventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
            int stageId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;
            // nextId is only written to the log here; the next stage itself is chosen by
            // PrepareNextStage in OnNextStage.
            int nextId = StageMasterData.GetLastEnablePlayStageId(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);

            Log.i(" ClearWindow ShowPopWindow(" + SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId + "/" + nextId +")");

            //リトライロック
            StageMasterData stageData = StageMasterData.GetData(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType, eventId, stageId);

            bool isNormalFirstClear = m_WindowType == ClearWindowType.NormalFirstClear;

            // Retry is offered only on a normal first clear whose stage data has
            // is_first_clear_return set.
            bool retryFlag = isNormalFirstClear && stageData.is_first_clear_return;

            if( m_ButtonViewChecker != null )
            {
                m_ButtonViewChecker.Show();
                // 「次へ」「修正」「リトライ」「おやすみ機能」
                m_ButtonViewChecker.CheckActiveButton(true, retryFlag, m_IsFirstComplete);

                if( m_ButtonAreaAnim != null )
                {
                    m_ButtonAreaAnim.Play(0, -1, 1, 0, 0);
                }
            }
        }
        else
        {
            if (m_ButtonViewChecker != null)
            {
                m_ButtonViewChecker.Hide();
            }
        }
    }

    public void OnSkip() {
        // Only raises the flag; the running coroutines read it on their next frame and finish at
        // once.
        m_IsSkip = true;

        if (m_SkipButton != null)
        {
            m_SkipButton.Hide();
        }
    }

    public void OnNextStage()
    {
        // Prepares the next stage in the selection singleton before PuzzleManager restarts with
        // it.
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().PrepareNextStage();

        SingletonMonoBehaviour<PuzzleManager>.GetInstance().RetryStage(this, false); // 次のステージ関係の初期化阻止にfalse.        
    }

    public void OnRetryStage()
    {
        //選択中のステージに挑戦し直す
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().CancelNextStage();

        SingletonMonoBehaviour<PuzzleManager>.GetInstance().RetryStage(this, false); // 次のステージ関係の初期化阻止にfalse.        
    }

    public void OnReturnStage()
    {
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().ReturnStage();
    }

    /// <summary>
    /// 勝利リザルトが閉じる時の処理
    /// </summary>
    /// <param name="isFast">.</param>
    public override void Close(bool isFast = false)
    {
        base.Close(isFast);

        // A normal close plays the player info copy's closing animation and destroys it, and the
        // reference is cleared so it is not used again; a fast close leaves it alone.
        if (!isFast)
        {
            if (this.m_PlayerInfoUIAnimation != null)
            {
                this.m_PlayerInfoUIAnimation.PlayAndDestroy(1, 1);
                this.m_PlayerInfoUIAnimation = null;
            }
        }
    }
    #endregion

    #region IpStarSpecialReward

    public void PushPopupWindow(DropTotalRewardWindow.RewardType type, List<EventRewardInfo> list)
    {
        // Null or empty lists push nothing.
        if (list == null || list.Count <= 0)
        {
            return;
        }

        // 種類で分別
        List<EventRewardInfo> normalRewardList = new List<EventRewardInfo>();
        List<EventRewardInfo> npcRewardList = new List<EventRewardInfo>();
        List<EventRewardInfo> rouletteRewardList = new List<EventRewardInfo>();
        List<EventRewardInfo> clearBonusRewardList = new List<EventRewardInfo>();

        // Entries are sorted by obj_kind; kinds not listed in the switch are dropped and never
        // shown.
        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i].PresentObject.obj_kind)
            {
                // くじけらる演出用の報酬
                case 200: 
                    npcRewardList.Add(list[i]);
                    break;

                case 240: // ガチャコインダミー報酬.
                    rouletteRewardList.Add(list[i]);
                    break;

                case 260: // クリアボーナスダミー報酬.
                    clearBonusRewardList.Add(list[i]);
                    break;

                case 100:
                case 110:
                case 120:
                case 210:
                    normalRewardList.Add(list[i]);
                    break;

                default:
                    break;
            }
        }

        // ジークフリード演出用 - NPCくじけらる.
        if (npcRewardList.Count > 0)
        {
            // ↓コピペによりUGUでなくても動くソース。
            Dictionary<int, object> windowParam = new Dictionary<int, object>();
            windowParam[DropTotalRewardWindow.InitParameter.RewardType] = type;
            windowParam[DropTotalRewardWindow.InitParameter.SelfList] = npcRewardList; // 全部渡そうかと思ったが、ドロップ演出側で重複チェックするので、ここで切り分ける.
            windowParam[DropTotalRewardWindow.InitParameter.CompList] = npcRewardList;
            windowParam[DropTotalRewardWindow.InitParameter.CallBack] = new Action(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.CallBackOpenWindowWithoutClearLog);
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.PushInfo(PopupWindowManager.PopupKind.DropTotalReward, windowParam);
        }

        // ガチャ自動ポイント報酬グラの表示.
        if (rouletteRewardList.Count > 0)
        {
            // ↓コピペによりUGUでなくても動くソース。
            Dictionary<int, object> tempParam = new Dictionary<int, object>();
            tempParam[DropTotalRewardWindow.InitParameter.RewardType] = type;
            tempParam[DropTotalRewardWindow.InitParameter.SelfList] = rouletteRewardList; // 全部渡そうかと思ったが、ドロップ演出側で重複チェックするので、ここで切り分ける.
            tempParam[DropTotalRewardWindow.InitParameter.CompList] = rouletteRewardList;
            tempParam[DropTotalRewardWindow.InitParameter.CallBack] = new Action(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.CallBackOpenWindowWithoutClearLog);
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.PushInfo(PopupWindowManager.PopupKind.DropTotalReward, tempParam);
        }

        if (normalRewardList.Count > 0)
        {
            // ↓コピペによりUGUでなくても動くソース。
            Dictionary<int, object> tempParam = new Dictionary<int, object>();
            tempParam[DropTotalRewardWindow.InitParameter.RewardType] = type;
            tempParam[DropTotalRewardWindow.InitParameter.SelfList] = normalRewardList;
            tempParam[DropTotalRewardWindow.InitParameter.CompList] = normalRewardList;
            tempParam[DropTotalRewardWindow.InitParameter.CallBack] = new Action(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.CallBackOpenWindowWithoutClearLog);
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.PushInfo(PopupWindowManager.PopupKind.DropTotalReward, tempParam);
        }

        // BINGO報酬グラの表示.
        if (clearBonusRewardList.Count > 0)
        {
            // ↓コピペによりUGUでなくても動くソース。
            Dictionary<int, object> tempParam = new Dictionary<int, object>();
            tempParam[DropTotalRewardWindow.InitParameter.RewardType] = type;
            tempParam[DropTotalRewardWindow.InitParameter.SelfList] = clearBonusRewardList; // 全部渡そうかと思ったが、ドロップ演出側で重複チェックするので、ここで切り分ける.
            tempParam[DropTotalRewardWindow.InitParameter.CompList] = clearBonusRewardList;
            tempParam[DropTotalRewardWindow.InitParameter.CallBack] = new Action(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.CallBackOpenWindowWithoutClearLog);
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().StackWindowInfo.PushInfo(PopupWindowManager.PopupKind.DropTotalReward, tempParam);
        }
    }

    #endregion

    /// <summary>
    /// Progress of the result sequence: None until the open animation ends, then the star count-up,
    /// the mission step, the optional event star board, and Idle once buttons may be shown.
    /// </summary>
    protected enum ClearWindowStatus : byte
    {
        None = 0,
        GetStarEffect = 1,
        QuestEffect = 2,
        EventStarEffect = 3,
        MissionStartEffect = 4,
        Idle = 5,
    }

    /// <summary>
    /// NormalFirstClear and EventFirstClear mark the first clear of a stage; Clear covers replays
    /// and every villains stage.
    /// </summary>
    protected enum ClearWindowType : byte
    {
        None = 0,
        NormalFirstClear = 1,
        EventFirstClear = 2,
        Clear = 3,
    }
}
