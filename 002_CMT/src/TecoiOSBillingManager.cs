/*
 * Unity-side bridge to a native iOS billing plugin that is linked into the app, since every import
 * uses "__Internal". init stores the singleton and gets a native handle from _billing_init,
 * passing this GameObject's name to the native side. The static wrappers pass that shared handle
 * into each native call. The native side answers through the public on… methods, each taking one
 * JSON string. These parse it with MiniJSON into TransactionInfo or PaymentInfo and raise an
 * event. The only exception is requestProductsDataSync, which gets its JSON back directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

#region PurchaseManager
public class TecoiOSBillingManager : MonoBehaviour {

	[DllImport ("__Internal")]
	private static extern IntPtr _billing_init(string gameObject, bool transparent);

	[DllImport ("__Internal")]
	private static extern void _setDebugLog(IntPtr instance, bool flag);

	[DllImport ("__Internal")]
	private static extern bool _canMakePurchase(IntPtr instance);

	[DllImport ("__Internal")]
	private static extern void _init_purchase(IntPtr instance);

	[DllImport ("__Internal")]
	private static extern void _start_inapp_purchase(IntPtr instance, string pID);

	[DllImport ("__Internal")]
	private static extern void _request_product_data(IntPtr instance, string pID);

	/// <summary>
	/// The array length is passed separately because the native side receives only the raw array.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void _request_product_data_multiple(IntPtr instance, string[] pIDs, int strSize);

	/// <summary>
	/// Unlike the other requests, this one returns the product JSON directly instead of answering
	/// through onProductResult.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern string _request_product_data_multiple_sync(IntPtr instance, string[] pIDs, int strSize);

    /// <summary>
    /// 初期化完了後
    /// </summary>
    public event Action<PaymentInfo> requestProductCallBack = (PaymentInfo a) => { };
    /// <summary>
    /// 購入フロー完了後
    /// </summary>
    public event Action<TransactionInfo> purchaseCallBack = (TransactionInfo a) => { };
    /// <summary>
    /// 消化済み処理完了後
    /// </summary>
    public event Action<TransactionInfo> finishPurchaseCallBack = (TransactionInfo a) => { };
	/// <summary>
	/// Shared by all static wrappers. It is IntPtr.Zero until init runs, so init must come first.
	/// </summary>
	private static IntPtr billingNativeManager;
	private static string myGameObj = "TecoiOSBillingManager";
	private static TecoiOSBillingManager _instance;

    void Start() {
    }

    /// <summary>
    /// Returns null until init has been called.
    /// </summary>
    public static TecoiOSBillingManager GetInstance() {
        return _instance;
	}

    //このオブジェクトの初期化
	public void init(TecoiOSBillingManager tibm) {
        // Stores the passed instance as the singleton, while the native handle is created with
        // this object's GameObject name.
        _instance = tibm;
        billingNativeManager = _billing_init(this.gameObject.name, false);
	}

    //課金が許可されているか チェックのみ
	public static bool canMakePurchase() {
		return _canMakePurchase(billingNativeManager);
	}

    //BillingServiceのアップデート
	public static void initPurchase() {
		_init_purchase(billingNativeManager);
	}

    //プロダクト情報のリクエスト
	public static void requestProductData(string pID) {
		_request_product_data(billingNativeManager, pID);
	}

    //プロダクト情報のリクエスト
	public static void requestProductsData(string[] pIDs) {
		// A null array throws when its Length is read, before the native call.
		_request_product_data_multiple(billingNativeManager, pIDs, pIDs.Length);
    }

    //プロダクト情報のリクエスト(sync)
    public static PaymentInfo requestProductsDataSync(string[] pIDs)
    {
        // The call returns the JSON directly, and it is parsed by the static parser because no
        // instance is needed.
        string result = _request_product_data_multiple_sync(billingNativeManager, pIDs, pIDs.Length);
        PaymentInfo info = getPaymentInfoStatic(result);
        return info;
    }

    //購入開始
    public static void startPurchase(string pID) {
        _start_inapp_purchase(billingNativeManager, pID);
	}

	//debug
	public static void setDebug(bool flag) {
		_setDebugLog(billingNativeManager, flag);
	}

    //以下コールバック
	public void onProductResult(string message) {
        PaymentInfo _paymentInfo = getPaymentInfo(message);
		// Every event starts with an empty handler, so raising one with no subscribers does
		// nothing.
		if(requestProductCallBack != null) {
            requestProductCallBack(_paymentInfo);
        }
	}

	public void onPurchaing(string message) {
        // The message is parsed, but no event is raised for this notice or for
        // onRemoveTransaction.
        TransactionInfo _purchaseInfo = getTransactionInfo(message);
    }

	public void onPurchased(string message) {
        TransactionInfo _purchaseInfo = getTransactionInfo(message);
        // onPurchased, onPurchaseFailed, onPurchaseRestored and onPurchaseError all raise
        // purchaseCallBack, so subscribers must tell the outcomes apart from the result and
        // transaction fields.
        if(purchaseCallBack != null) {
            purchaseCallBack(_purchaseInfo);
        }
    }

	public void onPurchaseFailed(string message) {
        TransactionInfo _purchaseInfo = getTransactionInfo (message);
        if(purchaseCallBack != null) {
            purchaseCallBack(_purchaseInfo);
        }
	}

	public void onPurchaseRestored(string message) {
        TransactionInfo _purchaseInfo = getTransactionInfo (message);
        if(purchaseCallBack != null) {
            purchaseCallBack(_purchaseInfo);
        }
	}

	public void onPurchaseError(string message) {
        TransactionInfo _purchaseInfo = getTransactionInfo (message);
        if(purchaseCallBack != null) {
            purchaseCallBack(_purchaseInfo);
        }
	}

	public void onRemoveTransaction(string message) {
        TransactionInfo _purchaseInfo = getTransactionInfo (message);
    }

	/// <summary>
	/// Message Responce
	/// </summary>
	/// <returns>The transaction info.</returns>
	/// <param name="message">Message.</param>
	public TransactionInfo getTransactionInfo(string message) {
        
        // When deserializing gives null, both parts stay null and a TransactionInfo with null
        // fields is returned.
        IDictionary jsonObject = (IDictionary)MiniJSON.Json.Deserialize (message);
		Result apiResult = null;
        Transaction transaction = null;
        if (jsonObject != null) {
            // A missing "Result" or "TransactionInfo" key reads as null through the non-generic
            // IDictionary indexer. The constructors accept that and leave their fields at their
            // defaults.
            apiResult = new Result((IDictionary)jsonObject ["Result"]);
            transaction = new Transaction ((IDictionary)jsonObject ["TransactionInfo"]);
        }
        return new TransactionInfo (apiResult, transaction);
    }

    /// <summary>
    /// Message Responce
    /// </summary>
    /// <returns>The payment info.</returns>
    /// <param name="message">Message.</param>
    public PaymentInfo getPaymentInfo(string message)
    {
        IDictionary jsonObject = (IDictionary)MiniJSON.Json.Deserialize(message);
        Result apiResult = null;
        List<ProductInfo> productInfo = new List<ProductInfo>();
        if (jsonObject != null)
        {
            apiResult = new Result((IDictionary)jsonObject["Result"]);
            // Each element of the "ProductInfo" array is read as an object and turned into one
            // ProductInfo, keeping the array's order.
            IList productList = (IList)jsonObject["ProductInfo"];
            //array
            foreach(IDictionary productObject in productList)
            {
                ProductInfo info = new ProductInfo(productObject);
                productInfo.Add(info);
            }
        }
        return new PaymentInfo(apiResult, productInfo);
    }

    /// <summary>
    /// Message Responce
    /// </summary>
    /// <returns>The payment info.</returns>
    /// <param name="message">Message.</param>
    public static PaymentInfo getPaymentInfoStatic(string message)
    {
        // Same parsing as getPaymentInfo, but static, so the synchronous request can use it
        // without an instance.
        IDictionary jsonObject = (IDictionary)MiniJSON.Json.Deserialize(message);
        Result apiResult = null;
        List<ProductInfo> productInfo = new List<ProductInfo>();
        if (jsonObject != null)
        {
            apiResult = new Result((IDictionary)jsonObject["Result"]);
            IList productList = (IList)jsonObject["ProductInfo"];
            //array
            foreach (IDictionary productObject in productList)
            {
                ProductInfo info = new ProductInfo(productObject);
                productInfo.Add(info);
            }
        }
        return new PaymentInfo(apiResult, productInfo);
    }

    /// <summary>
    /// Pairs the parsed result block with the parsed transaction for the purchase callbacks.
    /// </summary>
    public class TransactionInfo{
        public Result result;
        public Transaction transactionInfo;

        public TransactionInfo(Result result,Transaction transactionInfo){
            this.result = result;
            this.transactionInfo = transactionInfo;
        }
    }

    /// <summary>
    /// Pairs the parsed result block with the product list. The list is empty rather than null when
    /// nothing was parsed.
    /// </summary>
    public class PaymentInfo
    {
        public Result result;
        public List<ProductInfo> productInfo;

        public PaymentInfo(Result result, List<ProductInfo> productInfo)
        {
            this.result = result;
            this.productInfo = productInfo;
        }
    }

 	public class Result
    {
        public string message;
        public int resultCode;

        /// <summary>
        /// A null dictionary or an absent key leaves message null and resultCode 0.
        /// </summary>
        public Result(IDictionary mResult)
        {
            if (mResult != null)
            {
                if (mResult["message"] != null)
                {
                    this.message = (string)mResult["message"];
                }
                if (mResult["resultCode"] != null)
                {
                    // Convert.ToInt32 accepts whichever boxed number type the parser produced; for
                    // example, a parsed long 2 becomes 2.
                    this.resultCode = System.Convert.ToInt32(mResult["resultCode"]);
                }
            }
        }
    }

    public class Transaction
    {
        public string identifier;
        public string date;
        public string receipt;

        /// <summary>
        /// Each field stays null when its key is absent or the dictionary itself is null.
        /// </summary>
        public Transaction(IDictionary mTransaction)
        {
            if (mTransaction != null)
            {
                if (mTransaction["identifier"] != null)
                {
                    identifier = (string)mTransaction["identifier"];
                }
                if (mTransaction["date"] != null)
                {
                    date = (string)mTransaction["date"];
                }
                if (mTransaction["receipt"] != null)
                {
                    receipt = (string)mTransaction["receipt"];
                }
            }
        }
    }

    public class ProductInfo
    {
        public string price;
        public string identifier;
        public string title;
        public string description;
        public string local;

        /// <summary>
        /// Every field is copied as a string exactly as sent, including price, so no formatting is
        /// applied here.
        /// </summary>
        public ProductInfo(IDictionary productInfo)
        {
            if (productInfo != null)
            {
                if (productInfo["price"] != null)
                {
                    price = (string)productInfo["price"];
                }

                if (productInfo["identifier"] != null)
                {
                    identifier = (string)productInfo["identifier"];
                }

                if (productInfo["title"] != null)
                {
                    title = (string)productInfo["title"];
                }

                if (productInfo["description"] != null)
                {
                    description = (string)productInfo["description"];
                }

                if (productInfo["local"] != null)
                {
                    local = (string)productInfo["local"];
                }
            }
        }
    }
}
#endregion
