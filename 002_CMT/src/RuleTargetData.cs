/*
 * Parses an underscore-separated target code of the form category_kind, optionally followed by a
 * rotation and then a life value, into numeric fields and the matching board bit type.
 */
using System;
using UnityEngine;

public struct RuleTargetData
{
    public int category { get; private set; }
    public int kind { get; private set; }
    public PuzzleSetting.BoardBitType boardBit;
    public int viewRotate { get; private set; }
    public int addLife { get; private set; }

    /**
     * テキストデータ表示
     */
    public override string ToString()
    {
        return "BoardBit = " + this.boardBit + ", Code = " + this.category + "_" + this.kind + "_" + this.viewRotate + "_" + this.addLife;
    }

    /**
     * コードから作成
     * @param codetext : アイテムコードアンダーバー区切りのテキスト
     * @return 作成したターゲットデータ
     */
    public static RuleTargetData Create( string codetext )
    {
        RuleTargetData data = new RuleTargetData();
        // With fewer than two parts every field keeps its default, so viewRotate is 0 here rather
        // than -1.
        if( !string.IsNullOrEmpty( codetext ))
        {
            string[] split = codetext.Split( new char[]{ '_' });
            if (split != null && 2 <= split.Length) {
                try {
                    data.category = int.Parse(split[0].Trim());
                    data.kind = int.Parse(split[1].Trim());
                    data.boardBit = PuzzleSetting.ConvertTargetToBoardBitType(data.category, data.kind);
                    data.viewRotate = -1;
                    // 含まれていない時は-1
                    if (3 <= split.Length ) {
                        data.viewRotate = int.Parse(split[2].Trim());
                    }
                    data.addLife = 0;
                    if (4 <= split.Length ) {
                        data.addLife = int.Parse(split[3].Trim());
                    }
                } catch (Exception e) {
                    // A parse failure is only logged, and fields assigned before the bad part keep
                    // their values, e.g. "998_3_x" leaves category 998, kind 3, viewRotate -1 and
                    // addLife 0.
                    Log.i("RuleTarget Create Error:" + e.ToString());
                }
            }
        }
        return data;
    }
}//public class RuleTargetData
