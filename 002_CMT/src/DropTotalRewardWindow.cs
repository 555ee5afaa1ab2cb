/*
 * Popup that shows event rewards. Init reads self, friend and completion reward lists, a reward
 * type and an optional Action from the init dictionary. It fills the endless list with the self
 * and friend lists, and fills the reward area with the completion list plus a number chosen per
 * type. When the open animation ends, the title animator restarts. A close started through OnClose
 * sets a flag, so that when the close animation finishes the stored callback runs, or the window
 * closes and destroys itself if there is no callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DropTotalRewardWindow : PopupWindowBase
{
    /// <summary>
    /// 報酬の種類
    /// </summary>
    public enum RewardType
    {
        None = -1,
        DropSelf,
        DropFriend,
        IpStar,
        IpPuzzle,
        Point,
        Infinity,
        InfinityRanking,
    }

	/// <summary>
	/// 初期化用パラメーター
	/// </summary>
	public new class InitParameter : BaseParameter
	{
		/// <summary>
		/// 自分
		/// </summary>
		public const int SelfList = 2;
		/// <summary>
		/// 友達
		/// </summary>
		public const int FriendList = 3;
        /// <summary>
        /// コールバック
        /// </summary>
        public const int CallBack = 4;
		/// <summary>
		/// ゲーム報酬リスト
		/// </summary>
		public const int CompList = 5;
		/// <summary>
		/// 報酬の種類
		/// </summary>
		public const int RewardType = 6;
    }
    
    [SerializeField] private DropRewardEndlessList m_EndlessList;
	[SerializeField] private RewardItemArea m_rewardItemArea = null;
    [SerializeField] private Animator _animatorTitle = null;

    /// <summary>
    /// The state name is hashed once so that Play can use the int overload on every open.
    /// </summary>
    readonly int AnimStatePlay = Animator.StringToHash("Play");

    private Action m_CallBack;
    private bool m_IsWindowDestroy;

	public override void Init(Dictionary<int, object> initData)
    {
        // Reset so that a destroy request from an earlier use of this window does not carry over.
        m_IsWindowDestroy = false;
        base.Init(initData);
        if (initData == null)
        {
            return;
        }

        List<EventRewardInfo> mylist = null;
		if (initData.ContainsKey(InitParameter.SelfList))
        {
			// A direct cast throws InvalidCastException if the entry holds another type; a null
			// entry passes through as null.
			mylist = (List<EventRewardInfo>)initData[InitParameter.SelfList];
		}
        List<EventRewardInfo> frindlist = null;
		if (initData.ContainsKey(InitParameter.FriendList))
        {
			frindlist = (List<EventRewardInfo>)initData[InitParameter.FriendList];
		}

		List<EventRewardInfo> complist = null;
		if (initData.ContainsKey(InitParameter.CompList))
		{
			complist = (List<EventRewardInfo>)initData[InitParameter.CompList];
		}

		DropTotalRewardWindow.RewardType type = RewardType.None;
		if (initData.ContainsKey(InitParameter.RewardType))
		{
			type = (DropTotalRewardWindow.RewardType)initData[InitParameter.RewardType];
		}

        if (null != m_EndlessList)
        {
           m_EndlessList.Init(null);
            m_EndlessList.ClearAndAddDatas(mylist, frindlist);
        }

		if (m_rewardItemArea != null)
		{
			int numberDisplay = -1;
			List<EventRewardInfo> rewardList = null;
			// Every type except IpPuzzle displays complist[0].NeedNum, so those cases need
			// complist to be non-null and non-empty. IpPuzzle shows the selected stage id instead.
			// None, or a missing type key, leaves numberDisplay at -1 and rewardList null.
			switch (type)
			{
				case DropTotalRewardWindow.RewardType.DropFriend:
					numberDisplay = complist[0].NeedNum;
					rewardList = complist;
					break;
				case DropTotalRewardWindow.RewardType.DropSelf:
					numberDisplay = complist[0].NeedNum;
					rewardList = complist;
					break;
				case DropTotalRewardWindow.RewardType.IpStar:
					numberDisplay = complist[0].NeedNum;
					rewardList = complist;
					break;
				case DropTotalRewardWindow.RewardType.IpPuzzle:
					numberDisplay = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;
					rewardList = complist;
					break;
				case DropTotalRewardWindow.RewardType.Point:
					numberDisplay = complist[0].NeedNum;
					rewardList = complist;
					break;
				case DropTotalRewardWindow.RewardType.Infinity:
                    numberDisplay = complist[0].NeedNum;
                    rewardList = complist;
					break;
                case RewardType.InfinityRanking:
                    numberDisplay = complist[0].NeedNum;
                    rewardList = complist;
				    break;
			}

			m_rewardItemArea.Init(type, rewardList, numberDisplay);
		}

        if (initData.ContainsKey(InitParameter.CallBack))
        {
            m_CallBack = (Action)initData[InitParameter.CallBack];
        }
    }

    #region event

    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();
        Debug.Log("OnOpenAnimationEnd");
        // Layer 0 and normalized time 0 restart the Play state from its first frame on every open.
        _animatorTitle.Play(AnimStatePlay, 0, 0);
    }

    /// <summary>
    /// 閉じるモーション終了時
    /// </summary>
    protected override void OnCloseAnimationEnd()
    {
        base.OnCloseAnimationEnd();
        // Only closes started through OnClose go further; any other close ends here and leaves the
        // callback unused.
        if (!m_IsWindowDestroy)
        {
            return;
        }
        // The flag is cleared first so that a later close animation cannot run the callback again.
        m_IsWindowDestroy = false;
        if (m_CallBack != null)
        {
            // When a callback exists, destroying the window is left to it; CloseAndDestroy runs
            // only when none was given.
            m_CallBack();
        }
        else
        {
            CloseAndDestroy();
        }
    }

    public void OnClose()
    {
        m_IsWindowDestroy = true;
        // The flag must be set before Close so that OnCloseAnimationEnd sees it.
        Close(false);
    }

    #endregion
}
