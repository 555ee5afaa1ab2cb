/*
 * Popup that shows the player's friend ranking bonus: a badge for the rank and the rewards
 * received. Init reads the rank under InitParameter.Ranking and picks the badge. SetData fills the
 * row already in the scene with the first reward and clones that row for each further reward. Once
 * the open animation ends, the title animation plays from its first frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class FriendRankingBonusWindow : PopupWithOnCloseCallback
{
	#region SerializeField params.

	[SerializeField]
	FriendRankingBonusItem item;
	[SerializeField]
	Sprite[] m_RankSprite;
	[SerializeField]
	private GameObject m_RankObj;		// ランキング画像のオブジェのルート用
	[SerializeField]
	private GameObject m_NumViewObj;	// ナンバーのオブジェのルート用
	[SerializeField]
	private Animator _animatorTitle = null;

	/// <summary>
	/// The state name is hashed once, so Play does not convert it on every call.
	/// </summary>
	private readonly int AnimStatePlay = Animator.StringToHash("Play");

	#endregion // SerializeField params.

    #region Public enum/class
    public new class InitParameter : BaseParameter
    {
        /// <summary>
        /// These are keys into the init dictionary. Ranking must hold a boxed int, or the cast in
        /// Init throws. Object is not read anywhere here.
        /// </summary>
        public const int Ranking = 2;
        public const int Object = 3;
    }
    #endregion
    #region Private / Protected properties
    #endregion

    #region BuiltIn Methods
	#endregion

    #region Public Static Methods
	#endregion

	#region Public Methods
	public override void Init(Dictionary<int, System.Object> initData)
    {
        base.Init(initData);

        if (initData == null)
        {
            return;
        }
		if(initData.ContainsKey(InitParameter.Ranking))
		{
            SetRankBadge((int)initData[InitParameter.Ranking]);
		}
    }
    #endregion

		
	#region Private / Protected Methods
	protected override void OnOpenAnimationEnd()
	{
        base.OnOpenAnimationEnd();

		Debug.Log("OnOpenAnimationEnd");
		this._animatorTitle.Play(this.AnimStatePlay, 0, 0f);
	}

	public void SetData( List<PresentInfo> getItemList )
	{
		if(item == null || getItemList == null)
		{
			return;
		}

		// One reward fills the existing row, more rewards add clones, and an empty list only logs
		// an error.
		if(getItemList.Count == 1)
		{
			item.UpdateItemUI(getItemList[0].obj);
		}
		else if(getItemList.Count > 1)
		{
			item.UpdateItemUI(getItemList[0].obj);
			for(int index=1; index < getItemList.Count; index++)
			{
				FriendRankingBonusItem copyItem = CreateItem();
				copyItem.UpdateItemUI(getItemList[index].obj);
			}
		}
		else
		{
			Debug.LogError("getItemList.Count == 0");
		}
	}

	private FriendRankingBonusItem CreateItem()
	{
		return Helper.GetCopy(item.gameObject).GetComponent<FriendRankingBonusItem>();
	}

	/// <summary>
	/// 順位背景を設定
	/// </summary>
	/// <param name="ranking">Ranking.</param>
	private void SetRankBadge(int ranking)
	{
		if(m_RankObj == null) return;
		if(m_RankSprite == null) return;

		// Ranks 1 to 3 map to sprites 0 to 2 and every other rank maps to 3, so m_RankSprite needs
		// at least four entries. For example, rank 7 uses sprite 3.
		int spriteNum = GetRankingText(ranking);
		Image rakingimage = m_RankObj.GetComponent<Image>();
		rakingimage.sprite = m_RankSprite[spriteNum];

		// Without the number object the badge is still set, but the rank number is skipped.
		if(m_NumViewObj == null) return;

		// 4位以降はナンバーを表示
		if(ranking >= 4)
		{
			// Ranks 4 and above share the generic badge, so the number object shows the rank.
			m_NumViewObj.SetActive(true);
		}
		else
		{
			m_NumViewObj.SetActive(false);
		}
		
		// 数値設定
		m_NumViewObj.GetComponent<NumberViewer>().SetValue(ranking,false,false);
	}

	/// <summary>
	/// 順位のテキスト取得
	/// </summary>
	/// <returns>The ranking text.</returns>
	/// <param name="ranking">Ranking.</param>
	private int GetRankingText(int ranking)
	{
		// Returns the sprite index 0 to 3. The initial -1 is always replaced, because every branch
		// assigns a value.
		int spriteNum = -1;
		if(ranking == 1)
		{
			spriteNum = 0;
		}
		else if(ranking == 2)
		{
			spriteNum = 1;
		}
		else if(ranking == 3)
		{
			spriteNum = 2;
		}
		else
		{
			spriteNum = 3;
		}
		return spriteNum;
	}
	#endregion
}
