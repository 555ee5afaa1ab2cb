/// <summary>
/// Button that opens a popup after filling PopupWindowManager.TempInitParam: key 0 holds the
/// information title text, key 2 the news URL built from UrlMasterData, and key 3 is null.
/// PrepareTransition returns 3 as the popup or scene ID that TransitionButton acts on.
/// </summary>
public class InfomationButton : TransitionButton
{
    // --------------------------------------------------------------------------------------.
    // Override: TransitionButton
    // --------------------------------------------------------------------------------------.
    /// <summary>
    /// 遷移待機
    /// </summary>
    protected override int PrepareTransition()
    {
        Log.i($" Open Infomation Window ");
        
        var _baseUrl    = UrlMasterData.Data.news_all;
        // TransitionButton.OnTransition has already cleared this dictionary, so this Clear only
        // repeats that; the keys added below must stay until the window reads them.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.infomation));
        // UrlHelper.DefaultBind takes the base news URL from the master data, and its result is
        // what the window receives under key 2.
        PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind( _baseUrl ));
        PopupWindowManager.TempInitParam.Add(3, null);

        return 3;
    }
}
