/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 22 (PARTS_EXP_POP_3) popup step; Init only sets prefab id 7.
	/// </summary>
	public class CMT_22 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 7;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
