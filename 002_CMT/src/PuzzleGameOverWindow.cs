/*
 * Shows the game-over popup for a puzzle stage and, in the same window, an assist-card panel that
 * compares the player's main card with the stage's suggested card. Open reads LifeManager to
 * choose between the retry button and the shop button. When hearts run out, Open also fetches the
 * present list asynchronously to decide whether the gift group is shown. After base.Open,
 * SetMainCard starts the LoadCard coroutine, which fills the main card panel and then calls
 * SetSuggestCard once m_MainCardId is updated, because the set button's state compares against it.
 * The set button can replace the main card through a server call, which reloads both panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using AppDefine;


public class PuzzleGameOverWindow : PopupWindowBase
{
    [SerializeField]
    GameObject m_HeartMinusParent = null;   // ハートマイナスを表示制御しているもの

    [SerializeField]
    Text m_RemainingHeartText = null;       // 残りハート

    [SerializeField]
    Text m_LifeLackText = null;             // 残りハートなし

    [SerializeField]
    GameObject _retryButton = null;
    [SerializeField]
    GameObject _shopButton = null;

    [SerializeField]
    GameObject _groupCenter = null; // いずれかのギフト受け取りがあれば有効になります

    // ▲ライフ残機


    // ▼アシストカード

    protected int m_MainCardId = 0;

    [SerializeField]
    CardRenderer m_MainCardImage;

    [SerializeField]
    Text m_MainCardName = null;

    [SerializeField]
    SkillLevelPlate m_MainCardSkillLevel = null;

    [SerializeField]
    Text m_MainCardSkillText = null;

    [SerializeField]
    AppImage m_SuggestCardImage;

    [SerializeField]
    Text m_SuggestCardName = null;

    [SerializeField]
    SkillLevelPlate m_SuggestCardSkillLevel = null;

    [SerializeField]
    Text m_SuggestCardSkillText = null;

    /// <summary>
    /// Created on first use in ChangeSuggestCard and bound once to m_SuggestCardImage; later calls
    /// reuse it for each new thumbnail.
    /// </summary>
    ThumbnailLoader m_ThumbnailLoader;

    [SerializeField]
    Image m_SetButtonNonActive = null;

    [SerializeField]
    Text m_SuggestSetActiveText = null;

    [SerializeField]
    Text m_suggestSetInactiveButton = null;

    /// <summary>
    /// User card record looked up for the suggested id; its CardId decides whether the set button
    /// switches the main card or opens the recommend popup.
    /// </summary>
    protected UserCardData m_suggestCard;
    /// <summary>
    /// Suggested id taken from stage master data, -1 until ChangeSuggestCard runs; used for the
    /// thumbnail, name, detail and recommend popups even when m_suggestCard has no positive CardId.
    /// </summary>
    protected int m_suggestCardid = -1;
    /// <summary>
    /// Special-skill data for the selected event, stored by SetSuggestCard and read by
    /// SortSuggestCard to rank cards with the special skill first.
    /// </summary>
    SpecialSkillManager.EventGroup m_evSpSkillData = null;

    // ▲アシストカード

    /// <summary>
    /// 開く
    /// </summary>
    public override void Open(bool isFast = false)
    {
        // With infinite life no heart is consumed, so the heart-minus display is hidden and the
        // else branch shows retry without touching the heart texts.
        bool infinity = SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife;
        
        if( m_HeartMinusParent != null )
        {
            m_HeartMinusParent.SetActive( !infinity );   // ハートの状態を加味して減算分は表示しない
        }

        if ( !infinity )
        {
            // Hearts left once this failure costs one. Example: CurrentTotalLife 1 gives remain 0,
            // not lacking, so the count and retry show; CurrentTotalLife 0 gives -1, lacking, so
            // the count hides and the lack text and shop button show.
            int remain = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife - 1;
            bool lackage = 0 > remain;

            // 残機
            if( m_RemainingHeartText != null )
            {
                m_RemainingHeartText.text = remain.ToString();
                m_RemainingHeartText.gameObject.SetActive( false == lackage );
            }
            
            // 残機なし
            if( m_LifeLackText != null )
            {
                m_LifeLackText.enabled = lackage;
            }

            if( _retryButton != null )
            {
                _retryButton.SetActive( !lackage );
            }
            if( _shopButton != null )
            {
                _shopButton.SetActive( lackage );
            }
            if( _groupCenter != null )
            {
                // The gift group starts hidden on every path; only OnFetchPresentList can turn it
                // on, and it is only requested when hearts are lacking.
                _groupCenter.SetActive( false );
            }

            if( lackage )
            {                
                // The request is asynchronous, so the window opens before the reply and the gift
                // group can appear after opening.
                FetchPresentList( OnFetchPresentList );
            }
        }
        else
        {
            if( _retryButton != null )
            {
                _retryButton.SetActive( true );
            }
            if( _shopButton != null )
            {
                _shopButton.SetActive( false );
            }
            if( _groupCenter != null )
            {
                _groupCenter.SetActive( false );
            }
        }

        base.Open(isFast);

        SetMainCard();
    }

    /// <summary>
    /// Requests the first 100 presents at offset 0, then calls back with a copy of the received
    /// list and true, or with null and false when the reply is null or flagged as an error;
    /// presents past the first 100 are never checked.
    /// </summary>
    private void FetchPresentList( Action<List<PresentInfo>, bool> callback )
    {                                                   
        Dictionary<string, object> sendParam = ApiDataManager.RequestParam();                
        sendParam["limit"] = 100;
        sendParam["offset"] = 0;
        
        Connections connect = new Connections();
        
        int packetNumber = connect.CallAPI<PresentInfo>( ApiDefine.present_list, ( List<PresentInfo> _listData, bool isError ) => 
        {                                                           
            if( _listData == null || isError )
            {
                Debug.LogError("通信失敗 ....");
                
                callback?.Invoke( null, false );
                return;
            }
            
            callback?.Invoke( new List<PresentInfo>(_listData), true );
            return;                        
        }, sendParam );
    }

    // PresentListの取得完了
    //   一つでもCoinギフトがあれば有効
    private void OnFetchPresentList( List<PresentInfo> presents, bool result )
    {
        // A failed fetch leaves the gift group hidden.
        if( !result )
        {
            if( _groupCenter != null )
            {
                _groupCenter.SetActive( false );
            }
            
            return;
        }
        
        bool enable = false;

        // FindIndex returns -1 when no present has obj.obj_kind equal to 100, including on an
        // empty list, so one match is enough to enable the group.
        enable = -1 != presents.FindIndex( t => 100 == t.obj.obj_kind );
        if( _groupCenter != null )
        {
            _groupCenter.SetActive( enable );
        }
    }

    /// <summary>
    /// 撤退ボタン
    /// </summary>
    public void OnRetireStage()
    {
        // The stage is returned to through PuzzleManager before this window destroys itself.
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().ReturnStage();
        CloseAndDestroy();
    }

    /// <summary>
    /// リトライボタン
    /// </summary>
    public void OnRetryStage()
    {
        // Passes false as the second argument, where PuzzleRetryWindow passes true for the same
        // call.
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().RetryStage(this, false);
    }


    // ▼ショップ

    /// <summary>
    /// ショップボタン
    /// </summary>
    public void OnOpenShop()
    {
        // TempInitParam is a static dictionary shared by every PushWindow caller, so it is cleared
        // to keep stale keys from reaching the shop.
        PopupWindowManager.TempInitParam.Clear();

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.ShopMain, PopupWindowManager.TempInitParam );
    }

    /// <summary>
    /// もらったギフトボタン
    /// </summary>
    public void OnOpenPresent()
    {
        // Unlike the shop, the mail window is pushed with null instead of TempInitParam.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.MailInfo, null );
    }

    // ▲ショップ


    // ▼アシストカード

    private void SetMainCard()
    {
        // Without a main card renderer nothing is loaded, and the suggest panel stays empty as
        // well, since SetSuggestCard is reached only from LoadCard.
        if( m_MainCardImage == null )
        {
            return;
        }

        // メイン(表)
        int mainCardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
        UserCardData mainCard = UserCardData.GetUserCardData( mainCardId );

        // When the lookup returns a record for another id, a placeholder UserCardData for
        // mainCardId is built so LoadCard still has data to render.
        if ( mainCard.card_id != mainCardId )
        {
            mainCard = new UserCardData(mainCardId, 0, false, 0);
        }

        // Ids of 0 or less skip loading; m_IsPrepared is cleared here and set again by LoadCard
        // when it finishes.
        if (mainCardId > 0)
        {
            m_IsPrepared = false;

            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadCard(mainCardId, mainCard));
        }
    }
    
    protected virtual IEnumerator LoadCard(int cardId, UserCardData userCardData)
    {
        // The same card is already shown, so the panel is kept, the loading overlay is hidden and
        // the suggest panel is not refreshed.
        if (m_MainCardId == cardId)
        {
            m_IsPrepared = true;

            LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);
            yield break;
        }

        LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);

        CharaDataPack charaData = new CharaDataPack();
        // A fresh pack is released and one frame passes before Load; the loop then yields each
        // frame until IsLoading turns false.
        charaData.Release();

        yield return null;

        charaData.Load(userCardData, true);

        while (charaData.IsLoading)
        {
            yield return null;
        }

        if (charaData.CharaId > 0)
        {
            if (m_MainCardImage != null)
            {
                // The second argument is true only for Villains rarity.
                m_MainCardImage.Set(charaData, charaData.Rarity == CardDataDefine.Rarity.Villains);
            }

            yield return null;
        }

        // Name, skill plate and skill text are filled only when master data has a positive CardId;
        // skill level comes from the user record, rarity from master data.
        CardMasterData data = CardMasterData.GetMasterData(cardId);
        if (data.CardId > 0)
        {
            if (m_MainCardName != null)
            {
                m_MainCardName.text = data.CharaName;
            }

            if (m_MainCardSkillLevel != null)
            {
                m_MainCardSkillLevel.SetSkillLevel(userCardData.GetSkillLevel());
                m_MainCardSkillLevel.SetRarity(data.Rare);
            }

            if (m_MainCardSkillText != null)
            {
                m_MainCardSkillText.text = data.GetSkillMasterData().SkillDiscription;
            }
        }

        // Stored only after loading, so a later call with the same id takes the early exit above.
        m_MainCardId = cardId;

        m_IsPrepared = true;

        LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);

        // The suggest panel is refreshed last so its set-button state compares against the id just
        // stored.
        SetSuggestCard();
    }


    public void SetSuggestCard()
    {
        // Event special-skill data is stored before the suggest coroutine starts.
        m_evSpSkillData = SpecialSkillManager.GetInstance().GetEventSpecialSkillDatas( PuzzleStageSelectInfo.GetInstance().SelectEventId );
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(ChangeSuggestCard());
    }

    private IEnumerator ChangeSuggestCard()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        
        // With no user cards loaded the suggest panel is left untouched.
        if (UserCardData.UserCardDataList == null || UserCardData.UserCardDataList.Count <= 0)
        {
            yield break;
        }
        
        // All exclusion buttons are disabled from the stage lookup until the end of the frame,
        // then re-enabled before the panel is filled.
        ExclusionButton.SetAllTouchEnable(false);
        
        m_suggestCardid=StageMasterData.GetData(
            PuzzleStageSelectInfo.GetInstance().SelectEventType,
            PuzzleStageSelectInfo.GetInstance().SelectEventId,
            PuzzleStageSelectInfo.GetInstance().SelectStageId
            ).best_chara_id;
        
        m_suggestCard=UserCardData.GetUserCardData(m_suggestCardid);
        
        yield return wait;

        ExclusionButton.SetAllTouchEnable(true);
        
        if (m_ThumbnailLoader == null)
        {
            m_ThumbnailLoader = new ThumbnailLoader();
            m_ThumbnailLoader.SetTarget(m_SuggestCardImage);
        }

        m_ThumbnailLoader.LoadThumbnail(PresentKind.Card, ItemCategory.None, m_suggestCardid, false);

        CardMasterData data = CardMasterData.GetMasterData(m_suggestCardid);
        if (data.CardId > 0)
        {
            if (m_SuggestCardName != null)
            {
                m_SuggestCardName.text = data.CharaName;
            }

            if (m_SuggestCardSkillLevel != null)
            {
                // The skill plate shows only when the suggested user record has a positive CardId;
                // otherwise it is hidden while name and skill text still come from master data.
                if (m_suggestCard.CardId > 0)
                {
                    m_SuggestCardSkillLevel.gameObject.SetActive(true);
                    m_SuggestCardSkillLevel.SetSkillLevel(m_suggestCard.GetSkillLevel());
                    m_SuggestCardSkillLevel.SetRarity(data.Rare);
                }
                else
                {
                    m_SuggestCardSkillLevel.gameObject.SetActive(false);
                }
            }

            if (m_SuggestCardSkillText != null)
            {
                m_SuggestCardSkillText.text = data.GetSkillMasterData().SkillDiscription;
            }
        }

        // If the suggestion differs from the main card, the non-active overlay and inactive label
        // hide and the active label shows; if they match, all three flip to mark the suggestion as
        // already set.
        if (m_MainCardId != m_suggestCard.CardId)
        {
            if (m_SetButtonNonActive != null)
            {
                m_SetButtonNonActive.gameObject.SetActive(false);
            }

            if (m_SuggestSetActiveText != null)
            {
                m_SuggestSetActiveText.gameObject.SetActive(true);
            }

            if (m_suggestSetInactiveButton != null)
            {
                m_suggestSetInactiveButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (m_SetButtonNonActive != null)
            {
                m_SetButtonNonActive.gameObject.SetActive(true);
            }

            if (m_SuggestSetActiveText != null)
            {
                m_SuggestSetActiveText.gameObject.SetActive(false);
            }

            if (m_suggestSetInactiveButton != null)
            {
                m_suggestSetInactiveButton.gameObject.SetActive(true);
            }
        }
    }

    public void OnSetButton()
    {
        // Nothing happens when the suggestion is already the main card.
        if (m_MainCardId == m_suggestCard.CardId)
        {
            return;
        }
        if (m_suggestCard.CardId > 0)
        {
            StartCoroutine(ChangeMainCardToSuggestCard());
        }
        else
        {
            // When the suggested user record has no positive CardId, the recommend popup opens
            // with m_suggestCardid under key 2.
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(2, m_suggestCardid);

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Recommend, PopupWindowManager.TempInitParam);
        }
    }

    private IEnumerator ChangeMainCardToSuggestCard()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        if (m_suggestCard.CardId > 0)
        {
            Connections connection = new Connections();
            int packetNumber = connection.UpdateCharacterMain(m_suggestCard.CardId);
            // A negative packet number skips the wait and the local update, but the panel is still
            // reloaded below.
            if (packetNumber >= 0)
            {                // 通信中表示
                // Polls every ApiDataManager.CONNECTION_WAIT seconds while the API manager is
                // busy, then waits one end of frame before checking the packet result.
                while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                {
                    yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT );
                }

                yield return wait;

                if (HTTP.PacketSuccession(packetNumber))
                {
                    CharacterMain mainCard = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
                    if (mainCard != null)
                    {
                        // Local main card data changes only after the server reports success for
                        // this packet.
                        mainCard.main_id = m_suggestCard.CardId;

                        SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.main_card, mainCard);
                    }
                }
            }
        }

        // Same placeholder rule as SetMainCard: a record for a different id is replaced with a
        // fresh UserCardData.
        UserCardData userCard = UserCardData.GetUserCardData(m_suggestCard.CardId);

        if (userCard.card_id != m_suggestCard.CardId)
        {
            userCard = new UserCardData(m_suggestCard.CardId, 0, false, 0);
        }

        if (m_suggestCard.CardId > 0)
        {
            m_IsPrepared = false;

            // Started with StartCoroutine, so it stops if this window's object is destroyed or
            // deactivated; LoadCard ends by calling SetSuggestCard, which sets the button state
            // again.
            StartCoroutine(LoadCard(m_suggestCard.CardId, userCard));
        }

        // The buttons switch to the already-set state at once, before LoadCard finishes and
        // whatever the server result was.
        if (m_SetButtonNonActive != null)
        {
            m_SetButtonNonActive.gameObject.SetActive(true);
        }

        if (m_SuggestSetActiveText != null)
        {
            m_SuggestSetActiveText.gameObject.SetActive(false);
        }

        if (m_suggestSetInactiveButton != null)
        {
            m_suggestSetInactiveButton.gameObject.SetActive(true);
        }
    }

    public void OnMainCardDetail()
    {
        ShowCardDetail(m_MainCardId);
    }

    public void OnSuggestCardDetail()
    {
        ShowCardDetail(m_suggestCardid);
    }

    public void ShowCardDetail(int card_id)
    {
        // Ids of 0 or less open nothing, which covers the initial -1 of m_suggestCardid and a main
        // card id of 0.
        if (card_id > 0)
        {
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(2, card_id);
            PopupWindowManager.TempInitParam.Add(4, true);

            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardDetail, PopupWindowManager.TempInitParam);
        }
    }


    /// <summary>
    /// Comparator: cards with the event special skill come first when m_evSpSkillData is set, then
    /// higher skill level, then higher rarity value, then lower CardId. Example: levels 3 and 5
    /// return 5 - 3 = 2, so the level 5 card sorts first.
    /// </summary>
    private int SortSuggestCard(UserCardData c1, UserCardData c2)
    {
        if (m_evSpSkillData != null)
        {
            bool c1special = m_evSpSkillData.IsHaveSpecialSkill(c1.CardId);
            bool c2special = m_evSpSkillData.IsHaveSpecialSkill(c2.CardId); 
            if (c1special != c2special)
            {
                if (c1special == true)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
        }

        int c1Level = c1.GetSkillLevel();
        int c2Level = c2.GetSkillLevel();
        if (c1Level != c2Level)
        {
            return (c2Level - c1Level);
        }

        int c1Rare = (int)c1.Rarity;
        int c2Rare = (int)c2.Rarity;
        if(c1Rare != c2Rare)
        {
            return (c2Rare - c1Rare);
        }

        // Ascending CardId is the last tiebreak, returning 0 only for the same id.
        return (c1.CardId - c2.CardId);
    }

    // ▲アシストカード
}
