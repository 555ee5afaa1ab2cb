/*
 * Drives the hint effect for up to two puzzle pieces: SetTarget stores them, and PlayWaitWhile or
 * PlayMoment start each piece's PlayHint with a shared blend material and an offset that points
 * one piece toward the other. Initialize must run before playing so that the material is loaded,
 * and Release drops it. Stop ends the hint on whichever pieces are stored, and SetTarget calls it
 * too.
 */
using UnityEngine;

/// <summary>
/// ヒントアニメーションコントローラー
/// </summary>
[System.Serializable]
public class HintAnimationController
{
    /// <summary>
    /// Share of the total time given to the move phase; 0.5 with a time of 2.4 gives 1.2 of
    /// movement and 1.2 for the rest.
    /// </summary>
    [Header("アニメーション全体の長さの何割からヒントアニメーション開始するか")]
    [SerializeField, Range(0.0f, 0.9f)]
    float m_HintAnimationStartRate;
    [Header("ヒント表示までの待ち時間")]
    [SerializeField]
    float m_HintDelayTime = 3.0f;
    [Header("アニメーションの長さ")]
    [SerializeField]
    float m_HintAnimationTime = 2.4f;

    /// <summary>
    /// Slot 0 is the main target and slot 1 the optional partner; PlayTargetHint does nothing when
    /// slot 0 is empty.
    /// </summary>
    BasePiece[] m_TargetList = new BasePiece[2];
    Material m_blendWhiteMaterial;
    Vector2[] hintVec = new Vector2[2];

    /// <summary>
    /// ブレンドシフト用マテリアルのアクセサ
    /// </summary>
    public Material BlendWhiteMaterial { get { return m_blendWhiteMaterial; } }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        m_blendWhiteMaterial = SingletonBase<ResourceManager>.GetInstance().LoadMaterial("Materials/BlendWhite");
    }

    /// <summary>
    /// 開放
    /// </summary>
    public void Release()
    {
        m_blendWhiteMaterial = null;
    }

    #region public method

    /// <summary>
    /// ヒントを出す対象を指定
    /// もし指定したバンドが同じ場合は1つのみ
    /// </summary>
    /// <param name="cube1">ヒント対象キューブ１</param>
    /// <param name="cube2">ヒント対象キューブ２（なければnull）</param>
    public void SetTarget(BasePiece cube1, BasePiece cube2)
    {
        // 状態リセット
        Stop();

        // Passing the same piece twice leaves a single target, which then gets no direction
        // offset.
        if ((cube1 != null) &&
            (cube2 != null) &&
            (cube1 == cube2))
        {
            // 後続の処理をまとめて行いたいので、cube2のみnullに
            cube2 = null;
        }

        m_TargetList[0] = cube1;
        m_TargetList[1] = cube2;
    }

    /// <summary>
    /// ヒントアニメーション開始 遅延あり
    /// </summary>
    public void PlayWaitWhile()
    {
        PlayTargetHint(m_HintDelayTime);
    }

    /// <summary>
    /// ヒントアニメーション開始 遅延なし
    /// </summary>
    public void PlayMoment()
    {
        PlayTargetHint(0.0f);
    }

    /// <summary>
    /// ヒントストップ
    /// </summary>
    public void Stop()
    {
        StopTargetHint();
    }
    #endregion

    // ヒント開始
    // @param1:遅延時間
    void PlayTargetHint(float delay1)
    {
        // 先頭のみnullなのはターゲット二つなしで使えない
        if (m_TargetList[0] == null)
        {
            return;
        }

        // ヒントの移動
        float moveTime = m_HintAnimationTime * m_HintAnimationStartRate;

        // 移動方向を誘導先に向ける
        Vector3 p1 = Vector3.zero;
        Vector3 p2 = Vector3.zero;
        // Positions are read only when both targets exist; with one target p1 and p2 stay zero,
        // the zero vector normalizes to zero, and that piece gets no offset.
        if (m_TargetList[1] != null)
        {
            p1 = m_TargetList[0].ThisRenderer.GetLocalPosition();
            p2 = m_TargetList[1].ThisRenderer.GetLocalPosition();
        }
        // The offsets have length 0.08 and opposite signs, so the two pieces nudge toward each
        // other; a partner directly to the right gives hintVec[0] = (0.08, 0).
        hintVec[0] = new Vector2(p2.x - p1.x, p2.y - p1.y).normalized * 0.08f;
        hintVec[1] = -hintVec[0];

        for (int i=0; i<m_TargetList.Length; ++i)
        {
            if (m_TargetList[i] != null)
            {
                // Each piece gets the time left after the move phase, the shared delay and the
                // move time; with a rate of 0 the move time is 0 and the whole 2.4 goes to the
                // second phase.
                m_TargetList[i].PlayHint(m_blendWhiteMaterial, hintVec[i], m_HintAnimationTime - moveTime, delay1, moveTime);// ヒントアニメーション開始
            }
        }
    }

    // ヒント終了
    void StopTargetHint()
    {
        for (int i=0; i<m_TargetList.Length; ++i)
        {
            if (m_TargetList[i] != null)
            {
                m_TargetList[i].StopHint();
            }
        }
    }
}
