/*
 * Popup whose close handler asks the popup manager to pop with the Menu back type.
 */
using UnityEngine;

public class GemNumWindow : PopupWindowBase
{
    public void OnClickClose()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow((int)(PopupWindowManager.WindowBackType.Menu));
    }
}
