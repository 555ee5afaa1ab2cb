/*
 * Holds the outcome of starting the billing service: success, message and code. It also records
 * whether unreflected purchases exist and lists their receipts, which FMPurchaseManager later
 * settles with the game server.
 */
using System.Collections.Generic;

/// <summary>
/// サーバへの接続クラス
/// </summary>
/// 問題なければTecoBillingManagerのStartにはいる・ここでリプレイすることもできる
public class InitResult
{
    private bool isSuccess;
    private string message;
    private int code;
    private bool unReflectionFlag;
    /// <summary>
    /// The constructor replaces this empty-list initializer with whatever it receives, so the list
    /// can be null.
    /// </summary>
    private List<ReceiptInfo> receiptInfoList = new List<ReceiptInfo>();

    public InitResult(bool isSuccess, string message, int code, bool unReflectionFlag, List<ReceiptInfo> receiptInfoList)
    {
        this.isSuccess = isSuccess;
        this.message = message;
        this.code = code;
        this.unReflectionFlag = unReflectionFlag;
        this.receiptInfoList = receiptInfoList;
    }

    public bool getIsSuccess()
    {
        return isSuccess;
    }

    public string getMessage()
    {
        return message;
    }

    public int getCode()
    {
        return code;
    }

    /// <summary>
    /// 未反映チェック
    /// </summary>
    /// <returns>trueで未反映がある</returns>
    //Returns trueif there is unreflected information
    public bool getUnReflectionFlag()
    {
        // This is read apart from the list; FMPurchaseManager decides whether to settle receipts
        // from this flag alone.
        return unReflectionFlag;
    }

    /// <summary>
    /// 未反映のレシートリスト
    /// </summary>
    /// <returns>未反映のレシートリスト</returns>
    // Unreflected receipt list
    public List<ReceiptInfo> getReceiptInfoList()
    {
        return receiptInfoList;
    }

}
