/*
 * Button whose PrepareTransition returns 43 for TransitionButton to open or change to.
 */
using UnityEngine;

public class OptionButton : TransitionButton
{
    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        // Any value of zero or more starts the transition; -1 would cancel it.
        return 43;
    }
}
