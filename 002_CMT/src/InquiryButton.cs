/*
 * Opens the inquiry page in a web view popup. The URL is the master inquiry URL with the literal
 * text INQUIRY_APP_ID appended. Parameters 0 (title) and 2 (URL) are filled, and the WebView kind
 * is returned.
 */
using UnityEngine;

public class InquiryButton : TransitionButton
{
    protected override int PrepareTransition()
    {
        string url = UrlMasterData.Data.inquiry + "INQUIRY_APP_ID";

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.inquirty));
        PopupWindowManager.TempInitParam.Add(2, url);

        return (int)PopupWindowManager.PopupKind.WebView;
    }
}
