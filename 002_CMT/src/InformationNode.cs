/*
 * One row in the news list. Init stores a News entry and fills in its title, its formatted start
 * date and its category tag. A click then opens that entry's page in a news popup. Both methods
 * skip null entries, category 30 entries and entries whose IsViewList returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformationNode : MonoBehaviour
{
    /// <summary>
    /// Category ids compared with News.category_id: 10 turns on the event tag, 20 turns on the
    /// maintenance tag, and 30 entries are neither filled nor opened.
    /// </summary>
    private const int CategoryCampaign = 10;
    private const int CategoryRepair = 20;
    private const int CategoryExternal = 30;

    [SerializeField]
    private GameObject _eventTag;
    [SerializeField]
    private GameObject _maintenanceTag;

    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _date_text;

    private News _data;

    public void Init(News news)
    {
        // The entry is stored before the checks, so OnClickShowContents has to repeat them.
        _data = news;
        if (_data == null || _data.category_id == CategoryExternal)
        {
            return;
        }
        if (!_data.IsViewList())
        {
            return;
        }

        _title.text = _data.title;
        // The date label may be unassigned, so it is written only when present; the title and both
        // tags are dereferenced without a check.
        if (_date_text != null)
        {
            _date_text.text = DateUtils.GetDateTimeFromString(_data.from_date).ToString("yyyy/MM/dd HH:mm");
        }
        _eventTag.SetActive(_data.category_id == CategoryCampaign);
        _maintenanceTag.SetActive(_data.category_id == CategoryRepair);
    }

    public void OnClickShowContents()
    {
        if (_data == null || _data.category_id == CategoryExternal)
        {
            return;
        }
        if (!_data.IsViewList())
        {
            return;
        }

        // The shared parameter dictionary is cleared, then filled with key 0 (title text), key 2
        // (url), keys 5 and 6 (width and height) and key 7, and passed to the pushed news popup.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText( SystemTextManager.Keywords.infomation ) );
        PopupWindowManager.TempInitParam.Add(2, _data.url);
        PopupWindowManager.TempInitParam.Add(5, _data.width);
        PopupWindowManager.TempInitParam.Add(6, _data.height);
        PopupWindowManager.TempInitParam.Add(7, 1);
        NewsWindow newsWindow = (NewsWindow)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.NewsWindow, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }
}
