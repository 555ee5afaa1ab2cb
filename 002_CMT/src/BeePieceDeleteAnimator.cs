/*
 * Plays a bee that flies from a deleted piece to a honeycomb. SetPlayInfo aims the move animator
 * at this object and picks a comb. Play removes the board piece at once, then starts the flight.
 * When the move ends, or at once if either the move animator or the comb is missing, OnReachedComb
 * hands the bee back to the comb and finishes.
 */
using UnityEngine;

/// <summary>
/// ハチが帰っていくように削除するピース
/// </summary>
public class BeePieceDeleteAnimator : PieceDeleteAnimator
{
    [SerializeField]
    private PuzzleMoveAnimator m_MoveAnimator = null;
    [SerializeField]
    protected float m_MoveTime = 1.0f;
    private HoneyCombGimic m_TargetHoneyComb = null;


    /// <summary>
    /// 演出に必要な情報を登録.
    /// </summary>
    /// <param name="piece">演出元のピースオブジェクト.</param>
    /// <param name="targetColor">色.</param>
    /// <param name="convergeTargetIndex">収束ターゲット.</param>
    /// <param name="m_cbForDelPiece">演出終了時に呼ばれるコールバック.</param>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, System.Action m_cbForDelPiece)
    {
        // ベースクラス処理.
        base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);

        if (m_MoveAnimator != null)
        {
            m_MoveAnimator.SetTarget(this.gameObject.transform);
        }

        // This may give null; Play then finishes immediately, with no flight.
        m_TargetHoneyComb = HoneyCombGimic.GetAnyExistHoneyComb();
    }


    /// <summary>
    /// 演出を再生.
    /// </summary>
    /// <param name="totalTime">総再生時間.</param>
    /// <param name="playSpeed">再生スピード比率.</param>
    /// <param name="loopCount">ループ回数. -1=永久ループ.</param>
    /// <param name="delayTime">再生までの待ち時間.</param>
    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
    {
        // ループ値を固定
        loopCount = -1;

        // ベースクラス処理.
        base.Play(totalTime, playSpeed, loopCount, delayTime);

        // すぐにピースを消去.
        OnCallbackPieceDelete();

        if (m_TargetHoneyComb != null)
        {
            m_TargetHoneyComb.OnInitHoneyBee(this);
        }

        // 移動のアニメーションを再生する
        if (m_MoveAnimator != null && m_TargetHoneyComb != null)
        {
            Vector3 endPoint = m_TargetHoneyComb.ThisRenderer.GetLocalPosition() + m_TargetHoneyComb.GimicRenderer.GetLocalPosition();
            // The start point is this object's local position times 100, to match the units of the
            // comb's renderer positions. The end point is the sum of the comb's renderer and gimic
            // renderer local positions.
            m_MoveAnimator.MoveByTime(this.gameObject.transform.localPosition * 100.0f, endPoint, m_MoveTime, OnReachedComb);
        }
        else
        {
            // When a comb exists but the move animator does not, OnInitHoneyBee is followed
            // straight away by ReturnHoneyBee.
            OnReachedComb();
        }
    }

    /// <summary>
    /// 実際の演出を再生するメソッド. アニメーションの設定など.
    /// </summary>
    /// <param name="deltaTime">フレーム経過時間.</param>
    /// <param name="playRate">再生進捗率.</param>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
    }

    /// <summary>
    /// 移動が終わった
    /// </summary>
    private void OnReachedComb()
    {
        if (m_TargetHoneyComb != null)
        {
            m_TargetHoneyComb.ReturnHoneyBee(this);
        }

        OnFinish();
    }

}
