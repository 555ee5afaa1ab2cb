/*
 * Wraps the billing manager behind a lazily created singleton that survives scene loads. Each
 * request method sets IsBusy and forwards the call to AltaviaBillingManager. The matching
 * callback, registered in Start and removed in OnDestroy, stores its result in one of the m_
 * properties, logs failures by code and clears IsBusy. Callers such as FMPurchaseManager issue one
 * request, poll IsBusy until it drops, then read the stored result. All requests share one busy
 * flag and one result slot per kind, so callers wait for IsBusy to drop before starting the next
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
//アプリケーション内アイテム購入を管理するマネージャー
/// </summary>
public class PurchaseManager : MonoBehaviour
{

    //取得した商品情報リスト
    public List<ProductInfo> m_ProductInfo
    {
        // Replaced on every product callback, failed ones included.
        get;
        set;
    }


    /// <summary>
    /// Set by initCallBack; it carries the unreflected receipts that FMPurchaseManager settles.
    /// </summary>
    public InitResult m_InitResult
    {
        get;
        set;
    }

    public ProductResult m_ProductResult
    {
        get;
        set;
    }

    public PurchaseResult m_PurchaseResult
    {
        get;
        set;
    }

    public ConsumeResult m_ConsumeResult
    {
        get;
        set;
    }

    /// <summary>
    /// Each request method except receiptDelete sets this to true, and only the ends of the four
    /// callbacks clear it.
    /// </summary>
    private bool m_IsBusy;
    public bool IsBusy { get { return m_IsBusy; } }

    private static PurchaseManager m_Instance;/* シングルトン */

    /// <summary>
    /// Becomes true only when the init callback reports success; nothing here sets it back to
    /// false.
    /// </summary>
    private bool m_IsInit;
    public bool IsInit { get { return m_IsInit; } }

    public List<string> id = new List<string>();
    /// <summary>
    /// Optional hook that ItemConsume_Android runs for each purchased product before consuming it.
    /// </summary>
    public System.Func<string, IEnumerator> itemConsumeProcess_Android;

    /// <summary>
    /// シングルトンの取得
    /// </summary>
    public static PurchaseManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                // The object is kept across scene loads so the billing components and callbacks
                // added in Start stay alive.
                GameObject _Obj = new GameObject("PurchasManager");
                DontDestroyOnLoad(_Obj);
                m_Instance = _Obj.AddComponent<PurchaseManager>();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Runs before the object's first Update, not at creation, so the callbacks are not wired until
    /// then.
    /// </summary>
    void Start()
    {
        //課金用オブジェクト生成
        AltaviaAndroidBillingManager altaviaAndroidBillingManager = gameObject.AddComponent<AltaviaAndroidBillingManager>();
        //課金用オブジェクト初期化
        altaviaAndroidBillingManager.init(altaviaAndroidBillingManager);

        // The Android component starts with the public key from FMPurchaseManager's settings, so
        // that singleton and its settings asset must already exist.
        altaviaAndroidBillingManager.callInit(SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().GetPurchaseSettings.AndroidBase64RSA);

        //課金用オブジェクト生成
        AltaviaBillingManager altaviaBillingManager = gameObject.AddComponent<AltaviaBillingManager>();
        //課金用オブジェクト初期化
        altaviaBillingManager.init(altaviaBillingManager);

        //イベント登録
        InitBillingManagerCallBack();
    }

    //　コールバックの登録処理
    private void InitBillingManagerCallBack()
    {
        //使用するコールバックを登録
        AltaviaBillingManager.GetInstance().billingStartCallBack += initCallBack;
        AltaviaBillingManager.GetInstance().getItemInfoCallBack += getProductInfoCallBack;
        AltaviaBillingManager.GetInstance().itemPurchaseCallBack += itemPurchaseCallBack;
        AltaviaBillingManager.GetInstance().itemConsumeCallBack += itemConsumeCallBack;
    }

    /// <summary>
    /// Unsubscribes the same four handlers so the billing manager's events no longer call into a
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        //課金用オブジェクトが破棄されたらイベントを解除する
        AltaviaBillingManager.GetInstance().billingStartCallBack -= initCallBack;
        AltaviaBillingManager.GetInstance().getItemInfoCallBack -= getProductInfoCallBack;
        AltaviaBillingManager.GetInstance().itemPurchaseCallBack -= itemPurchaseCallBack;
        AltaviaBillingManager.GetInstance().itemConsumeCallBack -= itemConsumeCallBack;
    }

    //以下使用する処理
    //引数付きでどこでも呼べます

    /// <summary>
    /// 課金処理サーバ接続
    /// </summary>
    /// <param name="debugFlag">デバッグフラグ</param>
    public void billingStart(bool debugFlag = false, string base64EncodedPublicKey = "")
    {
        // debugFlag is passed to the billing manager before the connection starts; the key
        // defaults to an empty string.
        m_IsBusy = true;
        AltaviaBillingManager.GetInstance().setDebugFlag(debugFlag);
        AltaviaBillingManager.GetInstance().billingStart(base64EncodedPublicKey);
    }

    /// <summary>
    /// アイテム情報を非同期で取得
    /// </summary>
    /// <param name="idList">アイテムIDリスト</param>
    public void getProductList(List<string> idList)
    {
        m_IsBusy = true;
        AltaviaBillingManager.GetInstance().getItemInfoAsync(idList);
    }

    /// <summary>
    /// アイテム情報を取得
    /// </summary>
    /// <param name="idList">アイテムIDリスト</param>
    public List<ProductInfo> productList(List<string> idList)
    {
        m_IsBusy = true;
        // Unlike getProductList, this returns the list directly, yet it still sets IsBusy like the
        // asynchronous calls.
        List<ProductInfo> productInfoList = AltaviaBillingManager.GetInstance().getItemInfo(idList);
        return productInfoList;
    }

    /// <summary>
    /// 課金の処理
    /// </summary>
    /// <param name="productId">アイテム名</param>
    public void itemPurchase(string productId)
    {
        m_IsBusy = true;
        AltaviaBillingManager.GetInstance().itemPurchase(productId);
    }

    /// <summary>
    /// レシートのチェック
    /// </summary>
    /// <param name="receipt">レシート</param>
    public void receiptCheck(string receipt)
    {
        m_IsBusy = true;
        AltaviaBillingManager.GetInstance().receiptCheck(receipt);
    }

    /// <summary>
    /// receiptListの削除
    /// </summary>
    /// <param name="signature">レシート署名(purchaseData)</param>
    public void receiptDelete(string signature)
    {
        // Does not touch IsBusy, so no wait is needed afterwards.
        AltaviaBillingManager.GetInstance().receiptDelete(signature);
    }

    /// <summary>
    /// itemを消費する
    /// </summary>
    /// <param name="purchaseResult">購入結果</param>
    public void itemConsume(PurchaseResult purchaseResult)
    {
        m_IsBusy = true;
        // Only the product id is forwarded, and purchaseResult must be non-null.
        AltaviaBillingManager.GetInstance().itemConsume_Android(purchaseResult.getProductId());
    }

    public void itemConsume(ReceiptInfo receiptInfo)
    {
        m_IsBusy = true;
        // Consumes by the receipt's product id; this is the path used for unreflected receipts.
        AltaviaBillingManager.GetInstance().itemConsume_Android(receiptInfo.getProductId());
    }




    /// <summary>
    /// 化金サーバ接続後の初期化情報(未反映分の情報を取得)
    /// </summary>
    /// <param name="initResult">課金の初期化の情報</param>
    public void initCallBack(InitResult initResult)
    {
        //課金サーバ接続の情報
        //ReceiptInfoには未反映分のReceipt情報等がはいる
        m_InitResult = initResult;
        if (m_InitResult.getIsSuccess())
        {
            //ここに開始できたので処理を記入
            m_IsInit = true;
            Debug.Log("課金init処理成功しました");
        }
        else
        {
            //getCodeによって内容が変わります
            //ここで失敗した例
            int errCode = m_InitResult.getCode();
            switch (errCode)
            {
                case -1:
                    // With code -1, this message means setup was already done, which
                    // FMPurchaseManager also accepts as success. IsInit is still not set on this
                    // path.
                    if (m_InitResult.getMessage() == "instance already exists")
                    {
                        //この場合はdebug立たせてるからだから実際には SUCCESS
                        Debug.Log("既にinitは完了しています");
                    }
                    else
                    {
                        Debug.Log("課金init処理失敗しました");
                    }
                    break;
                case -2:
                    Debug.Log("既に別のAsync処理が動作しているため実行できません");
                    break;
                case -3:
                    Debug.Log("課金処理サポートチェックでエラーが起きました");
                    break;
                default:
                    Debug.Log(m_InitResult.getMessage());
                    break;
            }
        }
        // Cleared on every outcome so pollers stop waiting even after a failure.
        m_IsBusy = false;
    }

    /// <summary>
    /// アイテム情報を取得できたときのコールバック
    /// </summary>
    /// <param name="productResult">取得できたアイテム情報</param>
    public void getProductInfoCallBack(ProductResult productResult)
    {
        //アイテム情報取得クラス
        m_ProductResult = productResult;
        //アイテム情報を取得できる
        m_ProductInfo = productResult.getProductInfo();
        // m_ProductInfo has already been stored above, before this success check.
        if (m_ProductResult.getIsSuccess())
        {
            //ここに接続成功分の処理記入
            Debug.Log("アイテム情報取得処理成功しました");
        }
        else
        {
            //getCodeによって内容が変わります
            //ここで失敗した例
            int errCode = m_ProductResult.getCode();
            // Across these callbacks, code -2 means another asynchronous billing call was already
            // running.
            switch (errCode)
            {
                case -1:
                    Debug.Log("アイテム情報取得処理失敗しました");
                    break;
                case -2:
                    Debug.Log("既に別のAsync処理が動作しているため実行できません");
                    break;
                default:
                    Debug.Log(m_ProductResult.getMessage());
                    break;

            }

        }
        m_IsBusy = false;
    }

    /// <summary>
    /// 課金の処理をしたときのコールバック
    /// </summary>
    /// <param name="purchaseResult">課金できたかどうか</param>
    //課金の処理をしたら
    public void itemPurchaseCallBack(PurchaseResult purchaseResult)
    {
        //課金納品クラス
        m_PurchaseResult = purchaseResult;
        if (m_PurchaseResult.getIsSuccess())
        {
            //ここに購入成功分の処理記入
            Debug.Log("アイテム購入処理成功しました");
        }
        else
        {
            //getCodeによって内容が変わります
            //ここで失敗した例
            int errCode = m_PurchaseResult.getCode();
            switch (errCode)
            {
                case -1:
                    Debug.Log("アイテム購入処理失敗しました");
                    break;
                case -2:
                    Debug.Log("既に別のAsync処理が動作しているため実行できません");
                    break;
                case -3:
                    Debug.Log("signatureが一致しませんでした");
                    break;
                // Code 7 means the item is already owned; the result is still stored and can be
                // consumed with itemConsume.
                case 7:
                    Debug.Log("アイテムが既に購入されています");
                    //これに入った場合は　ITEM_ALREADY_OWNED
                    break;
                // Code -1005 is the user backing out of the purchase window and is only logged.
                case -1005:
                    // Google Play課金ウインドウが開いた状態から「戻る」を押した時点で-1005エラーコードを返します
                    // 上記のエラーコードはコンソールログだけで良いのでトースト表示しないように分岐を追加
                    Debug.Log("ユーザからキャンセルされました");
                    break;
                default:
                    Debug.Log(m_PurchaseResult.getMessage());
                    break;
            }
        }
        m_IsBusy = false;
    }

    /// <summary>
    /// 消費処理を行ったときのコールバック
    /// </summary>
    /// <param name="consumeResult">消費の結果</param>
    public void itemConsumeCallBack(ConsumeResult consumeResult)
    {
        m_ConsumeResult = consumeResult;
        // Stored even on failure; FMPurchaseManager does not read m_ConsumeResult and only waits
        // for IsBusy.
        if (consumeResult.getIsSuccess())
        {
            //ここに消費完了分の処理記入
            Debug.Log("アイテム消費処理成功しました");
        }
        else
        {
            //getCodeによって内容が変わります
            //ここで失敗した例
            int errCode = consumeResult.getCode();
            switch (errCode)
            {
                case -1:
                    Debug.Log("アイテム消費処理失敗しました");
                    break;
                case -2:
                    Debug.Log("既に別のAcync処理が動作しているため実行できません");
                    break;
                default:
                    Debug.Log(consumeResult.getMessage());
                    break;
            }
        }
        m_IsBusy = false;
    }

    IEnumerator ItemConsume_Android()
    {

        // Walks every product marked as purchased. For each, it awaits the optional hook, then
        // consumes the product and waits on the billing manager's own IsBusy rather than this
        // class's flag, so consumes run one after another.
        foreach (ProductInfo product in m_ProductInfo)
        {
            if (product.getPurchasedFlag())
            {
                if (itemConsumeProcess_Android != null)
                {
                    yield return itemConsumeProcess_Android(product.getProductId());
                }
                AltaviaBillingManager.GetInstance().itemConsume_Android(product.getProductId());
                while (AltaviaBillingManager.GetInstance().IsBusy) { yield return null; }
            }
        }
    }

}
