/*
 * A popup with three choices. Every choice closes it, and only the don't-show choice also sets the
 * player flag and saves it locally.
 */
using UnityEngine;

public class ReviewWindow : PopupWindowBase
{
    public void OnClickReview()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(POP_CONTROL_ID.POPUP_WINDOW);
    }

    public void OnClickLater()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(POP_CONTROL_ID.POPUP_WINDOW);
    }

    public void OnClickDontShow()
    {
        // The flag is set before LocalSave, so the saved data includes it.
        SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.SetBoolData((int)PlayerInfo.BoolDataIndex.DontShowReviewWindow, true);
        SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.LocalSave(true);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(POP_CONTROL_ID.POPUP_WINDOW);
    }
}
