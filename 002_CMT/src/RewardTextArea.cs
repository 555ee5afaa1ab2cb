/*
 * Sets up one reward area. Init turns on the friend or self title for the drop types and shows
 * needNum as the count. It also treats needNum as a rank, picking a rank sprite and, for rank 4
 * and up, showing the rank number. Titles are only ever switched on here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardTextArea : MonoBehaviour
{
    // 友人報酬タイトル
    [SerializeField]
    private GameObject m_TitleFriend;
    // 自身報酬タイトル
    [SerializeField]
    private GameObject m_TitleSelf;
    
    // 報酬数枚数
    [SerializeField]
    private TextNumberViewer m_DropNum;

    #region ランキング
    /// <summary>
    /// Serializable so that the image, number and sprites appear as one group in the inspector.
    /// </summary>
    [Serializable]
    class RankingParam
    {
        public Image image;
        public NumberViewer number;
        public Sprite[] sprites;
    }
    [SerializeField]
    private RankingParam _ranking;
    #endregion


    /// <summary>
    /// エリアの初期化
    /// </summary>
    public void Init(DropTotalRewardWindow.RewardType type, int needNum = -1)
    {
        if(type == DropTotalRewardWindow.RewardType.DropFriend && m_TitleFriend != null)
        {
            m_TitleFriend.SetActive(true);
        }
        if(type == DropTotalRewardWindow.RewardType.DropSelf && m_TitleSelf != null)
        {
            m_TitleSelf.SetActive(true);
        }
        if(needNum > 0 && m_DropNum != null)
        {
            m_DropNum.SetValue(needNum);
        }

        // The same needNum is read as a rank, so any positive value also drives the ranking
        // display.
        int rank = needNum;

        if(_ranking.image != null && rank > 0)
        {
            // The rank is clamped to the last sprite. With three sprites, rank 1 uses index 0,
            // rank 3 uses index 2, and rank 7 also uses index 2.
            _ranking.image.sprite = _ranking.sprites[Mathf.Min(rank - 1, _ranking.sprites.Length - 1)];
            // Ranks 1 to 3 rely on the sprite alone, while rank 4 and above also show the number.
            if(rank >= 4)
            {
                _ranking.number.gameObject.SetActive(true);
                _ranking.number.SetValue(rank);
            }
            else
            {
                _ranking.number.gameObject.SetActive(false);
            }
        }
    }
}
