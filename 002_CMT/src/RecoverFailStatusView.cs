/*
 * On its first Update it reads the master data for the serialized continue kind and shows the turn
 * or bomb recovery value; other kinds leave the text untouched. The next Update disables the
 * component.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Continueの画面においてお助けキャラが機能しなかったときに追加される情報を表示するview。
/// </summary>
public class RecoverFailStatusView : MonoBehaviour {

	[SerializeField] AppDefine.ContinueKind m_ContinueId;
	[SerializeField] Text	m_RecoverValue;
	private bool m_IsInit;

	void Update () {
		if (m_IsInit){
			this.enabled = false;
			return;
		}

		m_IsInit = true;

		ContinueMasterData data = ContinueMasterData.GetMasterData((int)m_ContinueId);

		if (m_RecoverValue != null){
			if (m_ContinueId == AppDefine.ContinueKind.Turn0){
				m_RecoverValue.text = data.recovery_turn_value.ToString();
			}else if(m_ContinueId == AppDefine.ContinueKind.Bomb){
				m_RecoverValue.text = data.recovery_bomb_value.ToString();
			}
		}
	}
}
