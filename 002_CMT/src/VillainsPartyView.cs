/*
 * Party panel for villain battles: it lays out party card viewers, marks the active member and
 * rotates through the party after each turn. Prepare shows the cards that have a card id, places
 * them side by side centred on the origin and marks the current member.
 * PlayExchangePlayableCharactor starts OnMoved, which finds the next shown member, reorders slots
 * below Center, moves the marker, runs the callback and ends the exchange. When the search wraps
 * back to the starting member, m_IsAllSkillUsed is set; later exchanges end at once, and
 * OnChangeNextCharaCall sets SkillGauge.IsEnd.
 */
using UnityEngine;
using System;
using System.Collections;

public class VillainsPartyView : PuzzlePartyViewBase
{
	//=========================================================================
	// 全スキルを使ったかどうか
	//=========================================================================
	/// <summary>
	/// 想定する事象なし
	/// </summary>
	public override bool IsAllSkillUsed { get { return m_IsAllSkillUsed; } }
    /// <summary>
    /// Set in OnMoved when the rotation returns to m_StartPartyNo; reset by Prepare.
    /// </summary>
    private bool m_IsAllSkillUsed = false;

    //=========================================================================
    // 表示部分
    //=========================================================================
    /// <summary>仲間の数</summary>
    [SerializeField]
    private PuzzlePartyCardViewer[] m_Partys = new PuzzlePartyCardViewer[5];

    /// <summary>１つのセルの最大横幅</summary>
    [SerializeField]
    private int m_CellMaxWidth = 100;

    /// <summary>セルの最大間隔X</summary>
    [SerializeField]
    private int m_CellMaxSpace = 8;


    //=========================================================================
    // 使用中を表すアクティブオブジェクト
    //=========================================================================
    /// <summary>使用中を表すアクティブオブジェクトが存在する場合の唯一のオブジェクト</summary>
    [SerializeField]
    private GameObject m_ActiveCharaSrcPrefab = null;
    /// <summary>使用中を表すアクティブオブジェクトが存在する場合の唯一のオブジェクト</summary>
    private GameObject m_ActiveCharaObject = null;

	//=========================================================================
	// 移動系
	//=========================================================================
	/// <summary>移動中か</summary>
	public override bool IsExchangePlaying { get { return m_IsMoving; } }

	/// <summary>移動中か</summary>
	private bool m_IsMoving = false;

    //=========================================================================
    // 現在選択中のキャラクター
    //=========================================================================
    /// <summary>開始時の先頭キャラ</summary>
    private int m_StartPartyNo = (int)Define.VillainsBattlePartyNo.Center;
    /// <summary>現在選択中のキャラ</summary>
    private int m_CurrentPartyNo = (int) Define.VillainsBattlePartyNo.Center;

    /// <summary>
    /// 事前準備
    /// </summary>
    public override void Prepare()
	{
        // ターゲット位置の計算
        int partyMax = 1;
        // partyMax starts at 1 for the Center member, which this loop does not check; only slots
        // below Center are shown or hidden here, and each shown one adds 1.
        for (int i = 0; i < (int)Define.VillainsBattlePartyNo.Center; ++i)
        {
            if( m_Partys[i] == null) { continue; }

            if (m_Partys[i].m_CardId <= 0)  // 表示しない
            {
                m_Partys[i].Hide();
                continue;
            }

            m_Partys[i].Show();

            ++partyMax;
        }

        // The row of cells and gaps is centred on the origin. For example, with widths 100 and 8
        // and three members, maxX = 300 + 16 = 316, the first x is -158 + 50 = -108, and the cells
        // sit at -108, 0 and 108.
        int maxX = m_CellMaxWidth * partyMax + m_CellMaxSpace * (partyMax - 1);
        Vector3 pos = new Vector3(-(maxX * 0.5f) + m_CellMaxWidth * 0.5f, 0, 0);
        for (int i = 0; i < (int)Define.VillainsBattlePartyNo.AllMax; ++i)
        {
            if (m_Partys[i] == null) { continue; }

            if (m_Partys[i].m_CardId <= 0)          // 表示しない
            {
                continue;
            }

            m_Partys[i].SetLocalPosition(pos);
            m_Partys[i].EnableSkill(true);
            pos.x += m_CellMaxWidth + m_CellMaxSpace;
        }

        // スキル対象表示の切り替え
        ChangeUsedCharaView(-1, m_CurrentPartyNo);

		//パーティーを使ったかフラグ
		m_IsAllSkillUsed = false;
	}

