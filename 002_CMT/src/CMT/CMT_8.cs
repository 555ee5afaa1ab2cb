/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 8 (LOCATION_EXP_POP) popup step; Init only sets prefab id 2.
	/// </summary>
	public class CMT_8 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 2;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
