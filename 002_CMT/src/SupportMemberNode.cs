/*
 * One row in a support member scroll list, filled by Init from a FriendInfo. Init sets the card
 * viewer, the name, the friend type icons, and a request button whose state depends on the
 * friendship. Init also stores the friend and its index for the button handlers. Selecting the row
 * or opening card detail both put the friend in the party through PuzzleStageSelectInfo. A friend
 * request opens a popup with fields copied from the stored info. Init must run before any handler,
 * because every handler reads m_FriendInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SupportMemberNode : ScrollButton {
	[SerializeField]
	private SupportMemberCardViewer m_CardViewer;
	[SerializeField]
	private Text m_NameText;
	[SerializeField]
	private FriendTypeIcon m_Icons;
	[SerializeField]
	private ExclusionButton m_RequestButton;
	[SerializeField]
	private UnityEngine.UI.Image m_PinbatchImage;

	private FriendInfo m_FriendInfo;
	private int m_FriendIndex;
	private System.Action m_Callback = null;

	public void Init(int friendIndex ,FriendInfo info, Action callback) {
		if (m_CardViewer != null) {
			m_CardViewer.SetCard(info.CardData);
		}
		if (m_NameText != null) {
			m_NameText.text = info.name;
		}
		if (m_Icons != null) {
			m_Icons.Init(info);
		}
		if (m_PinbatchImage != null) {
		}
		if (m_RequestButton != null) {
			// Friends get no button. For others, the Uncertain status allows sending a request;
			// any other status shows the applying text with touch turned off.
			if (info.IsFriend) {
				m_RequestButton.Hide();
			} else {
				m_RequestButton.Show();
				if (info.FriendStatus == AppDefine.FriendStatus.Uncertain) {
					m_RequestButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.friend_request));
				} else {
					m_RequestButton.SetTouchActive(false);
					m_RequestButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.friend_applying));
				}
			}
		}

		m_FriendInfo = info;
		m_FriendIndex = friendIndex;

		m_Callback = callback;
	}

	public void OnShowCardDetail() {
		SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetFriendInParty(m_FriendIndex, m_FriendInfo);

		// TempInitParam is shared, so it is cleared before these keys are added and handed to the
		// popup; key 3 gets 5 plus the friend index.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, m_CardViewer.m_CardId);
		PopupWindowManager.TempInitParam.Add(3, 5 + m_FriendIndex);
		PopupWindowManager.TempInitParam.Add(4, true);
		PopupWindowManager.TempInitParam.Add(5, m_FriendInfo.CardData);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardDetail, PopupWindowManager.TempInitParam);
	}

	public void OnSelectedMember() {
		SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetFriendInParty(m_FriendIndex, m_FriendInfo);

		if (m_Callback != null) {
			m_Callback();
		}
	}

	public void OnFriendRequest() {
		FriendRequestWindow RequestFriendPopup = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.FriendRequest) as FriendRequestWindow;
		FriendInfoSer data = new FriendInfoSer();
		data.name = m_FriendInfo.name;
		data.user_id = m_FriendInfo.user_id;
		data.crypted_user_id =m_FriendInfo.crypted_user_id;
		data.chara_id_1 = m_FriendInfo.chara.card_id;
		data.chara_id_1_skill_level = m_FriendInfo.CardData.GetSkillLevel();
		data.Status = m_FriendInfo.FriendStatus;
		RequestFriendPopup.SetData(data);
	}
}
