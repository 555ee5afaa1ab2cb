// Stand-in for the in-app billing plug-in ("Altavia" billing): AltaviaBillingManager, the
// MonoBehaviour that talks to the store and answers through its four events. Written from the
// game's callers (PurchaseManager, HTTP). There is no store and no money here: every request is
// answered on the next frame from this object's Update, and a purchase ends NOT successful
// (code CODE_NOT_PURCHASED) unless a test has set TestPurchaseHook and it approves the product.
// An approved purchase stays in the receipt list (owned, unconsumed) until it is consumed or
// deleted, as the project's unreflected-purchase handling expects.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AltaviaBillingManager : MonoBehaviour
{
	/// <summary>失敗(購入されなかった、消費するものが無い …)。</summary>
	public const int CODE_NOT_PURCHASED = -1;
	/// <summary>別の非同期処理の答えを待っている。</summary>
	public const int CODE_BUSY = -2;
	/// <summary>もう持っている(未消費の購入がある)。</summary>
	public const int CODE_ITEM_ALREADY_OWNED = 7;

	/// <summary>
	/// テスト専用のフック。null 以外で、商品 ID に true を返したときだけ購入が成功する。
	/// ゲームもスタートもこれを設定しない。
	/// </summary>
	public static Func<string, bool> TestPurchaseHook;

	public event Action<InitResult> billingStartCallBack;
	public event Action<ProductResult> getItemInfoCallBack;
	public event Action<PurchaseResult> itemPurchaseCallBack;
	public event Action<ConsumeResult> itemConsumeCallBack;

	private static AltaviaBillingManager s_Instance;

	// 次のフレームに返す答え(静的: Android 側の接続は、このオブジェクトができる前に始まる)
	private static readonly Queue<Action<AltaviaBillingManager>> s_Answers = new Queue<Action<AltaviaBillingManager>>();

	// 購入済みで未消費の購入
	private static readonly List<ReceiptInfo> s_Receipts = new List<ReceiptInfo>();

	private static int s_OrderNo;

	private bool m_DebugFlag;

	/// <summary>答えを待っている非同期の要求があれば true。</summary>
	public bool IsBusy { get { return s_Answers.Count > 0; } }

	/// <summary>init されたものを返す。まだ無ければ作る(HTTP がいつでもレシートを消せるように)。</summary>
	public static AltaviaBillingManager GetInstance()
	{
		if (s_Instance == null)
		{
			var go = new GameObject("AltaviaBillingManager");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<AltaviaBillingManager>();
		}
		return s_Instance;
	}

	public void init(AltaviaBillingManager manager)
	{
		s_Instance = manager;
	}

	public void setDebugFlag(bool flag)
	{
		m_DebugFlag = flag;
	}

	// ---- 非同期の要求 (答えは次のフレーム) -------------------------------------------------

	/// <summary>Android 側の接続の答え。</summary>
	internal static void PostInitAnswer()
	{
		s_Answers.Enqueue(m => m.Answer(m.MakeInitResult()));
	}

	/// <summary>課金サーバへの接続。答えには未消費のレシートが入る。</summary>
	public void billingStart(string base64EncodedPublicKey)
	{
		if (AnswerBusy(m => m.Answer(new InitResult(false, "busy", CODE_BUSY, false, new List<ReceiptInfo>())))) return;
		s_Answers.Enqueue(m => m.Answer(m.MakeInitResult()));
	}

	/// <summary>1 つのレシートがまだ未消費かを調べ、InitResult で答える。</summary>
	public void receiptCheck(string receipt)
	{
		if (AnswerBusy(m => m.Answer(new InitResult(false, "busy", CODE_BUSY, false, new List<ReceiptInfo>())))) return;
		s_Answers.Enqueue(m =>
		{
			List<ReceiptInfo> found = s_Receipts.FindAll(r => r.getReceipt() == receipt);
			m.Answer(new InitResult(true, string.Empty, 0, found.Count > 0, found));
		});
	}

	public void getItemInfoAsync(List<string> idList)
	{
		if (AnswerBusy(m => m.Answer(new ProductResult(false, "busy", CODE_BUSY, null)))) return;
		List<string> ids = idList == null ? null : new List<string>(idList);
		s_Answers.Enqueue(m =>
		{
			if (ids == null)
			{
				m.Answer(new ProductResult(false, "no product id list", CODE_NOT_PURCHASED, null));
				return;
			}
			m.Answer(new ProductResult(true, string.Empty, 0, getItemInfo(ids)));
		});
	}

	public void itemPurchase(string productId)
	{
		if (AnswerBusy(m => m.Answer(new PurchaseResult(false, "busy", CODE_BUSY, productId, null, null)))) return;
		s_Answers.Enqueue(m => m.Answer(m.Buy(productId)));
	}

	public void itemConsume_Android(string productId)
	{
		if (AnswerBusy(m => m.Answer(new ConsumeResult(false, "busy", CODE_BUSY, null, productId, null, null)))) return;
		s_Answers.Enqueue(m =>
		{
			ReceiptInfo owned = s_Receipts.Find(r => r.getProductId() == productId);
			if (owned == null)
			{
				m.Answer(new ConsumeResult(false, "item not owned: " + productId, CODE_NOT_PURCHASED, null, productId, null, null));
				return;
			}
			s_Receipts.Remove(owned);
			string date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
			m.Answer(new ConsumeResult(true, string.Empty, 0, owned.getReceipt(), productId, date, owned.getSignatureAndroid()));
		});
	}

	// ---- 同期の要求 ------------------------------------------------------------------------

	/// <summary>商品情報。ストアが無いので名前は ID、値段は空、購入済みは未消費のレシートの有無。</summary>
	public List<ProductInfo> getItemInfo(List<string> idList)
	{
		var list = new List<ProductInfo>();
		if (idList == null) return list;
		foreach (string id in idList)
		{
			bool owned = s_Receipts.Exists(r => r.getProductId() == id);
			list.Add(new ProductInfo(id, id, string.Empty, owned));
		}
		return list;
	}

	/// <summary>署名(またはレシート本文)が一致するレシートを消す。</summary>
	public void receiptDelete(string signature)
	{
		s_Receipts.RemoveAll(r => r.getSignatureAndroid() == signature || r.getReceipt() == signature);
	}

	public void allReceiptDelete()
	{
		s_Receipts.Clear();
	}

	// ---- 内部 ------------------------------------------------------------------------------

	void Update()
	{
		// init された 1 つだけが答えを返す
		if (s_Instance != this) return;
		int count = s_Answers.Count;
		for (int i = 0; i < count && s_Answers.Count > 0; i++)
		{
			// 取り出す前に答えを返すと IsBusy が true のままになるので、先に外す
			Action<AltaviaBillingManager> answer = s_Answers.Dequeue();
			answer(this);
		}
	}

	// 待ちがあるときは busy の答えだけを積む
	private bool AnswerBusy(Action<AltaviaBillingManager> busyAnswer)
	{
		if (!IsBusy) return false;
		s_Answers.Enqueue(busyAnswer);
		return true;
	}

	private InitResult MakeInitResult()
	{
		var receipts = new List<ReceiptInfo>(s_Receipts);
		return new InitResult(true, string.Empty, 0, receipts.Count > 0, receipts);
	}

	private PurchaseResult Buy(string productId)
	{
		if (string.IsNullOrEmpty(productId))
		{
			return new PurchaseResult(false, "no product id", CODE_NOT_PURCHASED, productId, null, null);
		}
		Func<string, bool> hook = TestPurchaseHook;
		if (hook == null || !hook(productId))
		{
			return new PurchaseResult(false, "purchase not made: there is no store in this build", CODE_NOT_PURCHASED, productId, null, null);
		}
		if (s_Receipts.Exists(r => r.getProductId() == productId))
		{
			return new PurchaseResult(false, "item already owned: " + productId, CODE_ITEM_ALREADY_OWNED, productId, null, null);
		}

		// Google Play の購入データに似たレシート。署名の代わりに本文の SHA-256 (Base64) を付ける
		s_OrderNo++;
		var data = new Dictionary<string, object>
		{
			{ "orderId", "TEST." + s_OrderNo.ToString("D6") },
			{ "packageName", Application.identifier },
			{ "productId", productId },
			{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			{ "purchaseState", 0 },
			{ "purchaseToken", Guid.NewGuid().ToString("N") },
		};
		string receipt = MiniJSON.Json.Serialize(data);
		string signature;
		using (SHA256 sha = SHA256.Create())
		{
			signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(receipt)));
		}
		s_Receipts.Add(new ReceiptInfo(productId, receipt, signature));
		return new PurchaseResult(true, string.Empty, 0, productId, receipt, signature);
	}

	private void Answer(InitResult result) { if (billingStartCallBack != null) billingStartCallBack(result); }
	private void Answer(ProductResult result) { if (getItemInfoCallBack != null) getItemInfoCallBack(result); }
	private void Answer(PurchaseResult result) { if (itemPurchaseCallBack != null) itemPurchaseCallBack(result); }
	private void Answer(ConsumeResult result) { if (itemConsumeCallBack != null) itemConsumeCallBack(result); }
}
