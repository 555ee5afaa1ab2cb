/*
 * Opens the terms page in a web view popup with the terms title as parameter 0. ServiceTeamsURL is
 * passed as parameter 2 as it stands, without DefaultBind.
 */
using UnityEngine;

public class TermsButton : TransitionButton
{
    protected override int PrepareTransition()
    {
        string url = UrlMasterData.ServiceTeamsURL;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.terms));
        PopupWindowManager.TempInitParam.Add(2, url);

        return (int)PopupWindowManager.PopupKind.WebView;
    }
}
