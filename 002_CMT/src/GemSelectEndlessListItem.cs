/*
 * Shows one gem product as a row in a scrolling shop list and controls whether it can be bought.
 * SetData binds a ShopGemData to the row: it fills the credit and price texts, picks the gem icon,
 * greys out or enables the button from the user's age data, and shows the sale, extra and gift
 * stamps. OnClickForPurchase runs IsOverGemLimit, IsOverPaidGemLimit and IsMinor in that order,
 * and then either opens a caution or confirm popup or hands the product to the callback stored by
 * SetCallBack. User data and age-limit data are read from the shared GamePlayData.apiData
 * dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class GemSelectEndlessListItem : TouchScrollEndlessListItem
{
	const string FORMAT_NUM = "{0}";

	[SerializeField]
	Text m_NumText;

	const string FORMAT_VALUE = "￥{0}";

	[SerializeField]
	NumberViewer m_Value;

	/// <summary>
	/// 外部のShopGemDataの情報を保持する
	/// </summary>
	private ShopGemData m_Info;

	[SerializeField]
	private Image m_BackImage;

	[SerializeField]
	private Image m_ButtonImage;

	[SerializeField]
	private ExclusionButton m_Button;

	[SerializeField]
	private GameObject m_SaleStamp = null;

	[SerializeField]
	private GameObject m_ExtraStamp = null;

	const string FORMAT_BASEAMOUNT = "{0}ジェム";

	//本体通常ジェムの表示
	[SerializeField]
	private Text m_BaseAmount;

	//本体サンプル通常ジェムの表示
	[SerializeField]
	private Text m_BaseAmountSale;

	//ジェム画像
	[SerializeField]
	private Image m_GemIconImage = null;

	//ジェム画像設定リスト(価格低い順で7つ)
	[SerializeField]
	[Header ("価格が低い順にジェムアイコンを7個セット")]
	Sprite[] m_GemIconList = null;

	// 購入成功時に購入処理を呼ぶためのCallback
	System.Action<ShopGemData,bool> _onPurchaseCallback;

	//データセット

    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        // 抽象クラスで行っている親の呼び出し
        base.SetData(data, dataIndex);

		// Data must be a GemSelectEndlessListItemData; the result of the cast is used below
		// without a null check.
		var gemSelectItemData = data as GemSelectEndlessListItemData;

		var shopGemDataInfo = gemSelectItemData.ShopGemDataInfo;

		// m_Info is stored before SetJemIcon and CheckOverNumAndPaymentLimit run further down,
		// because both of them read it.
		m_Info = shopGemDataInfo;

		// Store product info may be null; the null check below keeps the master-data price in that
		// case.
		var productInfo =SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().GetProductInfoById(shopGemDataInfo.product_id);

		if (m_NumText != null)
		{

			m_NumText.text = string.Format(FORMAT_NUM, m_Info.credit);
		}

		if (m_Value != null)
		{
			// The price starts as the master-data price and is replaced by the store's price
			// string when that string is not empty.
			var price = m_Info.price.ToString();
			if (productInfo != null && !string.IsNullOrEmpty(productInfo.getPrice()))
			{
				price = productInfo.getPrice();
			}
			if (!string.IsNullOrEmpty(price))
			{
				// Every non-digit character is removed so that int.Parse can read the rest; for
				// example "1,220" becomes "1220". At least one digit must remain, because
				// int.Parse does not accept an empty string.
				Regex reg = new Regex("[^0-9]");

				price = reg.Replace(price, string.Empty);
			}
			m_Value.SetValue(int.Parse(price), false, false);
		}

		//サンプル価格用
		int BaseValue = 0;

		if (shopGemDataInfo != null)
		{
			if (shopGemDataInfo.credit_detail != null)
			{
				// gift comes from the product's credit breakdown. It stays 0 when the product or
				// its breakdown is missing, and 0 hides both base-amount texts below.
				BaseValue = shopGemDataInfo.credit_detail.gift;
			}
		}
					
		//ジェム画像をセットする
		SetJemIcon();

		//年齢制限の表示
		CheckOverNumAndPaymentLimit();

		//割引画像表示
		//スタンプ初期化
		if (m_SaleStamp != null)
		{
			// Both stamps are hidden first so that a later SetData on the same row with other data
			// does not leave an old stamp showing. A sale_type outside the three cases keeps both
			// stamps hidden.
			m_SaleStamp.SetActive(false);
		}

		if (m_ExtraStamp != null)
		{
			m_ExtraStamp.SetActive(false);
		}

		//無料配布中画像表示

		switch (shopGemDataInfo.sale_type)
		{
			case (int)ShopGemSaleType.NotSaleing:
			{	
				break;
			}
			case (int)ShopGemSaleType.Discount:
			{
				if (m_SaleStamp != null)
				{
					m_SaleStamp.SetActive(true);
				}
				break;
			}
			case (int)ShopGemSaleType.Extra:
			{
				if (m_ExtraStamp != null)
				{
					m_ExtraStamp.SetActive(true);
				}
				break;
			}
		}

		//*****サンプル価格用
		if (BaseValue == 0)
		{
			if (m_BaseAmount != null)
			{ 
				m_BaseAmount.gameObject.SetActive(false);
			}

			if (m_BaseAmountSale != null)
			{
				m_BaseAmountSale.gameObject.SetActive(false);
			}
		}
		else
		{
			if (m_BaseAmount != null)
			{ 
				m_BaseAmount.gameObject.SetActive(true);
				// For example, a gift of 50 shows "50ジェム". m_BaseAmountSale is only shown or
				// hidden; its text is not set here.
				m_BaseAmount.text = string.Format(FORMAT_BASEAMOUNT, BaseValue);
			}

			if (m_BaseAmountSale != null)
			{
				m_BaseAmountSale.gameObject.SetActive(true);
			}	
		}
	}

	public void SetCallBack(System.Action<ShopGemData,bool> onPurchaseCallback)
	{
		// The callback is either called directly with the product or handed to the minor confirm
		// popup.
		_onPurchaseCallback = onPurchaseCallback;
	}
		

	/// <summary>
	/// Maps each product id to a sprite slot by price tier: four ids share each of the seven slots,
	/// with the cheapest tier at index 0. A slot is used only when the array is long enough and the
	/// slot is filled. Any other id, or a missing slot, leaves the Image's current sprite
	/// unchanged. Reads m_Info, so it must run after SetData has stored it.
	/// </summary>
	public void SetJemIcon()
	{
		//アイコン画像セットする
		if (null == m_GemIconImage)
		{
			return;		
		}

		switch (m_Info.id)
		{
			case (int)ShopGemId.ID_101_CREDIT_120:
			case (int)ShopGemId.ID_111_CREDIT_120:
			case (int)ShopGemId.ID_201_CREDIT_120:
			case (int)ShopGemId.ID_211_CREDIT_120:
				if (m_GemIconList.Length > 0 && m_GemIconList[0] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[0];	
				}
				break;
			
			case (int)ShopGemId.ID_102_CREDIT_470:
			case (int)ShopGemId.ID_112_CREDIT_470:
			case (int)ShopGemId.ID_202_CREDIT_470:
			case (int)ShopGemId.ID_212_CREDIT_470:
				if (m_GemIconList.Length > 1 && m_GemIconList[1] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[1];	
				}
				break;
			
			case (int)ShopGemId.ID_103_CREDIT_870:
			case (int)ShopGemId.ID_113_CREDIT_870:
			case (int)ShopGemId.ID_203_CREDIT_870:
			case (int)ShopGemId.ID_213_CREDIT_870:
				if (m_GemIconList.Length > 2 && m_GemIconList[2] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[2];	
				}
				break;
			
			case (int)ShopGemId.ID_104_CREDIT_2380:
			case (int)ShopGemId.ID_114_CREDIT_2380:
			case (int)ShopGemId.ID_204_CREDIT_2380:
			case (int)ShopGemId.ID_214_CREDIT_2380:
				if (m_GemIconList.Length > 3 && m_GemIconList[3] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[3];	
				}
				break;
			
			case (int)ShopGemId.ID_105_CREDIT_5080:
			case (int)ShopGemId.ID_115_CREDIT_5080:
			case (int)ShopGemId.ID_205_CREDIT_5080:
			case (int)ShopGemId.ID_215_CREDIT_5080:
				if (m_GemIconList.Length > 4 && m_GemIconList[4] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[4];	
				}
				break;
			
			case (int)ShopGemId.ID_106_CREDIT_9800:
			case (int)ShopGemId.ID_116_CREDIT_9800:
			case (int)ShopGemId.ID_206_CREDIT_9800:
			case (int)ShopGemId.ID_216_CREDIT_9800:
				if (m_GemIconList.Length > 5 && m_GemIconList[5] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[5];	
				}
				break;
			
			case (int)ShopGemId.ID_107_CREDIT_18880:
			case (int)ShopGemId.ID_117_CREDIT_18880:
			case (int)ShopGemId.ID_207_CREDIT_18880:
			case (int)ShopGemId.ID_217_CREDIT_18880:
				if (m_GemIconList.Length > 6 && m_GemIconList[6] != null)
				{
					m_GemIconImage.sprite = m_GemIconList[6];	
				}
				break;
			default:
				break;
		}
	}
    /// <summary>
    /// 課金明細のボタンを使用不可にする処理
    /// 使用不可の場合、画像はグレーアウト
    /// </summary>
    public void CheckOverNumAndPaymentLimit()
     {
        // Both entries are read without a ContainsKey check, so user_info and payment_age_limit
        // must already be in apiData when SetData runs.
        var l_userInfo = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		var l_payment_age_limit = (PaymentAgeLimit)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.payment_age_limit];		
		var enable = false;
		// age_type 0 means no birthdate is stored (see OnClickForPurchase) and always leaves the
		// button enabled; the tap then asks for a birthdate and checks the limits afterwards.
		if (l_userInfo.age_type == 0)
		{
			enable = true;
		}
		else
		{
			// Otherwise the button is enabled only when the product is not flagged is_limit_over
			// and either the age limit is negative (no cap) or the price does not exceed it.
			// Example: a limit of 5000 disables a 9800 product, and a limit of -1 enables it.
			enable = (!m_Info.is_limit_over) && (!(l_payment_age_limit.payment_age_limit >= 0) || !(m_Info.price > l_payment_age_limit.payment_age_limit));	
		}
		if (enable)
        {
			if (m_BackImage != null)
			{
                m_BackImage.color = Color.white;
            }

			if (m_ButtonImage != null)
			{
				m_ButtonImage.color = Color.white;
			}

			if (m_Button != null)
			{
                m_Button.SetTouchActive (true);
            }
        }
		else
		{
			if (m_BackImage != null)
			{
				// A disabled row is tinted grey and its button stops taking touches.
				m_BackImage.color = Color.gray;
			}

			if (m_ButtonImage != null)
			{
				m_ButtonImage.color = Color.gray;
			}

			if (m_Button != null)
			{
                m_Button.SetTouchActive (false);
            }
        }
    }

    /// <summary>
    /// ボタンタップ時の処理
    /// 制限オーバーの場合は警告を表示する
    /// </summary>
    public void OnClickForPurchase()
    {
        // Without user info the tap does nothing.
        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info) == false)
        {
            return;
        }

		UserInfo userData = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

        // 生年月日が無い場合は生年月日入力のポップアップを挿んで、初めて購入処理を呼び出す
        if (userData.age_type == 0)
        {
            // TempInitParam is a shared static parameter table, so it is cleared before each
            // popup's entries are added.
            PopupWindowManager.TempInitParam.Clear();
            // Key 5 carries the code that runs after the birthdate is entered. It repeats the
            // checks of the else branch, but it passes false to the callback instead of true and
            // opens its popups with OpenWindowWithoutClearLog.
            PopupWindowManager.TempInitParam.Add(5, new NoParameterDel(() =>
                {
                    // 生年月日入力後はストアの再読込なので、購入上限とかのチェックが終わった後にコールバックで購入処理を呼ぶ
                    // コールバックを指定しないと購入ポップアップが何度も開くバグが出る
                    if (IsOverGemLimit())
                    {
                        PopupWindowManager.TempInitParam.Clear();
                        PopupWindowManager.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.MinorGemLimitCaution, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                        return;
                    }
                    else if (IsOverPaidGemLimit())
                    {
                        PopupWindowManager.TempInitParam.Clear();
                        PopupWindowManager.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PaidGemLimitCaution, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                        return;
                    }
                    else if(IsMinor())
                    {
                        PopupWindowManager.TempInitParam.Clear();
                        // Keys 2 and 3 hand the minor confirm popup both the product and the
                        // purchase callback.
                        PopupWindowManager.TempInitParam.Add(2, m_Info);
                        PopupWindowManager.TempInitParam.Add(3, _onPurchaseCallback);
                        PopupWindowManager.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.MinorConfirm, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                    }
                    else if(_onPurchaseCallback != null)
                    {
                        _onPurchaseCallback(m_Info, false);
                    }
                }));
            PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.BirthdayInput, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
        }
        else
        {
            // The checks run in a fixed order and the first match wins: age spending cap, then
            // paid gem cap, then minor confirmation. Only a user for whom IsMinor is false and who
            // is within both caps reaches the callback directly.
            if (IsOverGemLimit())
            {
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.MinorGemLimitCaution, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                return;
            }
            else if (IsOverPaidGemLimit())
            {
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PaidGemLimitCaution, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
                return;
            }
            else if (IsMinor())
            {
                PopupWindowManager.TempInitParam.Clear();
				PopupWindowManager.TempInitParam.Add(2, m_Info);
				PopupWindowManager.TempInitParam.Add(3, _onPurchaseCallback);
                PopupWindowManager.GetInstance().PushWindow(PopupWindowManager.PopupKind.MinorConfirm, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
            }
            else if(_onPurchaseCallback != null)
            {
                _onPurchaseCallback(m_Info, true);
            }
        }
    }

	/// <summary>
	/// Returns true when there is no payment_age_limit entry, so missing data blocks the purchase.
	/// A negative limit means no cap. Otherwise the product is over when its price exceeds the
	/// limit: a limit of 5000 passes a price of 5000 and fails a price of 9800.
	/// </summary>
	public bool IsOverGemLimit()
	{
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.payment_age_limit) == false)
		{
			return true;
		}

		var l_payment_age_limit = (PaymentAgeLimit)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.payment_age_limit];

		if (l_payment_age_limit.payment_age_limit < 0)
		{
			return false;
		}

		if (l_payment_age_limit.payment_age_limit < m_Info.price)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The product is over when the user's paid gems plus this product's pay_credit would exceed
	/// CREDIT_MAX_PAY; reaching the cap exactly still passes. Reads user_info without a ContainsKey
	/// check.
	/// </summary>
	public bool IsOverPaidGemLimit()
	{
        var limit = ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.CREDIT_MAX_PAY);
		var l_userInfo = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		var paid_gem = l_userInfo.paid_gem + m_Info.pay_credit;
		if (paid_gem > limit)
		{
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// Missing user info counts as minor, and so does every age_type other than 3.
	/// </summary>
	public bool IsMinor()
	{
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info) == false)
		{
			return true;
		}
						
		var l_userInfo = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		if (l_userInfo.age_type != 3)
		{
			return true;
		}
		return false;
	}
}
