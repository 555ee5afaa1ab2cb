/*
 * Popup listing event rankings in four views: self, friends, ranks 1–100 and ranks 101–200. Init
 * clears cached ranking data and marks that no view is shown, so the self view loads when the open
 * animation ends. LoadRankingDataAndView uses a cached list when one exists. Otherwise it fetches
 * the player's rank and then the list, waiting while ApiDataManager is busy. ViewList passes the
 * result to the endless list and sets the title. A choice in the sorting popup arrives through
 * OnChangeViewType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EventRankingWindow : PopupWindowBase
{
    #region constants
    /// <summary>
    /// Number of entries requested per list fetch.
    /// </summary>
    public const int RANK_LIMIT = 100;

    #endregion

    #region enum
    public enum ViewType
    {
        Self,
        Friend,
        Rank1,      // 1～100
        Rank100,    // 101～200
        Max
    }

    #endregion

    #region variables

    [SerializeField]
    EventRankingEndlessList m_EndlessList;

    [SerializeField]
    Text m_SortingText;

    [SerializeField]
    GameObject m_NonGoingObject;

    int m_ViewIndex = -1;

    /// <summary>
    /// Start offset per ViewType index; Rank100 uses 100 with the 100-entry limit to cover ranks
    /// 101–200, and the Self entry is replaced by myRank - 4 at fetch time.
    /// </summary>
    public readonly int[] RankOffset = new int[]
    {
        0,
        0,
        0,
        100
    };

    /// <summary>
    /// Titles indexed by ViewType; this array and RankOffset need an entry for every value below
    /// Max.
    /// </summary>
    public readonly string[] SortingTitle = new string[]
    {
        "自分の順位",
        "フレンドの順位",
        "1位～100位",
        "101位～200位",
    };
    #endregion

    #region mono
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        if (m_EndlessList != null)
        {
            m_EndlessList.Init(null);
        }

        EventRankingData.GetInstance().ClearRankingListInfo();
        // -1 means no view is displayed, so OnOpenAnimationEnd loads view 0 and no requested index
        // counts as already shown.
        m_ViewIndex = -1;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventRankingData.GetInstance().ClearRankingListInfo();
    }

    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();

        // Loads only if nothing has been shown yet, so a replayed open animation does not reload.
        if (m_ViewIndex < 0)
        {
            StartCoroutine(LoadRankingDataAndView(0));
        }
    }
    #endregion

    #region local function

    IEnumerator LoadRankingDataAndView(int viewIndex)
    {
        // 注意: ここで loadingの blocker出す感じにしてないのは 通信中にウィンドウが閉じて
        // その後 別のウィンドウが開いたときにおかしくなる可能性を避けるため
        if (viewIndex < 0)
        {
            yield break;
        }

        // m_ViewIndex changes only in ViewList after loading finishes, so a second request for the
        // same index made during a fetch is not skipped here.
        if (viewIndex == m_ViewIndex)
        {
            // 現在のソート方法と一緒だったら更新しない
            yield break;
        }


        var rankingList = EventRankingData.GetInstance().GetRankingList((ViewType)viewIndex);
        int myRank = -1;
        // When a cached list exists, myRank stays -1 and no row is highlighted.
        if (rankingList == null)
        {
            // データがなかったらフェッチする

            // 自分の順位をフェッチして
            EventInfo info = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);

            // An active Drop event is required; a null info throws here.
            int eventId = info.id;
            var connection = new Connections();
            connection.FetchMyRank(eventId);

            while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                yield return null;
            }

            // A rank of -1 means the player has no ranking in this event: the not-participating
            // object is shown and a null list leaves the endless list empty.
            myRank = EventRankingData.GetInstance().GetMyRank(eventId).my.rank;
            if (myRank == -1)
            {
                if (m_NonGoingObject != null)
                {
                    m_NonGoingObject.SetActive(true);
                }

                rankingList = null;
            }
            else
            {
                if (m_NonGoingObject != null)
                {
                    m_NonGoingObject.SetActive(false);
                }

                var offSet = RankOffset[viewIndex];
                if (viewIndex == (int)ViewType.Self)
                {
                    // The Self view starts a few places before the player: myRank 50 gives offset
                    // 46, and ranks 1–3 give negative offsets.
                    offSet = myRank - 4;
                }

                // 見に行く順位表
                connection.FetchEventRankingList((ViewType)viewIndex, SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop), RANK_LIMIT, offSet);
                while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                {
                    yield return null;
                }

                rankingList = EventRankingData.GetInstance().GetRankingList((ViewType)viewIndex);
            }
        }


        // Reached on every path that passes the early checks, so the view index and title update
        // even when the list is null.
        ViewList(viewIndex, rankingList, myRank);
    }


    void ViewList(int typeIndex, List<RankingInfo> rankingList, int myRank)
    {
        m_ViewIndex = typeIndex;
        if (m_EndlessList != null)
        {
            m_EndlessList.ClearAndAddDatas(rankingList, myRank);
        }


        if (m_SortingText != null)
        {
            m_SortingText.text = SortingTitle[typeIndex];
        }
    }

    #endregion

    #region event


    public void OnOpenSortingWindow()
    {
        // TempInitParam is a shared static dictionary; clearing it first keeps keys from an
        // earlier popup out of this one.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add((int)EventRankingSortingWindow.InitParameter.RankingWindow, this);
        PopupWindowManager.TempInitParam.Add((int)EventRankingSortingWindow.InitParameter.ViewIndex, m_ViewIndex);

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
            PopupWindowManager.PopupKind.EventRankingSorting,
            PopupWindowManager.TempInitParam,
            PopupWindowManager.WindowBackType.Default
            );
    }

    public void OnChangeViewType(int typeIndex)
    {
        if (m_ViewIndex == typeIndex)
        {
            // ソート方法が同じだった場合は処理しない
            return;
        }

        Log.i(" RankingList : OnChangeViewType " + m_ViewIndex + " => " + typeIndex);

        // Unlike the first load, this coroutine is started through AppSystemManager instead of
        // this window's StartCoroutine.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadRankingDataAndView(typeIndex));
    }
    #endregion

}
