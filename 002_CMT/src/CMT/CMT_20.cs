/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 20 (PARTS_EXP_POP_1) popup step; Init only sets prefab id 5.
	/// </summary>
	public class CMT_20 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 5;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
