/*
 * Step 18: a Delay step with a 2.0 wait. It also exposes a character id, which is read from master
 * config on each access.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CMT
{
	public class CMT_18 : Delay
	{
		public static int BLANCO_TREE_CHARA_ID {
			get{
				return ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_TUTORIAL_SET_CHARA_ID);
			}
		}
		protected override void Init()
		{
			_DelayTime = 2.0f;
		}
		protected override void Run()
		{
			base.Run();
		}
	}
}
