/*
 * On start, fills the support node with the friend info stored on party card 4.
 */
using UnityEngine;

public class PartyConfirmView : MonoBehaviour {

	[SerializeField]
	private SupportMemberNode m_SupportNode;

	private void Start() {
		if (m_SupportNode != null) {
			PartyCardData data = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetPartyCard(4);
			m_SupportNode.Init(0, data.m_FriendInfo, null);
		}
	}
}
