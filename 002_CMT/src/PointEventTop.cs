/*
 * Runs the point event top popup. Init takes the ActiveEventInfo from key 999, turns off touches
 * on all exclusion buttons and starts SetupUI. SetupUI waits for the open animation, then fills
 * banners, periods and points in steps 0.15 s apart, loading three banner sprites from asset
 * bundles named after the event id. It also starts a separate fetch of the map object counts. For
 * a still-active event it shows the next incentive view and waits for PointAdvPlayer before
 * touches return. The buttons open help, the exchange shop, the incentive list and the total
 * coordinate window. The shop's close callback refreshes the current point and, when
 * RefreshMapObjectCount is set, the counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PointEventTop : PopupWindowBase
{
	[SerializeField] private Image _EventTitleBanner;
	[SerializeField] private Image _InsentiveBanner;
	[SerializeField] private Text _EventPeriod;
	[SerializeField] private Text _ExchangePeriod;
	[SerializeField] private Text _CurrentPoint;
	[SerializeField] private Text _TotalPoint;
	[SerializeField] private NextInsentiveView _NextInsentiveView;
	[SerializeField] private GameObject _EventFinishUI;
	[SerializeField] private GameObject _GardenBtn;
	[SerializeField] private GameObject _InsentiveViewBtn;
	[SerializeField] private NumberViewer _CompleteCnt_L;
	[SerializeField] private NumberViewer _CompleteCnt_R;
	[SerializeField] private GameObject _CompleteCntTxt;
	[SerializeField] private GameObject _CompTxt;

	private const string TITLE_BANNER = "title";
	private const string INSENTIVE_BANNER = "insentive";
	private const string COMPLETE_BANNER = "complete";
	private const string COMPLETE_FORMAT = "コンプリートまであと{0}/{1}個\t";
	/// <summary>
	/// Set outside this class. OnShopClose reads it after the shop closes, refreshes the count view
	/// once and clears the flag.
	/// </summary>
	public static bool RefreshMapObjectCount = false;
	
	/// <summary>
	/// Filled by the complete-banner load, which has no target Image, and later handed to the total
	/// coordinate window.
	/// </summary>
	private Sprite _TotalCoordinateComplete;
	private ActiveEventInfo _activeEventInfo = null;
	private int _id = 0;

	public override void 	Init(Dictionary<int, object> initData) {
		base.Init(initData);
		if(initData == null) {
			CloseAndDestroy();
			return;
		}
		
		// Touches stay off until SetupUI ends; each return path in SetupUI turns them back on.
		ExclusionButton.SetAllTouchEnable(false);

		// Key 999 carries the ActiveEventInfo, as PointPlayButton.OnOpenPointEvent places it.
		_activeEventInfo = (ActiveEventInfo)initData[999];
		ResetUI();

		StartCoroutine(SetupUI());
	}

	private void ResetUI() {
		_EventTitleBanner.sprite = null;
		_InsentiveBanner.sprite = null;
		_EventPeriod.text = string.Empty;
		_ExchangePeriod.text = string.Empty;
		_CurrentPoint.text = "0";
		_TotalPoint.text = "0";

		_NextInsentiveView.Active(false);
		
		_CompleteCnt_L.SetValue(0, false, false);
		_CompleteCnt_R.SetValue(0, false, false);
		
		_CompleteCntTxt.SetActive(true);
		_CompTxt.SetActive(false);
	}

	private IEnumerator 	SetupUI() {
		EventInfo eventInfo = _activeEventInfo.m_EventInfo;
		EventShopInfo shopInfo = _activeEventInfo.m_EventShopInfo;
		float delay = 0.15f;
		
		if(eventInfo == null && shopInfo == null) {
			ExclusionButton.SetAllTouchEnable(true);
			CloseAndDestroy();
			yield break;
		}

		// The event id is used when present, otherwise the shop id. This id names the banner
		// bundles and the point record.
		_id = eventInfo == null ? shopInfo.id : eventInfo.id;

		//? for event end
		if(!_activeEventInfo.IsEventActive) {
			_EventFinishUI.SetActive(true);
		}
		
		while(mAnimationFlag) {
			yield return null;
		}
		
		// Bundle paths are the id followed by the banner name: id 12 gives 12/title, 12/insentive
		// and 12/complete.
		string titlePath = _id + "/" + TITLE_BANNER;
		string insentivePath = _id + "/" + INSENTIVE_BANNER;
		string completePath = _id + "/" + COMPLETE_BANNER;

		yield return new WaitForSeconds(delay);
		
		// チャレンジの全部揃えバナー
		yield return StartCoroutine(LoadSpriteFromAssetBundle(completePath, COMPLETE_BANNER, null));
		// ポイントイベントのタイトル
		yield return StartCoroutine(LoadSpriteFromAssetBundle(titlePath, TITLE_BANNER, _EventTitleBanner));
		
		yield return new WaitForSeconds(delay);
		if(eventInfo != null) {
			_EventPeriod.text = "開催期間：" + eventInfo.GetEndDate();
		} else {
			_EventPeriod.text = "開催期間：" + SystemTextManager.GetText(SystemTextManager.Keywords.point_event_end);
		}
		// ポイントイベントのインセンティブバナー
		yield return StartCoroutine(LoadSpriteFromAssetBundle(insentivePath, INSENTIVE_BANNER, _InsentiveBanner));

		yield return new WaitForSeconds(delay);
		_ExchangePeriod.text = shopInfo != null ? "交換期間:" + shopInfo.GetEndDate() : string.Empty;

		EventPointInfo pointInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(_id);
		yield return new WaitForSeconds(delay);
		// totalPoint stays 0 when there is no point record, and it is passed to PointAdvPlayer.
		int totalPoint = 0;
		if(pointInfo != null) {
			_CurrentPoint.text = string.Format("{0}", pointInfo.event_point);
			_TotalPoint.text = string.Format("{0}", pointInfo.total_point);
			totalPoint = pointInfo.total_point;
		}

		yield return new WaitForSeconds(delay);
		//? chara part map object fetch
		StartCoroutine(ConnectAndFetchMapObjectInfo());

		// An ended event stops here: touches return, and neither the next incentive view nor the
		// playback is started.
		if(!_activeEventInfo.IsEventActive) {
			ExclusionButton.SetAllTouchEnable(true);
			yield break;
		}
		
		_NextInsentiveView.Active(true);
		_NextInsentiveView.Setup(_id);

		PointAdvPlayer advPlayer = new PointAdvPlayer(totalPoint, _id);
		PointAdvPlayRequest request = advPlayer.Play();

		// Touches stay off until the playback request reports it is no longer playing.
		while(request.playing) {
			yield return null;
		}

		ExclusionButton.SetAllTouchEnable(true);
	}
	
	private IEnumerator ConnectAndFetchMapObjectInfo()
	{
		Connections connections;
		connections = new Connections();

		int packetNumber = connections.FetchEventMapObjectInfo(_id);
		// A negative packet number skips the wait and the failure check, and the view uses
		// whatever map object info apiData already holds.
		if (packetNumber >= 0)
		{
			while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);

			yield return new WaitForEndOfFrame();
		
			// On a failed request the counts are shown as zero.
			if(HTTP.PacketSuccession(packetNumber) == false) {
				_CompleteCntTxt.SetActive(true); // まだ予備のレイヤー
				_CompTxt.SetActive(false); // まだ予備のレイヤー
				_CompleteCnt_L.SetValue(0, false, false);
				_CompleteCnt_R.SetValue(0, false, false);
				yield break;
			}
		}
		
		RefreshMapObjectCountView();
	}
	
	/// <summary>
	/// The remaining count is count_total minus count_current. With 3 of 10, 7 remain, so the
	/// current and total numbers show; with 10 of 10, 0 remain and the complete text shows instead.
	/// A null entry leaves the view as it was.
	/// </summary>
	private void RefreshMapObjectCountView() {
		EventMapObjectInfo emoi;
		emoi = (EventMapObjectInfo) SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.event_map_object_info];

		if(emoi != null) {
			if (emoi.count_total - emoi.count_current > 0) {
				_CompleteCntTxt.SetActive(true); // まだ予備のレイヤー
				_CompTxt.SetActive(false); // まだ予備のレイヤー

				_CompleteCnt_L.SetValue(emoi.count_current, false, false);
				_CompleteCnt_R.SetValue(emoi.count_total, false, false);
			}
			else {
				_CompleteCntTxt.SetActive(false); // まだ予備のレイヤー
				_CompTxt.SetActive(true); // まだ予備のレイヤー
			}
		}
	}
			
	/// <summary>
	/// isLoading is cleared in the callback whether or not the load succeeded, so the caller's
	/// yield ends either way. A null target sends the sprite to _TotalCoordinateComplete instead of
	/// an Image.
	/// </summary>
	private IEnumerator LoadSpriteFromAssetBundle(string assetbundle, string file, Image target) {
		bool isLoading = true;
		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>(assetbundle, file, file, (sprite, success) => {
			isLoading = false;
			if(success) {
				if(target != null) {
					target.sprite = sprite;
				} else {
					_TotalCoordinateComplete = sprite;
				}
			}
		});
		
		while(isLoading) {
			yield return null;
		}
	}
            
	public void OnGarden() {
		MapManager.instance.GoToCustomMap();
		CloseAndDestroy();
	}
	
	public void OnInformation() {
		if(_activeEventInfo.m_EventInfo == null && _activeEventInfo.m_EventShopInfo == null) {
			return;
		}
		
		// Same choice of id as SetupUI: the event id first, the shop id as fallback.
		int id = _activeEventInfo.m_EventInfo != null ? _activeEventInfo.m_EventInfo.id : _activeEventInfo.m_EventShopInfo.id;
		EventInfoManager eim = (EventInfoManager) SingletonBase<EventInfoManager>.GetInstance();
		eim.OpenHelp(id, false, true);
	}

	public void OnExchangeShop() {
		PopupWindowManager.TempInitParam.Clear();
		// These keys match what PointExchangeShopWindow.Init reads: 999 is the event id and 1000
		// is the close callback.
		PopupWindowManager.TempInitParam.Add(999, _id);
		Action cb = OnShopClose;
		PopupWindowManager.TempInitParam.Add(1000, cb);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.PointExchangeShopWindow, PopupWindowManager.TempInitParam);
	}

	/// <summary>
	/// Runs when the shop window finishes closing. Only the current point label is refreshed; the
	/// total point label keeps the value SetupUI set.
	/// </summary>
	private void OnShopClose() {
		if(RefreshMapObjectCount) {
			RefreshMapObjectCountView();
			RefreshMapObjectCount = false;
		}

		EventPointInfo pointInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(_id);
		if(pointInfo != null) {
			_CurrentPoint.text = string.Format("{0}", pointInfo.event_point);
		}
	}

	public void OnInsentiveView() {
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(999, _id);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.PointInsentiveWindow, PopupWindowManager.TempInitParam);
	}

	public void OnTotalCoordinate() {
		PopupWindowManager.TempInitParam.Clear();
		// The sprite is still null if the complete banner failed to load or has not loaded yet.
		PopupWindowManager.TempInitParam.Add (999, _TotalCoordinateComplete);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.TotalCoordinateWindow, PopupWindowManager.TempInitParam);
	}
}
