/*
 * Adds the drop event type as the GiftType init parameter and returns the event reward popup as
 * the transition target.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップイベントの報酬ボタン.
/// </summary>
public class DropRewardButton : TransitionButton
{
	/// <summary>
	/// 遷移先のインテントを用意.
	/// </summary>
	protected override int PrepareTransition ()
	{
		//遷移先のパラメータ.
		PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.InitParamKey.GiftType, AppDefine.EventType.Drop);
		return (int)PopupWindowManager.PopupKind.EventReward;
	}

}
