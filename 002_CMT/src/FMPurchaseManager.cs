/*
 * Drives in-app purchase setup and purchases on top of the PurchaseManager singleton, and exposes
 * its results only after setup has finished. InitPurchase or ForceInitPurchase start a coroutine
 * chain: connect the billing service, wait while it is busy, fetch the gem shop from the game
 * server, then request billing data for those product ids. Initializing is true while the chain
 * runs, and Initialized becomes true only when the product request succeeds. ConsumeUnReflectItem
 * reruns the chain and then settles and consumes any unreflected receipts.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 課金管理クラス
/// </summary>
public class FMPurchaseManager : SingletonMonoBehaviour<FMPurchaseManager>
{
    // --- 課金サーバ関連 ---

    [SerializeField]
    PurchaseSettings m_PurchaseSettings;
    public PurchaseSettings GetPurchaseSettings { get { return m_PurchaseSettings; } }
    public bool Initializing { get; private set; }
    public bool Initialized { get; private set; }

    public bool IsBusy { get { return PurchaseManager.instance.IsBusy; } }
    /// <summary>
    /// RequestUnReflectPurchase reads and resets this flag after each payment call; nothing in this
    /// class sets it to true.
    /// </summary>
    public bool UnRefelectSuccess = false;

    //サーバから取得したアイテム情報群
    public List<ProductInfo> ProductInfo
    {
        get
        {
            // Returns null before a successful product request, so callers must check for null.
            if( !this.Initialized ) { return null; }
            return PurchaseManager.instance.m_ProductInfo;
        }
    }

    // 購入の最終結果
    public PurchaseResult PurchaseResult
    {
        get
        {
            if( !this.Initialized ) { return null; }
            return PurchaseManager.instance.m_PurchaseResult;
        }
    }

    //GET情報の取得結果
    public ProductResult ProductResult
    {
        get
        {
            if (!this.Initialized) { return null; } 
            return PurchaseManager.instance.m_ProductResult;
        }
    }

    //初期化時に実行される
    protected override void Initialize()
    {
        Initialized = false;

        // Reading the instance creates the PurchaseManager object here, so its Start can register
        // the billing callbacks before setup begins.
        PurchaseManager purchaseManager = PurchaseManager.instance;
    }

    //破棄される時に実行される
    protected override void Release()
    {
    }

    /// <summary>
    /// 商品情報の一覧から該当IDを持つ商品情報を取得
    /// </summary>
    public ProductInfo GetProductInfoById(string productId)
    {
        if (null == this.ProductInfo) { return null; }
        return this.ProductInfo.Find(t => t.getProductId() == productId);
    }

    // 課金の初期化
    public void InitPurchase()
    {
        // Ignored while a setup is running or already done, so repeated calls start only one
        // chain.
        if (this.Initialized == true || this.Initializing == true) { return; }
        this.Initializing = true;

        // 初回だけ動作する
        StartCoroutine( this.InitPurchaseCoroutine() );
    }

    public void ForceInitPurchase()
    {
        this.Initialized = false;
        this.Initializing = true;
        StartCoroutine(InitPurchaseCoroutine());
    }

    IEnumerator InitPurchaseCoroutine()
    {
       var purchaseManager = PurchaseManager.instance;
       yield return null;
        if(!purchaseManager.IsInit){ yield break; }
        bool editorDebug = (m_PurchaseSettings.TypeOfPurchase == PurchaseSettings.PurchaseType.DEVELOPMENT);
        purchaseManager.billingStart(editorDebug, m_PurchaseSettings.AndroidBase64RSA);
        while (purchaseManager.IsBusy) { yield return null; }

        // A failure whose message is "instance already exists" counts as success, matching the
        // case PurchaseManager logs as already initialized.
        if (purchaseManager.m_InitResult.getIsSuccess() || purchaseManager.m_InitResult.getMessage() == "instance already exists")
        {
            Debug.Log("UnReflectionFlag:" + purchaseManager.m_InitResult.getUnReflectionFlag());
            Debug.Log("ReceiptCount : "+ purchaseManager.m_InitResult.getReceiptInfoList().Count );  
        }
        else
        {
            //エラー処理
            string errorMessage = "エラー:" + purchaseManager.m_InitResult.getCode();
            errorMessage += "初期化に失敗しました";
            Debug.LogError(errorMessage);
            // Clears Initializing so waiters such as ConsumeUnRefrectItemCoroutine stop waiting,
            // while Initialized stays false.
            Initializing = false;
            yield break;
        }
        yield return StartCoroutine( RequestProductList() );
    }

    void ConfirmUnReflectPurchase()
    {
        StartCoroutine( RequestUnReflectPurchase() );
    }

    IEnumerator RequestProductList()
    {
        var purchaseManager = PurchaseManager.instance;

        //Gems情報取得
        yield return StartCoroutine(FetchShopGems());

        //情報取得
        List<string> productIds = new List<string>();
        // The product ids come from the gem_shop_data entry of GamePlayData's apiData, which is
        // read after FetchShopGems finishes.
        List<ShopGemData> shopDataList = (List<ShopGemData>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gem_shop_data];
        foreach (ShopGemData x in shopDataList)
        {
            productIds.Add(x.product_id);
        }
        purchaseManager.getProductList(productIds);

        while (purchaseManager.IsBusy) { yield return null; }

        // Initializing is cleared on both outcomes; only a successful product result sets
        // Initialized.
        Initializing = false;
        if (purchaseManager.m_ProductResult.getIsSuccess())
        {
            Initialized = true;
        }
        else
        {
            //エラー処理
            string errorMessage = "エラー:" + purchaseManager.m_ProductResult.getCode();
            errorMessage += "購入リストの取得に失敗しました";
            Debug.LogError(errorMessage);
            yield break;
        }
    }
    // 宝石一覧
    IEnumerator FetchShopGems()
    {
        var connection = new Connections();
        int packetNumber = connection.FetchGemsShop();

        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            //通信を終了しましたか？
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        yield return new WaitForEndOfFrame();

        connection = null;

        //通信でエラーが起きました
        if (HTTP.PacketCanceled(packetNumber))
        {
            yield break;
        }

        //通信通った？
        if (!HTTP.PacketSuccession(packetNumber))
        {
            // A request that neither succeeded nor was canceled is retried by starting this
            // coroutine again, with no limit on retries.
            yield return StartCoroutine(FetchShopGems());
        }
    }
    IEnumerator RequestUnReflectPurchase()
    {
        var purchaseManager = PurchaseManager.instance;

        List<ReceiptInfo> reciptList = purchaseManager.m_InitResult.getReceiptInfoList();
        Debug.Log("unreflected count : " + reciptList.Count);
        foreach (ReceiptInfo receipt in reciptList)
        {
            // A null receipt, or no product info at all, skips that receipt without consuming it.
            if (null == receipt )
            {
                Debug.LogError(new string[] { "Null Receipt" });
                continue;
            }

            if (null == purchaseManager.m_ProductInfo )
            {
                Debug.LogError(new string[] { "Null Product Info" });
                continue;
            }

            // The receipt is sent with its Android signature. The item is consumed only if
            // UnRefelectSuccess is true afterwards, and the flag is then reset for the next
            // receipt.
            yield return StartCoroutine( GemPurchaseForMaster.MakePayment(receipt.getReceipt(), receipt.getSignatureAndroid(), 0) );
            if(UnRefelectSuccess)
            {
                Debug.LogError(new string[] { "!!!!!!!!!!課金:Reflection Succeed!!!!!!!!!!" });
                purchaseManager.itemConsume(receipt);
                while (purchaseManager.IsBusy){ yield return null; }
                UnRefelectSuccess = false;
            }
        }
        // After the loop the product list is requested again, which refreshes the gem shop and
        // product data.
        StartCoroutine(RequestProductList());
    }

    IEnumerator ItemConsume_Android(string productId)
    {
        yield break;
    }

    // 購入
    public void PurchaseProduct(string productId)
    {
        if (this.Initialized == false) { return; }
        PurchaseManager.instance.itemPurchase(productId);
    }

    //消費
    public void ConsumeItem()
    {
        if (this.Initialized == false) { return; }
        // Consumes the last stored purchase result, so call this only after a purchase has
        // succeeded.
        PurchaseManager.instance.itemConsume(this.PurchaseResult);
    }


    //未反映分の消費
    public void ConsumeUnReflectItem()
    {
        // Clears Initialized at once, so purchase and consume calls are refused until the forced
        // setup finishes.
        this.Initialized = false;
        this.Initializing = true;
        StartCoroutine(ConsumeUnRefrectItemCoroutine(() =>
        {
            if (PurchaseManager.instance.m_InitResult.getUnReflectionFlag())
            {
                ConfirmUnReflectPurchase();
            }
        })
        );
    }

    IEnumerator ConsumeUnRefrectItemCoroutine(Action callback)
    {
        this.ForceInitPurchase();
        // Waits for the setup chain to clear Initializing, then runs the callback whether setup
        // succeeded or not.
        while (this.Initializing) { yield return null; }
        if (callback != null) { callback(); }
    }
}
