/*
 * Step 4: a Delay step whose wait is set to 1.0 after base initialisation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_4 : Delay
	{
		protected override void Init()
		{
			base.Init();
			_DelayTime = 1.0f;
		}

		protected override void Run()
		{
			base.Run();
		}
	}
}
