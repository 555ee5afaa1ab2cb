/*
 * Runs the result popup after an infinity puzzle play. Init hides the panels and starts OpSetup,
 * which loads the next-reward score, the score reward list and the event score in turn, then the
 * event reward when an infinity event is active or the weekly reward otherwise. It then fills the
 * detail panel and plays a high score effect and a rank-up effect, each closed by a tap, followed
 * by a count-up of the total score that stops at each reward threshold for a reward popup. Each
 * Request method starts a coroutine that calls one API and waits until its callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppDefine;

public class InfinityPuzzleResult : PopupWindowBase
{
    [SerializeField]
    private InfinityPuzzleEffectRankup _effectRankupPrefab = null;

    [SerializeField]
    private InfinityPuzzleEffectHighscore _effectHighscorePrefab = null;

    [SerializeField]
    private PointerEventBridge _pointerEventBridge = null;    

    [SerializeField]
    private DataInheritButton _buttonNext = null;    

    [Header("詳細")]
    [SerializeField]
    private RectTransform _transPanelDetail = null;    

    [SerializeField]
    private RectTransform _transEventPeriod = null;    

    [SerializeField]
    private Text _textEventPeriod = null;    

    [SerializeField]
    private Image _imageRank = null;

    [SerializeField]
    private NumberViewer _numRank = null;    

    [SerializeField]
    private Image _imageCard = null;    

    [SerializeField]
    private NumberViewer _numHighScore = null;    

    [SerializeField]
    private NumberViewer _numTotalScore = null;    

    [SerializeField]
    private NumberViewer _numNextScore = null;    

    [SerializeField]
    private InfinityPuzzleInsentiveIcon _insentiveIcon = null;    

    [SerializeField]
    private RectTransform _transNext = null;    

    [SerializeField]
    private RectTransform _transComplete = null;

    [SerializeField]
    private Sprite[] _rankSprites = null; 

    [Header("スコア")]
    [SerializeField]
    private RectTransform _transPanel = null;

    [SerializeField]
    private TextNumberViewer _textNumScore = null;

    /// <summary>
    /// Set only by a successful reward list request. The count-up in OpSetup reads it and treats
    /// null as no rewards.
    /// </summary>
    private EventScoreRewardInfoList _eventScoreRewardInfoList = null;

    /// <summary>
    /// Trigger id shared by the fade-out of both effects.
    /// </summary>
    private static readonly int AnimParamFadeout = Animator.StringToHash("ToFadeout");

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // Reset runs before OpSetup so nothing half-filled is visible while the requests are
        // pending.
        Reset();
        StartCoroutine(OpSetup());        
    }

    /// <summary>
    /// Initial state: the detail and score panels are hidden, the next-reward part is shown and the
    /// complete mark is hidden.
    /// </summary>
    private void Reset()
    {
        _transPanelDetail.gameObject.SetActive(false);
        _transPanel.gameObject.SetActive(false);
        _transNext.gameObject.SetActive(true);
        _transComplete.gameObject.SetActive(false);
    }

    private IEnumerator OpSetup()
    {
        // Without finish info the coroutine stops at once, so the panels stay hidden.
        PuzzleFinishInfo finishInfo = PuzzlePlayLogInfo.GetInstance().FinishInfo;

        if (finishInfo == null)
        {
            Debug.LogWarning("finishInfo is null");
            yield break;
        }

        EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(AppDefine.EventType.Infinity);

        // The Next button and the tap catcher stay off until the sequence needs them.
        _buttonNext.gameObject.SetActive(false);
        _pointerEventBridge.gameObject.SetActive(false);
        
        // Each yield waits for the started coroutine, so these requests run strictly one after
        // another.
        yield return RequestEventNextRewardScore();
        yield return RequestEventScoreRewardInfoList();

        bool isReward = false;
        Coroutine rewardRequest = null;
        // isReward is set once the score request and any reward request have finished, whether
        // they succeed or fail.
        yield return RequestEventScore((eventScore) =>
        {
            if (eventScore != null)
            {
                if (eventInfo != null)
                {
                    // Which reward request is sent depends on whether an infinity event is active.
                    // None is sent when the score request failed and passed null.
                    rewardRequest = RequestEventReward((eventReward) =>
                    {
                        isReward = true;
                    });
                }
                else
                {
                    rewardRequest = RequestPuzzleRewardWeekly((puzzleRewardWeekly) =>
                    {
                        isReward = true;
                    });
                }
            }
        });

        if (rewardRequest != null)
        {
            // Waits for the reward coroutine, which finishes once its API callback runs, whether
            // it succeeded or not.
            yield return rewardRequest;
        }
        isReward = true;

        while (!isReward)
        {
            yield return null;
        }

        const int eventScheduleId = 1; // スケジュールは常に side:B

        EventNextRewardScore eventNextRewardScore = InfinityPuzzleTopBase.eventNextRewardScore;

        // 期間

        if (eventInfo != null)
        {
            _transEventPeriod.gameObject.SetActive(true);                
            _textEventPeriod.text = eventInfo.GetEndDate("yyyy/MM/dd HH:mm"); 
        }
        else
        {
            _transEventPeriod.gameObject.SetActive(false);                
        }

        // ランク

        if (eventInfo != null)
        {
            // before_rank, after_rank, is_rank_up and ranking_info are all indexed by
            // eventScheduleId.
            int rank = finishInfo.before_rank[eventScheduleId];
            
            // Uses the same mapping as the rank-up effect: ranks 1 to 3 use sprites 0 to 2, and
            // higher ranks use sprite 3 plus the number.
            _imageRank.sprite = _rankSprites[Mathf.Min(rank - 1, 3)];

            if (rank > 3)
            {
                _numRank.gameObject.SetActive(true);
                _numRank.SetValue(rank, false, false);
            }
            else
            {
                _numRank.gameObject.SetActive(false);
            }
        }
        else
        {
            // Without an active event, no rank is shown at all.
            _imageRank.gameObject.SetActive(false);
        }

        // カード

        ThumbnailLoader loader = new ThumbnailLoader();

        loader.SetTarget(_imageCard);
        // Shows the player's main card whether or not an event is active.
        loader.LoadThumbnail(ObjKind.Card, SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId());

        // ハイスコア

        _numHighScore.SetValue(finishInfo.event_before_high_score, false, true);
      
        // 合計スコア/次の報酬

        if (eventNextRewardScore != null)
        {
            // Reads the static InfinityPuzzleTopBase.eventNextRewardScore, not the response of the
            // request made above. When that static is null, this block is skipped and the total
            // and next fields are not set here.
            _numTotalScore.SetValue(eventNextRewardScore.total_score_single.score, false, true);
            _numNextScore.SetValue(eventNextRewardScore.total_score_single.rest_score, false, true);

            if (eventNextRewardScore.total_score_single.reward != null)
            {
                // Only the first reward of the next tier is shown. A null reward list means every
                // tier is reached, so the complete mark replaces the next part.
                _insentiveIcon.Setup(eventNextRewardScore.total_score_single.reward[0]);
            }
            else
            {
                _transNext.gameObject.SetActive(false);
                _transComplete.gameObject.SetActive(true);
            }
        }
                
        // スコア
        
        _textNumScore.SetValue(finishInfo.score, false, true);

        // パネル開く

        _transPanelDetail.gameObject.SetActive(true);        
        // Both panels appear together once every field is filled.
        _transPanel.gameObject.SetActive(true);        

        // ~~~~ ここから演出

        WaitForSeconds waitSeconds3 = new WaitForSeconds(3f);  
        
        // Pauses one second before the effects. waitSeconds3 is reused for both fade-outs.
        yield return new WaitForSeconds(1f);

        // The high score effect plays only when this play renewed the event high score.
        if (finishInfo.event_high_score_renew)
        {
            _pointerEventBridge.gameObject.SetActive(true);        

            // ハイスコア更新

            var effectHighscore = Instantiate(_effectHighscorePrefab) as InfinityPuzzleEffectHighscore;
            effectHighscore.Setup(finishInfo.event_before_high_score, finishInfo.event_after_high_score);

            Animator[] animEffects = effectHighscore.GetComponentsInChildren<Animator>();

            var isTouch = false;

            // The handler clears itself first so only the first tap counts. It then fires the
            // fade-out trigger on every animator of the effect and releases the wait below.
            _pointerEventBridge.onPointerClick = (eventData) =>
            {
                _pointerEventBridge.onPointerClick = null;

                isTouch = true;

                // 消して次に

                for (int i = 0; i < animEffects.Length; ++i)
                {
                    animEffects[i].SetTrigger(AnimParamFadeout); 
                }
            };

            while (!isTouch)
            {
                yield return null;
            }
	   
            // 最終的な値へ

            _numHighScore.SetValue(finishInfo.event_after_high_score, false, false);
                    
            // Gives the fade-out three seconds to play before the effect object is destroyed and
            // the tap catcher is turned off.
            yield return waitSeconds3;

            GameObject.Destroy(effectHighscore.gameObject);

            _pointerEventBridge.gameObject.SetActive(false);        
        }
        else
        {
            // With no renewal, the high score moves straight to the after value without an effect.
            _numHighScore.SetValue(finishInfo.event_after_high_score, false, false);
        }

        // ランクイン/アップ

        if (eventInfo != null && finishInfo.is_rank_up[eventScheduleId])
        {
            // Plays only for an active event whose rank rose, and the effect needs at least two
            // ranking entries.
            List<PuzzleFinishInfo.RankingInfo> rankings = finishInfo.ranking_info[eventScheduleId];

            _pointerEventBridge.gameObject.SetActive(true);        

            var effectRankup = Instantiate(_effectRankupPrefab) as InfinityPuzzleEffectRankup;
            effectRankup.Setup(rankings);

            Animator animEffect = effectRankup.GetComponentInChildren<Animator>();               

            var isTouch = false;

            // Same single-tap pattern as above, but with one animator.
            _pointerEventBridge.onPointerClick = (eventData) =>
            {
                _pointerEventBridge.onPointerClick = null;

                isTouch = true;

                // 消して次に

                animEffect.SetTrigger(AnimParamFadeout); 
            };

            while (!isTouch)
            {
                yield return null;
            }
	   
            if (eventInfo != null)
            {
                // After the tap, the rank display switches from before_rank to after_rank.
                int rank = finishInfo.after_rank[eventScheduleId];
                
                _imageRank.sprite = _rankSprites[Mathf.Min(rank - 1, 3)];

                if (rank > 3)
                {
                    _numRank.gameObject.SetActive(true);
                    _numRank.SetValue(rank, false, false);
                }
                else
                {
                    _numRank.gameObject.SetActive(false);
                }
            }
            else
            {
                _imageRank.gameObject.SetActive(false);
            }

            yield return waitSeconds3;

            GameObject.Destroy(effectRankup.gameObject);

            _pointerEventBridge.gameObject.SetActive(false);        
        }

        // The count-up lasts animTimeMax seconds of frame time, not counting time spent in reward
        // popups.
        float animTimeMax = 2f;
        float animTime    = 0f;

        // A failed reward list request leaves an empty list, so the count-up runs without rewards.
        List<EventScoreRewardInfoList.RewardInfo> totalRewards = _eventScoreRewardInfoList != null ? _eventScoreRewardInfoList.total_score_single : new List<EventScoreRewardInfoList.RewardInfo>();
        int srcScore = InfinityPuzzleTopBase.eventScore.total_score;
        // Counts from the stored event total to that total plus this play's score. For example,
        // 12000 and a play of 3000 runs from 12000 to 15000, reaching 13500 after one second.
        int dstScore = srcScore + finishInfo.score;
        int totalScore = srcScore;
 
        Debug.Log(string.Format("srcScore:{0}dstScore{1}totalScore{2}", srcScore, dstScore, totalScore));

        // FirstOrDefault takes the first entry in list order whose score is above the current
        // total. It is the nearest threshold only when the list is sorted by score ascending.
        EventScoreRewardInfoList.RewardInfo nextReward = totalRewards.FirstOrDefault(x => x.score > totalScore);

        while (animTime < animTimeMax)
        {
            animTime += Time.deltaTime;

            // Mathf.Lerp clamps its factor to 1, so the last pass lands exactly on dstScore. The
            // int cast drops fractions.
            totalScore = (int)Mathf.Lerp(srcScore, dstScore, animTime / animTimeMax);

            // Crossing a threshold pins the total to the threshold score with 0 remaining and
            // opens the reward popup. After the popup closes, the search for the next threshold
            // starts from the current total.
            if (nextReward != null && totalScore >= nextReward.score)
            {
                _numTotalScore.SetValue(nextReward.score, false, true);
                _numNextScore.SetValue(0, false, true);

                yield return null;
                
                bool isResult = false;

                // ドロップトータル報酬
                List<EventRewardInfo> compList = EventRewardInfo.Converts(nextReward);
                
                Dictionary<int, object> tempInitParam = new Dictionary<int, object>();
                tempInitParam.Add(6, DropTotalRewardWindow.RewardType.Infinity);
                tempInitParam.Add(5, compList);
                // The action passed in the popup parameters sets isResult, and the loop below
                // waits for it before the popup is closed.
                tempInitParam.Add(4, new Action(()=>{
                    isResult = true;
                }));
                
                PopupWindowBase popup = PopupWindowManager.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.DropTotalReward, tempInitParam, PopupWindowManager.WindowBackType.Default);
        
                while (!isResult)
                {
                    yield return null;
                }

                yield return null;

                popup.CloseAndDestroy();

                yield return null;

                nextReward = totalRewards.FirstOrDefault(x => x.score > totalScore);
            }
            
            _numTotalScore.SetValue(totalScore, false, true);

            // When no threshold is left above the total, the complete mark replaces the next part.
            if (nextReward != null)
            {
                _numNextScore.SetValue(nextReward.score - totalScore, false, true);

                EventScoreRewardObjectMasterData objMaster = EventScoreRewardObjectMasterData.GetData(nextReward.event_id, nextReward.reward_id)[0];
                _insentiveIcon.Setup(nextReward);
            }
            else
            {
                _transNext.gameObject.SetActive(false);
                _transComplete.gameObject.SetActive(true);
            }

            yield return null;                
        }

        // The Next button is enabled only after the whole sequence, so the player cannot leave
        // mid-animation.
        _buttonNext.gameObject.SetActive(true);         

        yield break;
    }

    /// <summary>
    /// Returns the started Coroutine so callers can yield on it.
    /// </summary>
    protected Coroutine RequestEventScore(UnityAction<EventScore> onRespose)
    {
        return StartCoroutine(OpRequestEventScore(onRespose));
    }

    /// <summary>
    /// Always calls onRespose, passing null when the packet was canceled or the call failed.
    /// isResult is set first, so the wait loop ends in every case.
    /// </summary>
    protected IEnumerator OpRequestEventScore(UnityAction<EventScore> onRespose)
    {
        EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(AppDefine.EventType.Infinity);
        int packetNumber = 0;
        Connections script = new Connections();

        Dictionary<string, object> param = ApiDataManager.RequestParam();
        // Sends event 0 when no infinity event is active.
        param["event_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = 7;

        bool isResult = false;

        packetNumber = script.CallAPI<EventScore>(
            ApiDefine.event_score,
            delegate (EventScore data, bool isError) {

                isResult = true;

                if (HTTP.PacketCanceled(packetNumber)) {
                    data = null;
                }

                if (data == null || isError) {
                    Debug.LogError("通信失敗 ....");
                    data = null;
                }

                if (onRespose != null)
                {
                    onRespose.Invoke(data);
                }
            },
            param
        );

        while (!isResult)
        {
            yield return null;
        }
    }
    
    private Coroutine RequestEventReward(UnityAction<EventReward> onRespose)
    {
        return StartCoroutine(OpRequestEventReward(onRespose));
    }

    /// <summary>
    /// Unlike the score request, onRespose runs only on success; a cancel or failure just ends the
    /// coroutine.
    /// </summary>
    private IEnumerator OpRequestEventReward(UnityAction<EventReward> onRespose)
    {
        EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(AppDefine.EventType.Infinity);
        int packetNumber = 0;
        Connections script = new Connections();

        Dictionary<string, object> param = 
            ApiDataManager.RequestParam();

        param["game_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = 7;

        bool isResult = false;

        packetNumber = script.CallAPI<EventReward>(
            ApiDefine.event_reward,
            delegate (EventReward data, bool isError) {

                isResult = true;

                if (HTTP.PacketCanceled(packetNumber)) {
                    return;
                }

                if (data == null || isError) {
                    Debug.LogError("通信失敗 ....");
                    return;
                }

                if (onRespose != null)
                {
                    onRespose.Invoke(data);
                }

            },
            param
        );

        while (!isResult)
        {
            yield return null;
        }
    }
    
    private Coroutine RequestPuzzleRewardWeekly(UnityAction<PuzzleRewardWeekly> onRespose)
    {
        return StartCoroutine(OpRequestPuzzleRewardWeekly(onRespose));
    }

    /// <summary>
    /// Sends no parameters, and the callback runs only on success.
    /// </summary>
    private IEnumerator OpRequestPuzzleRewardWeekly(UnityAction<PuzzleRewardWeekly> onRespose)
    {
        int packetNumber = 0;
        Connections script = new Connections();

        bool isResult = false;

        packetNumber = script.CallAPI<PuzzleRewardWeekly>(
            ApiDefine.puzzle_reward_weekly,
            delegate (PuzzleRewardWeekly data, bool isError) {

                isResult = true;

                if (HTTP.PacketCanceled(packetNumber)) {
                    return;
                }

                if (data == null || isError) {
                    Debug.LogError("通信失敗 ....");
                    return;
                }

                if (onRespose != null)
                {
                    onRespose.Invoke(data);
                }

            },
            null
        );

        while (!isResult)
        {
            yield return null;
        }
    }
    
    private Coroutine RequestEventScoreRewardInfoList()
    {
        return StartCoroutine(OpRequestEventScoreRewardInfoList());
    }

    /// <summary>
    /// Stores the list into _eventScoreRewardInfoList on success. On a cancel or failure, the field
    /// keeps its earlier value.
    /// </summary>
    private IEnumerator OpRequestEventScoreRewardInfoList()
    {
        EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(AppDefine.EventType.Infinity);
        int packetNumber = 0;
        Connections script = new Connections();

        Dictionary<string, object> param = 
            ApiDataManager.RequestParam();

        param["game_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = 7;

        bool isResult = false;

        packetNumber = script.CallAPI<EventScoreRewardInfoList>(
            ApiDefine.event_score_reward_info_list,
            delegate (EventScoreRewardInfoList data, bool isError) {

                isResult = true;

                if (HTTP.PacketCanceled(packetNumber)) {
                    return;
                }

                if (data == null || isError) {
                    Debug.LogError("通信失敗 ....");
                } else {
                    _eventScoreRewardInfoList = data;
                }
            },
            param
        );

        while (!isResult)
        {
            yield return null;
        }
    }
    
    private Coroutine RequestEventNextRewardScore()
    {
        return StartCoroutine(OpRequestEventNextRewardScore());
    }

    /// <summary>
    /// Only logs failures. The response is not kept here, and OpSetup reads
    /// InfinityPuzzleTopBase.eventNextRewardScore instead.
    /// </summary>
    private IEnumerator OpRequestEventNextRewardScore()
    {
        EventInfo eventInfo = EventInfoManager.GetInstance().GetActiveEventInfo(AppDefine.EventType.Infinity);
        int packetNumber = 0;
        Connections script = new Connections();

        Dictionary<string, object> param = ApiDataManager.RequestParam();
        param["game_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = 7;

        bool isResult = false;

        packetNumber = script.CallAPI<EventNextRewardScore>(
            ApiDefine.event_next_reward_score,
			delegate (EventNextRewardScore data, bool isError) {

				 isResult = true;

				if (HTTP.PacketCanceled(packetNumber)) {
					return;
				}

				if (data == null || isError) {
					Debug.LogError("通信失敗 ....");
				}
            },
            param
        );

        while (!isResult)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Goes to the IP map when the selected event type is IP and to the normal map otherwise. Scene
    /// change parameter 0 asks the map to open the infinity puzzle top view.
    /// </summary>
    public void OnNext()
    {
		AppSystemManager.SceneId sceneId = AppSystemManager.SceneId.NormalMap;

		switch (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType)
		{
			case AppDefine.EventType.IP:
				sceneId = AppSystemManager.SceneId.IPMap;
                break;
		}

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(0, MapManager.ViewMode.InfinityPuzzleTop);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(sceneId);
    }

    public void OnInformation()
    {
        InfinityPuzzleUtility.OpenHelp();
    }
}
