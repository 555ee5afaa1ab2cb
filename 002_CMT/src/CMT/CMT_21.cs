/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 21 (PARTS_EXP_POP_2) popup step; Init only sets prefab id 6.
	/// </summary>
	public class CMT_21 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 6;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
