/*
 * Opens the help page in a web view popup. It passes the help title as parameter 0 and the master
 * help URL, bound through UrlHelper.DefaultBind, as parameter 2.
 */
using UnityEngine;

public class SupportHelpButton : TransitionButton
{
    protected override int PrepareTransition()
    {
        string url = UrlMasterData.Data.help;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.help));
        PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));

        return (int)PopupWindowManager.PopupKind.WebView;
    }
}
