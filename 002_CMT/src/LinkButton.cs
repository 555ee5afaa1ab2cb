/*
 * Returns the web-view popup kind as this transition button's integer panel ID.
 */
using UnityEngine;

public class LinkButton : TransitionButton
{
	protected override int PrepareTransition ()
	{
		int panelID = (int)PopupWindowManager.PopupKind.WebView;

		return panelID;
	}
}
