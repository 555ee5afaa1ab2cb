/*
 * Draws one friend-ranking entry as a scroll-list row: name, score, last-login kind, player icon,
 * equipped pin badge and rank. SetData reads the RankingInfo from FriendRankingEndlessListItemData
 * and finishes by calling SetRanking. SetTargetIcon and SetFrameActive are separate calls, one for
 * the ranking target icon and one for coloring the player's own row. Most view references are
 * null-checked, so a row with some of them unassigned still draws the rest.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary> フレンドランキングリストのデータ </summary>
public class FriendRankingEndlessListItemData : EndlessListItemData
{
	/// <summary>
	/// Source of every value that SetData displays.
	/// </summary>
	public RankingInfo	RankingInfo;					//ランキング情報
}



/// <summary> 友達リストアイテム </summary>
public class FriendRankingEndlessListItem : TouchScrollEndlessListItem
{
	/// <summary> ユーザー名テキスト </summary>
	[SerializeField]
	private Text txtName = null;
	/// <summary> スコアテキスト </summary>
	[SerializeField]
	private Text scoreText = null;
	/// <summary> 順位テキスト数字 </summary>
	[SerializeField]
	private NumberViewer rankingTxt = null;
	/// <summary> 順位テキストアイコン </summary>
	[SerializeField]
	private Image rankingIcon = null;
    /// <summary> ターゲットアイコン </summary>
    [SerializeField]
    private Image targetIcon = null;
    /// <summary> ユーザーアイコン </summary>
    [SerializeField]
    private PlayerIconViewer playerIcon = null;
    /// <summary> ピンバッチアイコン </summary>
    [SerializeField]
    private Image m_PinbatchIcon = null;
    /// <summary> ピンバッチアイコンロード用クラス </summary>
    private ThumbnailLoader m_PinbatchLoader = null;
    /// <summary> 未所持テキスト </summary>
    [SerializeField]
    private Text m_PinbatchUnowned = null;
    /// <summary> BGイメージ </summary>
    [SerializeField]
    private Image bgImage = null;
    /// <summary> スコアプレートイメージ </summary>
    [SerializeField]
    private Image scorePlate = null;
    /// <summary> 自分かどうか BG色 </summary>
    [SerializeField]
    private Color myColor;
	/// <summary> 自分かどうか スコアプレート色 </summary>
    [SerializeField]
    private Color myColor_Plate;
    /// <summary> それ以外 BGスコアプレート色 </summary>
    [SerializeField]
    private Color otherColor;
    /// <summary> 順位アイコンとパスの順位を対応させる配列 </summary>
    [SerializeField]
    private Sprite[] rankingIconList = null;

    /// <summary> 最終ログイン時間 </summary>
    [SerializeField]
    private Text m_LastLogin = null;

    /// <summary> ユーザーId。フレンドランキングで使用 </summary>
    public int userID = -1;

    /// <summary> リストアイテムの情報セット </summary>
    /// <param name="data"></param>
    public override void SetData( EndlessListItemData data, int dataIndex )
	{
		base.SetData( data, dataIndex );
		FriendRankingEndlessListItemData eventData = data as FriendRankingEndlessListItemData;
        RankingInfo info = eventData.RankingInfo;

        userID = info.user_id;

        // ユーザーネーム
        if ( txtName != null )
		{
			txtName.text = info.name;
		}
        //スコア
        if ( scoreText != null )
        {
            scoreText.text = info.score.ToString();
        }

        // 最終ログイン日
        if ( m_LastLogin != null )
        {
            m_LastLogin.text = info.login_date_kind.ToString();
        }

        //PlayerIcon
        if ( playerIcon != null )
        {
            // A null or empty SNS URL falls back to the character icon built from chara_id_1 and
            // its skill level. Otherwise the SNS image is used, identified by the URL and
            // crypted_user_id.
            if ( info.sns_icon_url == "" || info.sns_icon_url == null )
            {
                playerIcon.Set( info.name, info.chara_id_1, info.chara_skill_level_1 );
            }
            else
            {
                playerIcon.Set( info.name, info.sns_icon_url, info.crypted_user_id );
            }
        }

        // ピンバッチ
        if ( 0 < info.pinbatch_id )
        {
            if ( m_PinbatchIcon != null )
            {
                // The loader is created on first use, bound to m_PinbatchIcon, and reused by later
                // SetData calls.
                if ( m_PinbatchLoader == null )
                {
                    m_PinbatchLoader = new ThumbnailLoader();
                    m_PinbatchLoader.SetTarget( m_PinbatchIcon );
                }
                m_PinbatchLoader.LoadThumbnail( ObjKind.Pinbatch, info.pinbatch_id );
                m_PinbatchIcon.gameObject.SetActive( true );
            }

            if ( m_PinbatchUnowned != null )
            {
                m_PinbatchUnowned.gameObject.SetActive( false );
            }
        }
        else
        {
            // 装備なし
            if ( m_PinbatchUnowned != null )
            {
                m_PinbatchUnowned.gameObject.SetActive( true );
            }

            if ( m_PinbatchIcon != null )
            {
                m_PinbatchIcon.gameObject.SetActive( false );
            }
        }

        SetRanking( info.rank );
    }

    /// <summary> ランキング順位によって画像と数字の出現状態を分ける </summary>
    /// <param name="rank"></param>
    public void SetRanking( int rank )
    {
        if ( rankingTxt != null )
        {
            // The number is hidden first and shown again only in the default branch. A row set to
            // rank 12 and later to rank 2 therefore shows only the icon.
            rankingTxt.gameObject.SetActive( false );
        }

        // Ranks 1 to 3 use icon slots 0 to 2, and every other rank, including 0 or negative
        // values, uses slot 3 plus the number. rankingIconList therefore needs four entries. For
        // example, rank 7 shows slot 3 and the digits 7.
        switch ( rank )
        {
            case 1:
                if ( rankingIcon != null )
                {
                    if ( rankingIconList[ 0 ] != null )
                    {
                        rankingIcon.sprite = rankingIconList[ 0 ];
                    }
                }
                break;
            case 2:
                if ( rankingIcon != null )
                {
                    if ( rankingIconList[ 1 ] != null )
                    {
                        rankingIcon.sprite = rankingIconList[ 1 ];
                    }
                }
                break;
            case 3:
                if ( rankingIcon != null )
                {
                    if ( rankingIconList[ 2 ] != null )
                    {
                        rankingIcon.sprite = rankingIconList[ 2 ];
                    }
                }
                break;
            default:
                if ( rankingIcon != null )
                {
                    if ( rankingIconList[ 3 ] != null )
                    {
                        rankingIcon.sprite = rankingIconList[ 3 ];
                    }
                }
                if ( rankingTxt != null )
                {
                    rankingTxt.gameObject.SetActive( true );
                    rankingTxt.SetValue( rank, false, false );
                }
                break;
        }
    }

    /// <summary> 対象アイテム設定 </summary>
    /// <param name="rankingTypeID"> ランキングタイプID </param>
    public void SetTargetIcon(int rankingTypeID)
    {
        if (targetIcon != null)
        {
            var iconName = MstRankingTargetWeekly.GetRankingTargetIconFileName(rankingTypeID);
            // An empty file name leaves the current sprite unchanged.
            if ( iconName != string.Empty)
            {
                targetIcon.sprite = SingletonBase<ResourceManager>.GetInstance().LoadSprite("Images/RankingIconAtlas", iconName);
            }
        }
    }

    /// <summary>
    /// 自分がオンかどうか
    /// </summary>
    /// <param name="isMyFrame"></param>
    public void SetFrameActive( bool isMyFrame )
    {
        // Both images must be assigned, or neither color changes.
        if ( bgImage == null )
        {
            return;
        }
        if ( scorePlate == null )
        {
            return;
        }
        if ( isMyFrame )
        {
            bgImage.color = myColor;
            scorePlate.color = myColor_Plate;
        }
        else
        {
            // Other players' rows use otherColor for both the background and the score plate.
            bgImage.color = otherColor;
            scorePlate.color = otherColor;
        }
    }
}
