/*
 * Shows the gacha list for the selected type, one group per page. MakePages filters the gasha_list
 * API data by type and groups entries by group_id, pairing a single and a multi draw. ChangeType
 * rebuilds the pages, and ChangePage draws the current one onto the two buttons. A button press
 * checks maintenance and Pecos, then opens the GachaConfirm popup. In tutorial mode, type tabs and
 * paging are locked, and a copy of a draw button is handed to the tutorial popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ画面のガチャ一覧 (GachaSceneManager の Main モードの表示)。
/// 取得したガチャ一覧を種類 (GachaType) ごとにまとめ、同じ group_id の単発と複数回を 1 組にして、
/// 選んだ種類の 1 組を 2 つのボタンに出す。ボタンを押すと確認 (GachaConfirm) を開く。
/// </summary>
public class GachaExchangeWindow : SingletonMonoBehaviour<GachaExchangeWindow>
{
	/// <summary>ガチャの種類 (MAX は「指定なし」)</summary>
	public enum GachaType
	{
		Premium,	// ジェムで引く
		Flower,		// ペコスで引く
		Pickup,		// ピックアップ
		MAX,
	}

	/// <summary>支払いの種類。値はガチャ一覧の payment_id</summary>
	public enum PaymentType
	{
		Pecos	= 1001,
		Gem		= 1002,
	}

	[SerializeField] private GachaExchangeButtonViewer m_SingleButton = null;	// 単発
	[SerializeField] private GachaExchangeButtonViewer m_MulchButton = null;	// 複数回
	[SerializeField] private Text m_NameText = null;
	[SerializeField] private Text m_DescriptionText = null;
	/// <summary>
	/// Indexed by the GachaType value; only the entry for the current type is active.
	/// </summary>
	[SerializeField] private GameObject[] m_TypeSelected = new GameObject[(int)GachaType.MAX];	// 種類タブの選択中の印
	[SerializeField] private GameObject m_PageButtons = null;		// 同じ種類に 2 組以上あるときの前後ボタン
	[SerializeField] private GameObject m_EmptyObject = null;		// 引けるガチャがないときの表示

	private bool m_IsTutorial = false;
	private GachaType m_GachaType = GachaType.Premium;
	private int m_PageIndex = 0;
	/// <summary>
	/// Rebuilt from the API data on every type change, so it always matches m_GachaType.
	/// </summary>
	private List<GachaInitParam> m_Pages = new List<GachaInitParam>();

	protected override void Initialize()
	{
	}

	protected override void Release()
	{
	}

	/// <summary>
	/// ガチャ一覧の取得後に呼ばれる。type が MAX なら今の種類のまま。
	/// </summary>
	public void Init(bool isTutorial, GachaType type)
	{
		m_IsTutorial = isTutorial;
		if (type != GachaType.MAX)
		{
			m_GachaType = type;
		}

		// 指定の種類が無ければ、ある種類のうち最初のもの
		if (MakePages(m_GachaType).Count == 0)
		{
			// Scans in enum order, Premium, Flower, Pickup. If no type has pages, the requested
			// type stays and the empty view shows.
			for (GachaType t = GachaType.Premium; t < GachaType.MAX; t++)
			{
				if (MakePages(t).Count > 0)
				{
					m_GachaType = t;
					break;
				}
			}
		}
		ChangeType(m_GachaType);

		if (m_IsTutorial)
		{
			// Runs after ChangeType, so the buttons the tutorial copies already show the first
			// page.
			OpenTutorial();
		}
	}

	/// <summary>種類タブ (値は GachaType)</summary>
	public void OnClickGachaType(int type)
	{
		// The int comes from a UI event, so out-of-range values are dropped. Tabs do nothing
		// during the tutorial.
		if (m_IsTutorial || type < 0 || type >= (int)GachaType.MAX)
		{
			return;
		}
		ChangeType((GachaType)type);
	}

	public void OnClickNextPage()
	{
		ChangePage(m_PageIndex + 1);
	}

	public void OnClickPrevPage()
	{
		ChangePage(m_PageIndex - 1);
	}

	private void ChangeType(GachaType type)
	{
		m_GachaType = type;
		m_Pages = MakePages(type);
		for (int i = 0; i < m_TypeSelected.Length; i++)
		{
			if (m_TypeSelected[i] != null)
			{
				m_TypeSelected[i].SetActive(i == (int)type);
			}
		}
		ChangePage(0);
	}

	private void ChangePage(int index)
	{
		int count = m_Pages.Count;
		if (m_EmptyObject != null)
		{
			m_EmptyObject.SetActive(count == 0);
		}
		if (m_PageButtons != null)
		{
			// Paging buttons appear only with two or more pages, and never in the tutorial.
			m_PageButtons.SetActive(count > 1 && !m_IsTutorial);
		}
		if (count == 0)
		{
			// With null info, SetButton hides both buttons.
			SetButton(m_SingleButton, null, null, false);
			SetButton(m_MulchButton, null, null, true);
			SetText(m_NameText, string.Empty);
			SetText(m_DescriptionText, string.Empty);
			return;
		}

		// 端から端へ回る
		m_PageIndex = ((index % count) + count) % count;
		GachaInitParam page = m_Pages[m_PageIndex];

		SetButton(m_SingleButton, page, page.SingleInfo, false);
		SetButton(m_MulchButton, page, page.MulchInfo, true);

		// A page always has at least one of the two, because MakePages skips groups that have
		// neither, so info is not null here.
		GashaList info = page.SingleInfo ?? page.MulchInfo;
		SetText(m_NameText, info.name);
		SetText(m_DescriptionText, info.description);
	}

	private void SetButton(GachaExchangeButtonViewer button, GachaInitParam page, GashaList info, bool isMulch)
	{
		if (button == null)
		{
			return;
		}
		// A button whose draw is missing in this group is hidden rather than left showing stale
		// values.
		button.gameObject.SetActive(info != null);
		if (info == null)
		{
			return;
		}

		bool isSale = isMulch ? page.isMulchSale : page.isSingleSale;
		// Tickets apply only to the single-draw button, even when the page allows tickets.
		bool useTicket = !isMulch && page.useTicket;
		// info, isMulch and useTicket are captured per call, so each button keeps its own values
		// until it is set again.
		button.Init(info.num, info.payment_num, isSale, () => OnClickGacha(info, isMulch, useTicket), page.isSmallMode, useTicket, page.GachaType, page.IconState);
	}

	/// <summary>
	/// ガチャのボタンを押した: メンテナンスとペコスの不足を確かめてから確認を開く
	/// (ジェムの不足は確認の「はい」で GachaConfirmWindow が見る)。
	/// </summary>
	private void OnClickGacha(GashaList info, bool isMulch, bool useTicket)
	{
		// The maintenance check is skipped in the tutorial, so the guided draw can still proceed.
		if (!m_IsTutorial && HTTP.GetInstance().GashaMaintenanceMode)
		{
			GachaSceneManager.ShowGashaMaintenance();
			return;
		}

		// The Pecos check runs only for Pecos-priced draws that do not use a ticket; the draw cost
		// is compared with the current balance.
		if (!useTicket && info.payment_id == (int)PaymentType.Pecos
			&& SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetPecosValue() < info.payment_num)
		{
			PopupWindowManager.TempInitParam.Clear();
			// Only key 1 is set, so this OK popup has a body and no title.
			PopupWindowManager.TempInitParam.Add(1, "ペコスが足りません");
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
			return;
		}

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(GachaConfirmWindow.InitParameter.GachaInfo, info);
		PopupWindowManager.TempInitParam.Add(GachaConfirmWindow.InitParameter.IsMulti, isMulch);
		PopupWindowManager.TempInitParam.Add(GachaConfirmWindow.InitParameter.UseTicket, useTicket);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.GachaConfirm, PopupWindowManager.TempInitParam);
	}

	/// <summary>
	/// チュートリアル: 引くボタンの写しを案内ウィンドウに載せて指し示す (本物は一覧に残す)。
	/// </summary>
	private void OpenTutorial()
	{
		// The multi button is preferred when it is shown, and the single button is used otherwise.
		GachaExchangeButtonViewer target = (m_MulchButton != null && m_MulchButton.gameObject.activeSelf) ? m_MulchButton : m_SingleButton;
		if (target == null || !target.gameObject.activeSelf || m_Pages.Count == 0)
		{
			return;
		}

		GachaInitParam page = m_Pages[m_PageIndex];
		bool isMulch = (target == m_MulchButton);
		GashaList info = isMulch ? page.MulchInfo : page.SingleInfo;

		// The copy is placed at the original's world position and has no parent. The original
		// stays in the list.
		GachaExchangeButtonViewer copy = Instantiate(target, target.transform.position, target.transform.rotation) as GachaExchangeButtonViewer;
		// The copy is set up again from the same page, so it carries its own click handler and
		// display values.
		SetButton(copy, page, info, isMulch);

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(GachaTutorialWindow.InitParameter.TargetObject, copy.gameObject);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.GachaTutorial, PopupWindowManager.TempInitParam);
	}

	/// <summary>
	/// ガチャ一覧から、指定の種類の組 (group_id ごとの単発と複数回) を group_id の順に作る。
	/// </summary>
	private List<GachaInitParam> MakePages(GachaType type)
	{
		var pages = new List<GachaInitParam>();
		var gashaList = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.gasha_list) as List<GashaList>;
		if (gashaList == null)
		{
			return pages;
		}

		var banners = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.master_gasha_banner) as List<GashaBannerData>;
		int tickets = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetGashaTicketsValue();
		int ticketCost = SingletonMonoBehaviour<GachaSceneManager>.GetInstance().m_PaymentTicketNum;

		// Only enabled, non-null entries of the requested type are kept. Groups are ordered by
		// ascending group_id, and that order is the page order.
		var groups = gashaList.Where(g => g != null && g.enabled && GetGachaType(g) == type)
			.GroupBy(g => g.group_id)
			.OrderBy(group => group.Key);
		foreach (var group in groups)
		{
			GashaList single = group.FirstOrDefault(g => g.IsSingle);
			// When a group has several multi-draw entries, the one with the smallest num is used.
			GashaList mulch = group.Where(g => !g.IsSingle).OrderBy(g => g.num).FirstOrDefault();
			if (single == null && mulch == null)
			{
				continue;
			}

			// チケットはジェムの単発だけに使える (GachaConfirmWindow と同じ)
			bool useTicket = !m_IsTutorial && single != null && single.payment_id == (int)PaymentType.Gem && tickets >= ticketCost;
			// The fifth argument is true only when the group has both a single and a multi draw.
			pages.Add(new GachaInitParam(single, mulch, IsSale(single), IsSale(mulch), single != null && mulch != null,
				useTicket, m_IsTutorial, type, GetCampaign(banners, group.Key)));
		}
		return pages;
	}

	/// <summary>支払いから種類を決める (GachaConfirmWindow と同じくペコスは Flower)。</summary>
	private static GachaType GetGachaType(GashaList info)
	{
		if (info.payment_id == (int)PaymentType.Pecos)
		{
			return GachaType.Flower;
		}
		// Pecos wins over pickup, so a Pecos entry with pickup set is still Flower.
		return info.pickup != 0 ? GachaType.Pickup : GachaType.Premium;
	}

	/// <summary>同じ支払いの sub_payment が通常の値段で、それより安く引けるときをセールとする。</summary>
	private static bool IsSale(GashaList info)
	{
		// For example, with the same payment id, a sub_payment_num of 300 and a payment_num of 250
		// make a sale. A different sub payment id never does.
		return info != null && info.sub_payment_id == info.payment_id && info.sub_payment_num > info.payment_num;
	}

	/// <summary>そのガチャのバナーのボタン表示 (button_badge) をキャンペーン表示にする。</summary>
	private static AppDefine.GachaCampaign GetCampaign(List<GashaBannerData> banners, int groupId)
	{
		if (banners == null)
		{
			return AppDefine.GachaCampaign.None;
		}
		// When several banners share the group, the one with the smallest num is used.
		GashaBannerData banner = banners.Where(b => b != null && b.group_id == groupId).OrderBy(b => b.num).FirstOrDefault();
		// Badge values outside 1 to MAX-1 fall back to None, so an unknown server value cannot
		// cast to an undefined enum value.
		if (banner == null || banner.button_badge <= 0 || banner.button_badge >= (int)AppDefine.GachaCampaign.MAX)
		{
			return AppDefine.GachaCampaign.None;
		}
		return (AppDefine.GachaCampaign)banner.button_badge;
	}

	private static void SetText(Text text, string value)
	{
		if (text != null)
		{
			// Null strings display as blank.
			text.text = value ?? string.Empty;
		}
	}
}
