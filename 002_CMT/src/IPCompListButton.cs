/*
 * Passes the IP event type to the next popup under key 2.
 */
using UnityEngine;

public class IPCompListButton : TransitionButton {
	protected override int PrepareTransition()
	{
		PopupWindowManager.TempInitParam.Add(2, AppDefine.EventType.IP);
		return 68;
	}
}
