/*
 * Mission list popup. On first open it loads all missions from the server, splits them by category
 * into missionDatas, and shows the current kind in MissionEndlessList. For each kind it collects
 * ids of missions in state 2 or 4 into idList, which drives the get-all button and the header
 * badges. Tapping one item or the get-all button sends those ids as a reward request and then
 * reloads everything. The tab buttons switch nowShowKind and rebuild from cached data; on close,
 * missions flagged new are reported to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MissionListWindow : PopupWindowBase 
{
	#region //定義================================================
	//--------------------------------
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		// デフォルト表示デイリー
		public const int DefaultViewKind		= 2;
		// CB公式ジャンプ
		public const int CB 					= 3;
	}
	#endregion

	#region //変数================================================
	/// <summary>
	/// One object per kind, indexed by kind value minus one; ChangeBtnColor touches indexes 0 to 2,
	/// so at least three entries are required.
	/// </summary>
	[SerializeField]
	private List<GameObject> ActiveBtns = new List<GameObject> ();

	[SerializeField]
	private MissionEndlessList endlessList;
	//一括受取り可能なら
	private bool isidListCount(AppDefine.MissionKind kind)
	{
		// Reports whether a kind has any receivable ids. It creates an empty slot first, so a kind
		// not yet scanned reads as false rather than throwing.
		if ( idList [(int)kind] == null) {
			idList [(int)kind] = new List<int> ();			// 念のため
		}
		if (idList [(int)kind].Count == 0) {
			return false;
		} 
	
		return true;
	}

	private bool isShowUnsolvedList = true;		// TRUE 未解放を見る　FALSE 解放済
	private AppDefine.MissionKind nowShowKind = AppDefine.MissionKind.Daily;		// 現在見ているカテゴリ
	/// <summary>
	/// Filled with three empty lists (Daily, Weekly, Main) before each load; LoadDataFromServer
	/// appends to them by category.
	/// </summary>
	private Dictionary<AppDefine.MissionKind, List<MissionInfo>> missionDatas = new Dictionary<AppDefine.MissionKind, List<MissionInfo>>();		// カテゴリ毎の取得済みMissionDataリスト

	[SerializeField]
	private Color btn_Select_Color;


	private AppDefine.MissionKind m_DefaultViewKind = AppDefine.MissionKind.Daily;

	private bool isLocalTest = false;			// ローカルフラグ

	/// <summary>
	/// Receivable mission ids per kind, indexed by (int)kind. Slots are filled by
	/// SerchRecievePossible and read by the badge, the get-all check and OnClick_AllRewardItemGet.
	/// </summary>
	private List<int>[] idList = new List<int>[4];

	[SerializeField]
	private GameObject m_btnGetAll;		// 一括受取りボタン

	/// <summary>
	/// Reset on each first open. It is set once the resolved view has triggered its reload, so
	/// later toggles reuse the cached data.
	/// </summary>
	private bool isLoadedDoneMission = false;
	/// <summary>
	/// Set by Init and consumed by the next OnOpenAnimationEnd, so the server load runs once per
	/// Init rather than on every open animation.
	/// </summary>
	private bool isFirstOpen = false;		//ミッション画面をNEW!表示

	[SerializeField]
	private Text m_CurrentQuestText;
	#endregion

	#region //関数================================================

	//--------------------------------
	private GameObject m_SelectingBtn = null;

	protected NoParameterDel OnCloseCallback = null;

	/// <summary>
	/// Stage id last written to the quest text; UpdateCurrentQuest skips rebuilding when the next
	/// stage is unchanged.
	/// </summary>
	private int m_CurrentQuestStageId = 0;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init (Dictionary<int, object> initData )
	{
		base.Init (initData);

		m_DefaultViewKind = AppDefine.MissionKind.Daily;

		if ((initData != null) && (initData.ContainsKey(InitParameter.DefaultViewKind) == true))
		{
			int tmp = (int)initData[InitParameter.DefaultViewKind];
			// Only values 1 to 3 are accepted; anything else keeps Daily. Example: 2 becomes kind
			// 2, while 0 or 4 stay Daily. The value must be a boxed int, or the cast throws.
			if (0 < tmp && tmp < 4)
			{
				m_DefaultViewKind = (AppDefine.MissionKind)tmp;
			}
		}

		nowShowKind = m_DefaultViewKind;

		UpdateCurrentQuest();

		isFirstOpen = true;

		// OnClick_ItemGet becomes the per-item handler, so taps on list items arrive at this
		// window.
		endlessList.Init (OnClick_ItemGet);

		// コールBックが設定されていれば使用する(プロパティ)
		if ((initData != null) && (initData.ContainsKey(InitParameter.CB)))
		{
			OnCloseCallback = ((NoParameterDel)initData[InitParameter.CB]);
		}
	}

	//オープンアニメーション終了

	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd ();
		if (isFirstOpen == true) {
			missionDatas.Clear ();
			// The lists are created before the coroutine starts, because LoadDataFromServer
			// indexes missionDatas by category and appends.
			missionDatas [AppDefine.MissionKind.Daily] = new List<MissionInfo> ();
			missionDatas [AppDefine.MissionKind.Weekly] = new List<MissionInfo> ();
			missionDatas [AppDefine.MissionKind.Main] = new List<MissionInfo> ();

			// データ取得
			isLoadedDoneMission = false;
			StartCoroutine (LoadDataFromServer (2));

			isFirstOpen = false;
			// Kind value minus one picks the tab object; for example, kind 3 selects
			// ActiveBtns[2]. On later opens, m_SelectingBtn keeps the last selected tab.
			m_SelectingBtn = ActiveBtns [(int)nowShowKind - 1];
		}
		ChangeBtnColor (m_SelectingBtn);
	}

	/// <summary>
	/// 閉じるのアニメーション終了.
	/// </summary>
	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();

		//NEW!無しのミッションを送る
		List<int> missionIdList = SearchNewFlg ();
		StartCoroutine (UpdateMissionStatusCount (missionIdList));
	}

	//NEW!無しのミッションを送る
	private List<int> SearchNewFlg()
	{
		List<int> NoNewMissionList = new List<int> ();
		// Every enum value except Max is read from missionDatas, so the dictionary must hold a
		// list for each of them.
		foreach ( AppDefine.MissionKind idx in (AppDefine.MissionKind[]) Enum.GetValues(typeof(AppDefine.MissionKind)))
		{
			if ( idx == AppDefine.MissionKind.Max) continue;

			for (int i = 0; i < missionDatas [idx].Count; ++i) {
				if (missionDatas [idx][i].new_flag == true) {
					// Find returns the matching id, or 0 when there is none. A result of 0 is
					// treated as not yet added, so an id already collected from another kind is
					// skipped.
					int flag = NoNewMissionList.Find (n => n == missionDatas[idx][i].id);
					if ( flag == 0)
						NoNewMissionList.Add(missionDatas [idx][i].id);
				}
			}
		}

		return NoNewMissionList;
	}

	//--------------------------------
	// サーバーよりデータ取得＆リスト更新
	private IEnumerator LoadDataFromServer(int isLoadDoneMission)
	{
		// 通信中にスクロールされるとデータがおかしくなるので強制的に止める
		endlessList.enabled = false;

		List<MissionInfo> newDatas = new List<MissionInfo>();
		if (isLocalTest)
		{
			// The local test path builds 120 random missions instead of calling the server.
			newDatas = GetLocalTestData(120);

		}	
		else
		{
			Connections connection = new Connections();
			// On success the callback replaces newDatas. On error or null it logs and leaves
			// newDatas empty, which later clears the list.
			int packetNumber = connection.NormalMissionList_Receive(isLoadDoneMission, (_infos, isError) =>
				{
					if (_infos == null || isError)
					{
						Debug.LogError("通信失敗 ....");
						return;
					}
					newDatas = new List<MissionInfo>(_infos);
				});
			// Polls every frame until ApiDataManager reports it is idle; that is how this method
			// detects that the request has finished.
			while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// Scrolling is re-enabled only after this short 0.1 s pause.
		yield return new WaitForSeconds(0.1f);

		endlessList.enabled = true;
		// 取得出来たか
		if (newDatas.Count > 0)
		{
			//送られてきたミッションを分割.
			for (int i = 0; i < newDatas.Count; ++i) {
				// The category, cast to MissionKind, selects the bucket; a category with no list
				// in missionDatas throws KeyNotFoundException here.
				AppDefine.MissionKind kind = (AppDefine.MissionKind)newDatas[i].category;
				missionDatas [kind].Add (newDatas [i]);
			}

			// Only the current kind is shown; the other kinds stay cached for tab switches.
			endlessList.RefreshList (missionDatas[nowShowKind], isShowUnsolvedList);
			//報酬受取ができるか調査.
			SerchRecievePossible(AppDefine.MissionKind.Daily);
			// All three kinds are scanned so that every idList slot and badge is current; each
			// scan also updates its own badge.
			SerchRecievePossible(AppDefine.MissionKind.Weekly);
			SerchRecievePossible(AppDefine.MissionKind.Main);

			UpdateRecieveItemBadge (AppDefine.MissionKind.Daily);
			UpdateRecieveItemBadge (AppDefine.MissionKind.Weekly);
			UpdateRecieveItemBadge (AppDefine.MissionKind.Main);
		}
		else
		{
			// An empty or failed load clears the view but leaves idList and the badges as they
			// were.
			endlessList.ClearAllItem();
		}


	}
	//報酬送信
	//id_listは未達成のミッションidのリスト.
	//完了したミッションの報酬を受け取る場合は未達成のミッションも送ることになる.
	private IEnumerator SendMissionReward(AppDefine.MissionKind kind, List<int> list)
	{
		// All ExclusionButtons stay locked for the whole send-and-reload sequence and are unlocked
		// only after the reload finishes.
		ExclusionButton.SetAllTouchEnable(false);

		Connections connection = new Connections();
		bool isSuccess = true;
		int packetNumber;
		// The list goes to the server as given; on success, a non-empty result is handed to
		// PuzzlePlayLogInfo.SetMissionRewardList.
		packetNumber = connection.MissionList_Reward(list, (result, isError) =>
			{
				if (isError)
				{
					isSuccess = false;
					return;
				}

				if ( result != null && result.Count > 0)
					SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetMissionRewardList( result );

			});
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);

		}

		yield return new WaitForEndOfFrame();

		//dictionaryがメンバ変数なので、再度見たときのデータがおかしくなったり、nullになったりするのでもう一回初期化.
		missionDatas.Clear ();
		missionDatas [AppDefine.MissionKind.Daily] = new List<MissionInfo> ();
		missionDatas [AppDefine.MissionKind.Weekly] = new List<MissionInfo> ();
		missionDatas [AppDefine.MissionKind.Main] = new List<MissionInfo> ();

		// データ取得
		yield return StartCoroutine(LoadDataFromServer(2));

		ExclusionButton.SetAllTouchEnable(true);


		if (isSuccess == false)
			yield break;
	}

	/// <summary>
	/// 報酬受取報告
	/// </summary>
	/// <param name="id_list">Identifier list.</param>
	private IEnumerator UpdateMissionStatusCount(List<int> id_list)
	{
		Connections connection = new Connections();
		bool isSuccess = true;
		//fetch_imission_request
		connection.FetchiMissionRequest(id_list);

		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}

		yield return new WaitForEndOfFrame();

		if (isSuccess == false)
			yield break;
	}

	//受取可能なミッションがあるか調べる.
	private void SerchRecievePossible(AppDefine.MissionKind kind)
	{
		if (idList [(int)kind] == null) {
			idList [(int)kind] = new List<int> ();
		}

		idList [(int)kind].Clear ();
		// States 2 and 4 count as receivable. Example: missions with ids [10, 11, 12] and states
		// [2, 3, 4] give idList [10, 12].
		for (int i = 0; i < missionDatas[kind].Count; ++i)
		{
			//報酬受取可能か調査する.
			if (missionDatas [kind] [i].state == 2 ||
				missionDatas [kind] [i].state == 4) {
				idList [(int)kind].Add (missionDatas [kind] [i].id);
			}

		}
		//受取ボタンの出現調査
		if (isidListCount (nowShowKind)) {
			m_btnGetAll.GetComponent<PopupButton> ().SetTouchActive (true);
		} else {
			m_btnGetAll.GetComponent<PopupButton> ().SetTouchActive (false);
		}

		//header受取り可能表示
		UpdateRecieveItemBadge (kind);
	}
		
	//----------------------------------------
	// 数通知表示を更新
	private void UpdateRecieveItemBadge(AppDefine.MissionKind kind)
	{
		// Reads the slot directly, so SerchRecievePossible must have created it first. Kinds other
		// than the three stay mapped to NoticeKind.Max.
		int num = idList [(int)kind].Count;

		NoticeNumBadgeInfo.NoticeKind noticeKind = NoticeNumBadgeInfo.NoticeKind.Max;
		switch (kind)
		{
		case AppDefine.MissionKind.Daily: noticeKind = NoticeNumBadgeInfo.NoticeKind.RecieveMission_Daily; break;
		case AppDefine.MissionKind.Weekly: noticeKind = NoticeNumBadgeInfo.NoticeKind.RecieveMission_Weekly; break;
		case AppDefine.MissionKind.Main: noticeKind = NoticeNumBadgeInfo.NoticeKind.RecieveMission_Main; break;
		}

		NoticeNumBadgeInfo.GetInstance().UpdateNum(noticeKind, num);
	}

	//NewのIcon表示
	private int GetNewIconCount(AppDefine.MissionKind kind)
	{
		// Counts the missions of a kind whose new_flag is set.
		int iconCount = 0;
		for (int i = 0; i < missionDatas [kind].Count; ++i) {
			if (missionDatas [kind] [i].new_flag == true) {
				iconCount++;
			}
		}
		return iconCount;
	}

	//--------------------------------
	// ボタンイベント、ベース
	public void OnClick_Daily(GameObject btn)
	{
		// Taps are ignored while a request is running, so the list isn't rebuilt from data still
		// being loaded.
		if(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			return;
		}

		nowShowKind = AppDefine.MissionKind.Daily;

		// Rebuilds from cached data only; no server call is made.
		endlessList.RefreshList (missionDatas[nowShowKind], isShowUnsolvedList);
		ChangeBtnColor (btn);
		SerchRecievePossible(nowShowKind);
	}

	public void OnClick_Weekly(GameObject btn)
	{
		if(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			return;
		}

		nowShowKind = AppDefine.MissionKind.Weekly;

		endlessList.RefreshList (missionDatas [nowShowKind], isShowUnsolvedList);
		ChangeBtnColor (btn);
		SerchRecievePossible(nowShowKind);
	}

	public void OnClick_Achievement(GameObject btn)
	{
		if(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			return;
		}

		nowShowKind = AppDefine.MissionKind.Main;

		endlessList.RefreshList (missionDatas [nowShowKind], isShowUnsolvedList);
		ChangeBtnColor (btn);
		SerchRecievePossible(nowShowKind);
	}

	public void OnClick_UnsolvedAndResolved(Text txtBtn)
	{	
		if(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			return;
		}

		// フラグを反転
		isShowUnsolvedList = !isShowUnsolvedList;
		// テキストを表示
		if (isShowUnsolvedList) 
			txtBtn.text = SystemTextManager.GetText (SystemTextManager.Keywords.mission_btn_resolved);
		else 
			txtBtn.text = SystemTextManager.GetText (SystemTextManager.Keywords.mission_btn_unsolved);

		//一度解放済みを見たら、開くたびにリロードしない.
		if (isLoadedDoneMission == false && isShowUnsolvedList == false) {
			missionDatas [AppDefine.MissionKind.Daily] = new List<MissionInfo> ();
			missionDatas [AppDefine.MissionKind.Weekly] = new List<MissionInfo> ();
			missionDatas [AppDefine.MissionKind.Main] = new List<MissionInfo> ();
			StartCoroutine (LoadDataFromServer(2));
			isLoadedDoneMission = true;
		} else {
			endlessList.RefreshList (missionDatas [nowShowKind], isShowUnsolvedList);
		}
	}
		
	//--------------------------------
	// ボタンイベント、単体
	public void OnClick_ItemGet( EndlessListItem item )
	{
		// item.Data must be a MissionEndlessItemData; the single id is sent through the same path
		// as the get-all button.
		MissionInfo info = (item.Data as MissionEndlessItemData).MissionInfo;
		Debug.Log (info.text);

		List<int> list = new List<int>();
		list.Add (info.id);
		StartCoroutine( SendMissionReward( nowShowKind, list ));	// 一括送信に汎用
	}
	//一括受取り
	public void OnClick_AllRewardItemGet()
	{
		//一括受け取りボタンは受け取り可能アイテムがないと使用不可.
		if (isidListCount (nowShowKind) == false) {
			return;		
		}
		// Passes the idList slot itself; the reload that follows clears and refills that same list
		// in SerchRecievePossible.
		StartCoroutine(SendMissionReward(nowShowKind, idList[(int)nowShowKind]));	// リスト送信
	}

	//閉じる
	public void OnClick_Close()
	{
		// Pops this window first, then runs the optional callback.
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
		if (OnCloseCallback != null) {
			OnCloseCallback();
		}
	}


	//--------------------------------
	// ローカルテスト用
	private List<MissionInfo> GetLocalTestData(int count)
	{
		List<MissionInfo> result = new List<MissionInfo>();

		for(int i = 0; i < count; ++i)
		{
			MissionInfo info 	= new MissionInfo();
			info.id				= i;
            // Every field is random. UnityEngine.Random.Range with ints excludes its max, so
            // check_2 falls in 0..88 and check_3 in check_2+1..check_2+98.
            info.category       = Helper.Random(new []{0, 1, 2});
			info.text			= "text___ミッション内容_text___ミッション内容_+" + UnityEngine.Random.Range(11111111, 99999999);
			info.state 			= Helper.Random(new [] {0, 1});
			info.key1			= UnityEngine.Random.Range(0, 99);
			info.check_2		= UnityEngine.Random.Range(0, 89);
			info.check_3		= UnityEngine.Random.Range(info.check_2 + 1, info.check_2 + 99);
			info.obj_kind		= Helper.Random(new [] {100, 110, 120, 200, 210, 240});
			info.obj_id			= Helper.Random(new [] {1, 2, 3});
			info.obj_value		= UnityEngine.Random.Range(1, 99999);
			info.clear_id		= Helper.Random(new [] {0, 1});

			// When clear_id is 1, progress is set equal to its target.
			if ( info.clear_id == 1 )
			{
				info.check_2 = info.check_3;
			}

			result.Add( info );
		}

		return result;
	}

	//--------------------------------

	private void ChangeBtnColor(GameObject selectBtn)
	{
		m_SelectingBtn = selectBtn;

		// Exactly three tab objects are hidden, then the selected one is shown; selectBtn is
		// expected to be one of them.
		ActiveBtns [0].SetActive (false);
		ActiveBtns [1].SetActive (false);
		ActiveBtns [2].SetActive (false);
		m_SelectingBtn.SetActive (true);
	}

	//--------------------------------
	// 現在のクエスト情報を更新
	private void UpdateCurrentQuest()
	{
		if (m_CurrentQuestText == null) return;

		// The next quest is the stage after the last cleared normal stage; for example, a last
		// cleared stage of 12 gives 13.
		int clearedStageId = StageList.GetInstance().GetLastClearStageId(AppDefine.EventType.Normal, 0);
		int nextStageId = clearedStageId + 1;

		if (m_CurrentQuestStageId == nextStageId) return;

		m_CurrentQuestStageId = nextStageId;

		int maxStageId = StageMasterData.GetLastEnablePlayStageId(AppDefine.EventType.Normal, 0);

		AppUtils.ClearCommonStringBuilder();
		// Past the last playable stage, a no-quest text is shown. Otherwise the title, a newline
		// and that stage's quest name are shown.
		if (nextStageId > maxStageId)
		{
			AppUtils.CommonStringBuilder.Append(SystemTextManager.GetText(SystemTextManager.Keywords.current_no_quest));
		}
		else
		{
			AppUtils.CommonStringBuilder.Append(SystemTextManager.GetText(SystemTextManager.Keywords.current_quest_title));
			AppUtils.CommonStringBuilder.Append("\n");
			AppUtils.CommonStringBuilder.Append(StageMasterData.GetData(AppDefine.EventType.Normal, 0, nextStageId).quest_name);
		}

		m_CurrentQuestText.text = AppUtils.CommonStringBuilder.ToString();
		// Cleared again after use, so the shared builder is left empty.
		AppUtils.ClearCommonStringBuilder();
	}
	#endregion
}
