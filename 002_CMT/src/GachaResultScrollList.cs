/*
 * Builds one card node per gacha result from GamePlayData's gasha_do data, laid out in a single
 * row under m_CardParent. Each node gets its card id, size and a status icon, and each result is
 * passed to CardGrowManager as grow data. After all nodes exist, nodes sharing a card id are given
 * the highest icon type among them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャ用カードスクロールリスト。
/// </summary>
public class GachaResultScrollList : MonoBehaviour
{
    [SerializeField]
    /// <summary>カードノードプレハブ。</summary>
    private GameObject m_CardNodeSrcPrefab = null;
    [SerializeField]
    /// <summary>カードノード親オブジェクト情報。</summary>
    private RectTransform m_CardParent = null;
    private const int NODE_CAPACITY = 10;
    [SerializeField]
    /// <summary>カードサイズ。</summary>
    private Vector2 m_CardSize = new Vector2(120.0f, 180.0f);

    /// <summary>カードノードリスト。</summary>
    private AppList m_CardNodeList = new AppList(NODE_CAPACITY);

    /// <summary>
    /// 初期化処理。
    /// </summary>
    private void Awake()
    {
        LoadGachaResult();
    }

    /// <summary>
    /// ガチャ結果読み込み。
    /// </summary>
    private void LoadGachaResult()
    {
        if(!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.gasha_do))
        {
            return;
        }

        //APIで取得したガチャ結果を入手
        GashaDo[] gashaDo = (GashaDo[])SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gasha_do];

        System.Collections.Generic.List<int> cardIdList = new System.Collections.Generic.List<int>();
        // ガチャの結果を当てはめる.
        for (int i = 0, max = gashaDo.Length; i < max; i++)
        {
            // Results whose prefab instance or GachaResultNode is missing are skipped, so node
            // indices can fall behind result indices.
            GameObject g = Instantiate(m_CardNodeSrcPrefab);
            if (g == null)
            {
                continue;
            }

            if (m_CardParent != null)
            {
                g.transform.SetParent(m_CardParent, false);
            }

            // The position is x = w/2 + (w + 32) * i and y = -(h/2) - 32. With the default 120x180
            // size, the first card sits at (60, -122) and the third at (364, -122).
            g.transform.localPosition = new Vector3((m_CardSize.x * 0.5f) + ((m_CardSize.x + 32.0f) * i), -(m_CardSize.y * 0.5f) - 32.0f, 0.0f);
            GachaResultNode node = g.GetComponent<GachaResultNode>();
            if (node == null)
            {
                continue;
            }

            node.IsMaster = true;
            node.SetCardId(gashaDo[i].obj_id, m_CardSize);
            // New applies only to a card the player doesn't hold, and only on the first time its
            // id appears in this result. A second copy of a new card gets LevelUp, SkillMax or Non
            // from its own data.
            node.SetStatusIcon(gashaDo[i], !UserCardData.IsHaveUserCard(gashaDo[i].obj_id) && !cardIdList.Contains(gashaDo[i].obj_id));
            if (!cardIdList.Contains(gashaDo[i].obj_id))
            {
                cardIdList.Add(gashaDo[i].obj_id);
            }
            m_CardNodeList.Add(node);

            // 成長情報の反映.
            SingletonBase<CardGrowManager>.GetInstance().AddGrowDataAndUpdateCardData(new CardGrowData(gashaDo[i]));
        }

        // For each distinct id, all its nodes get the highest IconType found among them; for
        // example, New on the first copy and Non on the second makes both New. SetIconType changes
        // the stored type, not the sprite.
        cardIdList.ForEach(
            cardId =>
            {
                List< GachaResultNode > sameCards = new List<GachaResultNode>();
                GachaResultNode.IconType targetIconType = GachaResultNode.IconType.Non;
                for ( int i = 0; i < m_CardNodeList.Count; i++ )
                {
                    GachaResultNode node = (GachaResultNode)m_CardNodeList.GetNode(i);

                    if (node.CardId == cardId)
                    {
                        sameCards.Add(node);
                    }
                }

                sameCards.ForEach(
                    t =>
                    {
                        if (targetIconType < t.CardIconType)
                        {
                            targetIconType = t.CardIconType;
                        }
                    }
                );

                sameCards.ForEach( t => t.SetIconType(targetIconType));

            }
        );

        cardIdList.Clear();
    }
}
