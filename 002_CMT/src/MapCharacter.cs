/*
 * Drives one map character by picking weighted random actions, playing each through a per-action
 * handler, and sometimes opening a text or emotion balloon. Init must run first so that Data is
 * set. SetObjectData or SetRoute then builds the weighted list in _myAppearRate and creates a
 * handler for each action id. They also start a coroutine that loads balloon and emotion objects.
 * Show or Play starts the loop: PlayRamdomAction picks an id and plays its handler, and the
 * handler's completion callback calls PlayRamdomAction again until Hide clears _isEnable.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// マップキャラ.
/// </summary>
public class MapCharacter : MonoBehaviour
{
	/// <summary>
	/// 用意されている特殊動作.
	/// </summary>
	private enum SpecialAction
	{
		Wait = 1,
		Walk = 2,

		DonaldSing = 302,

		GoofyRun = 402,
	}

	#region constants.
	/// <summary>
	/// With type 3 this formats to "character/serif_emotion/balloon_03"; the emotion format below
	/// works the same way.
	/// </summary>
	private const string BALLOON_BUNDLE_FORMAT = "character/serif_emotion/balloon_{0:D2}";
	private const string BALLOON_ASSET_NAME_FORMAT = "balloon_{0:D2}";
	private const string BALLOON_RESOURCE_PATH_FORMAT = "Character/Serif_Emotion";

	private const string EMOTION_BUNDLE_FORMAT = "character/serif_emotion/emotion_{0:D2}";
	private const string EMOTION_ASSET_NAME_FORMAT = "emotion_{0:D2}";
	private const string EMOTION_RESOURCE_PATH_FORMAT = "Character/Serif_Emotion";

	private const string ACTION_NAME_FORMAT = "{0}_{1}";

	private const string SERIF_ROOT_NAME = "serif_root";

	private readonly Vector3 DEFAULT_SCALE = new Vector3(2.0f, 2.0f, 1.0f);

	/// <summary>
	/// 歩行移動に類する動作.
	/// </summary>
	private readonly SpecialAction[] MOVETYPE_ACTION = new SpecialAction[] { SpecialAction.Walk, SpecialAction.GoofyRun };

	private const float WALK_SPEED = 1.0f;

	/// <summary>
	/// Fallbacks used only when MapConfigMasterData.GetMasterData returns null.
	/// </summary>
	private const float BALLOON_ACTIVE_TIME = 3.0f;		// 自歩吹き出しの表示時間.
	private const float BALLOON_INTERVAL = 10.0f;		// 自歩吹き出しの間隔.

	#endregion constants.

	#region settings data.
	private MapCharacterMasterData _myData;				// キャラ情報.

	/// <summary>
	/// Weighted candidates for the next action; rebuilt by SetObjectData and UpdateActionByMyRoute
	/// and read by GetRandomActionId.
	/// </summary>
	private AppearRate _myAppearRate;					// 発生比率情報.
	private MapLocationObjectMasterData _myObjectData;	// 配置物情報.
	private int _myPointId;

	private MapRoute _myRoute;							// 自分の行動順路.
	#endregion settings.


	#region game object.
	[SerializeField]
	private MeshRenderer _meshRenderer;					// 見た目用レンダラ.

	[SerializeField]
	private SpineAniController _animController;			// アニメーション再生制御.

	[SerializeField]
	private MapCharacterActionController _actionController;	// 特殊動作制御.

	/// <summary>
	/// Holds at most one balloon per BalloonType; a duplicate that finishes loading later is
	/// destroyed.
	/// </summary>
	private Dictionary<BalloonType, BalloonController> _balloonDic = new Dictionary<BalloonType, BalloonController>();
													// 浮き出しリスト.
	private Dictionary<int, GameObject> _emotionDic = new Dictionary<int, GameObject>();
													// 感情リスト.

	private Dictionary<int, MapCharacterAction> _actionDic = new Dictionary<int, MapCharacterAction>();
													// アクション実装クラスリスト.

	private Transform _serifRoot;						// セリフ用オブジェクトのルートトランスフォーム.
	#endregion game object.


	#region cache.
	/// <summary>
	/// -1 means no action has run yet, and it is also the fallback id from GetRandomActionId.
	/// PlayRamdomAction stops on any id of zero or less.
	/// </summary>
	private int _lastActionId = -1;						// 前回実行したアニメーションのID（被り回避用）.
	private int _lastBalloonId = -1;
	/// <summary>
	/// False while LoadBalloonAndEmotion is loading, which keeps ShowRandomBalloon from opening
	/// anything.
	/// </summary>
	private bool _loadedBalloon;
	/// <summary>
	/// Compared with Time.realtimeSinceStartup; after loading it is set into the future to delay
	/// the first balloon.
	/// </summary>
	private float _lastBalloonOpenTime;					// 前回吹き出しを表示した時間.

	private float _lastActionTime;						// 前回実行したアニメーションの時刻（歩行速度調節用）.

	/// <summary>
	/// Stored so that balloons loaded after SetSortingOrder still receive the same order.
	/// </summary>
	private int _sortingOrder;							// 描画順（吹き出しにも使用）.

	/// <summary>
	/// When false, PlayRamdomAction returns at once, so a finished action does not start another.
	/// </summary>
	private bool _isEnable;								// 動作可能状態かどうか（動作の検討用）.
	#endregion cache.

	/// <summary>
	/// キャラ情報の取得.
	/// </summary>
	public MapCharacterMasterData Data { get { return _myData; } }

	/// <summary>
	/// 現在のルート取得.
	/// </summary>
	public MapRoute CurrentRoute { get { return _myRoute; } }

	/// <summary>
	/// 初期化.
	/// 一番最初に1回だけ呼び出す.
	/// </summary>
	/// <param name="charaId">キャラクター.</param>
	public void Init(int charaId)
	{
		// The local scale is then divided by the world scale and multiplied by DEFAULT_SCALE, so
		// the world scale becomes 2, 2, 1. For example, a local x of 1 under a parent scaled 0.5
		// gives 1 / 0.5 * 2 = 4 and a world x of 2.
		_myData = MapCharacterMasterData.GetMasterData(charaId);

		if(_animController != null)
		{
			_animController.Init();
		}

		if (_actionController != null)
		{
			_actionController.Init();
		}

		// セリフ表示用のルートを探す.
		_serifRoot = transform.Find(SERIF_ROOT_NAME);

		// スケール調整.
		transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x * DEFAULT_SCALE.x,
										   transform.localScale.y / transform.lossyScale.y * DEFAULT_SCALE.y,
										   transform.localScale.z / transform.lossyScale.z * DEFAULT_SCALE.z);
	}

	/// <summary>
	/// 描画レイヤー変更.
	/// </summary>
	public void SetSortingLayer(string sortingLayerName)
	{
		if (_meshRenderer != null)
		{
			_meshRenderer.sortingLayerName = sortingLayerName;
		}

		// Balloons already loaded are moved to the same layer as the mesh.
		if (_balloonDic != null)
		{
			foreach (var balloon in _balloonDic)
			{
				balloon.Value.SetSortingLayer(sortingLayerName);
			}
		}
	}

	/// <summary>
	/// 描画レイヤー中の順番を変更.
	/// </summary>
	/// <param name="sortingOrder">描画順.</param>
	public void SetSortingOrder(int sortingOrder)
	{
		_sortingOrder = sortingOrder;
		if (_meshRenderer != null)
		{
			_meshRenderer.sortingOrder = _sortingOrder;
		}

		if (_balloonDic != null)
		{
			foreach (var balloon in _balloonDic)
			{
				balloon.Value.SetSortingOrder(_sortingOrder);
			}
		}
	}

	/// <summary>
	/// 配置物情報（ポイント）を設定.
	/// </summary>
	/// <param name="objectId">配置物ID.</param>
	/// <param name="pointId">ポイントID.</param>
	public void SetObjectData(int objectId, int pointId)
	{
		// Needs Init first, because the appear rate is matched against _myData.Id.
		_myObjectData = MapLocationObjectMasterData.GetMasterData(objectId);
		_myPointId = pointId;

		// アピア率情報.
		_myAppearRate = null;
		// The rate entry is found by point id and then by this character's id; if either is
		// missing, a fresh AppearRate for this character is used.
		var tempRateInfo = _myObjectData.PointAppearRateList.Find((t) => { return t.point_id == _myPointId; });
		if (tempRateInfo != null)
		{
			_myAppearRate = tempRateInfo.appear_rate.Find((t) => { return t.chara_id == _myData.Id; });
		}

		// 発生比率が設定されていない場合、空の発生比率情報をセット.
		if (_myAppearRate == null)
		{
			_myAppearRate = new AppearRate();
			_myAppearRate.chara_id = _myData.Id;
		}

		// 存在しないアクションは取り除く.
		for (int i = 0; i < _myAppearRate.action_rate.Count; i++)
		{
			// RemoveAt shifts the next entry into index i, so i is decremented to check it too;
			// for example, ids [2, 9, 5] with 9 not in ActionId leave [2, 5].
			if (!_myData.ActionId.Contains(_myAppearRate.action_rate[i].action_id))
			{
				_myAppearRate.action_rate.RemoveAt(i);
				--i;
			}
		}

		// 行動実装クラスを準備.
		LoadActionClassList(_myAppearRate.action_rate);

		// 吹き出しの準備.
		AppSystemManager.GetInstance().RegisterCoroutine(LoadBalloonAndEmotion(_myAppearRate.action_rate));
	}

	/// <summary>
	/// 自分の行動順路を設定.
	/// </summary>
	/// <param name="route">Route.</param>
	public void SetRoute(MapRoute route)
	{
		_myRoute = route;

		// 動作を更新.
		UpdateActionByMyRoute();
	}

	/// <summary>
	/// 自分の行動順路と配置物から動作を更新する.
	/// </summary>
	public void UpdateActionByMyRoute()
	{
		// 自分のルートの情報を取得.
		var routeMaster = MapRouteMasterData.GetMasterData(_myRoute.RouteId);

		// 配置物の情報でこのルートに追加されるアクションがあれば取得.
		var locationList = (List<CustomMapLocation>)GamePlayData.GetInstance().GetApiData(ApiDataType.map_location_list);
		// Gathers route-add entries from every placed map object whose master data exists and
		// whose route_id equals this character's route.
		var locationMasterList = new List<RouteAction>();
		foreach (var location in locationList)
		{
			var tempLocationMaster = MapLocationObjectMasterData.GetMasterData(location.obj_id);
			if (tempLocationMaster == null) continue;
			locationMasterList.AddRange(tempLocationMaster.RouteAddActionList.FindAll((n) => { return n.route_id == routeMaster.route_id; } ));
		}

		// 発生比率情報を作り直す.
		_myAppearRate = new AppearRate();
		_myAppearRate.chara_id = _myData.Id;

		// このルートに設定されているアクションを入れる.
		_myAppearRate.action_rate.AddRange(routeMaster.ActionList.ToArray());

		// 配置物による追加アクションのうち、まだないものを追加する.
		foreach (var addAction in locationMasterList)
		{
			// An object-added action is skipped when its id is already listed, so the route's own
			// rate wins. For example, a route list of [2 rate 5] plus an object list of [2 rate 1,
			// 7 rate 3] gives [2 rate 5, 7 rate 3].
			foreach (var actionRate in addAction.action_rate)
			{
				if (_myAppearRate.action_rate.FindIndex((v) => { return v.action_id == actionRate.action_id; }) < 0)
				{
					_myAppearRate.action_rate.Add(actionRate);
				}
			}
		}

		// 存在しないアクションは取り除く.
		for (int i = 0; i < _myAppearRate.action_rate.Count; i++)
		{
			// Same id filter as in SetObjectData, applied after the merge.
			if (!_myData.ActionId.Contains(_myAppearRate.action_rate[i].action_id))
			{
				_myAppearRate.action_rate.RemoveAt(i);
				--i;
			}
		}

		// ルートの位置へ移動.
		transform.position = _myRoute.transform.position;

		// This wider list covers the routes from GetAllConnectedRoute and only prepares handlers
		// and balloon assets. Actions are still chosen from _myAppearRate alone.
		var actionRateList = new List<ActionRate>();

		// 自分のルートに接続しているルート配下に存在するアクションを取得.
		var connectedRouteList = _myRoute.GetAllConnectedRoute();
		foreach (var route in connectedRouteList)
		{
			var tmpRouteMaster = MapRouteMasterData.GetMasterData(route.RouteId);
			foreach (var actionRate in tmpRouteMaster.ActionList)
			{
				// Each action id is kept once, with the rate of the first route that listed it.
				if (actionRateList.FindIndex((v) => { return v.action_id == actionRate.action_id; }) < 0)
				{
					actionRateList.Add(actionRate);
				}
			}

			foreach (var tempLocationRate in locationMasterList.FindAll((u) => { return u.route_id == route.RouteId; }))
			{
				foreach (var actionRate in tempLocationRate.action_rate)
				{
					// Object-added actions for the same connected route are merged with the same
					// first-wins rule.
					if (actionRateList.FindIndex((v) => { return v.action_id == actionRate.action_id; }) < 0)
					{
						actionRateList.Add(actionRate);
					}
				}
			}
		}

		// 行動実装クラスを準備.
		LoadActionClassList(actionRateList);

		// 吹き出し、感情データを読み込む.
		AppSystemManager.GetInstance().RegisterCoroutine(LoadBalloonAndEmotion(actionRateList));
	}

	/// <summary>
	/// 表示開始.
	/// </summary>
	public void Show()
	{
		this.gameObject.SetActive(true);
		_isEnable = true;
		Play();
	}

	/// <summary>
	/// 非表示.
	/// </summary>
	public void Hide()
	{
		// 吹き出し.
		foreach (var balloon in _balloonDic)
		{
			balloon.Value.Hide();
		}

		this.gameObject.SetActive(false);
		_isEnable = false;

		// The handler is notified after _isEnable is cleared, so any completion it triggers
		// returns early in PlayRamdomAction.
		if (_actionDic.ContainsKey(_lastActionId))
		{
			_actionDic[_lastActionId].OnHide();
		}
	}

	/// <summary>
	/// 立ち絵の表示のみを行い、ランダムアクションは行わない.
	/// </summary>
	public void PlayWaitAnimationOnly()
	{
		// Creates the Wait handler on demand, so this works before SetObjectData or SetRoute; it
		// does not touch _isEnable or choose random actions.
		if (!_actionDic.ContainsKey((int)SpecialAction.Wait))
		{
			LoadActionClass((int)SpecialAction.Wait);
		}
		if (_actionDic.ContainsKey((int)SpecialAction.Wait))
		{
			_actionDic[(int)SpecialAction.Wait].Play(true, false);
		}
	}

	/// <summary>
	/// 再生開始.
	/// 外部から呼び出して処理を始める.
	/// </summary>
	public void Play()
	{
		// Without this, the call below returns at once unless Show already set _isEnable.
		if (this.gameObject.activeSelf)
		{
			_isEnable = true;
		}
		PlayRamdomAction();
	}

	/// <summary>
	/// ランダム動作.
	/// </summary>
	private void PlayRamdomAction()
	{
		if (!_isEnable)
		{
			return;
		}

		var actionId = GetRandomActionId();

		// Zero or negative ids, including the initial -1, leave nothing to play, which also ends
		// the completion chain.
		if (actionId <= 0)
		{
			return;
		}

		// The same id recurs only through GetRandomActionId's fallbacks, and the handler is told
		// so through the series flag.
		var isSeriesAction = actionId == _lastActionId;

		_lastActionId=actionId;

		if (_actionDic.ContainsKey(actionId))
		{
			_actionDic[actionId].Play(false, isSeriesAction);
		}
			
		// A balloon is attempted after every action start; ShowRandomBalloon applies its own load
		// and timing checks.
		ShowRandomBalloon(actionId);
	}

	/// <summary>
	/// ランダムで動作を取得.
	/// </summary>
	private int GetRandomActionId()
	{
		// 動作の設定がない場合は前回と同じ動作を返す.
		if (_myAppearRate == null || _myAppearRate.action_rate.Count <= 0)
		{
			return _lastActionId;
		}

		// 行動可能本数が1の場合選択できないので、それを返す.
		if (_myAppearRate.action_rate.Count == 1)
		{
			// With one entry, the last-action and move-type filters are skipped, so that action
			// repeats.
			return _myAppearRate.action_rate[0].action_id;
		}

		// 現在移動行動中かどうか.
		var isMoveTypeLastAction = IsMoveTypeAction(_lastActionId);

		// 抽選対象のリストを選出.
		var actionRateList = _myAppearRate.action_rate.FindAll((t) => 
		{
			// 前回と同じ動作は除外.
			return t.action_id > 0 && t.action_id != _lastActionId
			// 前回移動系で今回も移動系の選択を排除.
			&& (!isMoveTypeLastAction || !IsMoveTypeAction(t.action_id));
		}
		);

		// 重み付けの合計を算出.
		var rateTotal = 0;
		// Candidates exclude ids of zero or less and the previous id. After a move-type action
		// they also exclude other move-type ids, so after Walk (2) the id 402 is left out as well.
		foreach (var action in actionRateList)
		{
			rateTotal += action.rate;
		}

		// 重み付けランダム.
		var returnId = _lastActionId;
		// Random.value lies in [0, 1], so tmpRandom runs from 0 to rateTotal. With A rate 3 and B
		// rate 1 the total is 4: 0.6 gives 2, below A's running sum of 3, so A wins; 0.8 gives 3,
		// so B wins. If no candidates remain, or the value is exactly 1, the previous id is
		// returned.
		var tmpRandom = (int)(UnityEngine.Random.value * rateTotal);
		var tmpRateCount = 0;
		for (var i=0; i<actionRateList.Count; ++i)
		{
			tmpRateCount += actionRateList[i].rate;
			if (tmpRandom < tmpRateCount)
			{
				returnId = actionRateList[i].action_id;
				break;
			}
		}

		return returnId;
	}

	/// <summary>
	/// 指定したアクションが移動系かどうかの判定.
	/// </summary>
	/// <param name="actionId">Action identifier.</param>
	private bool IsMoveTypeAction(int actionId)
	{
		foreach (SpecialAction move in MOVETYPE_ACTION)
		{
			if (actionId == (int)move) return true;
		}
		return false;
	}

	/// <summary>
	/// アクションIDからランダムで吹き出し発生ID取得.
	/// </summary>
	/// <returns>The random balloon identifier by action identifier.</returns>
	/// <param name="actionId">Action identifier.</param>
	private int GetRandomBalloonIdByActionId(int actionId)
	{
		// Returns 0 when the action master or its balloon list is missing or empty; otherwise one
		// balloon id is drawn uniformly.
		MapCharacterActionMasterData tempActionMaster = MapCharacterActionMasterData.GetMasterData(actionId, _myData.Id);
		if (tempActionMaster == null || tempActionMaster.BalloonId == null || tempActionMaster.BalloonId.Count <= 0)
		{
			return 0;
		}

		return tempActionMaster.BalloonId[(int)(UnityEngine.Random.value * tempActionMaster.BalloonId.Count)];
	}

	/// <summary>
	/// ランダムで吹き出し再生.
	/// </summary>
	/// <param name="actionId">再生するモーションID.</param>
	private void ShowRandomBalloon(int actionId)
	{
		float balloonIntervalTime = BALLOON_INTERVAL;
		// マスタから設定を取得.
		MapConfigMasterData config = MapConfigMasterData.GetMasterData();
		if (config != null) balloonIntervalTime = config.BalloonIntervalTime;

		// With a 10 s interval and a last balloon at 100 s, nothing opens before 110 s.
		if (!_loadedBalloon || Time.realtimeSinceStartup - _lastBalloonOpenTime < balloonIntervalTime)
		{
			return;
		}

		// バルーンIDを取得.
		int tempBalloonId = GetRandomBalloonIdByActionId(actionId);
		MapCharacterBalloonMasterData tempBalloonMaster = MapCharacterBalloonMasterData.GetMasterData(tempBalloonId);
		// Skips balloons whose type has no loaded BalloonController.
		if (tempBalloonMaster == null || !_balloonDic.ContainsKey((BalloonType)tempBalloonMaster.BalloonType))
		{
			return;
		}

		// The open time is updated only when a balloon actually opens, so a skipped attempt does
		// not restart the interval.
		if (tempBalloonMaster.BalloonType == (int)BalloonType.Emotion)
		{
			if (!_emotionDic.ContainsKey(tempBalloonId))
			{
				return;
			}

			_lastBalloonOpenTime = Time.realtimeSinceStartup;
			_balloonDic[(BalloonType)tempBalloonMaster.BalloonType].SetEmotion(_emotionDic[tempBalloonId]);
			_balloonDic[(BalloonType)tempBalloonMaster.BalloonType].Open();
		}
		else if (tempBalloonMaster.BalloonType == (int)BalloonType.Text)
		{
			_lastBalloonOpenTime = Time.realtimeSinceStartup;
			_balloonDic[(BalloonType)tempBalloonMaster.BalloonType].SetText(tempBalloonMaster.Message);
			_balloonDic[(BalloonType)tempBalloonMaster.BalloonType].Open();
		}
	}

	/// <summary>
	/// アクション実装クラスをまとめて準備.
	/// </summary>
	private void LoadActionClassList(List<ActionRate> actionRateList)
	{
		if (actionRateList == null) 
		{
			return;
		}

		foreach (var actionRate in actionRateList)
		{
			LoadActionClass(actionRate.action_id);
		}
	}

	private void LoadActionClass(int actionId)
	{
		// One handler per action id, so handlers created for earlier routes are kept and reused.
		if (_actionDic.ContainsKey(actionId))
		{
			return;
		}

		var type = typeof(MapCharacterAction);
		var name = type.Name;
		MapCharacterAction newClass = null;
		// For ids defined in SpecialAction, the enum name is appended to the class name, so 2
		// gives "MapCharacterActionWalk"; other ids keep the base name. When StringToType returns
		// null, a plain MapCharacterAction is used.
		if (Enum.IsDefined(typeof(SpecialAction), actionId))
		{
			name += ((SpecialAction)actionId).ToString();
		}

		type = AppUtils.StringToType(name);
		if (type != null)
		{
			newClass = (MapCharacterAction)Activator.CreateInstance(type);
		}
		else
		{
			newClass = new MapCharacterAction();
		}
			
		if (newClass != null)
		{
			// OnComplateAction is the completion callback that keeps the random action loop
			// running.
			newClass.Init(this, actionId, _animController, _actionController, OnComplateAction);
			_actionDic.Add(actionId, newClass);
		}
	}

	/// <summary>
	/// アクションの終了.
	/// </summary>
	private void OnComplateAction()
	{
		PlayRamdomAction();
	}

	/// <summary>
	/// 吹き出し、感情の読み込み.
	/// </summary>
	/// <param name="actionRateList">Action rate list.</param>
	private IEnumerator LoadBalloonAndEmotion(List<ActionRate> actionRateList)
	{
		if (actionRateList == null)
		{
			yield break;
		}

		// 吹き出しを確認.
		var tempBalloonTypeList = new List<int>();
		// Only balloon types not yet in _balloonDic are loaded, so a later call loads just the
		// missing ones.
		foreach (BalloonType balloonType in System.Enum.GetValues(typeof(BalloonType)))
		{
			if (!_balloonDic.ContainsKey(balloonType))
			{
				tempBalloonTypeList.Add((int)balloonType);
			}
		}

		// 感情の準備.
		var tempEmotionIdList = new List<int>();
		foreach (var actionRate in actionRateList)
		{
			var tempActionMaster = MapCharacterActionMasterData.GetMasterData(actionRate.action_id, _myData.Id);
			if (tempActionMaster == null)
			{
				continue;
			}

			foreach (var balloonId in tempActionMaster.BalloonId)
			{
				var tempBalloonMaster = MapCharacterBalloonMasterData.GetMasterData(balloonId);
				// Each emotion id is collected once, and ids already loaded are skipped.
				if (tempBalloonMaster.BalloonType == (int)BalloonType.Emotion && !tempEmotionIdList.Contains(tempBalloonMaster.Id) && !_emotionDic.ContainsKey(tempBalloonMaster.Id))
				{
					tempEmotionIdList.Add(tempBalloonMaster.Id);
				}
			}
		}

		// 何もなければ終了.
		if (tempBalloonTypeList.Count <= 0 && tempEmotionIdList.Count <= 0)
		{
			yield break;
		}

		// Blocks ShowRandomBalloon until every load below has reported back.
		_loadedBalloon = false;

		float balloonActiveTime = BALLOON_ACTIVE_TIME;
		// マスタから設定を取得.
		MapConfigMasterData mapConfig = MapConfigMasterData.GetMasterData();
		if (mapConfig != null) balloonActiveTime = mapConfig.BalloonActiveTime;

		// Every started load raises loadingCount, and each failed or delivered load raises
		// loadedCount; the wait further down ends when they match.
		var loadingCount = 0;
		var loadedCount = 0;
		foreach (var balloonType in tempBalloonTypeList)
		{
			loadingCount++;
			AppSystemManager.GetInstance().RegisterCoroutine(LoadBalloon(balloonType, (result, obj) =>
			{
				if (!result)
				{
					loadedCount++;
					return;
				}

				if (obj != null)
				{
					obj.SetActive(false);
					if (_serifRoot != null)
					{
						obj.transform.SetParent(_serifRoot, false);
					}

					var tempBalloon = obj.GetComponent<BalloonController>();
					tempBalloon.SetActiveTime(balloonActiveTime);
					tempBalloon.SetSortingOrder(_sortingOrder);
					// If another load already registered this balloon type, the new copy is
					// destroyed.
					if (_balloonDic.ContainsKey(tempBalloon.BalloonType))
					{
						Destroy(obj);
					}
					else
					{
						_balloonDic.Add(tempBalloon.BalloonType, tempBalloon);
					}
					loadedCount++;
				}
			}));
		}

		foreach (var emotionId in tempEmotionIdList)
		{
			loadingCount++;
			AppSystemManager.GetInstance().RegisterCoroutine(LoadEmotion(emotionId, (result, obj) =>
			{
				if (!result)
				{
					loadedCount++;
					return;
				}

				// 読み込んだオブジェクトを登録.
				if (obj != null)
				{
					obj.SetActive(false);
					if (_serifRoot != null)
					{
						obj.transform.SetParent(_serifRoot, false);
					}

					if (_emotionDic.ContainsKey(emotionId))
					{
						Destroy(obj);
					}
					else
					{
						_emotionDic.Add(emotionId, obj);
					}
					loadedCount++;
				}
			}));
		}

		var wait = new WaitForEndOfFrame();
		while (loadedCount < loadingCount)
		{
			yield return wait;
		}

		// Pushes the last open time up to twice the active time into the future. With an active
		// time of 3 and a Random.value of 0.5 this is now + 3 s, so with a 10 s interval the first
		// balloon can open 13 s after loading ends.
		_lastBalloonOpenTime = Time.realtimeSinceStartup + (UnityEngine.Random.value * balloonActiveTime * 2.0f);
		_loadedBalloon = true;
	}

	/// <summary>
	/// 吹き出しの読み込み.
	/// </summary>
	/// <param name="balloonType">Balloon type.</param>
	private IEnumerator LoadBalloon(int balloonType, System.Action<bool, GameObject> callback)
	{
		var bundleName = string.Format(BALLOON_BUNDLE_FORMAT, balloonType);
		var assetName = string.Format(BALLOON_ASSET_NAME_FORMAT, balloonType);
		var resourceName = BALLOON_RESOURCE_PATH_FORMAT;

		yield return AppSystemManager.GetInstance().RegisterCoroutine(LoadObject(bundleName, assetName, resourceName, callback));
	}

	/// <summary>
	/// 感情の読み込み.
	/// </summary>
	/// <param name="emotionId">Emotion identifier.</param>
	private IEnumerator LoadEmotion(int emotionId, System.Action<bool, GameObject> callback)
	{
		var bundleName = string.Format(EMOTION_BUNDLE_FORMAT, emotionId);
		var assetName = string.Format(EMOTION_ASSET_NAME_FORMAT, emotionId);
		var resourceName = EMOTION_RESOURCE_PATH_FORMAT;

		yield return AppSystemManager.GetInstance().RegisterCoroutine(LoadObject(bundleName, assetName, resourceName, callback));
	}

	private IEnumerator LoadObject(string bundleName, string assetName, string resourceName, System.Action<bool, GameObject> callback)
	{
		// Each check yields one frame until the processor exists and reports prepared.
		while (!AssetBundleProcessor.IsExist)
		{
			yield return null;
		}
		while (!AssetBundleProcessor.GetInstance().IsPrepared)
		{
			yield return null;
		}

		// The result and object are forwarded unchanged, and unlike the character loader the
		// object keeps its name.
		yield return AppSystemManager.GetInstance().RegisterCoroutine(AssetBundleLoadHelper.GetInstance().LoadCoroutine<GameObject>(bundleName, assetName, resourceName, true, null,
			(obj, result) =>
			{
				if (callback != null)
				{
					callback(result, obj);
				}
			}
		));
	}
}
