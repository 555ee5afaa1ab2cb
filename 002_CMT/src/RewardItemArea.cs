/*
 * Fills a reward panel. Init first activates the text area matching the reward type and passes
 * needNum to it. It then walks the reward list and, by each present's object kind, shows a card
 * with its name and count, a pin badge thumbnail with name and level, a slot in the get-item row,
 * or a parts thumbnail with its count. The card loads through a coroutine registered with
 * AppSystemManager, while the other kinds are set at once. Init only activates objects, so
 * anything an earlier call showed stays shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemArea : MonoBehaviour
{
    [SerializeField]
    private RewardTextArea m_DropArea;
    [SerializeField]
    private RewardTextArea m_IpStarArea;
    [SerializeField]
    private RewardTextArea m_IpPuzzleArea;
    [SerializeField]
    private RewardTextArea m_PointArea;
    [SerializeField]
    private RewardTextArea m_InfinityArea;
    [SerializeField]
    private RewardTextArea m_InfinityRankingArea;

    DropTotalRewardWindow.RewardType m_rewardType = DropTotalRewardWindow.RewardType.None;

    List<EventRewardInfo> m_info;

    [SerializeField]
    private GameObject m_GetRewardItem;
    [SerializeField]
    private ResultGetItem[] m_ResultGetItem;

    [SerializeField]
    private GameObject m_CardArea;
    [SerializeField]
    private CardRenderer m_CardRenderer;
    [SerializeField]
    private Text m_CardName;
    [SerializeField]
    private TextNumberViewer m_CardNum;

    /// <summary>
    /// Created by whichever of the pin badge or parts branches runs first, and bound to that
    /// branch's image only at creation.
    /// </summary>
    ThumbnailLoader m_ThumbnailLoader;
    [SerializeField]
    private AppImage m_Pinbatch;
    [SerializeField]
    private Text m_PinbatchName;
    [SerializeField]
    private AppImage m_Parts;
    [SerializeField]
    private Text m_PartsCount;
    [SerializeField]
    private TextNumberViewer m_PinbatchLevel;
    /// <summary>
    /// ドロップエリア情報の初期化
    /// </summary>
    /// <param name="type">リストの種別</param>
    /// <param name="info">リストアイテム</param>
    public void Init(DropTotalRewardWindow.RewardType type, List<EventRewardInfo> info = null, int needNum = -1)
    {
        switch(type)
        {
            // None returns before the list is read, so any info passed with it is ignored.
            case DropTotalRewardWindow.RewardType.None:
                return;
            // ドロップ報酬
            case DropTotalRewardWindow.RewardType.DropSelf:
            // DropSelf and DropFriend share one area; RewardTextArea picks the title from the
            // type.
            case DropTotalRewardWindow.RewardType.DropFriend:
                m_DropArea.gameObject.SetActive(true);
            m_DropArea.Init(type,needNum);
                break;
            // IP星報酬
            case DropTotalRewardWindow.RewardType.IpStar:
                m_IpStarArea.gameObject.SetActive(true);
                m_IpStarArea.Init(type,needNum);
                break;
            // IPパズル
            case DropTotalRewardWindow.RewardType.IpPuzzle:
                m_IpPuzzleArea.gameObject.SetActive(true);
                m_IpPuzzleArea.Init(type,needNum);
                break;
            // ポイント
            case DropTotalRewardWindow.RewardType.Point:
                m_PointArea.gameObject.SetActive(true);
                m_PointArea.Init(type,needNum);
                break;
            // infinity
            case DropTotalRewardWindow.RewardType.Infinity:
                // The Infinity areas may be absent from the prefab, in which case the area step is
                // skipped but the list is still processed.
                if(m_InfinityArea != null)
                {
                    m_InfinityArea.gameObject.SetActive(true);
                    m_InfinityArea.Init(type,needNum);
                }
                break;
            // infinity ランキング
            case DropTotalRewardWindow.RewardType.InfinityRanking:
                if(m_InfinityRankingArea != null)
                {
                    m_InfinityRankingArea.gameObject.SetActive(true);
                    m_InfinityRankingArea.Init(type,needNum);
                }
                break;
        }

        // A null list leaves only the text area set; an empty list ends the same way through the
        // loop.
        if(info == null)
        {
            return;
        }

        // Next free get-item slot. Each drop-kind present takes one in list order, so two such
        // presents fill slots 0 and 1.
        int resultIndex = 0;
        for(int i = 0; i < info.Count; i++)
        {
            switch(info[i].PresentObject.obj_kind)
            {
                // キャラ
                case 200:
                    m_CardArea.gameObject.SetActive(true);
                    // The count is set right away, while the card image and name arrive later from
                    // the registered coroutine.
                    AppSystemManager.GetInstance().RegisterCoroutine(SetCard(info[i].PresentObject.obj_id));
                    if(m_CardNum != null)
                    {
                        m_CardNum.SetValue(info[i].PresentObject.obj_value);
                    }
                    break;
                // Pinbatch
                case 240:
                    m_Pinbatch.gameObject.SetActive(true);
                    if(m_ThumbnailLoader == null)
                    {
                        m_ThumbnailLoader = new ThumbnailLoader();
                        m_ThumbnailLoader.SetTarget(m_Pinbatch);
                    }
                    m_ThumbnailLoader.LoadThumbnail(ObjKind.Pinbatch, info[i].PresentObject.obj_id);
                    PinbatchMasterData pinbatchMaster = PinbatchMasterData.GetMasterDataByPinbatchId(info[i].PresentObject.obj_id);
                    // Name and level are filled only when the master lookup returns a non-zero id;
                    // the thumbnail load above is requested either way.
                    if(pinbatchMaster.pinbatch_id != 0)
                    {
                        if(m_PinbatchName != null)
                        {
                            m_PinbatchName.text = pinbatchMaster.name;
                        }
                        if(m_PinbatchLevel != null)
                        {
                            m_PinbatchLevel.SetValue(pinbatchMaster.level);
                        }
                    }
                    break;
                // ドロップ要素
                case 100:
                case 110:
                case 120:
                case 210:
                    if(m_GetRewardItem != null)
                    {
                        m_GetRewardItem.SetActive(true);
                    }
                    // m_ResultGetItem needs at least as many entries as there are drop-kind
                    // presents in the list.
                    m_ResultGetItem[resultIndex].gameObject.SetActive(true);
                    m_ResultGetItem[resultIndex].Set(info[i].PresentObject);
                    resultIndex++;
                    break;
                // パーツ
                case 260:
                    m_Parts.gameObject.SetActive(true);
                    if(m_ThumbnailLoader == null)
                    {
                        m_ThumbnailLoader = new ThumbnailLoader();
                        m_ThumbnailLoader.SetTarget(m_Parts);
                    }
                    m_ThumbnailLoader.LoadThumbnail(AppDefine.PresentKind.PartsSmall, AppDefine.ItemCategory.None, info[i].PresentObject.obj_id);
                    // "{0:n0}" adds group separators and no decimals; under an en-US culture 12345
                    // becomes "12,345".
                    m_PartsCount.text = string.Format("{0:n0}", info[i].PresentObject.obj_value);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a temporary CharaDataPack from a UserCardData holding the card id and fixed remaining
    /// arguments, waits until it has loaded, renders it, and then sets the name from master data.
    /// </summary>
    private IEnumerator SetCard(int card_id)
    {
        CharaDataPack charaData = new CharaDataPack();

        UserCardData userCardData = new UserCardData(
            card_id, 0, false, 0
        );

        charaData.Load(userCardData, false);

        while (charaData.IsLoading)
        {
            yield return null;
        }

        // The renderer is set only when loading produced a positive id, and its second argument is
        // true for Villains rarity.
        if (charaData.CharaId > 0)
        {
            if (m_CardRenderer != null)
            {
                m_CardRenderer.Set(charaData, charaData.Rarity == CardDataDefine.Rarity.Villains);
            }
            yield return null;
        }
        // The name comes from master data by card_id and is set whether or not the load succeeded.
        CardMasterData data = CardMasterData.GetMasterData(card_id);
        if(m_CardName != null)
        {
            m_CardName.text = data.CharaName;
        }
    }
}
