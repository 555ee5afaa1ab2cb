/*
 * Button whose PrepareTransition returns 29, the ID that TransitionButton opens or changes to
 * according to m_TransitionType.
 */
using UnityEngine;

/// <summary>
/// ショップボタン。
/// </summary>
public class ShopButton : TransitionButton
{
    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        return 29;
    }
}
