/*
 * Transition button whose PrepareTransition returns 50 for the base TransitionButton to use.
 */
using UnityEngine;

/// <summary>
/// 通知遷移ボタン
/// </summary>
public class NotificationButton : TransitionButton 
{
	protected override int PrepareTransition()
	{
		return 50;
	}
}
