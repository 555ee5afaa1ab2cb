/*
 * Buys gems through FMPurchaseManager and reports the result to the server through SendReceipt,
 * which sends the request again on failure. The store item is consumed only after the server
 * accepts the receipt. A second overload only resends a stored receipt and raises
 * UnRefelectSuccess when it goes through. Results reach the caller through a callback rather than
 * a return value, because these run as coroutines.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ジェムの課金: ストアで買い、レシートをサーバーに送ってジェムにしてもらい、反映されたらストアの購入を消費する。
/// サーバーへの送信は 3 回まで (ほかの MakePayment と同じ)。反映できなかったレシートは消費しないので、
/// 次の課金初期化で FMPurchaseManager が未反映分として送り直す。
/// </summary>
public static class GemPurchaseForMaster
{
	/// <summary>サーバーへ送る回数の上限 (time は 0 から数える)。</summary>
	private const int RETRY_MAX = 2;

	/// <summary>
	/// 未反映のレシートをサーバーに送る。反映できたら FMPurchaseManager.UnRefelectSuccess を立てる。
	/// </summary>
	public static IEnumerator MakePayment(string receipt, string signature, int time)
	{
		bool isSucceeded = false;
		// Nested coroutine: the lambda sets the local flag before the yield returns.
		yield return SendReceipt(receipt, signature, time, result => isSucceeded = result);

		if (isSucceeded)
		{
			SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().UnRefelectSuccess = true;
		}
	}

	/// <summary>
	/// ジェム商品を買う。終わったら onEnd(商品, 成功か, エラーの場所, ストアの結果コード) を呼ぶ。
	/// </summary>
	public static IEnumerator MakePayment(ShopGemData info, int time, Action<ShopGemData, bool, string, int> onEnd)
	{
		var purchase = SingletonMonoBehaviour<FMPurchaseManager>.GetInstance();

		// ショップを開いた時に始めた課金の初期化を待つ
		while (purchase.Initializing)
		{
			yield return null;
		}
		if (!purchase.Initialized)
		{
			End(onEnd, info, false, "billing_init", 0);
			yield break;
		}

		// ストアで購入
		purchase.PurchaseProduct(info.product_id);
		// One frame passes before the busy flag is first polled.
		yield return null;
		while (purchase.IsBusy)
		{
			yield return null;
		}

		PurchaseResult result = purchase.PurchaseResult;
		// A result for a different product is also treated as failure, so a stale or unrelated
		// purchase result is never sent to the server.
		if (result == null || !result.getIsSuccess() || result.getProductId() != info.product_id)
		{
			string message = (result != null) ? result.getMessage() : "no result";
			int code = (result != null) ? result.getCode() : 0;
			End(onEnd, info, false, message, code);
			yield break;
		}

		// サーバーに反映
		bool isReflected = false;
		yield return SendReceipt(result.getReceipt(), result.getSignature(), time, ok => isReflected = ok);
		// On failure the purchase is left unconsumed, so the store still holds the receipt.
		if (!isReflected)
		{
			End(onEnd, info, false, "payment", result.getCode());
			yield break;
		}

		// 反映できたのでストアの購入を消費する
		purchase.ConsumeItem();
		yield return null;
		while (purchase.IsBusy)
		{
			yield return null;
		}

		End(onEnd, info, true, string.Empty, 0);
	}

	/// <summary>
	/// レシートを送る。失敗したら time を増やして送り直し、上限を越えたらあきらめる。
	/// キャンセルされた通信は送り直さない。
	/// </summary>
	private static IEnumerator SendReceipt(string receipt, string signature, int time, Action<bool> onResult)
	{
		while (true)
		{
			var connection = new Connections();
			int packetNumber = connection.PaymentGem(receipt, signature);

			while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
			{
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
			}
			// Waits for the end of the frame after the request goes idle, before the packet result
			// is read.
			yield return new WaitForEndOfFrame();

			if (HTTP.PacketSuccession(packetNumber))
			{
				onResult(true);
				yield break;
			}
			// A canceled packet is never sent again. Otherwise the loop runs while time is below
			// RETRY_MAX, and the counter is raised after each failed send.
			if (HTTP.PacketCanceled(packetNumber) || time >= RETRY_MAX)
			{
				onResult(false);
				yield break;
			}
			++time;
		}
	}

	/// <summary>
	/// Calls onEnd only if it is not null, so callers may pass null.
	/// </summary>
	private static void End(Action<ShopGemData, bool, string, int> onEnd, ShopGemData info, bool isSucceeded, string errorCode, int purchaseResultCode)
	{
		if (onEnd != null)
		{
			onEnd(info, isSucceeded, errorCode, purchaseResultCode);
		}
	}
}
