/// <summary>
/// UI指示 製作終了
/// </summary>
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	/// <summary>
	/// Step 17: a CMT_3 tap step on CustomEndButton with guide TAP_RIGHT4 and its own completion
	/// handler.
	/// </summary>
	public class CMT_17 : CMT_3
	{
		DragDispatcher _dragDispatcher;
		protected override void Init()
		{
			_SpawnIndex = (int)GuideSpawner.INDEX.TAP_RIGHT4;
			_SearchButton = "CustomEndButton";
			// Added before base.Init, so the base sees a callback already set and skips its
			// default handler.
			_OnDoneCB += OnCustomEndClick;
			base.Init();
			// Looked up after base.Init so that OnCustomEndClick can later destroy it.
			_dragDispatcher = DragDispatcher.FindObjectOfType<DragDispatcher>();
		}
		
		void OnCustomEndClick()
		{
			//強制送還
			_MapInst.ForceFinishCustomEnd();
			
			_Finish = true;
			if (_BlackSheet != null)
			{
				_BlackSheet.GetComponent<Image>().enabled = false;
			}
			if (_Spawner != null)
			{
				_Spawner.Kill(_SpawnIndex);
			}
			RemoveEvent();
			if (_dragDispatcher != null)
			{
				Object.Destroy(_dragDispatcher.gameObject);
			}
		}
	}
}
