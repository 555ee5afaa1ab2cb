/*
 * Base class for gimmick-break effects. SetPlayInfo gets the board manager and places this object
 * at the gimmick's rendered position. It also records the board index and stores the delete
 * callback. Play(loop, delay) then plays using the serialized time and speed. The delete callback
 * fires once, and Stop fires it too, so an interrupted effect still deletes its gimmick. OnFinish
 * returns this object to the effect cache under PrefabId, so SetPlayInfo must run again before
 * each reuse. GimicDeleteAnimatorCallBack forwards animation events to the On… methods.
 */
using System;
using UnityEngine;

/// <summary>
/// アニメーション再生クラス
/// </summary>
public class GimicDeleteAnimator : AppAnimationBase
{
    // ボード管理
    protected PuzzleBoardManager m_boardManager = null;

    // 爆発アニメーションの中心となるボードのインデックス
    protected int m_BoardIndex = 0;

    // ------------
    // serializeField
    // ------------
    // アニメーター
    [SerializeField]
    protected Animator m_Animator = null;

    /// <summary>
    /// Subclasses set this on their first UpdateAnimation call to start the effect only once. Stop
    /// clears it.
    /// </summary>
    protected bool m_IsPlaying = false;

    // ギミック破壊内部実行用関数.
    protected Action m_CallbackForGimicDelete = null;

    // ギミックの場合は生成したら、生成したギミックの実行IDを記録しておく
    protected int m_ExecId = -1;

    // 自身の場所を記録しておく
    protected Vector3 m_ViewPosition = Vector3.zero;

    // -------------------
    // アニメーター操作変数
    // -------------------

    // 再生時間.
    [SerializeField]
    [Header("再生時間")]
    private float m_AnimationTime = 1.0f;

    // 再生速度.
    [SerializeField]
    [Header("再生速度")]
    private float m_AnimationSpeed = 1.0f;

    // 自身の削除エフェクト種別
    public PieceEffectPrefabList.Ids PrefabId { get; set; }

    public int ExecId
    {
        get
        {
            // Fetched from the board manager on first read and kept until SetPlayInfo or Stop
            // resets it to -1. This way every damage call in one play shares one id. It needs
            // m_boardManager, so SetPlayInfo must come first.
            if(m_ExecId < 0)
            {
                m_ExecId = m_boardManager.GetMatchBombCounter();
            }
            return m_ExecId;
        }
    }

    /// <summary>
    /// 中断
    /// </summary>
    public override void Stop()
    {
        // 中断する場合もコールバック（処理は内部実装ごと）
        OnCallbackGimicDelete();

        // アニメーターが存在した場合は停止する.
        if (m_Animator != null)
        {
            // アニメーター再生停止.
            m_Animator.speed = 0.0f;
        }

        // Reset so a cached instance starts fresh and gets a new exec id on its next play.
        m_IsPlaying = false;
        m_ExecId = -1;
        base.Stop();
    }

    /// <summary>
    /// 爆発削除エフェクトのセットアップ
    /// </summary>
    public virtual void SetPlayInfo(BaseGimic gimic, int life, Action m_cbForDelPiece)
    {
        // Needed before ExecId is read and before any subclass deals damage.
        m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

        m_ExecId = -1;

        // 自身の場所を記録しておく
        if (gimic != null)
        {
            m_ViewPosition = gimic.ThisRenderer.GetLocalPosition();
            // The unscaled render position is kept, but the transform gets it scaled by 0.01. For
            // example, (40, -80, 0) becomes (0.4, -0.8, 0).
            gameObject.transform.localPosition = m_ViewPosition * 0.01f;

            m_BoardIndex = gimic.GetIndex;
        }

        // Replaces any callback left from an earlier use of this cached instance.
        m_CallbackForGimicDelete = m_cbForDelPiece;
    }

    /// <summary>
    /// 再生
    /// </summary>
    public void Play(int loopCount = -1, float delayTime = 0f)
    {
        // Uses the serialized time and speed, so callers only choose the loop count and delay.
        Play(m_AnimationTime, m_AnimationSpeed, loopCount, delayTime);
    }

    // -------------------
    // オーバーライド
    // -------------------

    /// <summary>
    /// アニメーション制御
    /// </summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    protected override void OnFinish()
    {
        // The base finishes first, then this object goes back to the cache for reuse under
        // PrefabId.
        base.OnFinish();

        // キャッシュに戻す
        PuzzleAnimeDataList.GetInstance().EffectList.CasheObject(PrefabId, gameObject);
    }

    // -------------------
    // 各クラスが上げたイベント発生時
    // -------------------

    /// <summary>
    /// エフェクト終了コールバックイベント
    /// </summary>
    public virtual void OnCallbackEnd()
    {
        // Reached from an animation event through GimicDeleteAnimatorCallBack; ends the effect.
        OnFinish();
    }
    /// <summary>
    /// ギミック削除コールバックイベント
    /// </summary>
    public virtual void OnCallbackGimicDelete()
    {
        // コールバックがあれば実行
        if (m_CallbackForGimicDelete != null)
        {
            // Cleared after the call so it fires at most once per setup, even if an animation
            // event and Stop both reach it.
            m_CallbackForGimicDelete();
            m_CallbackForGimicDelete = null;
        }
    }

    /// <summary>
    /// 削除コールバックのキャンセル
    /// </summary>
    public void CancelDeleteCallback()
    {
        // Dropping the callback means Stop and later events no longer delete the gimmick.
        m_CallbackForGimicDelete = null;
    }

    /// <summary>
    /// 削除コールバックの再設定
    /// </summary>
    public void ResetDeleteCallback(Action callback)
    {
        // Gives this instance a new callback, which fires once as above.
        m_CallbackForGimicDelete = callback;
    }

    /// <summary>
    /// ピースを爆破するタイミング
    /// </summary>
    public virtual void OnCallbackPieceDelete()
    {
    }


}
