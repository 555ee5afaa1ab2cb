/*
 * Swipe step (9) and base for step 10. After disabling ExclusionButton touches, it finds the
 * tagged location list and BlackSheet, enables every GraphicRaycaster and hooks the list's
 * DragDispatcher, so the first leftward drag calls _OnScroll. Run spawns the guide at the list's
 * GuideSpawnPoint and dims the screen. The swipe handler jumps the list to the configured location
 * and finishes the step a second later. Subclasses that set _PriotiseChild before base.Init skip
 * the hook, the raycasters and the dimming, and wire their own input instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_9 : UIInteract
	{
		protected CustomLocationList _cll;
		protected System.Action _OnScroll;
		protected GameObject _BlackSheet;
		protected bool _PriotiseChild;
		protected GuideSpawner _Spawner;	
		/// <summary>
		/// Seconds between the swipe and finishing the step.
		/// </summary>
		private float _DelayTime = 1.0f;

		public static int TREE_LOCATION_ID {
			get
			{
				return ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_TUTORIAL_SET_LOCATION_ID);
			}
		}

		protected string _ListObject = "LocationList";
		protected int _SpawnIndex = (int)GuideSpawner.INDEX.SWIPE_LEFT;
		protected override void Init()
		{
			base.Init();
			ExclusionButton.SetAllTouchEnable(false);
			
			GameObject[] objects = GameObject.FindGameObjectsWithTag(TAG);
			
			if(objects == null)
				return;
			
			foreach (GameObject go in objects)
			{
				Debug.LogError(go.name);
				if (go.name == _ListObject)
				{
					_cll = go.GetComponent<CustomLocationList>();
				}
				if (go.name == "BlackSheet")
				{
					_BlackSheet = go;
				}
			}
			
			if(_PriotiseChild)
				return;
			
			GraphicRaycaster[] graphicRayCaster = Object.FindObjectsOfType<GraphicRaycaster>();
			foreach(GraphicRaycaster raycaster in graphicRayCaster)
				 raycaster.enabled = true;
				
			if (_ListObject == null)
				return;
			
			if (_OnScroll == null)
			{
				_OnScroll = OnScrollSwipe;
			}

			AddEvent();
		}
		protected void AddEvent()
		{
			if (_cll == null)
			   return;
			   
			// The dispatcher clears this callback after it fires once, so a swipe completes the
			// step a single time.
			_cll.GetComponentInChildren<DragDispatcher>().OnScrollCallback = _OnScroll;
			_cll.GetComponentInChildren<DragDispatcher>().GetComponent<Image>().raycastTarget = true;

			AddCanvas(_cll.gameObject);
		}

		/// <summary>
		/// Does nothing when _cll was not found.
		/// </summary>
		protected virtual void RemoveEvent()
		{
			if (_cll == null)
				return;
			_cll.GetComponentInChildren<DragDispatcher>().OnScrollCallback = null;
			_cll.GetComponentInChildren<DragDispatcher>().GetComponent<Image>().raycastTarget = false;
			// Stops snap scrolling; CMT_10 turns it back on after calling this.
			_cll.GetComponentInChildren<SnapScrollRectLoop>().enabled = false;
		}
		
		protected override void Run()
		{
			base.Run();
			
			_Spawner = Object.FindObjectOfType<GuideSpawner>();
			if (_Spawner != null)
			{
				Vector3 pos = Vector3.zero;
				// Without a list there is no spawn point, so the guide uses the default position.
				if (_cll != null)
				foreach (Transform t in _cll.gameObject.transform)
				{
					if (t.name == "GuideSpawnPoint")
					{
						pos = t.GetComponent<RectTransform>().transform.position;
						break;
					}
				}
				
				if (pos.x + pos.y != 0)
				{
					_Spawner.Spawn(_SpawnIndex, pos.x, pos.y, true);
				}
				else
				{
					_Spawner.Spawn(_SpawnIndex, 0, 0, false);
				}
			}

			if (_cll == null)
			{
				_Finish = true;
				RemoveEvent();
				return;
			}
			
			if(_PriotiseChild)
				return;
			
			if (_BlackSheet != null)
			{
				_BlackSheet.GetComponent<Image>().enabled = true;
			}
		}

		void OnScrollSwipe()
		{
			if (_Spawner != null)
			{
				_Spawner.Kill(_SpawnIndex);
			}
			
			// Moves the list to the location id from master config, then finishes after _DelayTime
			// (1 second) via AutoTimer.
			_cll.GetComponent<CustomLocationList>().TutorialSetIndex(TREE_LOCATION_ID);
			StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(_DelayTime,()=>
			{
				_Finish = true;
				RemoveEvent();
				return;
			});
		}
	}
}
