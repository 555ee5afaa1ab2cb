//消費のリザルトクラス
public class ConsumeResult
{
    /// <summary>
    /// Each field is set once by the constructor and only read back through the getters below, so a
    /// result never changes after it is built.
    /// </summary>
    private bool isSuccess;
    private string message;
    private int code;
    private string receipt;
    private string productId;
    private string date;
    /* android用 */
    private string signature;

    /// <summary>
    /// Arguments are stored as given, with no null or range checks, so any of the strings may be
    /// null.
    /// </summary>
    public ConsumeResult(bool isSuccess, string message, int code, string receipt, string productId, string date, string signature)
    {
        this.productId = productId;
        this.isSuccess = isSuccess;
        this.message = message;
        this.code = code;
        this.receipt = receipt;
        this.date = date;
        this.signature = signature;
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

    public string getReceipt()
    {
        return receipt;
    }

    public string getProductId()
    {
        return productId;
    }

    public string getDate()
    {
        return date;
    }

    public string getSignature()
    {
        return signature;
    }


}
