/*
 * Detects a long press on a card and opens the card detail popup for the character the puzzle view
 * currently shows. Pointer down starts a new count, and pointer up or exit stops it. While the
 * button is pressed, Update counts frames; once the count passes the threshold set by
 * SetWindowOpenLongPressTime, it pushes the popup if the character id is positive. Nothing is
 * counted until SetTouchEnable(true).
 */
using UnityEngine;
using UnityEngine.EventSystems;
// カードのロング押し別ウィンドウ起動処理を行うクラス
public class CardTouchButton : EventTrigger
{
    private int longPressCount;
    private bool isPush;
    private int windowOpenLongPressTime;
    private bool isTouchEnable;

    void Update()
    {
        if (isTouchEnable)
        {
            if (isPush)
            {
                // Counts frames, not seconds, so the real hold time depends on the frame rate.
                longPressCount += 1;
            }
            if (longPressCount > windowOpenLongPressTime)
            {
                // The count restarts while the press continues, so a held press reopens the popup
                // every threshold+1 frames.
                longPressCount = 0;
                int charaId = PuzzleCharaManager.GetInstance().ViewCharaData.CharaId;
                if (0 < charaId)
                {
                    PopupWindowManager.TempInitParam.Clear();
                    PopupWindowManager.TempInitParam.Add(2, charaId); // id
                    PopupWindowManager.TempInitParam.Add(4, true);
                    PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardDetail, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                }
            }
        }
    }
    // ロング押ししたと判定する時間のセット
    public void SetWindowOpenLongPressTime(int num)
    {
        windowOpenLongPressTime = num;
    }
    // 押し判定を行えるか設定するメソッド
    public void SetTouchEnable(bool flag)
    {
        isTouchEnable = flag;
    }

    public override void OnPointerDown(PointerEventData data)
    {
        ChangePushState(true);
    }
    public override void OnPointerExit(PointerEventData data)
    {
        ChangePushState(false);
    }
    public override void OnPointerUp(PointerEventData data)
    {
        ChangePushState(false);
    }

    public void ChangePushState(bool isChangeState)
    {
        isPush = isChangeState;
        // Any press state change restarts the count from zero.
        longPressCount = 0;
    }
}
