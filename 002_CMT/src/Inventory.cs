/*
 * Pairs a dictionary of SkuDetails with a dictionary of Purchase objects, both keyed by string,
 * and hands them out unchanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 購入や取得時に使われるSkuDetailsとPurchaseを一本化したクラス
/// </summary>
[Serializable]
public class Inventory
{

    private Dictionary<string, SkuDetails> mSkuMDic = new Dictionary<string, SkuDetails>();

    private Dictionary<string, Purchase> mPurchaseDic = new Dictionary<string, Purchase>();

    public Inventory(Dictionary<string, SkuDetails> mSkuMDic, Dictionary<string, Purchase> mPurchaseDic)
    {

        // A null SKU dictionary makes both fields null, discarding any purchase dictionary passed
        // with it.
        if (mSkuMDic == null)
        {
            this.mSkuMDic = null;
            this.mPurchaseDic = null;
        }
        else
        {
            this.mSkuMDic = mSkuMDic;
            this.mPurchaseDic = mPurchaseDic;
        }

    }


    public Dictionary<string, SkuDetails> getMSkuMDic()
    {
        return mSkuMDic;
    }

    public Dictionary<string, Purchase> getMPurchaseDic()
    {
        return mPurchaseDic;
    }
}
