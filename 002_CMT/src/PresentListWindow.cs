/*
 * Main present box window. It disables its buttons on Init and requests the unreceived and
 * received lists once the open animation ends. A coroutine waits until both callbacks have set
 * their done flags, then fills the endless list for the current mode and enables the buttons.
 * Players can switch lists, filter the unreceived list through a sort popup, and receive one or
 * all presents. Each receive passes a pin badge level check before a PresentGetWindow opens, and
 * closing that window empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PresentListWindow : PopupWindowBase {

	public class InitParameter : PopupWindowBase.BaseParameter {
		/// <summary>
		/// Key in the Init dictionary whose value, when present, is cast to Action and used as the
		/// close handler.
		/// </summary>
		public const int CbOnClose = 2;
	}

	//未受け取りと受け取り済みどちらを表示か
	public enum ItemKind {
		UnAcquiredPresent = 0,
		AcquiredPresent,

		Max
	}

	[UnityEngine.SerializeField]
	private MailEndlessList endlessList;
	//未受け取りを表示しているときに表示する画像
	[UnityEngine.SerializeField]
	private GameObject presentUnAcquiredImageObj;
	//受け取り済みを表示しているときに表示する画像
	[UnityEngine.SerializeField]
	private GameObject presentAcquiredImageObj;


	//レイドの「＜」ボタン
	[UnityEngine.SerializeField]
	private ExclusionButton toBeforePageButton;

	//レイドの「＞」ボタン
	[UnityEngine.SerializeField]
	private ExclusionButton toNextPageButton;
	//「受け取り済み」ボタン
	[UnityEngine.SerializeField]
	private ExclusionButton btnHistoryList     = null;
	//「全て受け取る」ボタン
	[UnityEngine.SerializeField]
	private ExclusionButton btnGetAllPresent = null;

	//表示する未受け取りプレゼントの数
	[UnityEngine.SerializeField, UnityEngine.Header("表示する未受け取りプレゼントの数")]
	private int displayUnAcquiredPresentNum;
	//一括受け取りでのプレゼント受け取り数
	[UnityEngine.SerializeField, UnityEngine.Header("一括受け取りでのプレゼント受け取り数")]
	private int collectiveReceiptPresentNum;

	private bool isLocalTest = false;

	//未受け取りのプレゼント全部
	private List<PresentInfo> unAcquiredDatas;
	//受け取り済みのプレゼント全部
	private List<PresentInfo> acquiredDatas;

	//未受け取りのみ表示するボタン
	[UnityEngine.SerializeField]
	private List<UnityEngine.GameObject> btnOnlyInUnAcquiredList;

	//受け取りプレゼントなしテキスト
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject NotReceivedText;

	//オンライン接続フラグ
	private bool isEndPresentUnAcquiredConnect = false;
	/// <summary>
	/// The load callbacks set both done flags on success and on failure alike, so
	/// SetDisplayPresentList's wait ends once both callbacks have run.
	/// </summary>
	private bool isEndPresentAcquiredConnect = false;
	private bool isExistPresent = false;

	/// <summary>
	/// Optional replacement for the default close behavior; it runs at most once.
	/// </summary>
	private Action callbackOnClose;

	//未受け取りアイテムの取得
	private bool isShowUnAcquiredList = true;

	//新しい順に表示するかどうか
	private bool isSortByNew = true;

	//==========================================================
	#region - 画面初期化系
	//UI初期化処理
	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);

		// A null initData, or one without this key, leaves the default close path in place.
		if(initData != null && initData.ContainsKey(InitParameter.CbOnClose)) {
			this.callbackOnClose = (Action)initData[InitParameter.CbOnClose];
		}

		// Buttons stay untouchable until data has loaded; SetDisplayPresentList re-enables the
		// history and receive-all buttons.
		if(this.toBeforePageButton != null) {
			this.toBeforePageButton.SetTouchActive(false);
		}
		if(this.toNextPageButton != null) {
			this.toNextPageButton.SetTouchActive(false);
		}
		if(this.btnHistoryList != null) {
			this.btnHistoryList.SetTouchActive(false);
		}
		if(this.btnGetAllPresent != null) {
			this.btnGetAllPresent.SetTouchActive(false);
		}

		this.endlessList.Init(this.OnClick_GetPresent);
	}

	//ウィンドウ表示アニメーションが終わったら通信開始
	protected override void OnOpenAnimationEnd() {
		base.OnOpenAnimationEnd();

		// Flags are reset before both requests go out, so the wait below cannot pass on flags left
		// from an earlier load.
		this.isEndPresentUnAcquiredConnect = false;
		this.isEndPresentAcquiredConnect = false;

		//通信を処理
		this.LoadPresentUnAcquiredList();
		this.LoadPresentAcquiredList();

		// データが帰ってくるまでここで止めておく
		this.StartCoroutine(this.SetDisplayPresentList());
	}

	//通信終了後にボタンのタッチ有効化
	private IEnumerator SetDisplayPresentList() {
		// Checks once per frame until both requests have finished, whether or not they succeeded.
		while(!this.isEndPresentUnAcquiredConnect || !this.isEndPresentAcquiredConnect) {
			yield return null;
		}

		if(this.isShowUnAcquiredList) {
			EndlessListItem.OnClickDel clickAction = this.OnClick_GetPresent;

			// Item kind 0 with a click handler shows receivable rows; kind 1 with no handler is
			// used for the received list.
			this.endlessList.ChangeItem(clickAction, 0);
			this.endlessList.RefreshList(this.unAcquiredDatas, this.isShowUnAcquiredList, this.isSortByNew);

			// CreateOver100List is added only when present_count exceeds 100; a count of exactly
			// 100 does not trigger it.
			if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.present_count)
				&& (int)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.present_count] > 100) {
				this.endlessList.CreateOver100List(this.isShowUnAcquiredList);
			}

			if(this.NotReceivedText != null) {
				// Shown when the load failed (null) or returned no presents.
				this.NotReceivedText.SetActive(this.unAcquiredDatas == null || unAcquiredDatas.Count == 0);
			}
		} else {
			this.endlessList.ChangeItem(null, 1);
			this.endlessList.RefreshList(this.acquiredDatas, this.isShowUnAcquiredList, this.isSortByNew);
		}

		this.endlessList.enabled = true;
		if(this.btnHistoryList != null) {
			this.btnHistoryList.SetTouchActive(true);
		}

		if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.present_count)
			&& this.btnGetAllPresent != null) {
			// Receive-all is touchable only when present_count is above zero; with no
			// present_count entry it stays disabled as Init left it.
			this.btnGetAllPresent.SetTouchActive((int)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.present_count] > 0);
		}
	}
	#endregion

	//==========================================================
	#region - データロード
	private void LoadPresentUnAcquiredList() {
		// Cleared first so a failed request leaves null rather than an earlier list.
		this.unAcquiredDatas = null;

		#region - ボタン操作不可
		//範囲
		var get = new List<AppDefine.ApiDefine>();
		get.Add(AppDefine.ApiDefine.present_list);
		get.Add(AppDefine.ApiDefine.present_count);


		//リクエスト内容
		var request = ApiDataManager.RequestParam();
		// Fetches at most displayUnAcquiredPresentNum presents from the start of the list.
		request["limit"] = this.displayUnAcquiredPresentNum;
		request["offset"] = 0;

		var connection = new Connections();
		var packetNumber = connection.CallTwoAPI<PresentInfo>(get, (List<PresentInfo> _listData, bool isError) => {
			// Set on every reply, failed or not, and true only for a non-empty list.
			this.isExistPresent = _listData != null && _listData.Count > 0;
			if(_listData == null || isError) {
				Debug.LogError("通信失敗 ....");
				this.isEndPresentUnAcquiredConnect = true;
				return;
			}

			// Copied into a new list, so later changes to the callback's list do not reach this
			// field.
			this.unAcquiredDatas = new List<PresentInfo>(_listData);
			this.isEndPresentUnAcquiredConnect = true;
		},
			request);
		#endregion	//★ボタン操作不可
	}

	private void LoadPresentAcquiredList() {
		this.acquiredDatas = null;

		#region - ボタン操作不可
		//範囲
		var get = new List<AppDefine.ApiDefine>();
		get.Add(AppDefine.ApiDefine.present_received_list);
		get.Add(AppDefine.ApiDefine.present_received_count);

		// リクエスト内容
		var request = ApiDataManager.RequestParam();

		var connection = new Connections();
		var packetNumber = connection.CallTwoAPI<PresentInfo>(get, (List<PresentInfo> _listData, bool isError) => {
			if(_listData == null || isError) {
				Debug.LogError("通信失敗 ....");
				this.isEndPresentAcquiredConnect = true;
				return;
			}

			this.acquiredDatas = new List<PresentInfo>(_listData);
			this.isEndPresentAcquiredConnect = true;
		},
			request);
		#endregion	//★ボタン操作不可
	}
	#endregion

	//==========================================================
	#region - ボタンコールバック
	public void OnClick_HistoryList() {
		// Each press flips between the two lists and rebuilds from the data loaded at open;
		// nothing is requested again.
		this.isShowUnAcquiredList = !this.isShowUnAcquiredList;

		if(this.isShowUnAcquiredList) {
			EndlessListItem.OnClickDel clickAction = this.OnClick_GetPresent;

			this.endlessList.ChangeItem(clickAction, 0);
			this.endlessList.RefreshList(this.unAcquiredDatas, this.isShowUnAcquiredList, this.isSortByNew);

			//表示するプレゼントがあるかどうかのフラグを監視して「受け取りプレゼントなし」テキストを表示
			if(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.present_count)
				&& this.NotReceivedText != null) {
				this.NotReceivedText.SetActive((int)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.present_count] == 0);
			}
		} else {
			this.endlessList.ChangeItem(null, 1);
			this.endlessList.RefreshList(this.acquiredDatas, this.isShowUnAcquiredList, this.isSortByNew);

			//「受け取りプレゼントなし」テキストを非表示
			if(this.NotReceivedText != null) {
				this.NotReceivedText.SetActive(false);
			}
		}

		if(this.presentUnAcquiredImageObj != null) {
			this.presentUnAcquiredImageObj.SetActive(this.isShowUnAcquiredList);
		}
		if(this.presentAcquiredImageObj != null) {
			this.presentAcquiredImageObj.SetActive(!this.isShowUnAcquiredList);
		}
		// Each of these objects is visible only while the unreceived list is shown.
		foreach(var btnOnlyInList in btnOnlyInUnAcquiredList) {
			btnOnlyInList.SetActive(this.isShowUnAcquiredList);
		}
	}

	//フィルタボタン押したときの処理
	public void OnClick_Filter() {
		PresentSortWindow psw = (PresentSortWindow)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PresentSort);
		// Filtering runs when the sort popup closes and always starts from the full unreceived
		// data, so filters do not stack.
		psw.OnClose += () => {
			//未受け取り情報から、絞り込み条件にあてはまるもののみ抽出
			var filterDatas = this.Filter(this.unAcquiredDatas ?? new List<PresentInfo>(), psw);
			this.endlessList.RefreshList(filterDatas, this.isShowUnAcquiredList, this.isSortByNew);
		};
	}

	public void OnClick_Close() {
		// A caller-supplied handler replaces the default close: the window is not popped here, and
		// the handler runs at most once.
		if(this.callbackOnClose != null) {
			this.callbackOnClose();
			this.callbackOnClose = null;
		} else {
			// Default path pops one window, then on the normal map also opens the mission clear
			// list.
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);

			// NormalMapのときは、ミッション受け取りをここでハンドリング
			if(SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().CurrentScene == AppSystemManager.SceneId.NormalMap) {
				MapManager.instance.OpenMissionClearListWindow();
			}
		}
	}

	public void OnClick_GetPresent(EndlessListItem item) {
		var itemData = (PresentEndlessItemData)item.Data;

		var connection = new Connections();
		// Sends the row's present id and kind. The reply must hold exactly one result, and a false
		// result shows a failure dialog instead of the get window.
		var packetNumber = connection.PresentList__Receive(itemData.PresentInfo.id, itemData.PresentInfo.kind, (result, isError) => {
			if(result == null || result.Count != 1 || isError) {
				Debug.LogError("通信失敗 ....");
				return;
			}

			if(!result[0].result) {
				Helper.ShowOkWindow(SystemTextManager.Keywords.present, SystemTextManager.Keywords.present_get_item_failure, true);
				return;
			}

			//ピンバッジ報酬のチェック
			this.StartCoroutine(this.CheckPinbatchUpdate(() => {
				this.OpenGetOnePresentWindow(result[0], () => {
					this.endlessList.enabled = false;
					this.endlessList.ClearAllItem();
				});
			}));
		});
	}

	public void OnClick_GetAllPresent() {
		// Nothing is sent while no unreceived data is loaded.
		if(this.unAcquiredDatas == null || this.unAcquiredDatas.Count == 0) {
			return;
		}
		#region - ボタン操作不可
		// リクエスト内容
		var request = ApiDataManager.RequestParam();
		// Asks to receive up to collectiveReceiptPresentNum presents, starting at offset 0.
		request["limit"] = this.collectiveReceiptPresentNum;
		request["offset"] = 0;

		var connection = new Connections();
		var packetNumber = connection.PresentList__ReceiveAll((result, isError) => {
			if(result == null || isError) {
				Debug.LogError("通信失敗 ....");
				return;
			}

			//ピンバッジ報酬のチェック
			this.StartCoroutine(this.CheckPinbatchUpdate(() => {
				this.OpenGetAllPresentWindow(result, null);
			}));
		}, request);
		#endregion	//ボタン操作不可
	}
	
	/// <summary>
	/// Compares the profile's pin badge level with the master record for the user's badge. If the
	/// profile is behind, it sends an update and waits for it. The callback is skipped only when
	/// that update is canceled; a finished update, successful or not, still reaches the callback.
	/// </summary>
	private IEnumerator CheckPinbatchUpdate(NoParameterDel callback) {
		var up = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
		var pinbatchMasterRecord = PinbatchMasterData.GetMasterDataInUserPinbatchList(up.pinbatch_id);

		if(up.pinbatch_level < pinbatchMasterRecord.level) {
			var connection = new Connections();
			var packetNumber = connection.EditPinBatchId(
				pinbatchMasterRecord.id,
				pinbatchMasterRecord.level);

			// Checks the manager's busy flag every CONNECTION_WAIT seconds, then waits for the end
			// of the frame before inspecting the packet.
			while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
			}
			yield return new WaitForEndOfFrame();

			if(HTTP.PacketCanceled(packetNumber)) {
				yield break;
			}
		}

		if(callback != null) {
			callback();
		}
	}

	//=============	
	//１つのプレゼントを受け取る
	private void ReceiveOnePresent(PresentInfo _info) {
		var connection = new Connections();
		var packetNumber = connection.PresentList__Receive(_info.id, _info.kind, (result, isError) => {
			connection = null;
			Debug.LogError(result[0].ToString());
		});
	}

	//========================================
	private void OpenGetOnePresentWindow(PresentReceive result, NoParameterDel onWindowClose) {
		PresentGetWindow w = null;
		w = (PresentGetWindow)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PresentGet);


		//カードデータ更新
		PresentInfo getPresentData = null;
		// Matches on both id and kind; since the loop does not break, the last match wins, and no
		// match leaves null.
		for(int i = 0; i < this.unAcquiredDatas.Count; i++) {
			if(result.id == this.unAcquiredDatas[i].id && result.kind == this.unAcquiredDatas[i].kind) {
				getPresentData = this.unAcquiredDatas[i];
			}
		}
		// Card growth data is added only when the present was found locally and the result carries
		// character data.
		if(getPresentData != null && result.chara != null) {
			SingletonBase<CardGrowManager>.GetInstance().AddGrowDataAndUpdateCardData(result.chara);
		}


		// Runs before the window data is set and returns early for null or non-pin-badge presents.
		this.RecievePinbatchCheck(getPresentData);

		w.SetData_GetOne(getPresentData);
		w.OnClose += onWindowClose;
	}

	private void OpenGetAllPresentWindow(List<PresentReceive> result, NoParameterDel onWindowClose) {
		//全部受け取ったときのメッセージを表示
		List<PresentInfo> getDataList = new List<PresentInfo>();
		List<PresentInfo> notGetDataList = new List<PresentInfo>();
		bool isAllSuccess = true;
		bool isGetSuccess = false;

		// Each result is matched to the first unreceived entry with the same id and kind, and
		// unmatched results count as neither success nor failure. Example: results A ok, B ok, C
		// failed give a window listing A and B with isAllSuccess false, so the failure note shows.
		foreach(var item in result) {
			//カードデータ更新
			for(int j = 0; j < this.unAcquiredDatas.Count; j++) {
				if(item.id == this.unAcquiredDatas[j].id && item.kind == this.unAcquiredDatas[j].kind) {
					if(item.result) {
						// 成功
						getDataList.Add(this.unAcquiredDatas[j]);
						if(item.chara != null) {
							SingletonBase<CardGrowManager>.GetInstance().AddGrowDataAndUpdateCardData(item.chara);
						}
						isGetSuccess = true;
						this.RecievePinbatchCheck(this.unAcquiredDatas[j]);
					} else
						notGetDataList.Add(this.unAcquiredDatas[j]);
					break;
				}
			}
		}

		if(notGetDataList.Count > 0) {
			isAllSuccess = false;
		}

		PresentGetWindow w = null;
		bool isWindowClose = false;
		// If no result succeeded, only the failure dialog appears and no get window is pushed.
		if(isGetSuccess == false) {
			Helper.ShowOkWindow(SystemTextManager.Keywords.present, SystemTextManager.Keywords.present_get_item_failure, true);
			return;
		} else {
			w = (PresentGetWindow)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PresentGet);
			w.SetData_GetAll(new List<PresentInfo>(getDataList), isAllSuccess);
		}

		if(!isWindowClose) {
			// Closing the get window disables and empties the list, as in the single receive path.
			w.OnClose += () => {
				this.endlessList.enabled = false;
				this.endlessList.ClearAllItem();
			};
		}
	}

	#region - フィルタ
	/// <summary>
	/// Keeps, in order, the presents the sort window's IsCheck accepts; an empty input gives an
	/// empty list.
	/// </summary>
	private List<PresentInfo> Filter(List<PresentInfo> _datas, PresentSortWindow psw) {
		var result = new List<PresentInfo>();
		for(int i = 0; i < _datas.Count; i++) {
			if(psw.IsCheck(_datas[i])) {
				result.Add(_datas[i]);
			}
		}
		return result;
	}
	#endregion

	//========================================

	//受け取り時にピンバッジがPresentから送られてきたときのチェック
	private void RecievePinbatchCheck(PresentInfo _info)
	{
		if(_info == null) {
			return;
		}

		if(_info.obj.obj_kind != (int)ObjKind.Pinbatch) {
			return;
		}

		//自分のピンバッジIDとは異なる
		//自分のピンバッジIDにあるレベルより上の報酬。今の仕組みでは先にあるピンバッジの報酬を受け取ってもアイコンを切り替えられずにバグる可能性が出てくるので、自分が持ってるのと同じピンバッジだけ自動で付ける
		UserProfile userProfile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
		// The reward's obj_id is looked up as a pin badge id, and the update continues only for
		// the user's current badge at a level above the profile's.
		PinbatchMasterData master = PinbatchMasterData.GetMasterDataByPinbatchId(_info.obj.obj_id);
		if(userProfile.pinbatch_id != master.id) {
			return;
		}
		if(userProfile.pinbatch_level >= master.level) {
			return;
		}

		this.StartCoroutine(this.SelectPinbadge(master.id, master.level));
	}

	/// <summary>
	/// Sends the id and level update and waits for the request to finish; cancel or failure ends
	/// the coroutine, and success needs no further step here.
	/// </summary>
	private IEnumerator SelectPinbadge(int id, int level) {
		#region - ボタン操作不可
		var connection = new Connections();
		var packetNumber = connection.EditPinBatchId(id, level);

		//通信が終わるまでボタン操作不可
		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();

		//キャンセルされたならおわり
		if(HTTP.PacketCanceled(packetNumber)) {
			yield break;
		}

		//通信失敗したならおわり
		if(!HTTP.PacketSuccession(packetNumber)) {
			yield break;
		}

		#endregion	//★ボタン操作不可
	}
	#endregion
}
