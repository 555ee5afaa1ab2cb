/*
 * Step 11: a Delay step with its wait set to 1.0 before base initialisation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_11 : Delay
	{
		protected override void Init()
		{
			_DelayTime = 1.0f;
			base.Init();
		}
		protected override void Run()
		{
			base.Run();
		}
	}
}
