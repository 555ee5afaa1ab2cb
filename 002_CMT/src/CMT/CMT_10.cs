/*
 * Tree-tap step (10) that reuses the swipe step's list and BlackSheet lookup, but through
 * _PriotiseChild skips that step's swipe hook, raycaster enabling and dimming. It waits for the
 * list's TutorialBlancoTap callback instead. When the tap arrives it finishes, restores list
 * scrolling and makes the drag dispatcher's image a raycast target again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_10 : CMT_9
	{
		public static int BLANCO_TREE_ID {
			get
			{
				return ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_TUTORIAL_SET_OBJECT_ID);
			}
		}

		protected override void Init()
		{
			// Both fields must be set before base.Init, because CMT_9.Init and Run read them.
			_PriotiseChild = true;
			_SpawnIndex = (int)GuideSpawner.INDEX.TAP_RIGHT1;
			base.Init();
			
			ExclusionButton.ReSetAllTouchEnable();
			
			_cll.TutorialBlancoTap = OnBlancoTreeTap;
			
		}
		
		protected override void Run()
		{
			base.Run();
		}
		
		protected override void RemoveEvent()
		{
			if (_cll == null)
				return;
			_cll.TutorialBlancoTap = null;
			base.RemoveEvent();
			RemoveCanvas(_cll.gameObject);
		}
		
		void OnBlancoTreeTap()
		{
			_Finish = true;
			if (_Spawner != null)
			{
				_Spawner.Kill(_SpawnIndex);
			}
			RemoveEvent();
			// This must come after RemoveEvent, whose base version disables this scroller.
			_cll.GetComponentInChildren<SnapScrollRectLoop>().enabled = true;
			if (_BlackSheet != null)
			{
				_BlackSheet.GetComponent<Image>().enabled = false;
			}
			DragDispatcher go = DragDispatcher.FindObjectOfType<DragDispatcher>();
			if (go != null)
			{
				go.Block();
			}
		}
	}
}
