/*
 * Returns the SNS button description popup kind as this transition button's integer panel ID.
 */
using UnityEngine;

public class SnsButton : TransitionButton
{
	protected override int PrepareTransition ()
	{
		int panelID = (int)PopupWindowManager.PopupKind.SNSBtnDescription;

		return panelID;
	}
}