	/// <summary>
	/// 開始時点での最初のキャラを設定する
	/// </summary>
	public override void SetFirstCharactor(PuzzleCharaManager charaMgr)
	{
        base.SetFirstCharactor(charaMgr);


        // 先頭をセット
        // m_Partyは別に先頭に来るものではないので、パーティの先頭をセットする。
        if (charaMgr != null)
        {
            // Sets m_CurrentPartyNo rather than slot 0, because the rotation starts from the
            // current member.
            charaMgr.SetPlayableCharactor(m_CurrentPartyNo);
        }
    }

    //=========================================================================
    // プレイヤーキャラクター交代処理の開始
    // ターン終了後、キャラを交代する演出やそれに付随するイベントを実行す
    // るための入り口となる。
    // 接続先はBoardManagerのエントリポイントから。
    //=========================================================================
    /// <summary>
    /// プレイヤーキャラクター交代演出の実行
    /// </summary>
    /// <param name="callback">終了時に実行する</param>
    /// <returns>自身</returns>
    public override PuzzlePartyViewBase PlayExchangePlayableCharactor(Action callback)
    {
        base.PlayExchangePlayableCharactor(callback);

        // After a full rotation no move runs; the exchange ends at once and null is returned
        // instead of this.
        if (IsAllSkillUsed)
        {
            //１周したら終わっているか知らせる。終了！
            EndExchangePlayableCharactor();
            return null;
        }

		ChangeNextChara(OnChangeNextCharaCall);

        return this;
    }

    /// <summary>
    /// プレイヤーキャラクター交代時、次のキャラに切り替える
    /// </summary>
    public override void SetNextPlayableCharactor()
    {
        if (m_CharaManager == null) { return; }

        m_CharaManager.SetPlayableCharactor(m_CurrentPartyNo);
    }

    /// <summary>
    /// 表示の切替
    /// </summary>
    /// <param name="callback">終了時のコールバック</param>
    public void ChangeNextChara(Action callback)
	{
		// A call made while a move is running is dropped, together with its callback.
		if (m_IsMoving) { return; }

		m_IsMoving = true;

        StartCoroutine(OnMoved(callback));
	}

    /// <summary>
    /// 移動完了
    /// </summary>
    /// <param name="callback"></param>
    private IEnumerator OnMoved(Action callback)
	{
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // 全キャラ終了している場合は、表示交換しない
        if (! m_IsAllSkillUsed)
		{
            // Searches forward with wrap-around for the next slot that has a card; from the last
            // slot it continues at 0. If no slot has one, it ends back on (current + 1) % AllMax.
            int nextCharaNo = (m_CurrentPartyNo + 1) % (int)Define.VillainsBattlePartyNo.AllMax;
            for (int i = 0; i < (int)Define.VillainsBattlePartyNo.AllMax; ++i )
            {
                if (m_Partys[nextCharaNo] != null && m_Partys[nextCharaNo].m_CardId > 0) // 表示するのでこのキャラを選択
                {
                    break;
                }

                nextCharaNo = (nextCharaNo + 1) % (int)Define.VillainsBattlePartyNo.AllMax;
            }
            // Reaching the starting member completes the round. next becomes -1, which makes
            // ChangeUsedCharaView remove the marker and keep m_CurrentPartyNo.
            if (nextCharaNo == m_StartPartyNo)      // 最初に戻ったときは無し
            {
                nextCharaNo = -1;
                m_IsAllSkillUsed = true;
            }


            // Only a current member below Center is reordered. Each later shown slot below Center,
            // wrapping around, takes the previous one's position, and the current member takes the
            // last freed one. For example, slots 0, 1 and 2 at A, B and C end at C, A and B.
            if (m_CurrentPartyNo < (int)Define.VillainsBattlePartyNo.Center)
            {
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_MemberChange);


                // 座標交換
                int beforeNo = m_CurrentPartyNo;
                int bufNo = beforeNo;
                Vector3 pos = m_Partys[beforeNo].GetLocalPosition();
                for (int i = 0; i < (int)Define.VillainsBattlePartyNo.Center; ++i)
                {
                    bufNo = (bufNo + 1) % (int)Define.VillainsBattlePartyNo.Center;
                    if (bufNo == m_CurrentPartyNo)
                    {
                        break;
                    }
                    if (m_Partys[bufNo] == null || m_Partys[bufNo].m_CardId <= 0)
                    {
                        continue;
                    }

                    Vector3 bufPos = m_Partys[bufNo].GetLocalPosition();
                    m_Partys[bufNo].SetLocalPosition(pos);
                    pos = bufPos;

                    beforeNo = bufNo;
                }

                m_Partys[m_CurrentPartyNo].SetLocalPosition(pos);   // 待機に戻す
            }

            // １フレーム待つ
            yield return wait;

            // スキル対象表示の切り替え
            ChangeUsedCharaView(m_CurrentPartyNo, nextCharaNo);
        }

