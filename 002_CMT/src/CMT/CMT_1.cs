/*
 * Step 1: plays the ADV script named CustomMapTutorial with no delay.
 */
using UnityEngine;


namespace CMT
{
	public class CMT_1 : ADVDisplay
	{
		protected override void Init()
		{
			base.Init();

			_ADV_Filename = "CustomMapTutorial";
			_Delay = 0;
		}
	}
}
