/*
 * Shows one pin-badge icon. Setup stores the master row, the view type and a callback, and loads
 * the thumbnail through a single loader that is reused. In list view it also marks the badge if it
 * matches the profile's current badge. OnClick in list view pushes the detail popup with the
 * master row, then hands a wait coroutine to the persistent AppSystemManager, which calls onSelect
 * once the detail is no longer the current window. IsUserBatch checks ownership against the
 * player's badge list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ピンバッジ 1 つ分のアイコン。一覧 (PinbatchListWindow) と詳細 (PinbatchDetailWindow) で使う。
/// 一覧のアイコンを押すと詳細を開き、詳細が閉じたら一覧に選択の更新を知らせる。
/// </summary>
public class PinbatchNode : MonoBehaviour
{
	public enum ViewType
	{
		List,		// 一覧の 1 つ (押すと詳細)
		Selected,	// 使用中の表示
		Detail,		// 詳細ウィンドウの表示
	}

	[SerializeField] private Image m_Icon = null;
	[SerializeField] private GameObject m_SelectMark = null;	// 使用中の印

	private PinbatchMasterData m_MasterData;
	private ViewType m_ViewType = ViewType.List;
	private Action m_OnSelect = null;
	private ThumbnailLoader m_IconLoader = null;

	/// <summary>マスターの行の番号 (プロフィールの pinbatch_master_id と同じ番号)</summary>
	public int id { get { return m_MasterData.pinbatch_id; } }

	/// <summary>ピンバッジのレベル</summary>
	public int level { get { return m_MasterData.level; } }

	public void Setup(PinbatchMasterData masterData, ViewType viewType, Action onSelect = null)
	{
		m_MasterData = masterData;
		m_ViewType = viewType;
		m_OnSelect = onSelect;

		if (m_Icon != null)
		{
			// The loader is created once, bound to m_Icon, and reused by later Setup calls.
			if (m_IconLoader == null)
			{
				m_IconLoader = new ThumbnailLoader();
				m_IconLoader.SetTarget(m_Icon);
			}
			m_IconLoader.LoadPinbatchThumbnail(masterData.id, masterData.level);
		}

		// 一覧では使用中のものに印を付ける。使用中・詳細の表示には印を出さない
		bool isSelect = false;
		if (viewType == ViewType.List)
		{
			var profile = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.user_profile) as UserProfile;
			// When no profile is available, no mark is shown.
			isSelect = (profile != null && profile.pinbatch_master_id == id);
		}
		SetSelectState(isSelect);
	}

	public void SetSelectState(bool isSelect)
	{
		if (m_SelectMark != null)
		{
			m_SelectMark.SetActive(isSelect);
		}
	}

	/// <summary>
	/// このピンバッジをユーザーが持っているか (同じバッジをこのレベル以上で持っていれば true)。
	/// </summary>
	public bool IsUserBatch()
	{
		var pinbatchs = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.pinbatch) as List<UserPinbatch>;
		// With no badge list, or a master id of zero or less, the result is false.
		if (pinbatchs == null || m_MasterData.id <= 0)
		{
			return false;
		}
		// Any owned copy of the same badge at this level or higher counts, so owning level 3 makes
		// the rows for levels 1 to 3 true.
		return pinbatchs.Exists(x => x != null && x.id == m_MasterData.id && x.level >= m_MasterData.level);
	}

	/// <summary>
	/// アイコンを押した (一覧のときだけ詳細を開く)。
	/// </summary>
	public void OnClick()
	{
		if (m_ViewType != ViewType.List || m_MasterData.id <= 0)
		{
			return;
		}

		// TempInitParam is a shared static dictionary; it is cleared first so keys from earlier
		// pushes do not carry over. Key 0 holds the master row.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, m_MasterData);
		PopupWindowBase detail = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PinbatchDetailWindow, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
		if (detail == null)
		{
			return;
		}

		// 一覧は詳細の間は閉じているので、待つのは常駐している AppSystemManager で行う
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(WaitDetailClose(detail, m_OnSelect));
	}

	/// <summary>
	/// Static and given only its arguments, so it needs nothing from this node while it waits.
	/// </summary>
	private static IEnumerator WaitDetailClose(PopupWindowBase detail, Action onSelect)
	{
		var manager = SingletonMonoBehaviour<PopupWindowManager>.GetInstance();
		// The loop ends when the detail is destroyed or any other window becomes current, for
		// example one pushed on top of it. onSelect runs in either case.
		while (detail != null && manager.CurrentWindow == detail)
		{
			yield return null;
		}
		if (onSelect != null)
		{
			onSelect();
		}
	}
}
