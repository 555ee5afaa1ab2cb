using UnityEngine;

//道具個数管理用クラス
public class ItemInfo{

    //アイテム表示上限
    public const int MAX_NUM = 9;
    
    //パズル１アイテム区分識別子
    public enum PuzzleItemIndex
    {
        Wand,	    //砲台
		Hummer,		//ハンマー
		SkillMax,	//スキル数
		/// <summary>
		/// Max equals the number of entries before it and must be kept in step when one is added.
		/// </summary>
		Max = 3		//道具数
    };
}
