/*
 * Holds one stage clear condition parsed from a code such as "R401-998_3" together with a required
 * count. Create removes every R, splits at the first hyphen, takes the number before it as the
 * rule code and hands the rest to RuleTargetData.Create, then derives the rule category and the
 * mission id.
 */
using System;
using UnityEngine;

public struct ClearTargetData
{
    public int ruleCode;
    public int ruleCategory;
    public RuleTargetData targetData { get; private set; }
    public int targetNum { get; private set; }
    public int missionId;

    public void AddTargetNum(int add)
    {
        this.targetNum = this.targetNum + add;
    }
    public void SubTargetNum(int sub)
    {
        this.targetNum = this.targetNum - sub;

        // MEMO : ターゲット数がマイナスはありえない

        if (this.targetNum < 0)
        {
            this.targetNum = 0;
        }
    }

    /**
     * テキストデータ表示
     */
    public override string ToString()
    {
        return "[ClearCode] : Rule = " + this.ruleCode + " _ " + this.ruleCategory + "\n[TargetCode]: " + this.targetData.ToString() + "\n[TargetNum] : " + this.targetNum;
    }

    /**
     * コードから作成
     * @param codetext : R ルールコード - ターゲットコード
     * @param targetNum : 必要な数
     * @return 作成したターゲットデータ
     */
    public static ClearTargetData Create(string codetext, int targetNum)
    {
        ClearTargetData data = new ClearTargetData();
        // The count is kept even when the code is empty or has no hyphen, and the other fields
        // then stay at their defaults; a non-numeric rule code makes int.Parse throw.
        data.targetNum = targetNum;

        if(string.IsNullOrEmpty(codetext))
        {
            return data;
        }

        string[] split = codetext.Replace("R", string.Empty).Split(new char[] { '-' }, 2);
        if (null == split || 2 > split.Length)
        {
            return data;
        }
        data.ruleCode = int.Parse(split[0].Trim());
        int category = data.ruleCode / 100; 
        data.ruleCategory = category * 100;
        data.targetData = RuleTargetData.Create(split[1].Trim());
        data.missionId = GetMissionID(data.ruleCode, data.targetData);
        return data;
    }

    private static int GetMissionID(int ruleCode, RuleTargetData data) {
        // Rule codes 400 to 499 map to 400 plus the target kind, so R401-998_3 gives mission 403;
        // the 300 range with target category 997 gives 0; every other case keeps the rule code.
        int missionId = ruleCode / 100 * 100;
        switch (missionId) {
        case 400:
            // 注文カード仕様
            if (998 != data.category) {
                Debug.LogError(new object[] {"Misstake Order rule's category!" });
            }
            return missionId + data.kind;

        case 300:
            if (997 == data.category) {
                return 0;
            }
            return ruleCode;
        }
        return ruleCode;
    }
}//public struct ClearTargetData
