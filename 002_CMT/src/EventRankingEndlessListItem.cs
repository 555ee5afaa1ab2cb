/*
 * Draws one ranking row: rank, score and name texts, a card thumbnail for the first character, a
 * pin badge thumbnail, and a background colour that marks the viewer's row. Each UI reference is
 * optional and skipped when unassigned. The thumbnail loaders are created on first use and reused
 * when the item is recycled with new data.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRankingEndlessListItem : EndlessListItem
{
    [SerializeField]
    Text m_RankText;

    [SerializeField]
    Text m_PointText;

    [SerializeField]
    Text m_PlayerName;

    [SerializeField]
    Image m_IconImage;
    ThumbnailLoader m_IconLoader;

    [SerializeField]
    Image m_PinbatchImage;
    ThumbnailLoader m_PinbatchLoader;

    [SerializeField]
    Image bgImage;

    [SerializeField]
    Color myColor;

    [SerializeField]
    Color otherColor;

    /// <summary>
    /// データ設定.
    /// </summary>
    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data, dataIndex);
        // The as-cast gives null for any other data type, and the next line would then throw, so
        // the list must supply only EventRankingEndlessListItemData.
        var dataOfWorldDisc = data as EventRankingEndlessListItemData;
        var reward = dataOfWorldDisc.RewardInfo;

        if (m_RankText != null)
        {
            m_RankText.text = reward.rank.ToString();

            // Top three ranks use the larger font: rank 3 gets 32, rank 4 gets 24.
            if (reward.rank <= 3)
            {
                m_RankText.fontSize = 32;
            }
            else
            {
                m_RankText.fontSize = 24;
            }
        }

        if (m_PointText != null)
        {
            m_PointText.text = reward.score.ToString();
        }

        if (m_PlayerName != null) 
        {
            m_PlayerName.text = reward.name;
        }

        if (m_IconImage != null)
        {
            if (m_IconLoader == null)
            {
                m_IconLoader = new ThumbnailLoader();
                m_IconLoader.SetTarget(m_IconImage);
            }

            m_IconLoader.LoadThumbnail(
                ObjKind.Card,
                reward.chara_id_1
                );
        }

        if (m_PinbatchImage != null)
        {
            // A pinbatch_id of 0 or less hides the image, but the load below is still called with
            // that id.
            m_PinbatchImage.enabled = (reward.pinbatch_id > 0);
            if (m_PinbatchLoader == null)
            {
                m_PinbatchLoader = new ThumbnailLoader();
                m_PinbatchLoader.SetTarget(m_PinbatchImage);
            }

            m_PinbatchLoader.LoadThumbnail(
                ObjKind.Pinbatch,
                reward.pinbatch_id
                );
        }

        if (bgImage != null)
        {
            // Rows are matched by rank value, so every row sharing the viewer's rank gets myColor;
            // a MyRank of -1 matches no normally ranked row.
            if (dataOfWorldDisc.MyRank == reward.rank)
            {
                bgImage.color = myColor;
            }
            else
            {
                bgImage.color = otherColor;
            }
        }
        
    }
}
