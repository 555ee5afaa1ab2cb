/*
 * Button whose transition target is the gem count popup kind.
 */
using UnityEngine;

public class GemNumButton : TransitionButton
{
    protected override int PrepareTransition()
    {
        return (int)PopupWindowManager.PopupKind.GemNum;
    }
}
