/*
 * Fills one friend high-score row from a RankingInfo: the player icon, the score and a localized
 * rank label, skipping any UI reference that is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンドお互いの最高得点のノード
/// </summary>
public class FriendHighScoreNode : MonoBehaviour
{
	// 初期設定する時に静的にくっつける物
	[SerializeField]
	private PlayerIconViewer m_IconViewer;
	[SerializeField]
	private NumberViewer m_HighScore;
	[SerializeField]
	private Text m_RankText;
    //================================================================================
    // リファレンス
    //================================================================================
    private RankingInfo m_RankInfo;//ランキング情報

    //================================================================================
    // ランキング情報をセットしノードを設定
    //================================================================================
    /// <summary>
    /// ランキング情報をセットしノードを設定
    /// </summary>
    public void Set(RankingInfo info)
    {
        m_RankInfo = info;

        if (m_IconViewer != null)
        {
            // Without an SNS icon URL, the icon is drawn from the first character's id and skill
            // level; otherwise it comes from the URL together with the encrypted user id.
            if (string.IsNullOrEmpty(info.sns_icon_url))
            {
                m_IconViewer.Set(info.name ,info.chara_id_1, info.chara_skill_level_1);
            }
            else
            {
                m_IconViewer.Set(info.name, info.sns_icon_url, info.crypted_user_id);
            }
        }

		if (m_HighScore != null)
        {
			m_HighScore.SetValue(info.score, false, false);
        }
			
		if (m_RankText != null)
		{
			// The rank number is inserted into the fmt_rank format string from the system text
			// table.
			m_RankText.text = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.fmt_rank), info.rank);
		}
    }
}
