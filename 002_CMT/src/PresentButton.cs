using UnityEngine;

public class PresentButton : ExclusionButton
{
    [SerializeField, Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow = false;

    public void OnTransition()
    {
    }
}
