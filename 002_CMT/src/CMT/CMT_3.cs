/// <summary>
/// UI指示
/// OnDone時
/// ・Spawnオブジェクトを参照する場合&_SpawnIndexを変更
/// ・アタッチ先のボタンを切り替えたい場合は_SearchButtonを変更
/// </summary>
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	/// <summary>
	/// Base for tap-a-button steps. Init finds the tagged button named _SearchButton and the
	/// BlackSheet, then hooks _OnDoneCB onto the button. Run dims the screen and spawns the guide
	/// at the button's GuideSpawnPoint, and the callback finishes the step. Subclasses set
	/// _SpawnIndex, _SearchButton and optionally _OnDoneCB before calling base.Init.
	/// </summary>
	public class CMT_3 : UIInteract
	{
		ExclusionButton _touchWaitButton;
		protected GameObject _BlackSheet;
		protected UnityEngine.Events.UnityAction _OnDoneCB;
		protected int _SpawnIndex;
		protected GuideSpawner _Spawner;
		protected string _SearchButton = "CustomMap";
		protected override void Init()
		{
			base.Init();
			GameObject[] objects = GameObject.FindGameObjectsWithTag(TAG);
			
			if(objects == null)
				return;
			
			foreach (GameObject go in objects)
			{
				if (go.name == _SearchButton)
				{
					_touchWaitButton = go.GetComponent<ExclusionButton>();
				}
				if (go.name == "BlackSheet")
				{
					_BlackSheet = go;
				}
			}
			
			if (_touchWaitButton == null)
				return;
			
			// Only a subclass that set no callback of its own gets the default finishing handler.
			if (_OnDoneCB == null)
			{
				_OnDoneCB += OnGoToMapClick;
			}
			
			//ボタンにイベントを張って次ステップへ進む処理をかける
			AddEvent();
		}

		protected override void Run()
		{
			base.Run();
			// No button was found in Init, so the step finishes at once instead of waiting for a
			// tap.
			if (_touchWaitButton == null)
			{
				_Finish = true;
				RemoveEvent();
				return;
			}

			if (_BlackSheet != null)
			{
				_BlackSheet.GetComponent<Image>().enabled = true;
			}
			_Spawner = Object.FindObjectOfType<GuideSpawner>();
			if (_Spawner != null)
			{
				Vector3 pos = Vector3.zero;
				foreach (Transform t in _touchWaitButton.gameObject.transform)
				{
					if (t.name == "GuideSpawnPoint")
					{
						pos = t.GetComponent<RectTransform>().transform.position;
						break;
					}
				}

				// A nonzero sum means a GuideSpawnPoint child was found, and its position
				// overrides the spawner's preset position.
				if (pos.x + pos.y != 0)
				{
					_Spawner.Spawn(_SpawnIndex, pos.x, pos.y, true);
				}
				else
				{
					_Spawner.Spawn(_SpawnIndex, 0, 0, false);
				}
			}
		}
		
		void OnGoToMapClick()
		{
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
		}

		protected void AddEvent()
		{
			if (_touchWaitButton == null)
				return;
			
			// Touches are re-enabled while the step waits; RemoveEvent disables them all again.
			ExclusionButton.ReSetAllTouchEnable();
			
			_touchWaitButton.AddClickEvent(_OnDoneCB);
			
			AddCanvas(_touchWaitButton.gameObject);
		}
		
		protected void RemoveEvent()
		{
			if (_touchWaitButton == null)
				return;

			ExclusionButton.SetAllTouchEnable(false);
			_touchWaitButton.RemoveClickEvent(_OnDoneCB);
			RemoveCanvas();
		}
	}
}
