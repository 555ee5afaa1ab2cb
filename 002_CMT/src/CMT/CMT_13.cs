/// <summary>
/// UI指示　パーツ選択
/// </summary>
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	/// <summary>
	/// Step 13 waits for the player to pick a part node. All touches are disabled except the
	/// forced-active node button, and the step finishes in OnBlancoSelect.
	/// </summary>
	public class CMT_13 : UIInteract
	{
		ScrollButton _sb;
		
		GuideSpawner _Spawner;
		protected override void Init()
		{
			base.Init();
			ExclusionButton.SetAllTouchEnable(false);
			
			GameObject[] objects = GameObject.FindGameObjectsWithTag(TAG);
			
			if(objects == null)
				return;
			
			foreach (GameObject go in objects)
			{
				// This matches the names of instantiated nodes. With several matches, every node
				// gets the hook, but _sb keeps only the last one.
				if (go.name == "CustomPartsListNode(Clone)")
				{
					_sb = go.transform.GetChild(0).GetComponent<ScrollButton>();
					_sb.SetForceActive(true);

					go.GetComponent<CustomPartsListNode>().OnTutorialSelect = OnBlancoSelect;
				}
			}
		}

		protected override void Run()
		{
			base.Run();
			
			_Spawner = Object.FindObjectOfType<GuideSpawner>();
			if (_Spawner != null)
			{
				Vector3 pos = Vector3.zero;
				foreach (Transform t in _sb.gameObject.transform)
				{
					if (t.name == "GuideSpawnPoint")
					{
						pos = t.GetComponent<RectTransform>().transform.position;
						break;
					}
				}
				
				// A found spawn point, e.g. (640, 360) summing to 1000, places the guide there.
				// With no point, pos stays (0,0) and the spawner's preset position is used.
				if (pos.x + pos.y != 0)
				{
					_Spawner.Spawn((int)GuideSpawner.INDEX.TAP_RIGHT2, pos.x, pos.y, true);
				}
				else
				{
					_Spawner.Spawn((int)GuideSpawner.INDEX.TAP_RIGHT2, 0, 0, false);
				}
			}

		}
		
		void OnBlancoSelect()
		{
			_Finish = true;
			if (_Spawner != null)
			{
				_Spawner.Kill((int)GuideSpawner.INDEX.TAP_RIGHT2);
			}
			_sb.SetForceActive(false);
		}
	}
}