        // The callback runs after the marker has moved and before m_IsMoving clears.
        if (callback != null)
		{
			callback();
		}

		m_IsMoving = false;

		//移動が終わって初めてイベント終了と見なす。
		EndExchangePlayableCharactor();
	}

    //=========================================================================
    // キャラ交代演出の終了時
    //=========================================================================
    /// <summary>
    /// キャラ交代演出が終わったとき
    /// </summary>
    private void OnChangeNextCharaCall()
    {
        if (!IsAllSkillUsed)
        {
            // Reads m_CurrentPartyNo, which ChangeUsedCharaView has already advanced to the next
            // member.
            SetNextPlayableCharactor();
        }
        else
        {
            // このタイミングでゲージを使い切ったか判断が終わっているので、
            // ボード表示終了に進めても大丈夫。
            // この先では、もうキャラ交代演出の処理はなし。

            SkillGauge.IsEnd = true;
        }
    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
	{
		//仮にキャラを交代する機能を実装
		if (Input.GetKey(KeyCode.U))
		{
			// Runs a move without a callback while U is held; ChangeNextChara's guard drops calls
			// made during a move.
			ChangeNextChara(null);
		}
	}


	//======================================
	// キャラ交代演出の示唆用のオブジェクト
	//======================================
	/// <summary>
	/// キャラ交代演出の示唆用のオブジェクトを変更する
	/// </summary>
	/// <param name="current">現在使用中のキャラクター番号</param>
	/// <param name="next">次に使用するキャラクター番号</param>
	private void ChangeUsedCharaView(int current, int next)
	{
		// 現在使用しているキャラクターの表示をオフにする
		if (current >= 0 && m_Partys[current] != null)
		{
			m_Partys[current].EnableSkill(false);
		}

		// 次に使用するキャラクターの表示をオンにする
		if (next >= 0 && m_Partys[next] != null)
		{
			CreateActiveCharaObject();

            if (m_ActiveCharaObject != null)
            {
                // With worldPositionStays false, the marker keeps its local offset under the next
                // member's card.
                m_ActiveCharaObject.transform.SetParent(m_Partys[next].gameObject.transform, false);
            }
		}
		else if (next < 0) // 外から使用できなくなった場合は、最後のキャラクターを非使用にする
        {
            DeleteActiveCharaObject();
        }

        if (next >= 0)
        {
            // A negative next leaves m_CurrentPartyNo on the last member.
            m_CurrentPartyNo = next;
        }
    }

    /// <summary>
    /// アクティブキャラ示唆用のオブジェクトを作る
    /// </summary>
    private void CreateActiveCharaObject()
    {
        if (m_ActiveCharaSrcPrefab == null) { return; }
        // There is only one marker; later calls keep it, and ChangeUsedCharaView only reparents
        // it.
        if (m_ActiveCharaObject != null) { return; }            // すでにあり

        m_ActiveCharaObject = Instantiate<GameObject>(m_ActiveCharaSrcPrefab);
    }
    /// <summary>
    /// アクティブキャラ示唆用のオブジェクトを削除する
    /// </summary>
    private void DeleteActiveCharaObject()
    {
        if (m_ActiveCharaObject == null) { return; }

        Destroy(m_ActiveCharaObject);
        m_ActiveCharaObject = null;
    }
}
