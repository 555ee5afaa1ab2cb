/*
 * Lays out up to five party card slots in a centred row and marks which slot's character is active
 * by parenting one shared active-character object to that card. Prepare must run first: it shows
 * or hides cards, positions them and makes slot m_StartPartyNo active. Each ChangeNextChara call
 * runs one coroutine at a time under the m_IsMoving guard. The coroutine finds the next slot that
 * holds a card, shifts the card positions and hands the active object on. When the scan comes back
 * to the starting slot, all skills count as used and the active object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PuzzlePartyView : SingletonMonoBehaviour<PuzzlePartyView>
{
    /// <summary>
    /// 全スキル発全員分が使ったかを返す。
    /// </summary>
    public bool IsAllSkillUsed { get { return m_IsAllSkillUsed; } }
    /// <summary>
    /// Set true when the scan returns to the starting slot. Once it is true, later moves go
    /// straight to the callback; Prepare resets it.
    /// </summary>
    bool m_IsAllSkillUsed;

    /// <summary>
    /// 表示更新中かを返す。
    /// </summary>
    public bool IsMoving { get { return m_IsMoving; } }
    /// <summary>
    /// Set before the coroutine starts and cleared after its callback runs, so a second request
    /// during a move is dropped.
    /// </summary>
    bool m_IsMoving;

    /// <summary>
    /// 何番編成のキャラが使っているかを返す。
    /// </summary>
    public int CurrentPartyNo { get { return m_CurrentPartyNo; } }


    //! アクティブ状態のキャラのプレハブ
    [SerializeField]
    GameObject m_ActiveCharaSrcPrefab;

    //! アクティブ状態のキャラのオブジェクト
    GameObject m_ActiveCharaObject;


    //! パズル編成スロットを取得
    [SerializeField]
    PuzzlePartyCardViewer[] m_Partys = new PuzzlePartyCardViewer[5];


    // セルの最大サイズ
    [SerializeField]
    int m_CellMaxWidth = 100;

    // セルの最大スペース
    [SerializeField]
    int m_CellMaxSpace = 8;

    /// <summary>
    /// 現在表示している最初の編成の番号
    /// </summary>
    int m_StartPartyNo = 4;

    /// <summary>
    /// 現在表示している編成の番号
    /// </summary>
    int m_CurrentPartyNo = 4;


    protected override void Initialize()
    {

    }

    protected override void Release()
    {
    }

    /// <summary>
    /// Must be called before any move: it builds the layout, enables each visible card's skill and
    /// activates the starting slot.
    /// </summary>
    public void Prepare()
    {
        var cardListNum = 1;
        // Only slots 0 to 3 are shown or hidden here. The count starts at one, which reserves a
        // cell for slot 4.
        for (int i = 0; i < 4; ++i)
        {
            if (m_Partys[i] == null)
                continue;

            if (m_Partys[i].m_CardId <= 0)
            {
                m_Partys[i].Hide();
            }
            else
            {
                m_Partys[i].Show();
                ++cardListNum;
            }
        }

        // 画面に表示するアイテムの合計縦横サイズを取得
        int totalWidth = m_CellMaxWidth * cardListNum + m_CellMaxSpace * (cardListNum - 1);
        // Centres the row at x 0. With cardListNum 4: totalWidth is 100*4 + 8*3 = 424, so the
        // first x is -(212 - 50) = -162, then -54, 54 and 162.
        Vector3 pos = new Vector3(-((totalWidth * 0.5f) - m_CellMaxWidth * 0.5f), 0, 0);
        for (int i = 0; i < 5; ++i)
        {
            if (m_Partys[i] == null)
                continue;

            if (m_Partys[i].m_CardId <= 0)
                continue;

            m_Partys[i].SetLocalPosition(pos);
            m_Partys[i].EnableSkill(true);
            pos.x += m_CellMaxWidth + m_CellMaxSpace;
        }

        // A current of -1 skips disabling any card, so only the starting slot gains the active
        // character.
        ChangeUsedCharaView(-1, m_StartPartyNo);

        m_IsAllSkillUsed = false;
    }


    //! @brief 次のキャラに切り替える
    public void ChangeNextChara(Action callback)
    {
        if (m_IsMoving)
        {
            return;
        }
        m_IsMoving = true;
        this.StartCoroutine(OnMoved(callback));
    }


    IEnumerator OnMoved(Action callback)
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // 次のキャラの番号を取得
        if (!m_IsAllSkillUsed)
        {
            // Scans forward, wrapping at five, for the first slot whose card id is positive.
            int nextCharaNo = (CurrentPartyNo + 1) % 5;
            for (var nIdx = 0; nIdx < 5; ++nIdx)
            {
                if (m_Partys[nextCharaNo] != null && m_Partys[nextCharaNo].m_CardId > 0)
                {
                    break;
                }
                nextCharaNo = (nextCharaNo + 1) % 5;
            }

            // 終了判定
            if (nextCharaNo == m_StartPartyNo)
            {
                nextCharaNo = -1;
                m_IsAllSkillUsed = true;
            }

            // 表示を回す
            if (CurrentPartyNo < 4)
            {

                // 効果音再生
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_MemberChange, 0);

                // 末尾から逆順に一つずつずれる
                int tmpNo = CurrentPartyNo;
                int workingNo = tmpNo;
                Vector3 prevPos = m_Partys[tmpNo].GetLocalPosition();
                // With cards in slots 0, 1 and 2 at x0, x1 and x2, and current 0: slot 1 takes x0
                // and slot 2 takes x1. Empty slot 3 is skipped and the loop stops at 0, which then
                // takes x2.
                for (int loop = 0; loop < 4; ++loop)
                {
                    // 次の番号
                    workingNo = (workingNo + 1) % 4;
                    if (workingNo == CurrentPartyNo)
                    {
                        break;
                    }

                    if (m_Partys[workingNo] == null || m_Partys[workingNo].m_CardId <= 0)
                        continue;

                    // スキル発動中のカード
                    var workingPos = m_Partys[workingNo].GetLocalPosition();
                    m_Partys[workingNo].SetLocalPosition(prevPos);
                    prevPos = workingPos;
                    tmpNo = workingNo;
                }

                // スキル使用済みのカードは左端に移動させる
                m_Partys[CurrentPartyNo].SetLocalPosition(prevPos);
            }

            yield return wait;
            ChangeUsedCharaView(CurrentPartyNo, nextCharaNo);
        }

        // 終了通知
        if (callback != null)
        {
            // Runs even when all skills were already used, so the caller is told in every case.
            callback();
        }
        m_IsMoving = false;
    }


    /// <summary>
    /// Holding U asks for a move every frame, but the m_IsMoving guard lets only one run at a time.
    /// </summary>
    void Update()
    {
        // デバッグ用
        if (Input.GetKey(KeyCode.U))
        {
            ChangeNextChara(null);
        }
    }

    //! @brief 視覚要素を差し替えて、どのキャラが使っているのかを表示する。
    void ChangeUsedCharaView(int current, int next)
    {
        // A negative current, as passed by Prepare, skips disabling a skill.
        if (0 <= current
            && m_Partys[current] != null)
        {
            // スキル発動不可に切り替え
            m_Partys[current].EnableSkill(false);
        }
        if (0 <= next && m_Partys[next] != null)
        {
            // アクティブ状態のキャラの生成
            CreateActiveCharaObject();
            if (m_ActiveCharaObject != null)
            {
                // 親子付けしてアクティブキャラを表示
                m_ActiveCharaObject.transform.SetParent(m_Partys[next].gameObject.transform, false);
            }
        }
        else if (next < 0)
        {
            // アクティブ状態キャラの破棄
            DeleteActiveCharaObject();
        }

        // 次キャラ設定が成功なら格納
        if (0 <= next)
        {
            // Not changed when next is negative, so after the last turn it still names the last
            // active slot.
            m_CurrentPartyNo = next;
        }
    }

    /// <summary>
    /// アクティブ状態のキャラオブジェクトの生成
    /// </summary>
    void CreateActiveCharaObject()
    {
        if (m_ActiveCharaSrcPrefab == null)
        {
            return;
        }
        // Returns early when an instance exists, so there is only one, and it is reused by
        // changing its parent.
        if(m_ActiveCharaObject != null)
        {
            return;
        }

        m_ActiveCharaObject = Instantiate(m_ActiveCharaSrcPrefab) as GameObject;
        return;
    }

    /// <summary>
    /// アクティブ状態のキャラオブジェクトの破棋
    /// </summary>
    void DeleteActiveCharaObject()
    {
        if(m_ActiveCharaObject == null)
        {
            return;
        }

        Destroy(m_ActiveCharaObject);
        // Cleared so that a later CreateActiveCharaObject builds a new instance.
        m_ActiveCharaObject = null;
        return;
    }

}
