/*
 * Drives one row of the card-to-medal exchange list. Init looks up the card's entry in the stock
 * trade shop, loads its icon and name, and sets the stock limit and the per-card medal rate. The
 * four buttons request a new exchange count. Count changes and checkmark toggles run as coroutines
 * so they can wait on a CardTradeConfirmWindow and check with the owning MedalShopView through
 * CheckTradeNum. They then refresh that view with DispTradeNum. The clamped properties read
 * m_CardStockMaxNum and m_CardRateNum when assigned, so those two must be set before any count or
 * medal value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交換ウィンドウ　ノードUI制御用
/// </summary>
public class CardToMedalNode : MonoBehaviour
{
	//==========================================================================================
	// Inspector上のパラメータ
	//==========================================================================================
	[NonSerialized]
	public int m_CardId;			//カードID
	[SerializeField]				//プレートの背景
	private Image m_ImagePlate = null;
	/// <summary>
	/// Index 0 is the unchecked plate and index 1 the checked plate, so ToggleSwitching needs at
	/// least two entries.
	/// </summary>
	[SerializeField]
	private Sprite[] m_SpritePlates = null;
	[SerializeField]                //カード画像
	private Image m_CardImage = null;
	[SerializeField]                //カード名
	private Text m_CardNameText = null;
	[SerializeField]				//在庫枚数
	private Text m_StockNumText = null;
	[SerializeField]				//在庫枚数GameOBJ
	private RectTransform m_TransStock = null;
	[SerializeField]				//交換メダル
	private NumberViewer m_MedalNumText = null;
	[SerializeField]				//交換枚数
	private Text m_ExchangeNumText = null;
	[SerializeField]
	private ExclusionButton m_MinButton = null;
	[SerializeField]
	private ExclusionButton m_DecButton = null;
	[SerializeField]
	private ExclusionButton m_IncButton = null;
	[SerializeField]
	private ExclusionButton m_MaxButton = null;
	[SerializeField]				//交換カードプレートの背景
	private Image m_PlateBackGround = null;
	[SerializeField]				//交換チェック用トグル
	private Toggle m_Toggle = null;
	[NonSerialized]
	public bool m_ToggleFlg = false;
	[SerializeField]				//チェックマーク
	private GameObject m_CheckMark;

	private readonly Color m_CheckColor = new Color(1.0f, 1.0f, 0.8f);

	//==========================================================================================
	// メンバ変数
	//==========================================================================================
    ThumbnailLoader m_IconLoader;
    private GameObject _go_MedalWindow;
    /// <summary>
    /// Taken from the object passed to Init and used by every click path, so Init must run first.
    /// </summary>
    private MedalShopView medalWindow;

	private int _m_CurrentStockNum;			//カードの個数
	public int m_CurrentStockNum{
		get { return _m_CurrentStockNum; }
		set { _m_CurrentStockNum = Mathf.Min(m_CardStockMaxNum, Mathf.Max(0, value)); }
	}
	private int _m_CurrentExchangeNum;		//交換枚数
	public int m_CurrentExchangeNum{
		get { return _m_CurrentExchangeNum; }
		// Clamped to 1..m_CardStockMaxNum + 1, so the count can exceed the stock by one; with a
		// stock of 3 the range is 1 to 4.
		set { _m_CurrentExchangeNum = Mathf.Min(m_CardStockMaxNum + 1, Mathf.Max(1, value));}
	}
	private int _m_CurrentMedalNum;			//交換後のメダル枚数
	public int m_CurrentMedalNum{
		get{return _m_CurrentMedalNum;}
		// Never below one card's rate.
		set{ _m_CurrentMedalNum = Mathf.Max(m_CardRateNum, value);}
	}

	private int _m_CardStockMaxNum;			//カードの所持最大数
	public int m_CardStockMaxNum{
		get{ return _m_CardStockMaxNum;}
		// Floored at 1, so a card with no stock still gets a limit of 1.
		set { _m_CardStockMaxNum = Mathf.Max(1, value);}
	}
	private int _m_CardRateNum;				//交換レート(カードの枚数×レート)
	public int m_CardRateNum{
		get{return _m_CardRateNum;}
		set{_m_CardRateNum = Mathf.Max(1, value);}
	}
	private int _m_EffectiveExchangeNum;	//使用可能メダル枚数計算用
	public int m_EffectiveExchangeNum{
		get{return _m_EffectiveExchangeNum;}
		set{_m_EffectiveExchangeNum = Mathf.Min(m_CardStockMaxNum + 1, Mathf.Max(0, value));}
	}
	/// <summary>
	/// Set at the start of Init and cleared at its successful end; while set, OpSetSwitchCheckMark
	/// skips refreshing the medal view.
	/// </summary>
	private bool m_Initialize = false;
	private float check_time1;
	private float check_time;

	private UserCardData m_UserCardData;
	/// <summary>
	/// Caps the Max button at MaxStockNum + 1, which is 11.
	/// </summary>
	private const int MaxStockNum = 10;

	/// <summary>
	/// 初期化
	/// </summary>
	public bool Init(UserCardData _userCardData, GameObject _go)
	{
		m_UserCardData = _userCardData;
		m_Initialize = true;
		ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if (shopData == null)
		{
			return false;
		}
		List<ShopItemData> list = shopData.FetchShopItems(ShopID.CharaStockTradeShop);
		if (list == null)
		{
			return false;
		}
		// The entry is looked up as a Card purchase with check type 1 and check_1 equal to the
		// skill level. A card that exists and has stock is looked up instead as a Stock purchase
		// with check type 0 and level 0.
		ObjKind purchaceKind = ObjKind.Card;
		int checkType = 1;
		int level = UserCardData.GetUserCardData(_userCardData.card_id).GetSkillLevel();
		UserCardData userCardData = UserCardData.GetUserCardData(_userCardData.card_id);
		if (userCardData.CardId > 0 && userCardData.Stock > 0)
		{
			purchaceKind = ObjKind.Stock;
			checkType = 0;
			level = 0;
		}
		ShopItemData shopItemData = list.Find((ShopItemData t) => t.purchase_kind == (int)purchaceKind && t.purchase_id == _userCardData.card_id && t.check_type == checkType && t.check_1 == level);
		if (shopItemData == null)
		{
			return false;
		}
		// On the Stock path check_1 is always 0, so this rejects card id 1 only when it matched on
		// the Card path at a nonzero level.
		if (shopItemData.purchase_id == 1 && shopItemData.check_1 != 0)
		{
			return false;
		}
		if (this.m_IconLoader == null && this.m_CardImage != null)
		{
			this.m_IconLoader = new ThumbnailLoader();
			this.m_IconLoader.SetTarget(this.m_CardImage);
		}
		if (this.m_IconLoader != null)
		{
			this.m_IconLoader.LoadThumbnail(AppDefine.PresentKind.Card, AppDefine.ItemCategory.None, _userCardData.CardId, false);
		}
		this.m_CardId = _userCardData.CardId;
		this.m_CardNameText.text = CardMasterData.GetMasterData(_userCardData.CardId).CharaName;
		// Limit and rate must precede SetNum, whose clamps and cost depend on them.
		this.m_CardStockMaxNum = _userCardData.Stock;
		this.m_CardRateNum = shopItemData.obj_value;
		this._go_MedalWindow = _go;
		this.medalWindow = this._go_MedalWindow.GetComponent<MedalShopView>();
		this.SetNum(1);
		this.SetStockNum();
		// With no stock the counter is hidden, since it would show the clamped limit 1, and all
		// count buttons are disabled.
		if (_userCardData.Stock <= 0)
		{
			this.m_TransStock.gameObject.SetActive(false);
			this.m_MinButton.SetTouchActive(false);
			this.m_DecButton.SetTouchActive(false);
			this.m_IncButton.SetTouchActive(false);
			this.m_MaxButton.SetTouchActive(false);
		}
		else
		{
			this.m_MinButton.SetTouchActive(true);
			this.m_DecButton.SetTouchActive(true);
			this.m_IncButton.SetTouchActive(true);
			this.m_MaxButton.SetTouchActive(true);
		}
		this.m_CheckMark.SetActive(false);
		this.m_Initialize = false;
		return true;
	}

	/// <summary>
	/// ステップアップに使用可能なカードの枚数を算出
	/// </summary>
	private void SetStockNum()
	{
		m_CurrentStockNum = m_CardStockMaxNum;

		m_StockNumText.text = m_CurrentStockNum.ToString();
	}

	/// <summary>
	/// メダル枚数の設定
	/// </summary>
	/// <param name="num"></param>
	private void SetMedalNum(int num)
	{
		// ステップアップに使用する最大枚数よりも多い場合は特殊レートで計算
		if (num > m_CardStockMaxNum)
		{
			// Only a count of m_CardStockMaxNum + 1 reaches here. The extra card is priced by the
			// Card entry at the current skill level and the rest at m_CardRateNum. If shop data or
			// the list is missing, the shown value stays unchanged.
			ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
			if (shopData == null) return;

			List<ShopItemData> list = shopData.FetchShopItems(ShopID.CharaStockTradeShop);
			if (list == null) return;

			ObjKind purchaceKind = ObjKind.Card;
			int checkType = 1;
			ShopItemData shopItemData = list.Find(
				(ShopItemData t) =>
					t.purchase_kind == (int)purchaceKind &&
					t.purchase_id == m_UserCardData.card_id &&
					t.check_type == checkType &&
					t.check_1 == m_UserCardData.GetSkillLevel());
			// Example: limit 3, rate 10 and a special entry of 50 at num 4 give 3 × 10 + 50 = 80.
			// Without the entry the result is 40.
			m_CurrentMedalNum = ((num - 1) * m_CardRateNum) + (shopItemData != null ? shopItemData.obj_value : m_CardRateNum);
		}
		else
		{
			m_CurrentMedalNum = num * m_CardRateNum;
		}
		m_MedalNumText.SetValue(m_CurrentMedalNum, false, false);
	}

	/// <summary>
	/// 交換枚数を表示
	/// </summary>
	private void SetExchangeNum()
	{
		m_ExchangeNumText.text = m_CurrentExchangeNum.ToString();
	}

	/// <summary>
	/// 選択可能な交換枚数を反映
	/// </summary>
	private void SetEffectiveNum()
	{
		// An unchecked row contributes 0 whatever count it displays.
		if (m_ToggleFlg)
			m_EffectiveExchangeNum = m_CurrentExchangeNum;
		else
			m_EffectiveExchangeNum = 0;
	}


	/// <summary>
	/// 交換枚数を変更
	/// </summary>
	/// <param name="nAbsNum">交換枚数のセット数</param>
	private void SetNumChange(int nAbsNum)
	{
		StartCoroutine(OpSetNumChange(nAbsNum));
	}

	private IEnumerator OpSetNumChange(int nAbsNum)
	{
		MedalShopView view = this.medalWindow as MedalShopView;
        view.DispTradeNum();

		int nDiffnum = 0;
		// For a checked row the change is measured from m_EffectiveExchangeNum, which
		// SetEffectiveNum keeps equal to the count.
		if (m_ToggleFlg)
			nDiffnum = this.CheckSellCard(nAbsNum - m_EffectiveExchangeNum);
		else
			nDiffnum = this.CheckSellCard(nAbsNum - m_CurrentExchangeNum);
		// Only an increase landing exactly on stock + 1 for a max-level card needs confirming.
		// Example: stock 3, count 3, Inc requests 4, giving a difference of 1 and 3 + 1 = 4.
		if (nDiffnum > 0)
		{
			int exchangeNum = m_CurrentExchangeNum + nDiffnum;
			int cardNum = m_UserCardData.stock + 1;
			if (exchangeNum == cardNum)
			{
				if (m_UserCardData.GetSkillLevel() == m_UserCardData.GetSkillMaxLevel())
				{
					if (m_UserCardData.CardId == 1)           // マルスだけメッセージ出さない
					{
						nDiffnum -= 1;
					}
					else
					{
						bool isResult = false;
						PopupWindowManager.TempInitParam.Clear();
						PopupWindowManager.TempInitParam.Add(999, new CardTradeConfirmWindow.Param()
						{
							type = CardTradeConfirmWindow.Param.ConfirmType.SkillLevelMax,
							cardId = m_CardId,
							onClose = (enabled) =>
							{
								isResult = true;
								if (!enabled)
								{
									// やめるを押した場合ひとつ減らさないといけない
									nDiffnum -= 1;
								}
							}
						});
						SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CardTradeConfirm, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);

						// Waits until onClose sets isResult; cancelling takes the extra card back
						// off the difference.
						while (!isResult)
						{
							yield return null;
						}
					}
				}
			}
		}

		// The result still passes the 1..limit + 1 clamp before cost and text update.
		SetNum(m_CurrentExchangeNum + nDiffnum);

		this.SetEffectiveNum();
		view.DispTradeNum();
	}


	private void SetNum(int num)
	{
		m_CurrentExchangeNum = num;
		this.SetMedalNum(this.m_CurrentExchangeNum);
		this.SetExchangeNum();
	}

	/// <summary>
	/// For a checked row, a nonzero CheckTradeNum result is subtracted; if change minus result is 0
	/// or less, the row is unchecked instead and the change returned as is. Example: change 3 and
	/// result 1 return 2.
	/// </summary>
	private int CheckSellCard(int nDiffnum)
	{
		if (!m_ToggleFlg) return nDiffnum;

		int nRetNum = nDiffnum;
		MedalShopView view = this.medalWindow as MedalShopView;
		int nCheckNum = view.CheckTradeNum(nDiffnum);
		if (nCheckNum != 0)
		{
			// Unchecking runs OpSetSwitchCheckMark to its end at once, because the flag is still
			// true there and no popup can open.
			if ((nDiffnum - nCheckNum) <= 0)
				this.OnClickCheckmark();
			else
				nRetNum -= nCheckNum;
		}
		return nRetNum;
	}


	/// <summary>
	/// チェックマークのシーケンス切り替え
	/// </summary>
	private void ToggleSwitching()
	{
		// Reads the checkmark, so the checkmark must be flipped before this runs.
		m_ToggleFlg = m_CheckMark.activeSelf;
		m_ImagePlate.sprite = m_ToggleFlg ? m_SpritePlates[1]  : m_SpritePlates[0];
	}

	/// <summary>
	/// チェックマークを切り替えによる表示切り替え
	/// </summary>
	private void SetSwitchCheckMark()
	{
		StartCoroutine(this.OpSetSwitchCheckMark());
	}

	private IEnumerator OpSetSwitchCheckMark()
	{
		// The flag still holds the old state, so this branch handles checking a stockless row. Max
		// skill level or any growth exp triggers a warning, with max skill taking precedence.
		if (!m_ToggleFlg && m_UserCardData.stock == 0) // ステップのみのものは警告を出す
		{
			bool isSkillLevelMax = m_UserCardData.GetSkillLevel() == m_UserCardData.GetSkillMaxLevel();
			bool isStrength = m_UserCardData.card_grow_exp > 0;
			if (isSkillLevelMax || isStrength)
			{
				var confirmType = isSkillLevelMax ? CardTradeConfirmWindow.Param.ConfirmType.SkillLevelMax : CardTradeConfirmWindow.Param.ConfirmType.Strength;
				bool isResult = false;
				bool isOk = false;
				PopupWindowManager.TempInitParam.Clear();
				PopupWindowManager.TempInitParam.Add(999, new CardTradeConfirmWindow.Param()
				{
					type = confirmType,
					cardId = m_CardId,
					onClose = (enabled) =>
					{
						isResult = true;
						isOk = enabled;
					}
				});
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CardTradeConfirm, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);

				while(!isResult)
				{
					yield return null;
				}

				// The checkmark is turned back off, so ToggleSwitching reads the row as unchecked.
				if (!isOk)
				{
					// やめるならチェックマークを消す
					m_CheckMark.gameObject.SetActive(false);
				}
			}
		}

		this.ToggleSwitching();
		// A newly checked row revalidates its whole count, which may shrink it or uncheck the row
		// again.
		if (m_ToggleFlg)
		{
			int nEffectiveNum = this.CheckSellCard(m_CurrentExchangeNum);
			this.SetNum(nEffectiveNum);
		}
		this.SetEffectiveNum();

		if (m_Initialize)
		{
			yield break;
		}
		MedalShopView view = this.medalWindow as MedalShopView;
		view.DispTradeNum();
	}

	//==============================================================================
	// OnClickイベント
	//==============================================================================
	/// <summary>
	/// チェックマークのシーケンス切り替え
	/// </summary>
	public void OnClickCheckmark()
	{
		m_CheckMark.SetActive (!m_CheckMark.activeSelf);
		this.SetSwitchCheckMark();
	}

	/// <summary>
	/// ボタンをクリックした際の挙動
	/// </summary>
	public void OnClickMinButton()
	{
		this.SetNumChange(1);
	}

	public void OnClickDecButton()
	{
		this.SetNumChange(m_CurrentExchangeNum - 1);
	}

	public void OnClickIncButton()
	{
		// Stock + 1 is the case SetMedalNum prices at the special rate.
		this.SetNumChange(Mathf.Min(m_CurrentExchangeNum + 1, m_CardStockMaxNum + 1));
	}

	public void OnClickMaxButton()
	{
		// Example: stock 3 requests 4; stock 20 requests 11.
		this.SetNumChange(Mathf.Min(m_CardStockMaxNum + 1, MaxStockNum + 1)); 
	}
}
