/*
 * Button whose OnTransition opens the flower pot window through FlowerPotWindow.ConnectAndOpen,
 * passing the inspector flag for returning to the current window.
 */
using UnityEngine;

/// <summary>
/// お花屋ボタン。
/// </summary>
public class FlowerPotButton : ExclusionButton
{
    [SerializeField, Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow = false;

    public void OnTransition()
    {
        FlowerPotWindow.ConnectAndOpen(m_IsCashWindow);
    }
}
