using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// 課金
/// </summary>
public class PurchaseSettings : ScriptableObject
{
    /// <summary>
    /// 課金タイプ
    /// </summary>
    public enum PurchaseType
    {
        DEVELOPMENT,    //開発
        PRODUCTION,     //本番
    };

    //BASE64RSA公開鍵
    public string AndroidBase64RSA = string.Empty;

    //プロダクトID (Android)
    public List<string> AndroidProductIds;
    //プロダクトID (iOS)
    public List<string> iOSProductIds;

    /// <summary>
    /// DEVELOPMENT turns on the billing debug flag at start.
    /// </summary>
    public PurchaseType TypeOfPurchase;
}
