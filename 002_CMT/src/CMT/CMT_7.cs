/*
 * Step 7: a Delay step with its wait set to 2.0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_7 : Delay
	{
		protected override void Init()
		{
			_DelayTime = 2.0f;
			base.Init();
		}
		protected override void Run()
		{
			base.Run();
		}
	}
}
