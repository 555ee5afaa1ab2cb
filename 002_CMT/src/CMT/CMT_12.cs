/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 12 (PARTS_EXP_POP) popup step; Init only sets prefab id 3.
	/// </summary>
	public class CMT_12 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 3;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
