/*
 * Builds the Infinity puzzle top popup: it loads the player's score and reward data, lists up to
 * CardMax of the player's cards in a chosen sort order, and handles the buttons for starting a
 * puzzle, help, sorting, incentives, the card scene and going back. Init reads a Param from the
 * init data, Reset blanks the view, and OpSetup then makes its requests in a fixed order: event
 * score, then event reward or weekly puzzle reward, then next reward score, then reward info list,
 * and last the card list. The static _eventScore and _eventNextRewardScore outlive a single popup
 * and are read through public getters. Once a puzzle start is accepted, bStartFlg blocks the other
 * buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ApiDefine = AppDefine.ApiDefine;

public class InfinityPuzzleTopBase : PopupWindowBase
{
    [Header("タイトル")]
    [SerializeField]
    protected RectTransform _transEvent;
    [SerializeField]
    protected Text _textEventPeriod;

    [Header("カード")]
    [SerializeField]
    protected Text _textCardSortName;
    [SerializeField]
    protected Text _textCardNum;
    [SerializeField]
    protected ScrollRect _scrollCard;
    [SerializeField]
    protected InfinityPuzzleTopCardItem _cardItemPrefab;
    [SerializeField]
    protected Image[] _imageCardScrollArrows;
    [SerializeField]
    protected RectTransform _transCard10OverItem;

    //-------------------------------------------
    [Header("その他")]
    [SerializeField]
    protected ExclusionButton _buttonStart;

    //-------------------------------------------
    protected const int CardMax = 10;
    /// <summary>
    /// With this many content children or fewer, both scroll arrows are hidden; the over marker
    /// counts as a child.
    /// </summary>
    protected const int CardNumWithArrow = 4;

    //-------------------------------------------
    protected InfinityPuzzleCardSorting.SortParam _cardSort;

    /// <summary>
    /// Static, so it is kept across popup instances; a failed or cancelled request leaves the
    /// previous value in place.
    /// </summary>
    protected static EventNextRewardScore _eventNextRewardScore = null;
    public static EventNextRewardScore eventNextRewardScore { get { return _eventNextRewardScore; } }

    /// <summary>
    /// Taken from the init data in Init; OnBack reads onBackClose from it.
    /// </summary>
    protected Param _param;
    public class Param
    {
        public bool isResult;
        public UnityEngine.Events.UnityAction onBackClose;
    }

    /// <summary>
    /// Filled from the reward info list response whenever that answer arrives; a failed request
    /// leaves it unchanged.
    /// </summary>
    protected EventScoreRewardInfoList _eventScoreRewordInfos;

    //-------------------------------------------
    protected static EventScore _eventScore;
    public static EventScore eventScore { get { return _eventScore; } }

    //-------------------------------------------
    public override void Init( Dictionary<int, object> initData )
    {
        base.Init(initData);
        // Without init data there is no Param to read, so the popup closes itself at once.
        if (initData == null)
        {
            CloseAndDestroy();
            return;
        }

        // The INIT_DATA entry must hold a Param, or this cast throws.
        _param = (Param)initData[(int)PopupWindowManager.InitParamKey.INIT_DATA];

        // Reset runs before the requests start so the view stays blank while they are pending.
        Reset();
        StartCoroutine( OpSetup() );
    }

    //-------------------------------------------
    protected virtual void Reset()
    {
        _textEventPeriod.text = string.Empty;
        
        // The marker is moved out of content before content's children are destroyed below, so it
        // survives the clear.
        _transCard10OverItem.SetParent(_scrollCard.transform as RectTransform, false);
        _transCard10OverItem.gameObject.SetActive(false);
        _textCardNum.gameObject.SetActive(false);

        InfinityPuzzleUtility.InitPrefabs(_cardItemPrefab, _scrollCard.transform as RectTransform);
        InfinityPuzzleUtility.DestroyChildren(_scrollCard.content);

        // Cleared so the buttons respond again after a reopen.
        bStartFlg = false;
    }

    protected virtual IEnumerator OpSetup()
    {
        bool isReward = false;
        // The reward request starts inside the score callback. isReward is set when the reward
        // request answers, success or not, or at once if the score fails.
        yield return RequestEventScore((eventScore) =>
        {
            if (eventScore != null)
            {
                _eventScore = eventScore;
                SingletonMonoBehaviour<GamePlayData>.GetInstance().HighScore = eventScore.high_score;

                var eventInfo = GetEventInfo();
                if (eventInfo != null)
                {
                    RequestEventReward((eventReward) =>
                    {
                        isReward = true;
                    });
                }
                else
                {
                    RequestPuzzleRewardWeekly((puzzleRewardWeekly) =>
                    {
                        isReward = true;
                    });
                }
            }
            else
            {
                isReward = true;
            }
        });

        // The reward request runs in its own coroutine, which the score callback does not wait on,
        // so this loop holds setup until isReward is set.
        while (!isReward)
        {
            yield return null;
        }

        // These start only after the reward step. The base reward info list request returns
        // without waiting for its answer, so the card list may be requested before that answer
        // arrives.
        yield return RequestEventNextRewardScore();
        yield return RequestEventScoreRewardInfoList();

        // Old listeners are removed first so that running setup again does not register
        // OnValueChangedCard twice.
        _scrollCard.onValueChanged.RemoveAllListeners();
        _scrollCard.onValueChanged.AddListener(OnValueChangedCard);

        // The saved sort type restores the player's last choice. RequestCardList is not waited on,
        // so OpSetup ends before the cards arrive.
        var sortType = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetInfinityCardSortType();
        RequestCardList(InfinityPuzzleCardSorting.GetSortParam(sortType));
    }

    protected Coroutine RequestEventNextRewardScore()
    {
        return StartCoroutine(OpRequestEventNextRewardScore());
    }
    /// <summary>
    /// Returns the Infinity event only while it is active or in its result period, and null
    /// otherwise; callers then send id 0, and OpSetup takes the weekly reward path.
    /// </summary>
    private EventInfo GetEventInfo()
    {
        var eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
        if (eventInfo == null)
        {
            return null;
        }

        return eventInfo.IsActive || eventInfo.IsResult ? eventInfo : null;
    }
    /// <summary>
    /// Waits for the answer. isResult is set before the cancel and error checks, so a cancelled or
    /// failed call still ends the wait.
    /// </summary>
    protected IEnumerator OpRequestEventNextRewardScore()
    {
        var eventInfo = GetEventInfo();

        int packetNumber = 0;
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        param["game_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = (int)AppDefine.EventType.Infinity;

        var isResult = false;
        packetNumber = connection.CallAPI<EventNextRewardScore>(ApiDefine.event_next_reward_score, (data, isError) =>
        {
            isResult = true;

            if (HTTP.PacketCanceled(packetNumber))
            {
                return;
            }

            if (data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }

            // Only a successful answer replaces the static value.
            _eventNextRewardScore = data;
        },
        param);
        while (!isResult)
        {
            yield return null;
        }
    }

    protected Coroutine RequestEventScore(UnityEngine.Events.UnityAction<EventScore> onRespose)
    {
        return StartCoroutine(OpRequestEventScore(onRespose));
    }
    /// <summary>
    /// Unlike the next-reward request, a cancelled or failed call still reaches onRespose, passing
    /// null, so OpSetup's wait on isReward can finish.
    /// </summary>
    protected IEnumerator OpRequestEventScore(UnityEngine.Events.UnityAction<EventScore> onRespose)
    {
        var eventInfo = GetEventInfo();

        int packetNumber = 0;
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        param["event_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = (int)AppDefine.EventType.Infinity;

        var isResult = false;
        packetNumber = connection.CallAPI<EventScore>(ApiDefine.event_score, (data, isError) =>
        {
            isResult = true;

            if (HTTP.PacketCanceled(packetNumber))
            {
                data = null;
            }

            if (data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                data = null;
            }

            if (onRespose != null)
            {
                onRespose(data);
            }
        },
        param);

        while (!isResult)
        {
            yield return null;
        }
    }

    private Coroutine RequestEventReward(UnityEngine.Events.UnityAction<EventReward> onRespose)
    {
        return StartCoroutine(OpRequestEventReward(onRespose));
    }

    /// <summary>
    /// Follows the same pattern as OpRequestEventScore. OpSetup only uses the fact that an answer
    /// arrived and does not store the reward data.
    /// </summary>
    private IEnumerator OpRequestEventReward(UnityEngine.Events.UnityAction<EventReward> onRespose)
    {
        var eventInfo = GetEventInfo();

        int packetNumber = 0;
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        param["game_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = (int)AppDefine.EventType.Infinity;

        var isResult = false;
        packetNumber = connection.CallAPI<EventReward>(ApiDefine.event_reward, (data, isError) =>
        {
            isResult = true;

            if (HTTP.PacketCanceled(packetNumber))
            {
                data = null;
            }

            if (data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                data = null;
            }

            if (onRespose != null)
            {
                onRespose(data);
            }
        },
        param);

        while (!isResult)
        {
            yield return null;
        }
    }

    private Coroutine RequestPuzzleRewardWeekly(UnityEngine.Events.UnityAction<PuzzleRewardWeekly> onRespose)
    {
        return StartCoroutine(OpRequestPuzzleRewardWeekly(onRespose));
    }

    private IEnumerator OpRequestPuzzleRewardWeekly(UnityEngine.Events.UnityAction<PuzzleRewardWeekly> onRespose)
    {
        // This request sends no parameters, and on failure the handler is called with null.
        int packetNumber = 0;
        var connection = new Connections();

        var isResult = false;
        packetNumber = connection.CallAPI<PuzzleRewardWeekly>(ApiDefine.puzzle_reward_weekly, (data, isError) =>
        {
            isResult = true;

            if (HTTP.PacketCanceled(packetNumber))
            {
                data = null;
            }

            if (data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                data = null;
            }

            if (onRespose != null)
            {
                onRespose(data);
            }
        },
        null);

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
    /// yield break follows the send at once, so a caller's yield return on this coroutine finishes
    /// without waiting for the answer; the normal subclass overrides this with a waiting version.
    /// </summary>
    protected virtual IEnumerator OpRequestEventScoreRewardInfoList()
    {
        var eventInfo = GetEventInfo();

        int packetNumber = 0;
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        param["game_id"] = eventInfo != null ? eventInfo.id : 0;
        param["category"] = (int)AppDefine.EventType.Infinity;
        packetNumber = connection.CallAPI<EventScoreRewardInfoList>(ApiDefine.event_score_reward_info_list, (data, isError) =>
        {
            if (HTTP.PacketCanceled(packetNumber))
            {
                return;
            }

            if (data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }

            _eventScoreRewordInfos = data;
        },
        param);

        yield break;
    }

    /// <summary>
    /// Skips the request when the new sort type equals the loaded one, unless the loaded one is
    /// Random. For example, with Random loaded, choosing Random fetches again; with type A loaded,
    /// choosing A does nothing. The first call always sends, because _cardSort is null.
    /// </summary>
    protected void RequestCardList(InfinityPuzzleCardSorting.SortParam sort)
    {
        if (_cardSort != null)
        {
            if (_cardSort.type != InfinityPuzzleCardSorting.SortParam.SortType.Random)
            {
                if (_cardSort.type == sort.type)
                {
                    return;
                }
            }
        }

        int packetNumber = 0;
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        param["sort_type"] = sort.ToApiSortType();
        packetNumber = connection.CallAPI<PuzzleScoreAttackCharacterList>(ApiDefine.puzzle_score_attack_character_list, (_data, isError) =>
        {
            if (HTTP.PacketCanceled(packetNumber))
            {
                return;
            }

            if (_data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }

            // The sort is stored and saved only on success, so a failed request keeps the old list
            // and sort.
            _cardSort = sort;
            SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SaveInfinityCardSortType(_cardSort.type);

            _textCardSortName.text = sort.name;

            var myCardList = UserCardData.UserCardDataList;
            _textCardNum.gameObject.SetActive(true);
            // Shows the total number of cards the player owns, not the number returned in this
            // list.
            _textCardNum.text = myCardList.Count.ToString();

            var data = new List<UserCardData>();
            // Maps each returned chara_id to the player's card data, keeping the server's order.
            for (int i = 0; i < _data.Count; i++)
            {
                data.Add(UserCardData.GetUserCardData(_data[i].chara_id));
            }

            SingletonMonoBehaviour<GamePlayData>.GetInstance().cardSortType = _cardSort.type;
            var beforeList = new List<int>();
            for (int i = 0; i < data.Count; i++)
            {
                beforeList.Add(data[i].card_id);
            }

            // The marker leaves content before the old items are destroyed, for the same reason as
            // in Reset.
            _transCard10OverItem.SetParent(_scrollCard.transform, false);
            _transCard10OverItem.gameObject.SetActive(false);

            InfinityPuzzleUtility.DestroyChildren(_scrollCard.content);

            var content = _scrollCard.content;
            {
                var count = Mathf.Min(data.Count, CardMax);
                for (var i = 0; i < count; i++)
                {
                    var item = Instantiate(_cardItemPrefab, content, false);
                    item.gameObject.SetActive(true);
                    item.Setup(i, data[i]);
                }
            }

            // Placed after the CardMax items as the last child of content, so it appears at the
            // end of the list.
            if (data.Count > CardMax)
            {
                _transCard10OverItem.SetParent(content, false);
                _transCard10OverItem.gameObject.SetActive(true);
            }
        },
        param);
    }

    /// <summary>
    /// Treats the first child's width as the width of one item. For example, with items 200 wide,
    /// arrow 0 shows once content x is below -200. With content 1200 wide and a viewport 800 wide,
    /// arrow 1 shows while x is above -(1200-800-200) = -200, so it hides within one item of the
    /// end.
    /// </summary>
    protected void OnValueChangedCard(Vector2 value)
    {
        var viewport = _scrollCard.viewport;
        var content = _scrollCard.content;
        if (content.childCount <= CardNumWithArrow)
        {
            for (var i = 0; i < _imageCardScrollArrows.Length; i++)
            {
                _imageCardScrollArrows[i].enabled = false;
            }
            return;
        }

        var contentItem = content.GetChild(0) as RectTransform;
        //---
        _imageCardScrollArrows[0].enabled = content.localPosition.x < -contentItem.rect.width ? true : false;
        _imageCardScrollArrows[1].enabled = content.localPosition.x > -(content.rect.width - viewport.rect.width - contentItem.rect.width) ? true : false;
    }

    public void OnInsentiveView(int type)
    {
        // TempInitParam is shared and is cleared before each popup is opened with it.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.InitParamKey.INIT_DATA, new InfinityPuzzleInsentive.Param()
        {
            panelType = type,
        });
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.InfinityPuzzleInsentive, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    public void OnCardSorting()
    {
        PopupWindowManager.TempInitParam.Clear();
        // The popup starts from the current sort, and its onClose result goes through
        // RequestCardList, which ignores an unchanged type that is not Random.
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.InitParamKey.INIT_DATA, new InfinityPuzzleCardSorting.Param()
        {
            sort = _cardSort,
            onClose = (newSort) =>
            {
                RequestCardList(newSort);
            }
        });
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.InfinityPuzzleCardSorting, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    /// <summary>
    /// Set when a puzzle start is accepted. It blocks OnStartPuzzle, OnInformation, OnMyCard and
    /// OnBack, and is cleared by Reset or when CheckGoToPuzzle returns false.
    /// </summary>
    protected bool bStartFlg = false;

    public void OnStartPuzzle()
    {
        if (bStartFlg)
        {
            return;
        }

        var eventInfo = GetEventInfo();
        // An event in its result period is returned by GetEventInfo but is not active, so the
        // start is refused. With no event, the puzzle starts with event id 0.
        if (eventInfo != null && !eventInfo.IsActive)
        {
            Log.e("OnStartPuzzle");
            return;
        }

        bStartFlg = true;

        SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectEvent(AppDefine.EventType.Infinity, eventInfo != null ? eventInfo.id : 0);
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectStageId(1);

        // The flag is cleared only when the move to the puzzle is refused, so the buttons stay
        // locked while it proceeds.
        if (!MapUtils.CheckGoToPuzzle(
            true,
            null,
            null,
            null))
        {
            bStartFlg = false;
        }
    }

    public void OnInformation()
    {
        if (bStartFlg)
        {
            return;
        }

        InfinityPuzzleUtility.OpenHelp();
    }

    public void OnMyCard()
    {
        if (bStartFlg)
        {
            return;
        }

        // Stores the current scene and the map view mode before changing scene, so the card scene
        // has what it needs to come back to this screen.
        SingletonDontDestroyMonoBehaviour <AppSystemManager>.GetInstance().SetSceneChangeParam(
            (int)AppSystemManager.SceneChangeParam.BEFORE_SCENE_KIND, SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(
            (int)AppSystemManager.SceneChangeParam.BEFORE_MAP_VIEW_MODE, MapManager.ViewMode.InfinityPuzzleTop);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.Card);
    }
    public void OnBack()
    {
        if (bStartFlg)
        {
            return;
        }

        // Outside an event stage, the selection is reset to a new normal stage before closing.
        if (!SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage)
        {
            SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
        }

        CloseAndDestroy();
        // onBackClose runs after CloseAndDestroy, using the Param read in Init.
        if (_param.onBackClose != null)
        {
            _param.onBackClose();
        }
    }
}
