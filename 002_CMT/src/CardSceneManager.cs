/*
 * Drives the card list scene. On start it reads the scene change parameters, initializes the
 * layout once the card area controller exists, and takes a snapshot of the current main card and
 * party. User actions open filter, sort and order controls or switch between the Normal, Villains
 * and PartyChange layouts. Leaving the scene or a layout first sends, through coroutines, only
 * what changed since the snapshot plus the new-card flags, and then changes scene or layout.
 * IsSceneInitialized reports ready only after both OnStartScene and the layout coroutine have
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardSceneManager : SingletonMonoBehaviour<CardSceneManager>, IAppSceneSystemEventListener
{
    [SerializeField]
    private CardSceneLayouter m_Layout = null;
    /// <summary>
    /// Main card id read at scene start or last confirmed by a successful send; -1 until
    /// OnStartScene runs. UpdateMainCard compares the selection against it.
    /// </summary>
    public int LastMainCardId { get; set; }

    /// <summary>
    /// m_IsInitialized is set by OnStartScene and m_IsInitialziedCard by the layout coroutine;
    /// IsSceneInitialized needs both.
    /// </summary>
    private bool m_IsInitialized = false;
    private bool m_IsInitialziedCard = false;

    /// <summary>
    /// Where Back leads and which map view mode to restore there; -1 means no view mode was passed.
    /// </summary>
    private AppSystemManager.SceneId m_BackScene = AppSystemManager.SceneId.None;
    private int m_BackViewMode = -1;

    /// <summary>
    /// Party order at scene start or at the last send, used by UpdateParty to detect changes.
    /// </summary>
    private List<int> m_LastPartyCardIdList = null;

    public CardSceneManager()
    {
        m_BackScene = AppSystemManager.SceneId.None;
        m_BackViewMode = -1;
        LastMainCardId = -1;
    }

    protected override void Initialize()
    {
    }

    protected override void Release()
    {
    }

    /// <summary>
    /// Polls at each end of frame until the CardAreaController singleton exists. It then
    /// initializes the layout and waits while a layout change it started is in progress. The card
    /// part is marked ready even when m_Layout is unset.
    /// </summary>
    private IEnumerator InitCardList(CardSceneLayouter.ViewMode initViewMode)
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        while (!SingletonMonoBehaviour<CardAreaController>.IsExist)
        {
            yield return wait;
        }

        if (m_Layout != null)
        {
            m_Layout.Init();
            if (m_Layout.ChangeLayout(initViewMode, false))
            {
                while (m_Layout.IsChanging)
                {
                    yield return wait;
                }
            }
        }
        m_IsInitialziedCard = true;
    }

    protected void Update()
    {
        if (!m_IsInitialized)
        {
            return;
        }

    }

    public void OnQuitScene()
    {
    }

    public void OnStartScene()
    {
        // Reads the initial view mode (default Normal), the scene to return to (default NormalMap)
        // and the map view mode to restore there (default -1, meaning none).
        CardSceneLayouter.ViewMode initViewMode = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().GetSceneChangeParam<CardSceneLayouter.ViewMode>((int)AppSystemManager.SceneChangeParam.Scene_SubId, CardSceneLayouter.ViewMode.Normal);
        m_BackScene = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().GetSceneChangeParam<AppSystemManager.SceneId>((int)AppSystemManager.SceneChangeParam.Scene_TargetId, AppSystemManager.SceneId.NormalMap);
        m_BackViewMode = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().GetSceneChangeParam<int>((int)AppSystemManager.SceneChangeParam.ViewMode, -1);

        StartCoroutine(InitCardList(initViewMode));

        // Stores the main card id and a copy of the party list so leaving can detect changes; if
        // there is no party data, the snapshot stays null.
        LastMainCardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
        CharacterParty characterParty = (CharacterParty)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.party_card);
        m_LastPartyCardIdList = null;
        if (characterParty != null)
        {
            m_LastPartyCardIdList = new List<int>(characterParty.character_party);
        }
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlayBgm(SoundFileSettingMasterData.SoundFileIds.BGM_Card);

        m_IsInitialized = true;
    }
    public bool IsSceneInitialized()
    {
        return (m_IsInitialized && m_IsInitialziedCard);
    }

    public void OnSuspend()
    {
    }

    public void OnResume()
    {
    }

    public bool OnClickBackButton()
    {
        OnReturn();
        return true;
    }

    public void OnChangeToVillains()
    {
        if (m_Layout == null) { return; }

        StartCoroutine(OnChangeToVillainsCoroutine());
    }

    /// <summary>
    /// The main card selection is sent before the layout switches to Villains.
    /// </summary>
    private IEnumerator OnChangeToVillainsCoroutine()
    {
        yield return StartCoroutine(UpdateMainCard());

        m_Layout.ChangeLayout(CardSceneLayouter.ViewMode.Vilalins, true);
    }

    public void OnClickFilteringButton()
    {
        CardSeriesChoiceWindow seriesChoiceWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardSeriesChoice, null, PopupWindowManager.WindowBackType.Default) as CardSeriesChoiceWindow;
        if (seriesChoiceWindow != null)
        {
            seriesChoiceWindow.OnClickedIconCallback = OnSelectedIp;
        }
    }

    public void OnClickSortButton()
    {
        if (m_Layout == null) { return; }

        // The current visible skill and sort type go in as the window's init parameter, and the
        // choice comes back through OnSelectedSortType.
        CardSortingWindow sortWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardSorting, m_Layout.CurrentVisibleSkillAndSortType, PopupWindowManager.WindowBackType.Default) as CardSortingWindow;
        if (sortWindow != null)
        {
            sortWindow.OnClosedCallback = OnSelectedSortType;
        }

    }

    public void OnClickOrderButton()
    {
        if (m_Layout == null) { return; }

        // Flips between ascending and descending order.
        m_Layout.ChangeOrder(!m_Layout.IsDescendingOrder);
    }

    public void OnReturn()
    {
        if (m_Layout == null) { return; }

        StartCoroutine(OnReturnCoroutine());
    }

    public void OnToGachaScene()
    {
        if (m_Layout == null) { return; }

        StartCoroutine(OnToGachaSceneCoroutine());
    }

    /// <summary>
    /// Back behaviour depends on the layout. Normal saves the main card and new flags, then leaves
    /// for m_BackScene. Villains saves the party and returns to the Normal layout without leaving.
    /// PartyChange saves the party and new flags, then goes back to the map in the VillainsParty
    /// view. Any other mode does nothing.
    /// </summary>
    private IEnumerator OnReturnCoroutine()
    {
        if (m_Layout.CurrentViewMode == CardSceneLayouter.ViewMode.Normal)
        {
            yield return StartCoroutine(UpdateMainCard());
            yield return StartCoroutine(UpdateIsNew());
            UserCardData.CheckNewCardAll();

            // The stored view mode is forwarded only when one was passed in and the target is one
            // of the two map scenes.
            if (m_BackViewMode != -1)
            {
                if (m_BackScene == AppSystemManager.SceneId.NormalMap 
                  ||m_BackScene==AppSystemManager.SceneId.IPMap)
                {
                    SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam((int)AppSystemManager.SceneChangeParam.Scene_SubId, m_BackViewMode);
                }
            }
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(m_BackScene);
        }
        else if (m_Layout.CurrentViewMode == CardSceneLayouter.ViewMode.Vilalins)
        {
            yield return StartCoroutine(UpdateParty());

            m_Layout.ChangeLayout(CardSceneLayouter.ViewMode.Normal, true);
        }
        else if (m_Layout.CurrentViewMode == CardSceneLayouter.ViewMode.PartyChange)
        {
            yield return StartCoroutine(UpdateParty());
            yield return StartCoroutine(UpdateIsNew());
            UserCardData.CheckNewCardAll();

            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam((int)AppSystemManager.SceneChangeParam.Scene_SubId, MapManager.ViewMode.VillainsParty);
            MapUtils.BackMapScene();
        }
    }

    private IEnumerator OnToGachaSceneCoroutine()
    {
        yield return StartCoroutine(UpdateMainCard());
        yield return StartCoroutine(UpdateIsNew());
        UserCardData.CheckNewCardAll();

        GachaUtils.CheckMentenanceAndChangeScene(null);
    }

    private void OnSelectedIp(int ipId)
    {
        if (m_Layout == null) { return; }

        m_Layout.FilterByIp(ipId);
    }

    private void OnSelectedSortType(Dictionary<int, object> sortTypeDic)
    {
        if (m_Layout == null) { return; }

        m_Layout.SetVisibleSkillAndSortType(sortTypeDic);
    }

    /// <summary>
    /// Sends the main card only if the selection differs from LastMainCardId, then polls until the
    /// API manager is idle. LastMainCardId and the cached main card update only on a successful
    /// packet, so a failed send leaves them as they were and the next call sends again.
    /// </summary>
    private IEnumerator UpdateMainCard()
    {
        int selectedCardId = SingletonMonoBehaviour<CardAreaController>.GetInstance().CurrentSelectedMainCardId;
        if (LastMainCardId == selectedCardId)
        {
            yield break;
        }

        Connections connect = new Connections();
        int iPacketNumber = connect.UpdateCharacterMain(selectedCardId);

        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        if (iPacketNumber >= 0)
        {
            if (HTTP.PacketSuccession(iPacketNumber))
            {
                LastMainCardId = selectedCardId;
                CharacterMain main = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
                if (main != null)
                {
                    main.main_id = selectedCardId;
                    SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.main_card, main);
                }
                SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSingleSpecialSkillUsed();
            }
        }
    }

    /// <summary>
    /// Sends the party only when it differs from the snapshot. isChange starts true and is cleared
    /// on any difference, so true means unchanged. With a snapshot of [3,5], the list [3,5] is
    /// skipped while [5,3] or [3,5,7] is sent. A null snapshot counts as empty, so an empty party
    /// is not sent. The snapshot is replaced before sending, and no reply is awaited.
    /// </summary>
    private IEnumerator UpdateParty()
    {
        int lastCount = 0;
        if (m_LastPartyCardIdList != null)
        {
            lastCount = m_LastPartyCardIdList.Count;
        }

        bool isChange = true;
        List<int> nowIdList = SingletonMonoBehaviour<CardAreaController>.GetInstance().CurrentSelectedPartyCardIdList;
        if (lastCount != nowIdList.Count)
        {
            isChange = false;
        }
        for (int i = 0; i < Mathf.Min(lastCount, nowIdList.Count); i++)
        {
            // 要素数が一致してるかつIDが同じなら変更無し
            if (m_LastPartyCardIdList[i] != nowIdList[i])
            {
                isChange = false;
                break;
            }
        }

        if (isChange) { yield break; }

        m_LastPartyCardIdList = new List<int>(nowIdList);

        Connections connect = new Connections();
        connect.UpdateCharacterParty(nowIdList);

        SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetMyParty(nowIdList);
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.Villains);
   }

    /// <summary>
    /// Sends the ids of every card currently flagged new, even an empty list. It then waits until
    /// the API manager is idle, plus one end of frame.
    /// </summary>
    private IEnumerator UpdateIsNew()
    {
        Connections connect = new Connections();
        int iPacketNumber = -1;
        List<UserCardData> newCardList = UserCardData.UserCardDataList.FindAll((UserCardData t) => { return t.IsNewCard; });
        List<int> newCardIdList = new List<int>();
        foreach (UserCardData data in newCardList)
        {
            newCardIdList.Add(data.CardId);
        }
        iPacketNumber = connect.UpdateNewCharacterState(newCardIdList);
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) { yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);}

        yield return new WaitForEndOfFrame();

        connect = null;
        if (HTTP.PacketSuccession(iPacketNumber))
        {
        }
    }

    public void OnTradedStock()
    {
        if (m_Layout != null)
        {
            m_Layout.UpdateMedalPossessionNum();
        }
    }

    /// <summary>
    /// After a card trade, refreshes the medal count and the card area, and marks the main card
    /// using the id held in the player data.
    /// </summary>
    public void OnTradedCard()
    {
        if (m_Layout != null)
        {
            m_Layout.UpdateMedalPossessionNum();
            m_Layout.UpdateCardArea();
            m_Layout.OnChangedMainCard(SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId());
        }
    }
}
