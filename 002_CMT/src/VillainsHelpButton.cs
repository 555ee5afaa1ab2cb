/// <summary>
/// Before a transition, opens help for the active villains event if there is one, and returns -1 in
/// every case.
/// </summary>
public class VillainsHelpButton : TransitionButton {

	protected override int PrepareTransition() {
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Villains);
		if (eventInfo != null) {
			SingletonBase<EventInfoManager>.GetInstance().OpenHelp(eventInfo.id, true, false);					
		}
		return -1;
	}
}
