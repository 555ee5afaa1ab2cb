/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 2 (MYHOUSE_EXP_POP) popup step; Init only sets prefab id 0.
	/// </summary>
	public class CMT_2 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 0;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
