/// <summary>
/// ポップアップ生成
/// </summary>
using UnityEngine;

namespace CMT
{
	/// <summary>
	/// Step 16 (CUSTOM_FIN_EXP_POP) popup step; Init only sets prefab id 4.
	/// </summary>
	public class CMT_16 : ShowPopup
	{
		protected override void Init()
		{
			_PrefabId = 4;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
