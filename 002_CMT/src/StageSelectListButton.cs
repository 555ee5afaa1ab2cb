/*
 * Opens the stage select popup for the current category and map when the middle button is tapped.
 * The popup is preset to the newest playable world. Awake turns touch off when an IPMapManager
 * exists, or when MapManager is present and no normal stage has been cleared yet.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 中央下部に配置するステージリスト取得ボタン
/// </summary>
public class StageSelectListButton : ExclusionButton
{
	protected override void Awake()
	{
		base.Awake();
        // The two checks are independent; either one alone disables the button.
        if (IPMapManager.IsExist)
        {
            SetTouchActive(false);
        }
        if (MapManager.instance != null)
        {
            // クリアステージがない場合はボタンを押せないようにする.
            if (StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.Normal, 0) <= 0) {
                SetTouchActive(false);
            }
        }
    }

    /// <summary>
    /// 真ん中ボタンクリック
    /// </summary>
    public void OnOpenStageSelectList()
	{
        AppDefine.EventType category = PuzzleStageSelectInfo.GetInstance().SelectEventType;
        int viewMapId = PuzzleStageSelectInfo.GetInstance().ViewWorldMapId;

        int worldNum = StageList.GetInstance().GetEnablePlayWorldNum(category, viewMapId);

        // The count of playable worlds doubles as the id of the newest one, on the assumption that
        // ids run from 1.
        int worldId = worldNum;

        // The shared parameter table is cleared first so that keys left by another popup do not
        // reach this window.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add((int)StageSelectWindow.Parameter.Category, category);
        PopupWindowManager.TempInitParam.Add((int)StageSelectWindow.Parameter.MapId, viewMapId);
        PopupWindowManager.TempInitParam.Add((int)StageSelectWindow.Parameter.WorldId, worldId);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
            PopupWindowManager.PopupKind.StageSelect,
            initParam: PopupWindowManager.TempInitParam);
    }
}
