/// <summary>
/// UI指示　決定
/// </summary>
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	/// <summary>
	/// Step 14: a CMT_3 tap step on ApplyButton with guide TAP_RIGHT3, which moves the dim sheet
	/// into the open parts window.
	/// </summary>
	public class CMT_14 : CMT_3
	{
		protected override void Init()
		{
			_SpawnIndex = (int)GuideSpawner.INDEX.TAP_RIGHT3;
			_SearchButton = "ApplyButton";
			base.Init();
		}

		
		protected override void Run()
		{
			base.Run();
			
			// The cast requires the current popup to be a CustomPartsListWindow; any other window
			// type makes it throw.
			CustomPartsListWindow go = (CustomPartsListWindow)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CurrentWindow;
			if (go != null)
			{
				_BlackSheet.transform.SetParent(go.gameObject.transform.GetChild(0));
				_BlackSheet.GetComponent<RectTransform>().sizeDelta = new Vector2(1280,640);
				_BlackSheet.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0,-25,0);
			// Reset here because SetParent keeps the world scale by default.
			_BlackSheet.transform.localScale = Vector3.one;
			}
		}
	}
}
