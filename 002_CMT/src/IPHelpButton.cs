/*
 * Opens the help for the active IP event, if there is one, and returns -1 to the base button.
 */
using UnityEngine;

public class IPHelpButton : TransitionButton {
	protected override int PrepareTransition()
	{
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo( EventInfo.Type.IP );
		if( eventInfo != null ){
			SingletonBase<EventInfoManager>.GetInstance().OpenHelp( eventInfo.id, true );
		}
        return -1;
	}
}
