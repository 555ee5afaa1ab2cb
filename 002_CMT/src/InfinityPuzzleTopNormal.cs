/*
 * Adds a high-score section with tabs to the base top screen and ties the start button to the
 * weekly schedule. OpSetup resets the high and total score items, runs the base setup, then binds
 * the tabs and sets the period text. Its reward info list override waits for the answer, then
 * fills the high-score item from final_high_score_single and the total item from
 * total_score_single through SetupList. SetupList also turns on the matching panel, so a failed
 * request leaves the panels hidden. Switching tabs moves panels off screen instead of deactivating
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ApiDefine = AppDefine.ApiDefine;

public class InfinityPuzzleTopNormal : InfinityPuzzleTopBase
{
    [Header("ハイスコア")]
    [SerializeField]
    private RectTransform _panelHighscore;
    [SerializeField]
    private ToggleGroup _toggleGroupHighscore;
    [SerializeField]
    private RectTransform _transHighscorePanels;
    [SerializeField]
    private InfinityPuzzleTopHighscoreItem _highscoreItem;
    [SerializeField]
    private InfinityPuzzleTopTotalscoreItem _totalscoreItem;

    //-------------------------------------------
    private const string TITLE_BANNER = "title";

    private Toggle[] _highscoreTabs;

    protected override IEnumerator OpSetup()
    {
        _highscoreItem.Reset();
        _totalscoreItem.Reset();

        // The base setup calls the overridden list request here, which waits, so both score items
        // are filled before the tabs are bound.
        yield return base.OpSetup();

        _panelHighscore.gameObject.SetActive(true);
        //---
        var transToggles = _toggleGroupHighscore.transform;
        _highscoreTabs = transToggles.GetComponentsInChildren<Toggle>();
        for (var i = 0; i < _highscoreTabs.Length; i++)
        {
            var toggle = _highscoreTabs[i];
            // A copy is taken on each pass so each listener keeps its own tab number.
            var index = i;
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(
                (isOn) =>
                {
                    OnValueChangedHighscoreTab(index, toggle, isOn);
                }
            );
        }
        if (_highscoreTabs.Length > 0)
        {
            _highscoreTabs[0].isOn = true;
        }

        // The result is used without a null check. When the schedule is not active, the period
        // shows an ended message and the start button is hidden.
        var scheduleWeekly = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.puzzle_schedule_weekly) as PuzzleScheduleWeekly;
        if (scheduleWeekly.IsActive)
        {
            _textEventPeriod.text = scheduleWeekly.GetEndDate();
        }
        else
        {
            _textEventPeriod.text = "終了しました";
            _buttonStart.gameObject.SetActive(false);
        }
    }

    protected override IEnumerator OpRequestEventScoreRewardInfoList()
    {
        int packetNumber = 0;
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        // Always sends game_id 0, whether or not an event exists.
        param["game_id"] = 0;
        param["category"] = (int)AppDefine.EventType.Infinity;

        var isResult = false;
        packetNumber = connection.CallAPI<EventScoreRewardInfoList>(ApiDefine.event_score_reward_info_list, (data, isError) =>
        {
            // Set before the checks so that a cancelled or failed call still ends the wait below.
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

            _eventScoreRewordInfos = data;

            //スコアセット
            SetupList(0, data.final_high_score_single);
            SetupList(1, data.total_score_single);
        },
        param);

        while (!isResult)
        {
            yield return null;
        }
    }

    #region Highscore
    /// <summary>
    /// Takes the highest received reward as the current one and the lowest unreceived reward above
    /// it as the next. For example, with rewards at 100, 500 and 1000 and the first two received,
    /// the current is 500 and the next 1000. With none received, the current is null and the next
    /// is the lowest unreceived above 0. With all received, the next is null. Type 0 fills the
    /// high-score item and any other type the total item, and the panel child at position type is
    /// turned on.
    /// </summary>
    void SetupList(int type, List<EventScoreRewardInfoList.RewardInfo> list)
    {
        var item = list.OrderByDescending(x => x.score).FirstOrDefault(x =>
        {
            bool value = true;
            return x.is_received == value;
        });
        var currentScore = 0;
        if (item != null)
        {
            currentScore = item.score;
        }
        EventScoreRewardInfoList.RewardInfo next = list.OrderBy(x => x.score).FirstOrDefault(x => x.score > currentScore && !x.is_received);

        if (type == 0)
        {
            _highscoreItem.Setup(_eventScore, item, next);
        }
        else
        {
            _totalscoreItem.Setup(_eventScore, item, next);
        }

        var trans = _transHighscorePanels.GetChild(type) as RectTransform;
        trans.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does not check isOn. Each call places the panel at position index at x 0 and every other
    /// panel at x 10000, so panels stay active while off screen.
    /// </summary>
    void OnValueChangedHighscoreTab(int index, Toggle toggle, bool isOn)
    {
        Debug.Log("OnValueChangedHighscoreTab:" + toggle.name + "/" + isOn);

        for (var i = 0; i < _transHighscorePanels.childCount; i++)
        {
            var trans = _transHighscorePanels.GetChild(i) as RectTransform;
            trans.transform.localPosition = new Vector3(i == index ? 0.0f : 10000.0f, trans.transform.localPosition.y, trans.transform.localPosition.z);
        }
    }

    /// <summary>
    /// The init data is only the Highscore ranking type.
    /// </summary>
    public void OnHighscore()
    {
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.InitParamKey.INIT_DATA, (int)InfinityPuzzleRanking.Type.Highscore);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.InfinityPuzzleRanking, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }
    #endregion
}
