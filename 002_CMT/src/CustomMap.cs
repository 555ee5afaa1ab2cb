/*
 * Loads a custom-area map prefab, collects the location slots and route groups under two parent
 * transforms, and fills them with map objects and characters taken from the map location API data.
 * Init caches those children once, then registers a coroutine that initializes each matching
 * location with its object id, waits for all their callbacks, places characters and finally calls
 * the caller's callback. Each character either wins a free point at a location object by weighted
 * draw or is queued for a randomly chosen empty route group. Custom mode begin and end are
 * forwarded to every location and route, and ending it re-runs character creation and the tutorial
 * setup. Camera focusing goes through the controller handed to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using CMT;

public class CustomMap : MonoBehaviour
{
	/// <summary>
	/// Initial map id, kept until Init stores the real one.
	/// </summary>
	public const int DEFAULT_ID  = 1;
	/// <summary>
	/// These three values are passed together to AssetBundleLoadHelper.Load in Create.
	/// </summary>
	private const string BUNDLE_NAME   = "mapimage/_customarea";
	private const string ASSET_NAME    = "Map_Object_CustomArea";
	private const string RESOURCE_PATH = "MapImage/_CustomArea";

	/// <summary>
	/// Only children carrying CustomMapObjectLocation are collected into _locationList; other
	/// children are ignored.
	/// </summary>
	[SerializeField] private Transform _objectParent;
	[SerializeField] private Transform _routeParent;
	
	private int                          _mapId         = DEFAULT_ID;
	/// <summary>
	/// Stays null until an Init call finds _objectParent set; most public methods return early
	/// while it is null.
	/// </summary>
	private List<CustomMapObjectLocation> _locationList  = null;
	private List<MapRouteGroup>          _mapRouteGroup = null;
	
	/// <summary>
	/// Filled by AddRecreateCharacterList and cleared by Init and ResetRecreateTargets.
	/// </summary>
	private List<MapCharacterMasterData> _recreateTarget = new List<MapCharacterMasterData>();

	private MapControl.MapCameraController _cameraController = null;
	
	//=========================================================================

	public int MapId { get { return this._mapId; } }

	//=========================================================================
	
	public static void Create(Action<CustomMap, bool> callback)
	{
		// Loading is asynchronous, so the map is only usable inside the callback.
		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<GameObject>(
			BUNDLE_NAME,
			ASSET_NAME,
			RESOURCE_PATH,
			(obj, result) =>
			{
				CustomMap newMapObject = null;
				// A missing object reports false even if the loader said true; a loaded object
				// without a CustomMap component still reports true with a null map.
				if (result && (obj != null))
				{
					obj.name = ASSET_NAME;
					newMapObject = obj.GetComponent<CustomMap>();
				}
				else
				{
					result = false;
				}

				if (callback != null)	callback(newMapObject, result);
			});
	}

	void OnDestroy()
	{

	}
	
	//=========================================================================

	public void InitTutorialLocationBySkip()
	{
		// The location is matched on Data.location_id, and the tree object id is loaded into it,
		// after which the tutorial character is placed there.
		int locationId   = CMT_9.TREE_LOCATION_ID;
		int objectMastId = CMT_10.BLANCO_TREE_ID;
		
		if (this._locationList == null)	return;
		
		CustomMapObjectLocation location = this._locationList.Find(x => x.Data.location_id == locationId);
		if (location == null)	return;
		
		// The flag is set on the location before Init is called with the tree object id.
		location.ReInitialize = true;
		location.Init(objectMastId, this, () =>
		{
			SetupMickeyAtBlanco();
		});
	}

	public void Init(
		int                            mapId,
		MapControl.MapCameraController cameraController,
		StageProgressInfo              mInfo,
		Action                         callback)
	{
		this._mapId            = mapId;
		this._cameraController = cameraController;
		
		this._recreateTarget.Clear();

		// Children are gathered only on the first Init; later calls reuse the cached list, so
		// children added under the parent afterwards are not seen.
		if (this._objectParent != null
			&& this._locationList == null)
		{
			this._locationList = new List<CustomMapObjectLocation>();
			
			foreach (Transform childTrans in this._objectParent)
			{
				CustomMapObjectLocation locationObj = childTrans.GetComponent<CustomMapObjectLocation>();
				if (locationObj != null)
				{
					this._locationList.Add(locationObj);
				}
			}
		}

		if (this._routeParent != null
			&& this._mapRouteGroup == null)
		{
			// Each route group gets its Init call once, when it is collected.
			List<MapRouteGroup> mapRouteGroup = new List<MapRouteGroup>();
			foreach (Transform childTrans in this._routeParent)
			{
				MapRouteGroup mapRoute = childTrans.GetComponent<MapRouteGroup>();
				if (mapRoute != null)
				{
					mapRoute.Init();
					mapRouteGroup.Add(mapRoute);
				}
			}
			this._mapRouteGroup = mapRouteGroup;
		}

		AppSystemManager appSystemManager = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
		// Init returns before loading ends; completion is reported only through callback.
		appSystemManager.RegisterCoroutine(LoadCustomMap(this._mapId, mInfo, callback));
	}

	private IEnumerator LoadCustomMap(
		int                mapId,
		StageProgressInfo  mInfo,
		Action             callback)
	{
		List<CustomMapLocation> mapLocationList = (List<CustomMapLocation>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_location_list);

		// Without location data the callback still runs, right away, with nothing loaded.
		if (mapLocationList == null)
		{
			if (callback != null)	callback();
			yield break;
		}

		List<CustomMapLocation> dataList = mapLocationList.FindAll(t => t.map_id == mapId);
		
		// Counter handshake: each location Init adds one to loading and its callback adds one to
		// loaded. With two matching entries the loop below waits frame by frame until both
		// callbacks have fired. One entry matching several slots counts once per slot.
		int loadingObjCount = 0;
		int loadedObjCount  = 0;
		foreach (var data in dataList)
		{
			for (int i = 0; i < this._locationList.Count; ++i)
			{
				if (this._locationList[i] != null
					&& this._locationList[i].IsSameId(data.location_id))
				{
					loadingObjCount += 1;
					this._locationList[i].Init(data.obj_id, this, () =>
					{
						loadedObjCount += 1;
					});
				}
			}
		}
		
		while (loadedObjCount < loadingObjCount)
		{
			yield return null;
		}
		
		// The caller's callback runs only after this yield resumes, following character placement.
		yield return SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(
			CreateCharactersCoroutine(mInfo)
		);

		if (callback != null)	callback();
	}

	public void AddRecreateCharacterList(int charaId)
	{
		// 既に追加済ならなにもしない
		if (this._recreateTarget.FindIndex(t => t.Id == charaId) >= 0)	return;

		MapCharacterMasterData master = MapCharacterMasterData.GetMasterData(charaId);
		if (master == null)	return;
		this._recreateTarget.Add(master);
	}

	private void RecreateCharacter()
	{
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(
			CreateCharactersCoroutine(this._recreateTarget)
		);
	}

	private void ResetRecreateTargets()
	{
		this._recreateTarget.Clear();
	}

	private IEnumerator CreateCharactersCoroutine(StageProgressInfo  mInfo)
	{
		List<MapCharacterMasterData> characterList = MapCharacterMasterData.GetMasterCopy();

		// No map characters are created until the tutorial is done.
		if(!CustomMapTutorial.IsDone)	yield break;

		// クリア演出済のキャラならマップ出現キャラから除外する
		// 除外するキャラは、未クリアステージ出現キャラと同じパーフェクト演出ならさらに除外する
		if(mInfo.IsNeedPlayClearEffect)
		{
			// One entry per listed character id is removed, so characters belonging to the last
			// cleared stage are left out of the random placement.
			List<StageCharacterLocationMasterData> charPosInfo = StageCharacterLocationMasterData.GetCharaPosInfo(mInfo.LastClearStage.StageId);
			if(charPosInfo != null
				&& charPosInfo.Count > 0)
			{
				foreach (var info in charPosInfo)
				{
					int remIndex = characterList.FindIndex(t => t.Id == info.CharaId);
					if(remIndex >= 0)	characterList.RemoveAt(remIndex);
				}
			}
		}

		// For a pending area completion effect, the area's perfect characters are removed; if the
		// area defines none, those of the last played stage are removed instead.
		if (mInfo.LastPlayArea.IsNeedPlayCompletedEffect)
		{
			List<StageCharacterLocationMasterData> perfectCharPosInfo = StageCharacterLocationMasterData.GetPerfectCharaPos(mInfo.LastPlayArea.WorldId, mInfo.LastPlayArea.AreaId);
			if(perfectCharPosInfo != null
				&& perfectCharPosInfo.Count > 0)
			{
				foreach (var info in perfectCharPosInfo)
				{
					int remIndex = characterList.FindIndex(t => t.Id == info.CharaId);
					if(remIndex >= 0)	characterList.RemoveAt(remIndex);
				}
			}
			else
			{
				perfectCharPosInfo = StageCharacterLocationMasterData.GetCharaPosInfo(mInfo.LastPlayStage.StageId);
				if(perfectCharPosInfo != null
				   && perfectCharPosInfo.Count > 0)
				{
					foreach (var info in perfectCharPosInfo)
					{
						int remIndex = characterList.FindIndex(t => t.Id == info.CharaId);
						if(remIndex >= 0)	characterList.RemoveAt(remIndex);
					}
				}
			}
		}
		
		yield return SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(
			CreateCharactersCoroutine(characterList)
		);
	}

	public IEnumerator CreateCharactersCoroutine(List<MapCharacterMasterData> characterList)
	{
		List<PointAppearRate> targetPoints = new List<PointAppearRate>();
		List<CustomMapLocation> mapLocationList = (List<CustomMapLocation>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.map_location_list);

		if (mapLocationList == null)	yield break;
		
		// First pass gathers free points: every point of a placed object that has appear rates and
		// a matching slot, skipping points that already hold a character.
		foreach (CustomMapLocation location in mapLocationList)
		{
			MapLocationObjectMasterData data = MapLocationObjectMasterData.GetMasterData(location.obj_id);

			if(!data.IsExistAppearRate)	continue;

			CustomMapObjectLocation loObj = this._locationList.Find(t => t.IsSameId(location.location_id));
			if (loObj == null)	continue;

			foreach (PointAppearRate pointAppearRate in data.PointAppearRateList)
			{
				if(!loObj.IsExistCharacter(pointAppearRate.point_id))
				{
					targetPoints.Add(pointAppearRate);
				}
			}
		}
		
		// spawnInfo maps each character to the point it won; routeSpawnInfo collects characters
		// bound for route groups.
		Dictionary<MapCharacterMasterData, PointAppearRate> spawnInfo = new Dictionary<MapCharacterMasterData, PointAppearRate>();
		List<MapCharacterMasterData> routeSpawnInfo = new List<MapCharacterMasterData>();

		foreach (MapCharacterMasterData spawnCharacter in characterList)
		{
			List<PointAppearRate> pointAppearRate = targetPoints.FindAll(t => t.appear_rate.FindIndex(u => u.chara_id == spawnCharacter.Id) >= 0);

			// A character listed at no free point goes straight to the route list.
			if (pointAppearRate.Count <= 0)
			{
				routeSpawnInfo.Add(spawnCharacter);
				continue;
			}

			// The draw weight starts at one per candidate point, then loses the rates of
			// characters already placed or routed at those points.
			float normalizedRate = (float)pointAppearRate.Count;
			
			// 出現済キャラの出現率を足し引く
			foreach (KeyValuePair<MapCharacterMasterData, PointAppearRate> spawnedChara in spawnInfo)
			{
				foreach (PointAppearRate appearInfo in pointAppearRate)
				{
					AppearRate find = appearInfo.appear_rate.Find(t => t.chara_id == spawnedChara.Key.Id);
					if (find != null)
					{
						normalizedRate -= find.normalized_rate;
					}
				}
			}
			
			foreach (MapCharacterMasterData spawnedChara in routeSpawnInfo)
			{
				foreach (PointAppearRate appearInfo in pointAppearRate)
				{
					AppearRate find = appearInfo.appear_rate.Find(t => t.chara_id == spawnedChara.Id);
					if (find != null)
					{
						normalizedRate -= find.normalized_rate;
					}
				}
			}

			// appearedRate is what remains after also removing this character's own rates, and
			// notAppearedRate is this character's summed rate. Example: two points, no earlier
			// characters, own rates 0.3 and 0.5: normalizedRate 2, appearedRate 1.2,
			// notAppearedRate 0.8.
			float appearedRate = normalizedRate;
			foreach (PointAppearRate appearInfo in pointAppearRate)
			{
				AppearRate find = appearInfo.appear_rate.Find(t => t.chara_id == spawnCharacter.Id);
				if (find != null)
				{
					appearedRate -= find.normalized_rate;
				}
			}

			float notAppearedRate = normalizedRate - appearedRate;

			// 出現する橋渡し抽選
			float seed = UnityEngine.Random.value * normalizedRate;
			// In the example a seed below 1.2 (60% of draws) sends the character to the route
			// list.
			if (seed < appearedRate)
			{
				routeSpawnInfo.Add(spawnCharacter);
				continue;
			}
			
			// Second draw walks the points by this character's rate; in the example a seed under
			// 0.3 picks the first point, otherwise the second.
			seed = UnityEngine.Random.value * notAppearedRate;

			float totalRate = 0;
			bool isSpawned = false;
			foreach (PointAppearRate appearInfo in pointAppearRate)
			{
				// Find cannot return null here because every point in pointAppearRate was chosen
				// for listing this character.
				totalRate += appearInfo.appear_rate.Find(u => u.chara_id == spawnCharacter.Id).normalized_rate;
				if (seed < totalRate)
				{
					isSpawned = true;
					spawnInfo.Add(spawnCharacter, appearInfo);
					// The won point is removed so no later character can take it.
					targetPoints.Remove(appearInfo);
					break;
				}
			}

			// If the walk ends without a pick, the character falls back to the route list.
			if (!isSpawned)
			{
				routeSpawnInfo.Add(spawnCharacter);
			}
		}

		int loadingCount = 0;
		int loadedCount  = 0;
		
		foreach (var sInfo in spawnInfo)
		{
			loadingCount += 1;
			// Creation is asynchronous; the callback resolves the point's object master, then the
			// location master by its type, then the slot, and every failure still counts as loaded
			// so the wait below can finish.
			SingletonMonoBehaviour<CharacterManager>.GetInstance().CreateCharacter(sInfo.Key.Id, (bool result, MapCharacter chara) =>
			{
				if (!result || chara == null)
				{
					loadedCount += 1;
					return;
				}
				
				MapLocationObjectMasterData data = MapLocationObjectMasterData.GetMasterData(sInfo.Value.object_id);
				if(null == data)
				{
					loadedCount += 1;
					return;
				}

				MapLocationMasterData locationMaster = MapLocationMasterData.GetMasterDataByType(data.Type);
				if(null == locationMaster)
				{
					loadedCount += 1;
					return;
				}

				CustomMapObjectLocation loObj = this._locationList.Find(t => t.IsSameId(locationMaster.LocationId));

				if (loObj != null)
				{
					loObj.SetCharacter(chara, sInfo.Value.point_id);
				}
                    
				loadedCount += 1;
			}, false);
		}

		// 橋渡しNPCの出現抽選順定義を作成
		List<int> order = new List<int>();
		// Builds a random permutation of route-list indices by drawing uniformly from the
		// remaining ones; with three entries, e.g. picks 1, then 2, then 0.
		List<int> tempOrder = new List<int>();
		for (int i = 0; i < routeSpawnInfo.Count; ++i)
		{
			tempOrder.Add(i);
		}
		
		for (int i = 0; i < routeSpawnInfo.Count; ++i)
		{
			int targetIndex = (int)(UnityEngine.Random.value * tempOrder.Count);
			order.Add(tempOrder[targetIndex]);
			tempOrder.RemoveAt(targetIndex);
		}

		// Only route groups without a character can receive one, and this count caps how many
		// route characters are created; the rest are not spawned.
		int enableMapRouteGroupCount = 0;
		foreach (var mapRouteGroup in this._mapRouteGroup)
		{
			enableMapRouteGroupCount += mapRouteGroup.IsExistCharacter ? 0 : 1;
		}
		
		// 橋渡しキャラの抽選
		List<int> drawnGroupList = new List<int>();
		for (int i = 0; i < order.Count; ++i)
		{
			if (drawnGroupList.Count >= enableMapRouteGroupCount)
			{
				break;
			}
			
			// Rejection sampling of an unused, empty group; it ends because fewer groups have been
			// drawn than are free.
			int targetGroupIndex = 0;
			do
			{
				targetGroupIndex = (int)(UnityEngine.Random.value * this._mapRouteGroup.Count);
			} while (drawnGroupList.Contains(targetGroupIndex) || this._mapRouteGroup[targetGroupIndex].IsExistCharacter);
			drawnGroupList.Add(targetGroupIndex);

			loadingCount += 1;
			// targetGroupIndex is declared inside the loop, so each callback keeps its own group.
			SingletonMonoBehaviour<CharacterManager>.GetInstance().CreateCharacter(
				routeSpawnInfo[order[i]].Id,
				(bool result, MapCharacter chara) =>
				{
					if (!result || chara == null)
					{
						loadedCount += 1;
						return;
					}

					this._mapRouteGroup[targetGroupIndex].SetCharacter(chara);

					loadedCount += 1;
				}, false);
		}

		// Waits until every point and route creation callback has reported.
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		while (loadedCount < loadingCount)
		{
			yield return wait;
		}
	}

	public void FittingParts(int locationId, int objectId)
	{
		CustomMapObjectLocation location = GetLocation(locationId);
		// Does nothing when the location id is unknown or the list is not built.
		if (location != null)
		{
			location.SetTempPartsNoEffect(objectId);
		}
	}

	public void RemoveFitting(int locationId = -1)
	{
		if (this._locationList == null)
		{
			return;
		}
		
		// A negative id, the default, resets every location.
		if (locationId < 0)
		{
			foreach (CustomMapObjectLocation location in this._locationList)
			{
				location.ResetPartsNoEffect();
			}
		}
		else
		{
			CustomMapObjectLocation location = GetLocation(locationId);

			if (location != null)
			{
				location.ResetPartsNoEffect();
			}
		}
	}

	public CustomMapObjectLocation GetLocation(int locationId)
	{
		if (this._locationList == null)	return null;
		return this._locationList.Find(t => t.IsSameId(locationId));
	}

	public void SelectLocation(int locationId, bool immediate = false)
	{
		// The camera moves first, then only the matched location gets SelectMode true and all
		// others false.
		if(this._locationList == null)	return;
		
		CustomMapObjectLocation location = this._locationList.Find(t => t.IsSameId(locationId));
		if (location == null)	return;
		
		FocusLocation(locationId, immediate);
		
		foreach (CustomMapObjectLocation mapObject in this._locationList)
		{
			if (mapObject == location)
			{
				mapObject.SelectMode = true;
			}
			else
			{
				mapObject.SelectMode = false;
			}
		}
	}

	public void FocusLocation(int locationId, bool immediate = false)
	{
		if(this._locationList == null)	return;
		
		CustomMapObjectLocation location = this._locationList.Find(t => t.IsSameId(locationId));
		if (location == null)	return;

		if(this._cameraController != null)
		{
			// The animated and immediate paths use CameraTarget differently: the immediate one
			// passes its Pos and Size.
			if (!immediate)
			{
				this._cameraController.ForceMoveTo(location.CameraTarget, 0.0f, 0.2f, null);
			}
			else
			{
				this._cameraController.ForceMoveToImmediate(location.CameraTarget.Pos, location.CameraTarget.Size);
			}
		}
	}

	public void FocusLocationForEdit(int locationId)
	{
		if(this._locationList == null)	return;
        
		CustomMapObjectLocation location = this._locationList.Find(t => t.IsSameId(locationId));
		if (location == null)	return;

		if(this._cameraController != null)
		{
			// Uses the edit camera target and always takes the animated path.
			this._cameraController.ForceMoveTo(location.CameraTargetForEdit, 0.0f, 0.2f, null);
		}
	}

	public void OnBeginCustomMode()
	{
		if (this._locationList != null)
		{
			foreach (var location in this._locationList)
			{
				location.OnBeginCustomMode();
			}
		}

		if (this._mapRouteGroup != null)
		{
			foreach (var route in this._mapRouteGroup)
			{
				route.OnBeginCustomMode();
			}
		}
	}

	public void OnEndCustomMode()
	{
		ResetRecreateTargets();
		
		if (this._locationList != null)
		{
			foreach (var location in this._locationList)
			{
				location.OnEndCustomMode();
			}
		}

		if (this._mapRouteGroup != null)
		{
			foreach (var route in this._mapRouteGroup)
			{
				route.OnEndCustomMode();
			}
		}
		
		RecreateCharacter();
		
		// Tutorial setup runs only while the tutorial is not done.
		ChutorialCheck();
	}

	private void ChutorialCheck()
	{
		if (CustomMapTutorial.IsDone)
		{
			return;
		}
		
		SetupMickeyAtBlanco();
	}

	private void SetupMickeyAtBlanco()
	{
		if (this._locationList == null)										return;
		
		int objectMastId = CMT_10.BLANCO_TREE_ID;
		
		// マップ場所にキャラをセットする
		MapLocationObjectMasterData data = MapLocationObjectMasterData.GetMasterData(objectMastId);
		MapLocationMasterData locationMaster = MapLocationMasterData.GetMasterDataByType(data.Type);
		
		CustomMapObjectLocation location = this._locationList.Find(t => t.Data.LocationId == locationMaster.LocationId);

		if (location == null)							return;

		int tutorialMickeyCharaID = ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_TUTORIAL_SET_CHARA_ID);
		// Any shown instance of the configured character is hidden before a new one is created and
		// placed at point 1 of the slot.
		SingletonMonoBehaviour<CharacterManager>.GetInstance().HideCharacter(tutorialMickeyCharaID);
		SingletonMonoBehaviour<CharacterManager>.GetInstance().CreateCharacter(tutorialMickeyCharaID,(bool result, MapCharacter chara) =>
		{
			if (!result)	return;
			location.SetCharacter(chara, 1);
		}, true);
	}
}
