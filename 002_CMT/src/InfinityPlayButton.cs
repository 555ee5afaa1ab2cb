/*
 * Shows or hides the Infinity-puzzle entry button and opens its popup. It picks between an
 * Infinity event and a weekly puzzle schedule. CheckShow and the static OpenPopup run the same
 * priority check: an Infinity EventInfo, if one exists, wins, and the weekly schedule is only
 * looked at when there is no such event. CheckShow switches the serialized event or weekly object
 * groups, or deactivates the whole button. OpenPopup fills PopupWindowManager.TempInitParam and
 * opens the matching window. The static Instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class InfinityPlayButton : EventPlayButton
{
    #region SerializeField

    [SerializeField]
    private GameObject[] _eventObjects;

    [SerializeField]
    private GameObject[] _weeklyObjects;

    #endregion

    /// <summary>
    /// SIngleton
    /// </summary>
    static private InfinityPlayButton instance = null;
    static public InfinityPlayButton Instance
    {
        get
        {
            return instance;
        }
    }

    //----------------------------------------------------------------------------------------
    /*!
     * @brief		アウェイク.
     * @param	void
     * @retval	void
     */
    //----------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // If several of these buttons wake, the last one to run Awake becomes Instance.
        instance = this;
        return;
    }

    protected override void OnDestroy()
    {
        // Only clear the static reference if it still points here, so destroying an older
        // duplicate does not wipe a newer instance.
        if (instance == this)
        {
            instance = null;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// 表示チェック
    /// </summary>
    public void CheckShow()
    {
        EventInfo _eventInfo = EventInfoManager.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
        PuzzleScheduleWeekly _schedule =
            GamePlayData.GetInstance().GetApiData(ApiDataType.puzzle_schedule_weekly)
            as PuzzleScheduleWeekly;

        // Type codes: -1 means nothing to show, 0 means Infinity event (running or finished), 1
        // means weekly schedule active.
        int type = -1;
        // An event that exists but is neither active nor in result keeps type at -1, even when a
        // weekly schedule is active, because the else-if skips the schedule.
        if (_eventInfo != null)
        {   // イベントが優先
            if (_eventInfo.IsActive)
            {   // 開催中
                type = 0;
            }
            else if (_eventInfo.IsResult)
            {   // 終了している
                type = 0;
            }
        }
        else if (_schedule != null)
        {   // 週替わりのクエストイベント
            if (_schedule.IsActive)
            {   // 出現中
                type = 1;
            }
            else if (_schedule.IsResult)
            {
            }
        }
        switch (type)
        {
            // Covers type -1: the whole button object is deactivated, not just its child groups.
            default:
                gameObject.SetActive(false);
                break;
            case 0:
                ShowObjects(true);
                PuzzleStageSelectInfo.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.Infinity);
                break;
            case 1:
                // Hides the event objects and shows the weekly ones.
                ShowObjects(false, true);
                break;
        }
        return;
    }

    /// <summary>
    /// isWeekly defaults to false, so ShowObjects(true) shows event objects and hides weekly ones.
    /// A null array is simply skipped.
    /// </summary>
    private void ShowObjects(bool isEvent, bool isWeekly = false)
    {
        if(_eventObjects != null)
        {
            foreach (var obj in _eventObjects)
            {
                obj.SetActive(isEvent);
            }
        }
        
        if(_weeklyObjects != null)
        {
            foreach(var obj in _weeklyObjects)
            {
                obj.SetActive(isWeekly);
            }
        }
    }

    public void OnClickToInfinityMode()
    {
        // Passes null, so no callback runs when the popup is closed.
        OpenPopup(null);
    }

    /// <summary>
    /// 無限パズルを開く
    /// </summary>
    /// <param name="onBackClose">popup_atomが開いて閉じた時に呼ばれるUnityAction</param>
    public static void OpenPopup(UnityAction onBackClose)
    {
        EventInfo _eventInfo = EventInfoManager.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
        PuzzleScheduleWeekly _schedule =
            GamePlayData.GetInstance().GetApiData(ApiDataType.puzzle_schedule_weekly) 
            as PuzzleScheduleWeekly;

        // 開くイベント無めんタイプ
        int type = -1;
        // 終了しているかフラグ
        bool result = false;

        if (_eventInfo != null)
        {   // イベントが優先
            if (_eventInfo.IsActive)
            {   // 開催中
                type = 0;
            }
            else if(_eventInfo.IsResult)
            {   // 終了している
                type = 0;
                // Tells the popup that the event has ended, so it can be opened in result mode.
                result = true;
            }
        }
        else if (_schedule != null)
        {   // 週替わりのクエストイベント
            if (_schedule.IsActive)
            {   // 出現中
                type = 1;
            }
            else if (_schedule.IsResult)
            {

            }
        }

        // With nothing to open, only a log is written; TempInitParam is left untouched.
        if (type == -1)
        {
            Log.e("Open InfinityPuzzle");
            return;
        }

        // Cleared first so the popup receives only this Param under key 999.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(
            999, new InfinityPuzzleTopBase.Param()
            {
                isResult = result,
                onBackClose = onBackClose
            }
        );

        if (type == 0)
        {   // 開けるのは無限のみ
            PopupWindowManager.GetInstance().OpenWindow(
                PopupWindowManager.PopupKind.InfinityPuzzleTop, 
                PopupWindowManager.TempInitParam, 
                PopupWindowManager.WindowBackType.Default
            );
        }
        else if(_schedule != null && _schedule.IsActive)
        {   // 週替わりの方のが出ていた
            PopupWindowManager.GetInstance().OpenWindow(
                PopupWindowManager.PopupKind.InfinityPuzzleTopNormal,
                PopupWindowManager.TempInitParam,
                PopupWindowManager.WindowBackType.Default
            );
        }
    }
}
