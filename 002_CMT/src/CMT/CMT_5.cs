/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 5 (CUSTOM_EXP_POP) popup step; Init only sets prefab id 1.
	/// </summary>
	public class CMT_5 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 1;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
