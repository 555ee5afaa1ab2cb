// Stand-in for the in-app billing plug-in ("Altavia"/"Teco" billing, Android side): the product,
// receipt and result classes that AltaviaBillingManager hands to the project's PurchaseManager,
// FMPurchaseManager and Inventory. Written from those callers.
using System.Collections.Generic;

/// <summary>ストアの商品 1 つ。</summary>
public class ProductInfo
{
	private readonly string productId;
	private readonly string title;
	private readonly string price;
	private readonly bool purchasedFlag;

	public ProductInfo(string productId, string title, string price, bool purchasedFlag)
	{
		this.productId = productId;
		this.title = title;
		this.price = price;
		this.purchasedFlag = purchasedFlag;
	}

	public string getProductId() { return productId; }
	public string getTitle() { return title; }
	public string getPrice() { return price; }

	/// <summary>購入済みで未消費なら true。</summary>
	public bool getPurchasedFlag() { return purchasedFlag; }
}

/// <summary>購入済みで未消費(未反映)の購入のレシート。</summary>
public class ReceiptInfo
{
	private readonly string productId;
	private readonly string receipt;
	private readonly string signature;

	public ReceiptInfo(string productId, string receipt, string signature)
	{
		this.productId = productId;
		this.receipt = receipt;
		this.signature = signature;
	}

	public string getProductId() { return productId; }
	public string getReceipt() { return receipt; }
	public string getSignatureAndroid() { return signature; }
}

/// <summary>商品情報取得の結果。</summary>
public class ProductResult
{
	private readonly bool isSuccess;
	private readonly string message;
	private readonly int code;
	private readonly List<ProductInfo> productInfo;

	public ProductResult(bool isSuccess, string message, int code, List<ProductInfo> productInfo)
	{
		this.isSuccess = isSuccess;
		this.message = message;
		this.code = code;
		this.productInfo = productInfo;
	}

	public bool getIsSuccess() { return isSuccess; }
	public string getMessage() { return message; }
	public int getCode() { return code; }
	public List<ProductInfo> getProductInfo() { return productInfo; }
}

/// <summary>購入の結果。成功したときだけレシートと署名が入る。</summary>
public class PurchaseResult
{
	private readonly bool isSuccess;
	private readonly string message;
	private readonly int code;
	private readonly string productId;
	private readonly string receipt;
	private readonly string signature;

	public PurchaseResult(bool isSuccess, string message, int code, string productId, string receipt, string signature)
	{
		this.isSuccess = isSuccess;
		this.message = message;
		this.code = code;
		this.productId = productId;
		this.receipt = receipt;
		this.signature = signature;
	}

	public bool getIsSuccess() { return isSuccess; }
	public string getMessage() { return message; }
	public int getCode() { return code; }
	public string getProductId() { return productId; }
	public string getReceipt() { return receipt; }
	public string getSignature() { return signature; }
}

/// <summary>Google Play の商品詳細(Inventory の値の型。中身は使われない)。</summary>
public class SkuDetails
{
}

/// <summary>Google Play の購入(Inventory の値の型。中身は使われない)。</summary>
public class Purchase
{
}
