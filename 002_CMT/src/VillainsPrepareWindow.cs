/*
 * Popup that prepares a villains battle in two modes, support member selection and party
 * confirmation. Opening runs through a coroutine that first shows the event's first-time help when
 * needed. Init stores the selected event and villain in PuzzleStageSelectInfo, then builds the
 * bottom area for the starting mode. A mode switch closes the window, builds the bottom area for
 * the new mode from its prefab once the close animation ends, and reopens after 0.5 seconds. In
 * support select, the member list comes from the server on first display and from stored API data
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VillainsPrepareWindow : StageDetailWindow {
	public class InitParameter : PopupWindowBase.BaseParameter {
		/// <summary>
		/// Key in the init dictionary under which the starting Mode is passed (after the base class's CallBack key).
		/// </summary>
		public const int InitViewMode = StageDetailWindow.InitParameter.CallBack + 1;
	}

	/// <summary>
	/// These values also index m_BottomAreaPrefabs, so SupportSelect uses element 0 and
	/// PartyConfirm uses element 1.
	/// </summary>
	public enum Mode {
		None = -1,
		SupportSelect,
		PartyConfirm,
		Max
	}

	[SerializeField]
	private Image m_VillainsImage;
	[SerializeField]
	private Text m_VillainsName;
	[SerializeField]
	private Text m_CaptionText;
	[SerializeField]
	private Transform m_BottomAreaParent;
	[SerializeField]
	private GameObject[] m_BottomAreaPrefabs;

	private GameObject m_BottomAreaObject;
	private VillainsSupportMemberList m_SupportMemberList;
	[SerializeField]
	private ExclusionButton m_PositiveButton;
	[SerializeField]
	private ExclusionButton m_NegativeButton;

	/// <summary>
	/// Stays false until the first support select view asks the server for members; Init resets it,
	/// so each opening fetches once.
	/// </summary>
	private bool m_IsFirstReload = false;
	private Mode m_ViewMode = Mode.None;
	/// <summary>
	/// The mode to apply when the close animation ends; None means no reopen is pending, and ReOpen
	/// ignores new requests while one is.
	/// </summary>
	private Mode m_ReOpenMode = Mode.None;

	/// <summary>
	/// Positions are captured in Init. Support select centres the negative button horizontally, and
	/// party confirm puts both buttons back at these positions.
	/// </summary>
	private Vector3 m_PositivePosition = Vector3.zero;
	private Vector3 m_NegativePosition = Vector3.zero;


	/// <summary>
	/// Queues the open on AppSystemManager's coroutine runner instead of opening now, so the help
	/// window can come first.
	/// </summary>
	public static void ConnectAndOpen( bool isPush, Mode initViewMode) {
		AppSystemManager am = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
		am.RegisterCoroutine(OnDoneFirstHelpWindow(isPush, initViewMode));
		return;
	}

	public static new void ConnectAndOpen() {
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.VillainsPrepare, null);
	}

	static IEnumerator OnDoneFirstHelpWindow(bool isPush, VillainsPrepareWindow.Mode initViewMode){
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Villains);
		if (eventInfo == null) {	//イベントが存在しない時は何もしない
			yield break;
		}
		int eventId = eventInfo.id;

		// If this event's first help has not been seen, it is marked done and opened, and the
		// coroutine waits until no popup remains. If the scene is no longer NormalMap by then, the
		// window does not open.
		if (SingletonBase<EventInfoManager>.GetInstance().IsViewFirstHelp(eventId)) {
			SingletonBase<EventInfoManager>.GetInstance().DoneFirstHelp(eventId);
			SingletonBase<EventInfoManager>.GetInstance().OpenHelp(eventId,false, false);
			//ヘルプが閉じるまで待ってから開く
			while(SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow()) {
				yield return null;
			}

			//マイページ以外にいるときはウインドウをひらかない
			if( !SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsCurrentScene(AppSystemManager.SceneId.NormalMap)) {
				yield break;
			}
		}

		// Both paths pass the starting mode under InitViewMode; isPush stacks the window with
		// PushWindow.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(InitParameter.InitViewMode, initViewMode);
		if (isPush) {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.VillainsPrepare, PopupWindowManager.TempInitParam);
		} else {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.VillainsPrepare, PopupWindowManager.TempInitParam);
		}
	}

	public override void Init(Dictionary<int, object> initData) {
		InitializeStageInfo();

		base.Init(initData);

		// Resetting to None keeps SetViewMode below from returning early when the window is opened
		// again.
		m_ViewMode = Mode.None;
		m_ReOpenMode = Mode.None;

		if (m_PositiveButton != null) {
			m_PositivePosition = m_PositiveButton.transform.localPosition;
		}
		if (m_NegativeButton != null) {
			m_NegativePosition = m_NegativeButton.transform.localPosition;
		}

		// Without an InitViewMode entry, the window starts in SupportSelect.
		Mode mode = Mode.SupportSelect;

		if ((initData != null) && initData.ContainsKey(InitParameter.InitViewMode)) {
			mode = (Mode)initData[InitParameter.InitViewMode];
		}
		m_IsFirstReload = false;
		SetViewMode(mode);
	}

	private void InitializeStageInfo() {
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Villains);
		if (eventInfo != null) {
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectEvent(global::AppDefine.EventType.Villains, eventInfo.id);

		} else {
			// With no active villains event the event id is 0, and with no encounter the villain
			// defaults to id 1 at level 1.
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectEvent(global::AppDefine.EventType.Villains, 0);
		}

		VillainsEncounter encountData = VillainsEncounter.GetEncountVillains();
		if (encountData != null) {
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetVillains(encountData.id, encountData.level);
		} else {
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetVillains(1, 1);
		}

		SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetVillainsStageFileName(true);

		//ボスの名前の設定
		if (m_VillainsName != null) {
			m_VillainsName.text = "フック船長";
		}
	}

	public override void Open(bool isFast = false) {
		// Scrolling stays locked during the open animation and is released in OnOpenAnimationEnd.
		if (m_SupportMemberList != null) {
			m_SupportMemberList.ScrollLock(true);
		}
		base.Open(isFast);
	}

	protected override void OnOpenAnimationEnd() {
		base.OnOpenAnimationEnd();
		if (m_SupportMemberList != null) {
			m_SupportMemberList.ScrollLock(false);
		}
	}

	protected override void OnCloseAnimationEnd() {
		base.OnCloseAnimationEnd();
		// Applies the pending mode while the window is closed, then a SimpleTimer calls OnReOpen
		// after half a second.
		if (m_ReOpenMode != Mode.None) {
			SetViewMode(m_ReOpenMode);
			m_ReOpenMode = Mode.None;
			SimpleTimer timer = new SimpleTimer();
			timer.OnStopEvent = OnReOpen;
			timer.Play(0.5f);
		}
	}

	private GameObject CreateBottomAreaObject(int index) {
		// Returns null when the prefab array is missing, the index is out of range (None's -1), or
		// the slot is empty.
		if (m_BottomAreaPrefabs == null || index < 0 || index >= m_BottomAreaPrefabs.Length) {
			return null;
		}

		if (m_BottomAreaPrefabs[index] == null) {
			return null;
		}

		return Instantiate(m_BottomAreaPrefabs[index],m_BottomAreaParent,false) as GameObject;
	}

	private void ClearView() {
		// The list component lives on the bottom object, which is destroyed next.
		m_SupportMemberList = null;

		if (m_BottomAreaObject != null) {
			Destroy(m_BottomAreaObject);
			m_BottomAreaObject = null;
		}
	}

	private IEnumerator ReloadSupportMember() {
		Log.i(" ===>>>> ReloadSupportMember()");
		Connections connection = new Connections();
		int packetNumber = connection.FetchSupportMember();
		// Checks ApiDataManager's busy flag every frame, then fills the list only if the packet
		// succeeded.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return null;
		}
		if (HTTP.PacketSuccession(packetNumber)) {
			SetSupportMemberList();
		}
	}

	private void SetSupportMemberList() {
		// Does nothing until the bottom area has a list and GamePlayData holds support member
		// data.
		if (m_SupportMemberList != null && SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.puzzle_supoprt_member)) {
			m_SupportMemberList.SetList(
				(List<FriendInfo>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.puzzle_supoprt_member],
				OnChangeViewMode,
				OnSupportReload);
		}

	}

	private void ReOpen(Mode mode) {
		if (m_ReOpenMode != Mode.None) {
			return;
		}
		m_ReOpenMode = mode;
		Close(false);
	}

	private void OnReOpen() {
		Open(false);
	}



	public void OnChangeViewMode() {
		Mode mode = Mode.None;
		// SupportSelect switches to PartyConfirm, and any other mode switches back to
		// SupportSelect.
		if (m_ViewMode == Mode.SupportSelect) {
			mode = Mode.PartyConfirm;
		} else {
			mode = Mode.SupportSelect;
		}
		ReOpen(mode);
	}

	private void SetViewMode(Mode mode) {
		Log.i(" ===>>> SetViewMode(" + mode + "/" + m_ViewMode + ")");
		if (m_ViewMode == mode) {
			return;
		}

		ClearView();

		m_ViewMode = mode;

		m_BottomAreaObject = CreateBottomAreaObject((int)m_ViewMode);

		if (m_ViewMode == Mode.SupportSelect) {
			if (m_BottomAreaObject != null) {
				m_SupportMemberList = m_BottomAreaObject.GetComponent<VillainsSupportMemberList>();
			}
			if (m_CaptionText) {
				m_CaptionText.text = SystemTextManager.GetText(SystemTextManager.Keywords.support_member_select);
			}

			// The first display asks the server for fresh data; later displays reuse the stored
			// API data.
			if (!m_IsFirstReload) {
				m_IsFirstReload = true;
				OnSupportReload();
			} else {
				SetSupportMemberList();
			}

			if (m_PositiveButton != null) {
				m_PositiveButton.Hide();
			}
			if (m_NegativeButton != null) {
				m_NegativeButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.btn_close));
				// Keeps the stored y and z but moves x to the centre, because the positive button
				// is hidden in this mode.
				Vector3 pos = m_NegativePosition;
				pos.x = 0f;
				m_NegativeButton.transform.localPosition = pos;
			}
		} else {
			if (m_CaptionText) {
				m_CaptionText.text = SystemTextManager.GetText(SystemTextManager.Keywords.party);
			}
			if (m_PositiveButton != null) {
				m_PositiveButton.Show();
				m_PositiveButton.transform.localPosition = m_PositivePosition;
			}
			if (m_NegativeButton != null) {
				m_NegativeButton.SetText(SystemTextManager.GetText(SystemTextManager.Keywords.btn_back));
				m_NegativeButton.transform.localPosition = m_NegativePosition;
			}
		}
	}

	/// <summary>
	/// Passed to the member list as its reload callback; it does nothing outside support select.
	/// </summary>
	private void OnSupportReload() {
		if (m_ViewMode == Mode.SupportSelect) {
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(ReloadSupportMember());
		}
	}

	public void OnPositive() {
		// The stage starts only from party confirm, and CheckSpecialSkillUsed runs before
		// OnStageStart.
		if (m_ViewMode == Mode.PartyConfirm) {
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSpecialSkillUsed(AppDefine.EventType.Villains);
			OnStageStart();
		}
	}

	public void OnNegative() {
		// In support select, this removes the friend from the party, resets the stage selection
		// and closes the window; in party confirm it goes back to support select.
		if (m_ViewMode == Mode.SupportSelect) {
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().ReSetFriendInParty();
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
		} else {
			OnChangeViewMode();
		}

	}

}
