/*
 * Registers each direct child of the given area parents under a name key, then uses those objects
 * to show map progress. The effect methods turn stage, area or scenario name lists into registered
 * objects and move the camera to the first one. After the move they hide objects, play a sound and
 * start animators, then call back later on timers. The restore path hides and freezes objects for
 * everything already earned, with no animation. Init must run first, because it sets the default
 * camera size and fills the name table that every other method reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Pairs a camera look point with an orthographic size; the one-argument constructor stores -1 as
/// the size.
/// </summary>
public class CameraTarget
{
	public Vector3 Pos;
	public float Size;
    public CameraTarget(Vector3 Pos, float Size)
    {
        this.Pos = Pos;
        this.Size = Size;
    }
    //不傳Size等於無限大
    public CameraTarget(Vector3 Pos) : this(Pos, -1f)
    {
    }
}

public class NewMapObjectManager : MonoBehaviour
{
    /// <summary>
    /// Replaced in Init by the camera's current orthographic size. Used for objects that have no
    /// "pos" or "pos2" marker child.
    /// </summary>
    private float def_camera_size = 12f;

    /// <summary>
    /// Keys are "Area{n}_{childName}" or the bare child name. When two children produce the same
    /// key, the first one registered is kept.
    /// </summary>
    private Dictionary<string, MapObj> mapObjs = new Dictionary<string, MapObj>();

    private MapAreaParent[] _areaParents;
    private MapControl.MapCameraController cameraController;
    /// <summary>
    /// Starts false; when true, each step is written out through Debug.LogError and passed on to
    /// every MapObj created.
    /// </summary>
    private bool isLog = false;

    public bool IsLog { get { return isLog; } }

    public void Init(MapControl.MapCameraController _cameraController,MapAreaParent[] parents)
    {
        _areaParents = parents;
        cameraController = _cameraController;

        // Read before LocalAllMapObjs so that each MapObj built there falls back to this size.
        def_camera_size = _cameraController.CameraViewSize.Camera.orthographicSize;
        
        LocalAllMapObjs();
    }

    /// <summary>
    /// Names that are not registered are dropped. If nothing to animate resolves, onEffectOver runs
    /// at once and null is returned. Otherwise the returned target is the first object's "pos2"
    /// point, built right away while the camera effect is still running.
    /// </summary>
    private CameraTarget PlayEffect(List<MapAnimInfo> mapobjects, List<MapAnimInfo> mapobjects_Destroy, List<MapAnimInfo> mapobjects_3SDestroy, NoParameterDel onEffectOver,bool isCompleted)
    {
        List<MapObj> listAnimON = new List<MapObj>();
        List<MapObj> listDestroy = new List<MapObj>();
        List<MapObj> list3SDestroy = new List<MapObj>();
        listAnimON = GetMapObjList(mapobjects);
        listDestroy = GetMapObjList(mapobjects_Destroy);
        list3SDestroy = GetMapObjList(mapobjects_3SDestroy);
        // Only the objects that animate get animation ids; the destroy lists are only hidden.
        SetMapObjAnimId(listAnimON, mapobjects);

        MapObj obj = null;
        if (listAnimON.Count > 0) obj = listAnimON[0];
        if (obj ==null )
        {
            if (onEffectOver != null) onEffectOver();
            return null;
        }

        CameraTarget cameraTarget = new CameraTarget(obj.CameraLookPos, obj.CameraSize);
        // Everything in this delegate runs when the controller invokes it, not now. Hiding happens
        // first, then the complete or get sound depending on isCompleted, then the animators
        // start.
        cameraController.ForceMoveTo(cameraTarget, 0.5f, 0.1f, delegate ()
        {
            if (listDestroy != null && listDestroy.Count > 0)
            {
                for (int i = 0;i < listDestroy.Count; i ++)
                {
                    listDestroy[i].SetActive(false);
                }
            }
            cameraController.IsActive = false;
            if (isCompleted) SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_MapObjectComplete);
            else SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.JGL_MapObjectGet);
            for (int i = 0; i < listAnimON.Count; i++)
            {
                listAnimON[i].SetAnimatorActive(true);
            }

            if (list3SDestroy.Count > 0)
            {
                // Timings: the 3-second-destroy objects hide at 3 s, and onEffectOver fires at 3.5
                // s, so they are already gone when the caller is told the effect is over.
                StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(3f,delegate { 
                    if (list3SDestroy != null && list3SDestroy.Count > 0)
                        {
                            for (int i = 0; i < list3SDestroy.Count; i++)
                            {
                                list3SDestroy[i].SetActive(false);
                            }
                        }
                    });
            }

            StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(3.5f, delegate ()
            {
                if (onEffectOver != null) onEffectOver();
            });
        }
        );

        // Replaces the local with the first object's "pos2" point; the move above already captured
        // the "pos" target.
        cameraTarget = new CameraTarget(obj.CameraLookPosAdv, obj.CameraSizeAdv);

        return cameraTarget;
    }

    //顯示舊的一圈
    public void ShowOldObjects(StageProgressInfo msi)
	{
		if( isLog )
            Debug.LogError(String.Format("ShowOldObjects(...) : "));

        // If a clear effect is still pending, the last cleared stage is left out so
        // PlayNewObjEffect can animate its objects; otherwise it is restored as well.
        if (msi.IsNeedPlayClearEffect) HidePreviousStageDestroyList(msi, false);
        else HidePreviousStageDestroyList(msi, true);
    }

    //顯示新添加的一圈 播放 effect
    public CameraTarget PlayNewObjEffect( StageProgressInfo msi ,NoParameterDel onEffectOver )
    {
        if (isLog)
           Debug.LogError(string.Format("ShowObjsAndPlayEffect(...) : "));

        // Plays the last played stage's lists with the "get" sound.
        return PlayEffect(msi.LastPlayStage.MapObjects, msi.LastPlayStage.MapObjects_Destroy, msi.LastPlayStage.MapObjects_3SDestroy, onEffectOver, false);
    }

    /// <summary>
    /// Empty or null names give empty lists. An empty mapObjName therefore makes PlayEffect call
    /// onEffectOver at once. The null 3-second list resolves to an empty list, so no 3 s timer is
    /// set. The camera target PlayEffect returns is discarded.
    /// </summary>
    public void PlayScenarioNewObjEffect(string mapObjName, int animId = 1,string delMapObjName = null , NoParameterDel onEffectOver = null)
    {
        if (isLog)
            Debug.LogError(string.Format("ShowScenarioObjsAndPlayEffect(...) : "));
        List<MapAnimInfo> mapobjects = new List<MapAnimInfo>();
        if (!string.IsNullOrEmpty(mapObjName))
        {
            mapobjects.Add(new MapAnimInfo(mapObjName, animId));
        }
        List<MapAnimInfo> mapobjects_Destroy = new List<MapAnimInfo>();
        if (!string.IsNullOrEmpty(delMapObjName))
        {
            // The animation id of a deleted object is never used, because destroy lists are only
            // hidden.
            mapobjects_Destroy.Add(new MapAnimInfo(delMapObjName, 1));
        }

        PlayEffect(mapobjects, mapobjects_Destroy, null,onEffectOver, false);
    }

    public void ShowObjs(StageProgressInfo msi)
    {
        if (isLog)
            Debug.LogError(string.Format("ShowObjs(...) : "));

        HidePreviousStageDestroyList(msi, true);
    }

    /// <summary>
    /// Rebuilds the map as already earned without animation. Destroy objects are hidden, and
    /// objects that were animated are snapped to their static end state.
    /// </summary>
    private void HidePreviousStageDestroyList(StageProgressInfo msi ,bool isIncludeLastClearStage)
    {
        if (msi.LastClearStage.StageId == 0 && msi.IsTutorialStage) return;

        List<MapObj> AllObjDestroys = new List<MapObj>();
        List<MapObj> AnimONObjs = new List<MapObj>();

        int to_StageId = msi.LastClearStage.StageId;
        // Example: last cleared stage 12 with isIncludeLastClearStage false gives to_StageId 11,
        // so stage 12's objects are left as they are.
        if (!isIncludeLastClearStage)
            to_StageId--;

        // is need play clear new eff
        bool isWorldComplete = StageMasterData.IsLastStageIdInWorld(AppDefine.EventType.Normal, 0, msi.LastClearStage.StageId);
        // The stage pass is skipped only when the last cleared stage ends its world and no clear
        // effect is pending; in that case the world's castle is restored below instead.
        if (!isWorldComplete || msi.IsNeedPlayClearEffect)
        {
            List<MapStageMasterData> allStageList = MapStageMasterData.GetMasterDataListByWorldId(msi.LastClearStage.WorldId);
            // Only stages of the last cleared stage's world up to to_StageId are included;
            // scenario lists are handled the same way as the stage lists.
            foreach (MapStageMasterData mapStageMS in allStageList)
            {
                if (mapStageMS.StageId > to_StageId) continue;
                AllObjDestroys.AddRange(GetMapObjList(mapStageMS.MapObjects_Destroy));
                AllObjDestroys.AddRange(GetMapObjList(mapStageMS.MapObjects_3SDestroy));
                AllObjDestroys.AddRange(GetMapObjList(mapStageMS.MapObjects_Scenario_Destroy));

                List<MapObj> objs = GetMapObjList(mapStageMS.MapObjects);
                SetMapObjAnimId(objs, mapStageMS.MapObjects);
                AnimONObjs.AddRange(objs);

                objs = GetMapObjList(mapStageMS.MapObjects_Scenario);
                SetMapObjAnimId(objs, mapStageMS.MapObjects_Scenario);
                AnimONObjs.AddRange(objs);
            }
        }

        // Completed areas are restored across every world, not just the current one.
        for (int i = 0; i < msi.AllAreas.Count; i++)
        {
            if (msi.AllAreas[i].IsCompleted)
            {
                AllObjDestroys.AddRange(GetMapObjList(msi.AllAreas[i].MapObjects_Destroy));
                AllObjDestroys.AddRange(GetMapObjList(msi.AllAreas[i].MapObjects_3SDestroy));

                List<MapObj> objs = GetMapObjList(msi.AllAreas[i].MapObjects);
                SetMapObjAnimId(objs, msi.AllAreas[i].MapObjects);
                AnimONObjs.AddRange(objs);
            }
        }

        // Castles are indexed by world id minus 1, and the loop stops once the world id exceeds
        // the castle count. Example: WorldId 3 restores castles 1 and 2. Castle 3 is restored only
        // when that world is complete with no clear effect pending.
        for (int i = 1; i <= msi.LastClearStage.WorldId; i++)
        {
            if (i > msi.AllCatsles.Count)
                break;
            else if (i < msi.LastClearStage.WorldId)
            {
                List<MapObj> objs = GetMapObjList(msi.AllCatsles[i - 1].MapObjects);
                SetMapObjAnimId(objs, msi.AllCatsles[i - 1].MapObjects);
                AnimONObjs.AddRange(objs);
            }
            else
            {
                // current place
                if (isWorldComplete  && !msi.IsNeedPlayClearEffect)
                {
                    List<MapObj> objs = GetMapObjList(msi.AllCatsles[i - 1].MapObjects);
                    SetMapObjAnimId(objs, msi.AllCatsles[i - 1].MapObjects);
                    AnimONObjs.AddRange(objs);
                }
            }
        }

        // Hiding runs before SetAnimOver on purpose: SetAnimOver skips inactive objects, so an
        // object found in both lists stays hidden and is not animated.
        for (int i = 0; i < AllObjDestroys.Count; i++)
            AllObjDestroys[i].SetActive(false);

        for (int i = 0; i < AnimONObjs.Count; i++)
            AnimONObjs[i].SetAnimOver();
    }

    public CameraTarget ShowCompleteObjsAndPlayEffect(StageProgressInfo msi, NoParameterDel onEffectOver)
    {
        if (isLog)
            Debug.LogError(String.Format("ShowCompleteObjs(...) : "));
        // Plays the last played area's lists with the "complete" sound.
        return PlayEffect(msi.LastPlayArea.MapObjects, msi.LastPlayArea.MapObjects_Destroy, msi.LastPlayArea.MapObjects_3SDestroy,onEffectOver,true);
    }

    //----------------------------

    private List<MapObj> GetMapObjList(List<MapAnimInfo> animInfo)
    {
        List<MapObj> list = new List<MapObj>();

        if (animInfo == null || animInfo.Count <= 0)
            return list;

        for (int i = 0; i < animInfo.Count; i++)
        {
            if (mapObjs.ContainsKey(animInfo[i].Name))
                list.Add(mapObjs[animInfo[i].Name]);
        }
        return list;
    }

    /// <summary>
    /// Matches by name and checks every pair; when one name appears twice in animInfo, the later id
    /// wins.
    /// </summary>
    private void SetMapObjAnimId(List<MapObj> objList,List<MapAnimInfo>animInfo)
    {
        if (objList == null || objList.Count <= 0) return;
        if (animInfo == null || animInfo.Count <= 0) return;

        for(int i = 0; i < animInfo.Count; i ++)
        {
            for(int j = 0; j < objList.Count; j ++)
            {
                if(objList[j].Name.Equals(animInfo[i].Name))
                {
                    objList[j].SetAnimationId(animInfo[i].AnimId);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same first-object rule as PlayEffect but plays nothing, and returns null when no
    /// name resolves.
    /// </summary>
    public CameraTarget GetCameraTargetObj(List<MapAnimInfo> animInfo)
    {
        List<MapObj> listAnimON = GetMapObjList(animInfo);
        MapObj obj = null;
        if (listAnimON.Count > 0) obj = listAnimON[0];
        if (obj == null)
        {
            return null;
        }

        return new CameraTarget(obj.CameraLookPos, obj.CameraSize);
    }


    /// <summary>
    /// A parent named "Area3" parses to 3, so its children become "Area3_{child}". If the name has
    /// no "Area" or does not parse, the parent's worldId is used. If that is also 0 or less, the
    /// bare child name is the key.
    /// </summary>
    private void LocalAllMapObjs()
    {
        for (int i = 0; i < _areaParents.Length; i++)
        {
            if (_areaParents[i] == null || _areaParents[i].parent == null) continue;
            int area_num = 0;
            if (_areaParents[i].parent.name.Contains("Area"))
                int.TryParse(_areaParents[i].parent.name.Replace("Area", string.Empty), out area_num);

            if (area_num == 0)
            {
                area_num = _areaParents[i].worldId;
            }

            string objName = string.Empty;

            foreach (Transform child in _areaParents[i].parent.transform)
            {
                if (area_num > 0)
                {
                    objName = "Area" + area_num + "_" + child.name;
                }
                else
                {
                    objName = child.name;
                }

                if (!mapObjs.ContainsKey(objName))
                    mapObjs.Add(objName, new MapObj(child.gameObject, objName, def_camera_size, isLog));
            }
        }
    }

	/// <summary>
	/// Wraps one map GameObject with its two camera targets, its animators and the animation id
	/// chosen for the next play.
	/// </summary>
	private class MapObj
	{
        public MapObj(GameObject mapObj, string name, float def_camera_size, bool isLog = false)
        {
            this.gameObject = mapObj.gameObject;
            this.Name = name;
			this.def_camera_size = def_camera_size;
			this.isLog = isLog;
            // FindData also resets AnimationId to 0, so an id only exists after SetMapObjAnimId.
            FindData();
        }

        private GameObject gameObject;

		public Vector3 CameraLookPos { get; private set; }
        public Vector3 CameraLookPosAdv { get; private set; }

        public float CameraSize { get; private set; }
        public float CameraSizeAdv { get; private set; }

		public string Name { get; private set; }

        public int AnimationId { get; private set; }

        public void SetAnimationId(int animId)
        {
            AnimationId = animId;
        }

        private bool isLog = false;
        private float def_camera_size = 12f;

        private List<Animator> animators = new List<Animator>();

        /// <summary>
        /// With AnimationId 2 each animator plays "normal_2". With id 0 the animators are only
        /// enabled or disabled.
        /// </summary>
        public void SetAnimatorActive(bool isActive)
        {
			for (int i = 0; i < animators.Count; i++)
			{
                if (isLog)
                    Debug.LogError("set anim on : " + animators[i].name);
				animators [i].enabled = isActive;
                if (isActive && AnimationId > 0)
                {
                    animators[i].Play("normal_" + AnimationId);
                }
            }
		}

        /// <summary>
        /// Inactive objects are left alone. Otherwise id 2 plays "static_2" and id 0 plays
        /// "static".
        /// </summary>
        public void SetAnimOver()
        {
            if (!gameObject.activeSelf) return;
            for (int i = 0; i < animators.Count; i++)
            {
                if (isLog)
                    Debug.LogError("set anim over : " + animators[i].name);
                animators[i].enabled = true;
                if (AnimationId > 0)
                {
                    animators[i].Play("static_" + AnimationId);
                }
                else
                {
                    animators[i].Play("static");
                }
            }
        }

        public void SetActive(bool isActive)
        {
            if (isLog)
                Debug.LogError("set active : " + isActive + " - " + gameObject.name);
            gameObject.SetActive(isActive);
        }

		/// <summary>
		/// A direct child "pos" supplies the look point from its world position and the camera size
		/// from its localScale.x. Without it, the object's own position and the default size are
		/// used. "pos2" is handled the same way for the secondary target.
		/// </summary>
		private void FindData()
		{
            var eff = gameObject.transform.Find("pos");
			if(eff != null)
			{
				CameraLookPos = eff.transform.position;
				CameraSize = eff.transform.localScale.x;
            }
			else
			{
				CameraLookPos = gameObject.transform.position;
				CameraSize = def_camera_size;
            }

            var eff2 = gameObject.transform.Find("pos2");
            if (eff2 != null)
            {
                CameraLookPosAdv = eff2.transform.position;
                CameraSizeAdv = eff2.transform.localScale.x;
            }
            else
            {
                CameraLookPosAdv = gameObject.transform.position;
                CameraSizeAdv = def_camera_size;
            }

            // Animators are gathered once here; ones added later are not controlled.
            animators = Helper.GetAllComponents<Animator>(gameObject);

            AnimationId = 0;
        }
    }
}
