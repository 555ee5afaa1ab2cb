/*
 * Step 15: a Delay step that keeps the Delay base's default wait time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_15 : Delay
	{
		protected override void Init()
		{
			base.Init();
		}
		protected override void Run()
		{
			base.Run();
		}
	}
}
