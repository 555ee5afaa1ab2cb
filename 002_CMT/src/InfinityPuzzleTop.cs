/*
 * Top screen for the infinite puzzle event, built on InfinityPuzzleTopBase. Reset hides the banner
 * and clears old ranking rows. After the base setup, OpSetup looks up the Infinity event. If one
 * exists, it loads stage data and the title banner, starts the nearby-ranking request, and shows
 * the end date or disables the start button. The ranking coroutine waits on a flag set by the API
 * callback, parses and sorts the rows, and creates one row item per entry. OnRanking opens the
 * full ranking popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// 無限ぱずる用トップ.
public class InfinityPuzzleTop : InfinityPuzzleTopBase
{
	// イベント専用.
	[Header("イベント専用")]
	[SerializeField] private Image _imageEventBanner;

	// ランキング.
	[Header("ランキング")]
	[SerializeField] private RectTransform _panelRanking;
	[SerializeField] private ScrollRect _scrollRanking;
	[SerializeField] private InfinityPuzzleTopRankingItem _rankingItemPrefab;

	/// <summary>
	/// Used both as the asset name and as the last path segment; event id 12 gives the path
	/// "12/title".
	/// </summary>
	private const string TITLE_BANNER = "title";

	protected override void Reset() {
		base.Reset();

		_imageEventBanner.gameObject.SetActive(false);

		// ランキング.
		InfinityPuzzleUtility.InitPrefabs(_rankingItemPrefab, _panelRanking);
		// Clears rows left in the scroll content, so a later setup does not add new rows after old
		// ones.
		InfinityPuzzleUtility.DestroyChildren(_scrollRanking.content);
	}
	
	protected override IEnumerator OpSetup() {
		yield return base.OpSetup();

		// バナーを取得して表示.
		EventInfo info = EventInfoManager.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
		// With no Infinity event, the event section stays hidden and setup stops here, leaving
		// banner, ranking and period untouched.
		_transEvent.gameObject.SetActive(info != null ? true : false);
		if (info == null) {
			yield break;
		}

		string titlePath = info.id + "/" + TITLE_BANNER;
		StageDataLoader.GetInstance().LoadAndCacheStageData(AppDefine.EventType.Infinity, info.id, null);
		// The banner arrives through a callback; the image is shown only on success, and a failure
		// only logs the path.
		AssetBundleLoadHelper.GetInstance().Load<Sprite>(titlePath, TITLE_BANNER, TITLE_BANNER, (sprite, success) => {
			if (success) {
				_imageEventBanner.sprite = sprite;
				_imageEventBanner.gameObject.SetActive(true);
			} else {
				Debug.LogError("NoEventBanner:" + titlePath);
			}
		});

		_panelRanking.gameObject.SetActive(true);
		// Runs as its own coroutine, so OpSetup goes on to the period text without waiting for the
		// ranking rows.
		RequestEventRankingListNear();

		// イベント期間.
		if (info.IsActive) {
			_textEventPeriod.text = info.GetEndDate("yyyy/MM/dd HH:mmまで");
		}
		else {
			_textEventPeriod.text = "イベントは終了しました";
			// An ended event still shows its ranking, but starting a game is blocked.
			_buttonStart.SetTouchActive(false);
		}
	}

	// --------------------------------------------------------------------------------------
	// ランキング.
	// --------------------------------------------------------------------------------------

	/// <summary>
	/// ランキング.
	/// </summary>
	private void RequestEventRankingList() {
		// Parses the response into a map from schedule id to place to entry; a duplicate place
		// within one schedule makes Dictionary.Add throw.
		EventInfo info = EventInfoManager.GetInstance().GetEventInfo(EventInfo.Type.Infinity);

		int packetNumber = 0;
		Connections connection = new Connections();
		Dictionary<string, object> param = ApiDataManager.RequestParam();
		param["event_id"] = info.id;

		packetNumber = connection.CallAPIRaw(AppDefine.ApiDefine.event_ranking_list, (dataDict, isError) => {
			// Cancelled packets are dropped before any parsing.
			if (HTTP.PacketCanceled(packetNumber)) {
				return;
			}
			if (dataDict == null || isError) {
				Debug.LogError("通信失敗 ....");
				return;
			}

			// Resolves the runtime type used to map each raw entry, retrying with a "System."
			// prefix when the plain name is not found.
			Type userClassType = AppUtils.StringToType(Helper.GetTypeName(typeof(EventRankingList)));
			if (userClassType == null) {
				userClassType = AppUtils.StringToType("System." + Helper.GetTypeName(typeof(EventRankingList)));
			}

			Dictionary<int, Dictionary<int, EventRankingList>> dic = new Dictionary<int, Dictionary<int, EventRankingList>>();
			foreach (KeyValuePair<string, object> pair in dataDict as Dictionary<string, object>) {
				Debug.Log(pair.Key.ToString());
				// Top-level keys must be numeric strings, or Convert.ToInt32 throws.
				int scheduleId = Convert.ToInt32(pair.Key);
				Dictionary<string, object> paramDict = pair.Value as Dictionary<string, object>;

				Dictionary<int, EventRankingList> paramList = new Dictionary<int, EventRankingList>();
				foreach (KeyValuePair<string, object> pair2 in paramDict) {
					int place = Convert.ToInt32(pair2.Key);
					EventRankingList data = (EventRankingList)DataTableUtil.ParseFromObject(pair2.Value, userClassType);
					paramList.Add(place, data);
				}
				dic.Add(scheduleId, paramList);
			}
		}, param);
	}

	/// <summary>
	/// ランキングリスト（自分含む前後10人ずつ）
	/// </summary>
	private void RequestEventRankingListNear() {
		StartCoroutine(OpRequestEventRankingListNear());
	}

	/// <summary>
	/// Turns the callback-style API call into a coroutine: the callback sets isResult and the loop
	/// below yields a frame at a time until it does. On cancel or error, dataDict stays null and no
	/// rows are built.
	/// </summary>
	private IEnumerator OpRequestEventRankingListNear() {
		EventInfo info = EventInfoManager.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
		
		int packetNumber = 0;
		Connections connection = new Connections();
		Dictionary<string, object> param = ApiDataManager.RequestParam();
		param["event_id"] = info.id;
		param["upper"] = 1;
		param["lower"] = 1;

		bool isResult = false;
		IDictionary dataDict = null;
		packetNumber = connection.CallAPIRaw(AppDefine.ApiDefine.event_ranking_list_near, (dataDict_, isError) => {
			// Set before the cancel and error checks so the waiting loop always ends, even when no
			// data is kept.
			isResult = true;
			if (HTTP.PacketCanceled(packetNumber)) {
				return;
			}
			if (dataDict_ == null || isError) {
				Debug.LogError("通信失敗 ....");
				return;
			}

			dataDict = dataDict_;
		}, param);

		while(!isResult) {
			yield return null;
		}

		if (dataDict != null) {
			Type userClassType = AppUtils.StringToType(Helper.GetTypeName(typeof(EventRankingList)));
			if (userClassType == null) {
				userClassType = AppUtils.StringToType("System." + Helper.GetTypeName(typeof(EventRankingList)));
			}

			foreach (KeyValuePair<string, object> pair in dataDict as Dictionary<string, object>) {
				Debug.Log(pair.Key.ToString());
				int scheduleId = Convert.ToInt32(pair.Key);
				Dictionary<string, object> paramDict = pair.Value as Dictionary<string, object>;

				List<EventRankingList> datas = new List<EventRankingList>();
				foreach (KeyValuePair<string, object> pair2 in paramDict) {
					int place = Convert.ToInt32(pair2.Key);
					EventRankingList data = (EventRankingList)DataTableUtil.ParseFromObject(pair2.Value, userClassType);

					// The response key, not a parsed field, becomes the rank; the sort that
					// follows orders rows by it, so keys 12, 10, 11 become rows 10, 11, 12.
					data.rank = place;

					datas.Add(data);
				}

				// ソートする.
				datas = (from x in datas orderby x.rank select x).ToList();

				// 作成.
				RectTransform content = _scrollRanking.content;
				
				InfinityPuzzleTopRankingItem myItem = null;
				for(int i = 0; i < datas.Count; i++) {
					// Instantiate copies the prefab's active state, so each row is explicitly
					// activated after being placed under content.
					InfinityPuzzleTopRankingItem item = GameObject.Instantiate<InfinityPuzzleTopRankingItem>(
						_rankingItemPrefab, content, false);
					item.gameObject.SetActive(true);
					item.Setup(datas[i]);

					if (datas[i].is_own) {
						myItem = item;
					}
				}

				yield return null;

				// Only the first schedule in the response is built; after one frame's yield the
				// loop exits.
				break;
			}
		}
	}

	// --------------------------------------------------------------------------------------
	// 機能.
	// --------------------------------------------------------------------------------------

	/// <summary>
	/// ランキング表示.
	/// </summary>
	public void OnRanking() {
		// ランキング画面へ.
		PopupWindowManager.TempInitParam.Clear();
		// TempInitParam is shared, so it is cleared before this single entry is added and passed
		// to the ranking popup.
		PopupWindowManager.TempInitParam.Add(999, 0);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.InfinityPuzzleRanking, 
			PopupWindowManager.TempInitParam, 
			PopupWindowManager.WindowBackType.Default);
	}
}
