/*
 * Lists news entries in a scroll view, filtered by three tabs: all, event and maintenance. Init
 * shows the All tab, and each tab click calls ShowInformation. ShowInformation ignores a repeat of
 * the current tab, updates the tab buttons and destroys the previous rows. It then creates one
 * InformationNode for each News from GamePlayData that passes the same category and visibility
 * checks the nodes use, and shows a per-tab empty message. Open sets a scroll lock that
 * OnOpenAnimationEnd clears; while the lock is set, ScrollRockUntilOpenEnd pins the list to its
 * top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InformationWindow : PopupWindowBase
{
    private const int CategoryCampaign = 10;
    private const int CategoryRepair = 20;
    private const int CategoryExternal = 30;

    /// <summary>
    /// All, Event and Maintenance are 0 to 2 and index the tab arrays, and Max (3) sizes them. None
    /// means no tab has been shown yet, so the first ShowInformation call is never skipped.
    /// </summary>
    private enum InfoType
    {
        None = -1,
        All,
        Event,
        Maintenance,
        Max,
    }

    [SerializeField]
    private GameObject _nodePrefab;

    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private GameObject _noContentObj;
    [SerializeField]
    private Text _noContentText;

    /// <summary>
    /// Both arrays are indexed by InfoType and need a filled slot for each of the three tabs,
    /// because UpdateButtonState dereferences every slot.
    /// </summary>
    [SerializeField]
    private ExclusionButton[] _TabScript = new ExclusionButton[(int)InfoType.Max];
    [SerializeField]
    private GameObject[]      m_ActiveTab = new GameObject[(int)InfoType.Max];

    /// <summary>
    /// True from Open until the open animation ends.
    /// </summary>
    private bool isScrollRock = false;

    private InfoType _currentInfoType = InfoType.None;
    private List<InformationNode> _nodeList = new List<InformationNode>();

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        ShowInformation(InfoType.All);
    }

    private void ShowInformation(InfoType type)
    {
        // Clicking the active tab again does nothing, so its rows are not rebuilt.
        if (_currentInfoType == type)
        {
            return;
        }

        _currentInfoType = type;
        // Hidden before the rebuild; if the news data is missing or empty, the method returns with
        // the message still hidden.
        _noContentObj.SetActive(false);
        
        UpdateButtonState();

        // clear list
        for (int i = 0; i < _nodeList.Count; i++)
        {
            // Old rows are destroyed before the filtered list is rebuilt, so switching tabs leaves
            // no rows from the previous tab.
            Destroy(_nodeList[i].gameObject);
        }
        _nodeList.Clear();

        List<News> newsDataList = (List<News>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.news);
        if (newsDataList == null || newsDataList.Count <= 0)
        {
            return;
        }
        foreach (News news in newsDataList)
        {
            if (news == null || news.category_id == CategoryExternal)
            {
                continue;
            }
            if (!news.IsViewList())
            {
                continue;
            }
            // Example: on the Event tab a category 20 entry is skipped here, while on the All tab
            // the same entry is kept and shown with the maintenance tag.
            if (_currentInfoType == InfoType.Event && news.category_id != CategoryCampaign)
            {
                continue;
            }
            if (_currentInfoType == InfoType.Maintenance && news.category_id != CategoryRepair)
            {
                continue;
            }

            GameObject info = Instantiate(_nodePrefab);
            InformationNode infoNode = info.GetComponent<InformationNode>();
            infoNode.Init(news);
            // worldPositionStays false keeps the prefab's local layout under the scroll content.
            infoNode.transform.SetParent(_scrollRect.content, false);

            _nodeList.Add(infoNode);
        }
        // Each case sets its own tab's empty text; the message is visible only when no row was
        // created.
        switch (_currentInfoType)
        {
            case InfoType.All:
                _noContentObj.SetActive(_nodeList.Count <= 0);
                _noContentText.text = SystemTextManager.GetText(SystemTextManager.Keywords.no_info);
                break;
            case InfoType.Event:
                _noContentObj.SetActive(_nodeList.Count <= 0);
                _noContentText.text = SystemTextManager.GetText(SystemTextManager.Keywords.no_event_info);
                break;
            case InfoType.Maintenance:
                _noContentObj.SetActive(_nodeList.Count <= 0);
                _noContentText.text = SystemTextManager.GetText(SystemTextManager.Keywords.no_maintenance_info);
                break;
        }
    }

    private void UpdateButtonState()
    {
        // The active tab's button is made untouchable and its highlight is shown; the other two
        // buttons are touchable and unhighlighted.
        for (InfoType type = InfoType.All; type < InfoType.Max; ++type)
        {
            _TabScript[(int)type].SetTouchActive(_currentInfoType != type);
            m_ActiveTab[(int)type].SetActive(_currentInfoType == type);
        }
    }

    public override void Open(bool isFast = false)
    {
        base.Open(isFast);
        isScrollRock = true;
    }

    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();
        this.isScrollRock = false;
    }

    public void ScrollRockUntilOpenEnd()
    {
        // Outside the lock this does nothing; each call during the lock snaps the list to its top
        // (normalized position 1).
        if (!this.isScrollRock)
        {
            return;
        }
        if (this._scrollRect == null)
        {
            return;
        }
        this._scrollRect.verticalNormalizedPosition = 1;
    }

    public void OnClickReturn()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow((int)(PopupWindowManager.WindowBackType.Menu));
    }

    public void OnClickAllButton()
    {
        ShowInformation(InfoType.All);
    }

    public void OnClickEventButton()
    {
        ShowInformation(InfoType.Event);
    }

    public void OnClickMaintenanceButton()
    {
        ShowInformation(InfoType.Maintenance);
    }
}
