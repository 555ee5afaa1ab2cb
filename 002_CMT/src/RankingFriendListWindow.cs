/*
 * Friend ranking popup with two tabs: the ranking list and the reward table. Init first fetches
 * the friend ranking and, only if that succeeds, the reward info. The second callback switches the
 * view and marks the window prepared, and any failure sets isFailedConnect. The friend count taken
 * from the first response sets the request area, the frame on the player's row, and which reward
 * slots are shown, so the two requests must run in this order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class RankingFriendListWindow : PopupWindowBase
{
	#region Public enum/class
	public new class InitParameter : BaseParameter
	{
		/// <summary>
		/// No code here reads this key from initData.
		/// </summary>
		public const int ListData = 2;
	}
	#endregion

	#region Private / Protected properties
	/// <summary>
	/// Index of the ranking target, counting from 0: the server's target_id minus one.
	/// </summary>
	private int m_rankingTypeID = 0;
	/// <summary>
	/// Stays 0 until a load succeeds. An empty response makes it -1.
	/// </summary>
	private int m_FriendNum = 0; //自分を除いたフレンド数
	/// <summary>
	/// These two flags together decide, in OnOpenAnimationEnd, whether to load again or to close.
	/// </summary>
	private bool isLoadRankingInfo = false;
	private bool isFailedConnect = false;

	/// <summary>
	/// Any value other than Compensation is shown as the ranking view.
	/// </summary>
	private AppDefine.RankingDisplayStatus m_RankingDisplayStatus = AppDefine.RankingDisplayStatus.Ranking;

	#region Unity inspector params
	[SerializeField] private	RankingFriendEndlessList	endlessList;

	// タブ
	[SerializeField]
	private GameObject m_TabBtnActive_Ranking;
	[SerializeField]
	private GameObject m_TabBtnActive_Compe;

	// ランキング対象
	[SerializeField] private RankingTargetInfo m_RankingTargetInfo;

	// 切り替えボタン
	[SerializeField]
	private Text m_btnDisplayChange;

	// リスト
	[SerializeField]
	private GameObject m_CompensationList;

	// 開催期間
	[SerializeField]
	private Text m_PeriodStartText;
	[SerializeField]
	private Text m_PeriodEndText;

	// 友達リクエストエリア
	[SerializeField]
	private GameObject m_FrendReqestArea;

	// 報酬リスト
	[SerializeField]
	private GameObject m_NoCompensationText;

	[SerializeField]
	private GameObject m_CompeListHeader;

	[SerializeField]
	private RankingCompensationItem m_1stRank;
	[SerializeField]
	private RankingCompensationItem m_2stRank;
	[SerializeField]
	private RankingCompensationItem m_3stRank;
	[SerializeField]
	private RankingCompensationItem m_OutsideOfRank;

	#endregion // Unity inspector params

	// date format
	private const string DATE_TEXT_FORMAT = "MM/dd HH:mm";
	#endregion

	#region BuiltIn Methods

	#endregion

	#region Public Static Methods

	public static void ConnectAndOpen ()
	{
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOff();

		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOn();
		
		// Clears the shared parameter dictionary so that values from an earlier popup are not
		// passed on.
		PopupWindowManager.TempInitParam.Clear();
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.FriendRanking, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}
	#endregion

	#region Public Methods

	public override void Init (Dictionary<int, System.Object> initData)
	{
		base.Init (initData);

		// With null init data the list is not set up and nothing is loaded.
		if (initData == null)
		{
			return;
		}

		if(endlessList != null)
		{
			endlessList.Init(OnClick_Item);
		}

		isLoadRankingInfo = false;
		isFailedConnect = false;

		LoadData();

		// The window is marked unprepared after the load starts. Each end of LoadData, whether
		// success or reported failure, sets it true again.
		this.m_IsPrepared = false;
	}


	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	public void OnClose()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	#endregion

	#region Private / Protected Methods
	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();

		// Loads again only if the first load has neither finished nor failed. One such case is
		// when endlessList was missing, so no request was sent.
		if(!isLoadRankingInfo && !isFailedConnect)
		{
			LoadData();
		}

		// A failure recorded by now closes the window. A failure that arrives later does not close
		// it here.
		if(isFailedConnect)
		{
			OnClose();
		}
	}

	private void OnClick_Item(EndlessListItem item)
	{
		// Taps are ignored while ApiDataManager reports IsBusy.
		if(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) return;

		// Rows filled through ClearAndAddDatas carry FriendRankingEndlessListItemData, so this
		// cast holds for them.
		var data = (FriendRankingEndlessListItemData)item.Data;
		var info = data.RankingInfo;
		ProfileWindow.OpenWindow(info.user_id,info.chara_id_1,info.chara_skill_level_1, true, false);
	}


	/// <summary>
	/// Shows the view that the status asks for.
	/// </summary>
	public void OnClickDisplayChange(int status)
	{
		// status is the integer value of a RankingDisplayStatus.
		m_RankingDisplayStatus = (AppDefine.RankingDisplayStatus)status;
		ChangeRankingDisplay();
	}

	#region load data
	private void LoadData()
	{
		// The reward request starts only inside the success branch, because it depends on
		// m_FriendNum, which this response sets.
		LoadDataRankingListFromServer((result)=>{
			if(result)
			{
				// ランキング情報取得できたら取得
				LoadDataRankingCompensationInfoListFromServer((result2)=>{
					if(result2)
					{
						// UI再更新
						ChangeRankingDisplay();
						isLoadRankingInfo = true;
						this.m_IsPrepared = true;
					}
					else
					{
						isFailedConnect = true;
						this.m_IsPrepared = true;
					}
				});
			}
			else
			{
				isFailedConnect = true;
				this.m_IsPrepared = true;
			}
		});
	}

	// サーバーから取得
	private void LoadDataRankingListFromServer( System.Action<bool> onServerCallback = null )
	{
		// UI定義ガード
		if(endlessList == null)
		{
			return;
		}
		// Rows are cleared before the request, so a failed call leaves the list empty.
		endlessList.ClearAllItem();

		//フレンドランキング情報取得
		int packetNumber = 0;
		Connections api = new Connections();
		packetNumber = api.CallAPI<RankingInfo>(AppDefine.ApiDefine.ranking_friend, (_data,isError) => 
		{
			// A cancelled packet only sets isFailedConnect, and onServerCallback is not called.
			if(HTTP.PacketCanceled(packetNumber))
			{
				isFailedConnect = true;
				return;
			}

			if(_data == null || isError)
			{
				Debug.LogError("通信失敗 ....");
				if(onServerCallback != null)
				{
					onServerCallback(false);
				}
				return;
			}

			// The response includes the player, so 5 entries mean 4 friends.
			m_FriendNum = _data.Count - 1;

			if(m_FrendReqestArea != null)
			{
				// With no friends the friend request area is shown in place of the list.
				if(m_FriendNum > 0)
				{
					m_FrendReqestArea.SetActive(false);
				}
				else
				{
					m_FrendReqestArea.SetActive(true);
				}
			}

			if(m_FriendNum > 0)
			{
				string myUserID = string.Empty;
				// user_id from the response is compared as a string with the stored
				// UserInfo.user_id.
				if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
				{
					myUserID = ((UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info]).user_id;
					RankingInfo friendData = _data.Find((d)=>(d.user_id.ToString() == myUserID));
					if(friendData != null)
					{
						m_RankingTargetInfo.SetScore(friendData.score);
					}
				}
				endlessList.ClearAndAddDatas (_data);
				// int.Parse requires the stored user_id to be numeric, or it throws
				// FormatException.
				if(myUserID != string.Empty)
				{
					endlessList.SetMyFrame(int.Parse(myUserID));
				}
			}
			else
			{
				// With no friends the list is not filled, and the first entry's score, if there is
				// one, is shown.
				if(_data.Count > 0)
				{
					m_RankingTargetInfo.SetScore(_data[0].score);
				}
			}

			if(onServerCallback != null)
			{
				onServerCallback(true);
			}
		});
	}

	/// <summary>
	/// ランキング報酬情報取得
	/// </summary>
	/// <param name="onServerCallback">On server callback.</param>
	private void LoadDataRankingCompensationInfoListFromServer( System.Action<bool> onServerCallback = null )
	{
		Connections api = new Connections();
		int packetNumber = 0;
		packetNumber = api.CallAPI<RankingCompensationInfo>(AppDefine.ApiDefine.ranking_compensation_info, (_data,isError) => 
		{
			if(HTTP.PacketCanceled(packetNumber))
			{
				isFailedConnect = true;
				return;
			}

			if(_data == null || isError)
			{
				Debug.LogError("通信失敗 ....");
				if(onServerCallback != null)
				{
					onServerCallback(false);
				}
				return;
			}

			// Both ends of the period are shown with DATE_TEXT_FORMAT.
			if(m_PeriodStartText != null)
			{
				m_PeriodStartText.text = DateUtils.GetDateTimeFromString(_data.start_data).ToString(DATE_TEXT_FORMAT);
			}
			if(m_PeriodEndText != null)
			{
				m_PeriodEndText.text = DateUtils.GetDateTimeFromString(_data.limit_data).ToString(DATE_TEXT_FORMAT);
			}

			// target_id 1 becomes index 0. RankingTargetInfo and the target icon on every row use
			// this index.
			m_rankingTypeID = _data.target_id -1;

			if(m_RankingTargetInfo != null)
			{
				m_RankingTargetInfo.Init(m_rankingTypeID);
			}

			if(endlessList != null)
			{
				endlessList.SetTargetIcon(m_rankingTypeID);
			}

			// 自分を含んだランキング表示数が4人以上なら
			if(m_FriendNum > 2 && _data.reward != null)
			{
				if(m_NoCompensationText != null)
				{
					m_NoCompensationText.gameObject.SetActive(false);
				}

				List<RankingItemInfo> datas;
				// An empty reward list falls back to four zero-Pecos placeholders for ranks 1 to
				// 4.
				if(_data.reward.Count > 0)
				{
					datas = _data.reward;
				}
				else
				{
					datas = CreateDefaultItemInfo();
				}

				// Each entry goes to the slot for its rank. Ranks above 3 share m_OutsideOfRank,
				// so the last such entry in the list wins.
				foreach(var rankingItem in datas)
				{
					SetRankingCompensationInfo(rankingItem);
				}
			}
			else
			{
				// Reached when there are at most two friends (three players or fewer), or when
				// reward is null.
				SetRankingCompensationOff();
			}

			if(onServerCallback != null)
			{
				onServerCallback(true);
			}
		});
	}
	#endregion



	/// <summary>
	/// All four entries share one PresentInfo.Obj instance, and its obj_id keeps its default value.
	/// </summary>
	private List<RankingItemInfo> CreateDefaultItemInfo()
	{
		List<RankingItemInfo> item = new List<RankingItemInfo>();

		var reward = new PresentInfo.Obj();
		reward.obj_kind = (int)ObjKind.Pecos;
		reward.obj_value = 0;

		item.Add(new RankingItemInfo(reward, 1));
		item.Add(new RankingItemInfo(reward, 2));
		item.Add(new RankingItemInfo(reward, 3));
		item.Add(new RankingItemInfo(reward, 4));

		return item;
	}

	/// <summary>
	/// Only Compensation shows the reward list. Ranking and every other value show the ranking list
	/// with the ranking tab active.
	/// </summary>
	private void ChangeRankingDisplay()
	{

		if(m_RankingDisplayStatus == AppDefine.RankingDisplayStatus.Ranking)
		{
			if(m_btnDisplayChange != null)
			{
				m_btnDisplayChange.text = "ランキング";
			}
			if(endlessList != null)
			{
				endlessList.gameObject.SetActive(true);
			}
			if(m_CompensationList != null)
			{
				m_CompensationList.SetActive(false);
			}
			if(m_TabBtnActive_Ranking != null)
			{
				m_TabBtnActive_Ranking.SetActive(true);
			}
			if(m_TabBtnActive_Compe != null)
			{
				m_TabBtnActive_Compe.SetActive(false);
			}
		}
		else if(m_RankingDisplayStatus == AppDefine.RankingDisplayStatus.Compensation)
		{
			if(m_btnDisplayChange != null)
			{
				m_btnDisplayChange.text = "報酬";
			}
			if(endlessList != null)
			{
				endlessList.gameObject.SetActive(false);
			}
			if(m_CompensationList != null)
			{
				m_CompensationList.SetActive(true);
			}
			if(m_TabBtnActive_Ranking != null)
			{
				m_TabBtnActive_Ranking.SetActive(false);
			}
			if(m_TabBtnActive_Compe != null)
			{
				m_TabBtnActive_Compe.SetActive(true);
			}
		}
		else
		{
			if(m_btnDisplayChange != null)
			{
				m_btnDisplayChange.text = "ランキング";
			}
			if(endlessList != null)
			{
				endlessList.gameObject.SetActive(true);
			}
			if(m_CompensationList != null)
			{
				m_CompensationList.SetActive(false);
			}
			if(m_TabBtnActive_Ranking != null)
			{
				m_TabBtnActive_Ranking.SetActive(true);
			}
			if(m_TabBtnActive_Compe != null)
			{
				m_TabBtnActive_Compe.SetActive(false);
			}
		}
	}

	/// <summary>
	/// ランキング報酬情報を表示OFF
	/// </summary>
	private void SetRankingCompensationOff()
	{
		// Hides the header and all four reward slots.
		if(m_CompeListHeader != null)
		{
			m_CompeListHeader.gameObject.SetActive(false);
		}
		if(m_1stRank != null)
		{
			m_1stRank.gameObject.SetActive(false);
		}
		if(m_2stRank != null)
		{
			m_2stRank.gameObject.SetActive(false);
		}
		if(m_3stRank != null)
		{
			m_3stRank.gameObject.SetActive(false);
		}
		if(m_OutsideOfRank != null)
		{
			m_OutsideOfRank.gameObject.SetActive(false);
		}
		if(m_NoCompensationText != null)
		{
			// The no-reward text appears only when the player has at least one friend.
			m_NoCompensationText.gameObject.SetActive( m_FriendNum > 0 );
		}
	}

	/// <summary>
	/// ランキング報酬情報を表示
	/// </summary>
	/// <param name="info"></param>
	private void SetRankingCompensationInfo(RankingItemInfo info)
	{
		// A rank without an assigned slot is skipped.
		RankingCompensationItem item = GetCompensationItem(info.rank);
		if(item == null) return;

		// A slot is filled only if enough players exist for its rank. With 3 friends (4 players),
		// rank 4 is filled and rank 5 hides m_OutsideOfRank. A hidden slot is not switched back on
		// here.
		if(m_FriendNum + 1 >= info.rank)
		{
			item.SetCompenstationInfo(info.obj);
		}
		else
		{
			item.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// ランキング報酬UI取得
	/// </summary>
	/// <returns>The compensation item.</returns>
	/// <param name="rank">Rank.</param>
	private RankingCompensationItem GetCompensationItem(int rank)
	{
		// 個別で
		if(rank == 1) return m_1stRank;
		if(rank == 2) return m_2stRank;
		// Every rank other than 1 to 3, including 0 or negative ranks, falls through to
		// m_OutsideOfRank.
		if(rank == 3) return m_3stRank;
		// それ以降はそのまま
		return m_OutsideOfRank;
	}

	#endregion
}
