/*
 * Drives the card scene's layout: it switches view mode, rebuilds the header, card area and bottom
 * area in turn, and holds the filter and sort state passed to CardAreaController. ChangeLayout
 * starts a rebuild only when the mode differs, optionally behind a fade-out. OnLoadLayout then
 * resets the IP filter, skill visibility and sort to defaults and loads each area across
 * end-of-frame waits. The filter, sort-type and order setters rebuild or re-sort the card list.
 * Init must run to wire the controller's selection callbacks to the header.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardSceneLayouter : MonoBehaviour
{

	/// <summary>
	///  表示モード
	/// </summary>
	public enum ViewMode
	{
		None = 0,
		Normal,
		Vilalins,
		PartyChange,
		Max
	}

	/// <summary>
	///  並び順
	/// </summary>
	public enum ViewOrderSortType
	{
		None = -1,
		OrderOfGet,
		Rarity,
		SkillLevel,
		SkillCount,
		Special
	}

	/// <summary>
	/// 表示モード
	/// </summary>
	private ViewMode m_ViewMode;

	/// <summary>
	/// 上部情報エリア
	/// </summary>
	[SerializeField]
	private CardHeadAreaViewer m_Header;

	/// <summary>
	/// 下部情報エリア
	/// </summary>
	[SerializeField]
	private CardBottomAreaViewer m_Bottom;

	/// <summary>
	/// IPidフィルター
	/// </summary>
	private int m_IpIdFilter;

	/// <summary>
	/// フェードの有効無効を定義
	/// </summary>
	private bool m_IsEnableFade;

	/// <summary>
	/// 再構築処理中かの判定を定義
	/// </summary>
	private bool m_IsChanging;

	/// <summary>
	/// Fallback for ViewOrderKey when no skill type master data exists.
	/// </summary>
	private static readonly int DEFAULT_VIEW_ORDER_KEY = 1024;

	/// <summary>
	/// Mixed map: skill type id to a visible flag, plus the current sort type stored under
	/// ViewOrderKey.
	/// </summary>
	private Dictionary<int, object> m_VisibleSkillAndSortType = new Dictionary<int, object> { };

	/// <summary>
	/// Flags only, keyed by skill type id. These are passed to InitCardListView as the skill
	/// filter.
	/// </summary>
	private Dictionary<int, bool> m_VisibleSkillType = new Dictionary<int, bool> { };

	private ViewOrderSortType m_SortType = ViewOrderSortType.None;

	private bool m_IsDescendingOrder = true;

	/// <summary>
	/// Static, so every instance shares it. It is reset on each layout load to one past the largest
	/// skill_type_id seen.
	/// </summary>
	static private int m_ViewOrderKey = DEFAULT_VIEW_ORDER_KEY;
	static public int ViewOrderKey { get { return m_ViewOrderKey; } }

	public ViewMode CurrentViewMode { get { return m_ViewMode; } }

	public int CurrentIpIdFilter { get { return m_IpIdFilter; } }

	public Dictionary<int, object> CurrentVisibleSkillAndSortType { get { return m_VisibleSkillAndSortType; } }

	public Dictionary<int, bool> CurrentVisibleSkillType { get { return m_VisibleSkillType; } }

	public ViewOrderSortType CurrentSortType { get { return m_SortType; } }

	public bool IsDescendingOrder { get { return m_IsDescendingOrder; } }

	/// <summary>
	/// カード確認処理中の有効判定
	/// </summary>
	public bool IsChanging { get { return m_IsChanging; } }

	public void Init()
	{
		// CardAreaControllerのコールバックの登録
		if (SingletonMonoBehaviour<CardAreaController>.IsExist)
		{
			SingletonMonoBehaviour<CardAreaController>.GetInstance().OnChangedMainCardCallback = OnChangedMainCard;
			SingletonMonoBehaviour<CardAreaController>.GetInstance().OnChangedPartyCardCallback = OnChangedPartyCard;
		}

		// メダル枚数表示の更新
		UpdateMedalPossessionNum();
	}

	public bool ChangeLayout(ViewMode mode, bool isFade)
	{
		// Returns true only when a rebuild started. The flag stays true until OnLoadLayout
		// finishes its last step.
		m_IsChanging = false;

		if (m_ViewMode != mode)
		{
			m_ViewMode = mode;
			m_IsEnableFade = isFade;
			m_IsChanging = true;

			// The fade-out runs only when a fade was requested and FadeManager is not Idle.
			// Otherwise the rebuild starts at once.
			if (m_IsEnableFade && SingletonMonoBehaviour<FadeManager>.GetInstance().GetStatus() != FadeManager.FadeStatus.Idle)
			{
				// フェードアウトから再構築の開始
				SingletonMonoBehaviour<FadeManager>.GetInstance().FadeOut(1f, OnFadeOutEnd);
			}
			else
			{
				OnFadeOutEnd();
			}
		}

		return m_IsChanging;
	}

	private void DeleteLayout()
	{
		if (m_Header != null)
		{
			m_Header.Delete();
		}

		if (m_Bottom != null)
		{
			m_Bottom.Delete();
		}
	}

	private void OnFadeOutEnd()
	{
		DeleteLayout();
		StartCoroutine(OnLoadLayout());
	}

	private IEnumerator OnLoadLayout()
	{
		// One wait object is reused for every end-of-frame yield below.
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// スキルタイプ表示フィルタリングの再構築
		List<SkillTypeData> masterData = SkillTypeData.DataList;
		int maxId = 0;

		// IPフィルタリングの再構築
		m_IpIdFilter = IpIconViewer.ICON_ALL;

		// ソートフィルタリングの再構築
		m_VisibleSkillAndSortType.Clear();
		m_VisibleSkillType.Clear();

		// Each layout load resets the sort to Rarity, descending.
		m_SortType = ViewOrderSortType.Rarity;
		m_IsDescendingOrder = true;

		if (masterData != null)
		{
			foreach (SkillTypeData d in masterData)
			{
				m_VisibleSkillAndSortType.Add(d.SkillTypeId, true);
				m_VisibleSkillType.Add(d.SkillTypeId, true);
				maxId = Mathf.Max(d.skill_type_id, maxId);
			}
			maxId++;
		}
		else
		{
			maxId = DEFAULT_VIEW_ORDER_KEY;
		}

		m_ViewOrderKey = maxId;
		// The sort type is stored under the fresh ViewOrderKey, next to the skill flags.
		m_VisibleSkillAndSortType.Add(m_ViewOrderKey, m_SortType);

		if (m_Header != null)
		{
			m_Header.Load(m_ViewMode);
		}
		yield return wait;

		if (SingletonMonoBehaviour<CardAreaController>.IsExist)
		{
			// SetViewMode rebuilds without IP or skill filters, matching the state just reset
			// above. The sort then applies the default order.
			SingletonMonoBehaviour<CardAreaController>.GetInstance().SetViewMode(m_ViewMode);
			// ソート再構築
			SingletonMonoBehaviour<CardAreaController>.GetInstance().Sort(CurrentSortType, IsDescendingOrder);
		}
		yield return wait;

		if (m_Bottom != null)
		{
			m_Bottom.Load(m_ViewMode);
			m_Bottom.SetIpId(m_IpIdFilter);
		}
		yield return wait;

		UpdateMedalPossessionNum();

		if (m_IsEnableFade)
		{
			SingletonMonoBehaviour<FadeManager>.GetInstance().FadeIn(1f);
		}

		m_IsEnableFade = false;
		m_IsChanging = false;
	}

	/// <summary>
	/// IP(作品)フィルターを設定
	/// </summary>
	/// <param name="ipId"></param>
	public void FilterByIp(int ipId)
	{
		if (SingletonMonoBehaviour<CardAreaController>.IsExist)
		{
			m_IpIdFilter = ipId;
			UpdateCardArea();

			if (m_Bottom != null)
			{
				m_Bottom.SetIpId(CurrentIpIdFilter);
			}
		}
	}

	/// <summary>
	/// 表示スキルと表示ソート順の設定
	/// </summary>
	public void SetVisibleSkillAndSortType(Dictionary<int, object> visibleSkillAndSortType)
	{
		// The caller's dictionary is kept by reference. Flags are copied only for skill types
		// present in both it and the master list, and the sort type changes only if ViewOrderKey
		// is present.
		m_VisibleSkillAndSortType = visibleSkillAndSortType;

		m_VisibleSkillType.Clear();
		List<SkillTypeData> masterData = SkillTypeData.DataList;
		if (masterData != null)
		{
			foreach (SkillTypeData d in masterData)
			{
				if (m_VisibleSkillAndSortType.ContainsKey(d.SkillTypeId))
				{
					m_VisibleSkillType.Add(d.SkillTypeId, (bool)m_VisibleSkillAndSortType[d.SkillTypeId]);
				}
			}
		}
		if (m_VisibleSkillAndSortType.ContainsKey(ViewOrderKey))
		{
			m_SortType = (ViewOrderSortType)m_VisibleSkillAndSortType[ViewOrderKey];
		}

		UpdateCardArea();
	}

	/// <summary>
	/// 降順式順の変更
	/// </summary>
	/// <param name="isDescendingOrder"></param>
	public void ChangeOrder(bool isDescendingOrder)
	{
		m_IsDescendingOrder = isDescendingOrder;

		if (m_Bottom != null)
		{
			// Updates the label to show descending or ascending, then re-sorts with the current
			// sort type.
			string strOrder = IsDescendingOrder ? "降順" : "昇順";
			m_Bottom.SetOrderButtonText(strOrder);
		}

		if (SingletonMonoBehaviour<CardAreaController>.IsExist)
		{
			SingletonMonoBehaviour<CardAreaController>.GetInstance().Sort(CurrentSortType, IsDescendingOrder);
		}
	}

	/// <summary>
	/// レンズフレア枚数表示のデータ更新処理
	/// </summary>
	public void UpdateMedalPossessionNum()
	{
		int userMedalNum = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);
		if (m_Bottom != null)
		{
			m_Bottom.SetMedalNum(userMedalNum);
		}
	}

	/// <summary>
	/// カード表示エリアの更新
	/// </summary>
	public void UpdateCardArea()
	{
		// A full rebuild creates the nodes in master order, so Sort must follow to restore the
		// chosen ordering.
		if (SingletonMonoBehaviour<CardAreaController>.IsExist)
		{
			// 表示カードリストを再構築
			SingletonMonoBehaviour<CardAreaController>.GetInstance().InitCardListView(CurrentViewMode, CurrentIpIdFilter, CurrentVisibleSkillType);
			// ソート再構築
			SingletonMonoBehaviour<CardAreaController>.GetInstance().Sort(CurrentSortType, IsDescendingOrder);
		}
	}

	/// <summary>
	/// Registered by Init so main card changes in the card area update the header.
	/// </summary>
	public void OnChangedMainCard(int cardId)
	{
		if (m_Header != null)
		{
			m_Header.SetCardId(cardId);
		}
	}

	/// <summary>
	/// Registered by Init so party slot changes update the header's slot order and card id.
	/// </summary>
	public void OnChangedPartyCard(int order, int cardId)
	{
		if (m_Header != null)
		{
			m_Header.SetPartyCardId(order, cardId);
		}
	}
}
