/*
 * Transition button whose PrepareTransition returns 49 for the base TransitionButton to use.
 */
using UnityEngine;

/// <summary>
/// サウンド遷移ボタン
/// </summary>
public class SoundButton : TransitionButton 
{
	protected override int PrepareTransition()
	{
		return 49;
	}
}
