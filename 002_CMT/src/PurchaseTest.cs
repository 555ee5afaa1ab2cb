/*
 * Sample purchase screen for the Android billing flow, run through the PurchaseManager singleton.
 * Init starts StartInit, which starts billing with the settings' key and either consumes
 * unreflected receipts first or goes straight on to request the product list. Once the list
 * arrives, one cloned button is built per configured id, and each button runs BuyProcess, which
 * purchases and then consumes the item. Each step calls Manager, polls IsBusy once per frame, and
 * only then reads the matching result field. Awake must run before Init, because it caches Manager
 * and isDev.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 購入ボタンサンプル処理
/// </summary>
public class PurchaseTest : MonoBehaviour
{
    public Button InitButton;
    public PurchaseSettings Setting;

    PurchaseManager Manager;
    List<string> productList;
    bool isDev;
    bool isInit;

    void Awake()
    {
		// Development mode is chosen from the settings and passed to billingStart.
		isDev = (Setting.TypeOfPurchase == PurchaseSettings.PurchaseType.DEVELOPMENT);
		Manager = PurchaseManager.instance;
    }

    /// <summary>
    /// ボタン処理
    /// </summary>
    public void Init()
    {
		// isInit is set in StartInit's first step and is never cleared, so initialization runs at
		// most once, even after it fails.
		if (isInit) {
			return;
		}
        // The coroutine is started by name, so this string has to match the StartInit method name.
        StartCoroutine("StartInit");
    }

    /// <summary>
    /// 配布上初期化処理
    /// </summary>
    /// <returns></returns>
    IEnumerator StartInit()
    {
        isInit = true;
        Manager.billingStart(isDev, Setting.AndroidBase64RSA);
		productList = Setting.AndroidProductIds;

        // Waits one frame at a time until the manager is idle, because m_InitResult is only read
        // after that.
        while (Manager.IsBusy) { yield return null; }

		// A failure whose message is "instance already exists" is treated as success, so an
		// earlier billing instance doesn't stop the flow.
		if (Manager.m_InitResult.getIsSuccess() || Manager.m_InitResult.getMessage () == "instance already exists") {
			Debug.Log ("UnReflectionFlag:" + Manager.m_InitResult.getUnReflectionFlag ());
			if (PurchaseManager.instance.m_InitResult.getUnReflectionFlag ()) {
				Debug.Log ("UnReflectionFlag:" + Manager.m_InitResult.getUnReflectionFlag ());
				// With unreflected purchases, this coroutine ends here, and the product list is
				// requested after those receipts have been consumed.
				ConfirmUnReflectPurchase ();
				yield break;
			}
		} else {
			//debug処理
			string mes = "エラー:" + Manager.m_InitResult.getCode ();
			mes += "初期化に失敗しました";
			Debug.LogError (mes);
			yield break;
		}

		//購入情報リスト

		StartCoroutine(RequestProductList());
    }

	/// <summary>
	/// 未消化の商品情報を取得
	/// </summary>
	void ConfirmUnReflectPurchase()
	{
		StartCoroutine (RequestUnReflectPurchase ());
	}

	IEnumerator RequestProductList()
	{
		Manager.getProductList(productList);

		while (Manager.IsBusy) { yield return null; }

		Debug.Log ("IsSuccess() : " + Manager.m_ProductResult.getIsSuccess ()); 
		if (Manager.m_ProductResult.getIsSuccess()) {
			PrepareItems();
		} else {
			//debug処理
			string mes = "エラー:" + Manager.m_ProductResult.getCode();
			mes += "購入リストの取得に失敗しました";
			Debug.LogError(mes);
            yield break;
        }
    }

	IEnumerator RequestUnReflectPurchase()
	{
		List<ReceiptInfo> unreflectedList = Manager.m_InitResult.getReceiptInfoList();
		Debug.Log ("unreflected count : " + unreflectedList.Count);
		 
		// Each pending receipt is passed to itemConsume in turn. Then the same product-list
		// request as the normal path is started.
		for (int i = 0; i < unreflectedList.Count; i++) {
			ReceiptInfo info = unreflectedList [i];

			Manager.itemConsume(info);
			
		}

		StartCoroutine (RequestProductList());
		yield break;
	}

    /// <summary>
    /// 商品情報の取得に成功した場合の処理
    /// </summary>
    void PrepareItems()
    {
		// Buttons are built from the configured ids, not from anything in m_ProductResult.
		foreach (string productId in Setting.AndroidProductIds) {
			MakeButton (productId);
		}
    }

	void MakeButton(string id)
	{
		GameObject obj = Instantiate (InitButton.gameObject);
		Button button = obj.GetComponent<Button> ();
		// The clone copies the template's listeners, so they are cleared before the Buy listener
		// is added.
		button.onClick.RemoveAllListeners ();

		string btnId = id;

		// The template's first child must carry a Text; the label and the object name both show
		// the product id.
		obj.transform.GetChild (0).GetComponent<Text> ().text = id;
		obj.transform.SetParent (InitButton.transform.parent);
		obj.name = id;
		// The lambda captures this call's id, so each button buys its own product.
		button.onClick.AddListener (()=> { Buy (btnId); });
	}

	void Buy(string id)
	{
		//debug処理
		Debug.Log("ProductId:" + id);
		StartCoroutine(BuyProcess(id)); 
	}

	IEnumerator BuyProcess(string id)
	{
		Manager.itemPurchase (id);
		while (Manager.IsBusy) {
			yield return null;
		}

		//購入に失敗した場合
		if (!Manager.m_PurchaseResult.getIsSuccess ()) {
			string mes = string.Empty;
			// Code -1005 is logged as a cancellation, and any other failure as an error. Either
			// way the coroutine stops without consuming anything.
			if (Manager.m_PurchaseResult.getCode () == -1005) {
				mes = "キャンセルしました";
			} else {
				mes = "エラー:" + PurchaseManager.instance.m_PurchaseResult.getCode ();
				mes += "購入処理に失敗しました";
			}
			Debug.LogError (mes);
			yield break;
		}

		Debug.Log("Successed!!");
		Debug.Log ("Consume Recipt");
		// A successful purchase is consumed at once by passing the purchase result itself.
		Manager.itemConsume(Manager.m_PurchaseResult);

		while (Manager.IsBusy) {
			yield return null;
		}

		// Only failure does anything here; a successful consume just lets the coroutine end.
		if (Manager.m_ConsumeResult.getIsSuccess ()) {
		} else {
			//debug処理
			string mes = "エラー:" + Manager.m_ConsumeResult.getCode();
			mes += "購入完了処理に失敗しました";
			Debug.LogError(mes);
		}
	}
}
