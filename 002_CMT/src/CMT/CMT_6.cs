/// <summary>
/// UI指示 CUSTOMMAP
/// OnDone時
/// ・Spawnオブジェクトを参照する場合&_SpawnIndexを変更
/// ・アタッチ先のボタンを切り替えたい場合は_SearchButtonを変更
/// </summary>
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	/// <summary>
	/// Step 6 waits for CustomButton.
	/// </summary>
	public class CMT_6 : CMT_3
	{
		protected override void Init()
		{
			_SpawnIndex = (int)GuideSpawner.INDEX.TAP_LEFT2;
			_SearchButton = "CustomButton";
			base.Init();
		}
	}
}
