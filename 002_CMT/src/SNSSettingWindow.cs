/*
 * Extends the link window to show linked account names for Facebook and Twitter, using a link
 * label instead of a transfer label. BNID handling and all server and login flows are inherited
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class SNSSettingWindow : SNSLinkSettingWindow {
	[SerializeField]
	private Text m_FacebookAccountName;

	[SerializeField]
	private Text m_TwitterAccountName;

	/// <summary>
	/// Needs both the button and its name label. Linked reads fb_name from the cached user_profile
	/// API data, and unlinked shows the unregistered text. The button sprite is left untouched.
	/// </summary>
	protected override void UpdateFacebookBtnText () {
		if (m_FacebookButton == null || m_FacebookAccountName == null) {
			return;
		}
		
		if (UserInfo.LinkedFacebook) {
			UserProfile userProfile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
			m_FacebookButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_cancel));
			m_FacebookAccountName.text = userProfile.fb_name;
		} else {
			m_FacebookButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_link));
			m_FacebookAccountName.text = SystemTextManager.GetText(SystemTextManager.Keywords.unregisterd);
		}
	}

	/// <summary>
	/// Mirrors the Facebook override, reading tt_name from the same cached user_profile entry.
	/// </summary>
	protected override void UpdateTwitterBtnText () {
		if (m_TwitterButton == null || m_TwitterAccountName == null) {
			return;
		}
		
		if (UserInfo.LinkedTwitter) {
			UserProfile userProfile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
			m_TwitterButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_cancel));
			m_TwitterAccountName.text = userProfile.tt_name;
		} else {
			m_TwitterButton.SetText (SystemTextManager.GetText (SystemTextManager.Keywords.btn_link));
			m_TwitterAccountName.text = SystemTextManager.GetText(SystemTextManager.Keywords.unregisterd);
		}
	}
}
