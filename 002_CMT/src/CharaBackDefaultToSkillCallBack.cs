/**
 *  @file   CharaBackDefaultToSkillCallBack.cs
 *  @brief  キャラ固有背景コールバック 立ち絵ループから発動する
 *  @date   2015/04/08 初版
 */

using UnityEngine;

public class CharaBackDefaultToSkillCallBack : MonoBehaviour {
    /** 通常=>スキルへのクロスフェード時間 */
    [SerializeField][Header("通常=>スキルへのクロスフェードにかける時間")]
    private float m_CrossFadeEndTime = 0.0f;
}
