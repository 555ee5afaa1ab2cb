/*
 * Opens the active drop event's help, does nothing when no drop event is active, and returns -1
 * rather than a popup kind.
 */
using UnityEngine;

/// <summary>
/// ヘルプボタン.
/// </summary>
public class DropHelpButton : TransitionButton
{
	/// <summary>
	/// 遷移先の準備.
	/// </summary>
	protected override int PrepareTransition ()
	{
		EventInfo eventInfo = EventInfoManager.GetInstance ().GetActiveEventInfo (EventInfo.Type.Drop);
		if (eventInfo != null) {
			EventInfoManager.GetInstance ().OpenHelp (eventInfo.id, true, false);
		}
		return -1;
	}
}
