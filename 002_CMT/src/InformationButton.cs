/*
 * Button whose transition target is the information list popup kind.
 */
using UnityEngine;

public class InformationButton : TransitionButton
{
    protected override int PrepareTransition()
    {
        return (int)PopupWindowManager.PopupKind.Information;
    }
}
