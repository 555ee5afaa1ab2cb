/*
 * Moves a line effect from a start point to a target on the board and reports arrival by index.
 * CreateAndPlay takes an object from the effect list and calls Move. Move works out distance,
 * angle and timing, then starts the base MoveByTime over the travel time plus a wait.
 * UpdateAnimation either follows a sine-shaped curve (Moving) or stretches the line in x while
 * keeping it midway (Scaling), and calls the stored callback with the line index when travel ends.
 * Stop returns the object to the effect cache, and Pop and Push show and hide it for reuse.
 */
using UnityEngine;
using System;

/// <summary>
/// 斜め、縦削除エフェクトのライン処理
/// </summary>
public class ColorBombLineAnimator : PuzzleMoveAnimator, IPuzzleObjectCasheGroup
{
    /// <summary>列の種類.</summary>
    public enum LineType
    {
        /// <summary>移動.</summary>
        Moving = 0,
        /// <summary>伸縮.</summary>
        Scaling,
        Max
    }

    /// <summary>
    /// 移動処理の種類.
    /// </summary>
    public enum MoveType
    {
        Time = 0,   // Sec.
        Speed,      // ユニット/秒.
        Max
    }

    /// <summary>全ての演出のレンダーグループ.</summary>
    [SerializeField]
    private RenderGroups m_RenderGroups = null;

    // レイヤー設定. このオブジェクトが内包する↑のレンダーグループが同じタイプでまとめられる.
    [SerializeField]
    private CanvasOrderList.CanvasKind m_CanvasKind = CanvasOrderList.CanvasKind.EffectBackArea;
    [SerializeField]
    private int m_SortingOrder = 1;

    /// <summary>列の種類.</summary>
    [SerializeField]
    private LineType m_LineType = LineType.Moving;
    // 曲がりの最大距離.
    [SerializeField]
    private float m_CurveMax = 32.0f;

    // 移動カーブ
    [Header("LineType.Movingの場合の移動カーブ")]
    [SerializeField]
    private AnimationCurve m_Curve = null;

    /// <summary>演出の移動時間の形式.</summary>
    [SerializeField]
    private MoveType m_MoveType = MoveType.Time;
    [Header("MoveType.Timeの場合移動時間, MoveType.Speedの場合移動速度")]
    [SerializeField]
    private float m_MoveValue = 0.5f;

    /// <summary>
    /// Time added after travel, during which the line stays at the target before the play ends.
    /// </summary>
    [SerializeField]
    private float m_DeleteWaitTime = 2.0f;

    /// <summary>
    /// Fraction of the total play time spent traveling; UpdateAnimation maps playRate from
    /// 0..m_MoveRate onto 0..1.
    /// </summary>
    private float m_MoveRate = 0.0f;
    private bool m_MoveFlag = false;
    private float m_BaseDistance = 0.0f;
    private float m_RotAngleZ = 0.0f;
    private System.Action<int> m_cbReachedLine = null;
    private int m_LineIndex = 0;

    public static void CreateAndPlay(int lineIndex, Vector2 startPos, Vector2 targetPos, System.Action<int> callback)
    {
        GameObject prefab = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.ColorBombLine);
        if (prefab == null)
        {
            // With no object from the effect list, no line plays and the callback is never called
            // for this index.
            return;
        }

        ColorBombLineAnimator animator = prefab.GetComponent<ColorBombLineAnimator>();
        if (animator == null)
        {
            GameObject.Destroy(prefab);
            return;
        }

        animator.Move(lineIndex, startPos, targetPos, callback);
    }

    private void Awake()
    {
        if (m_RenderGroups != null)
        {
            m_RenderGroups.SetSortingCanvas(m_CanvasKind, m_SortingOrder);
        }
        // Parenting to the canvas and setting this object as its own move target happen once, when
        // the object is first created.
        CanvasOrderList.SetObjectParent(m_CanvasKind, this.gameObject.transform, false);
        this.SetTarget(this.gameObject.transform);
    }

    public void Pop()
    {
        if (m_RenderGroups != null)
        {
            m_RenderGroups.View();
        }
        // Clearing the flag on reuse keeps UpdateAnimation idle until the next Move.
        m_MoveFlag = false;
    }
    public void Push()
    {
        if (m_RenderGroups != null)
        {
            m_RenderGroups.Hide();
        }
    }

    public override void Stop()
    {
        // Returns early when not playing, so the object is put into the cache at most once per
        // play.
        if (!m_IsPlay)
        {
            return;
        }

        m_MoveFlag = false;

        base.Stop();
        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PieceEffectPrefabList.Ids.ColorBombLine, this.gameObject);
    }

    public void Move(int lineIndex, Vector2 startPos, Vector2 targetPos, System.Action<int> callback)
    {
        m_LineIndex = lineIndex;
        m_cbReachedLine = callback;

        // ２点間の距離.
        m_BaseDistance = Vector2.Distance(startPos, targetPos);
        // 回転する.
        m_RotAngleZ = Mathf.Atan2(targetPos.y - startPos.y, targetPos.x - startPos.x) * Mathf.Rad2Deg;

        float pathValue = 0.0f;
        // Example with MoveType.Speed: a distance of 300 at 600 units per second gives 0.5 s. A
        // speed of 0 leaves pathValue at 0.
        if (m_MoveType == MoveType.Time)
        {
            pathValue = m_MoveValue;
        }
        else if (m_MoveValue > 0.0f)
        {
            // 秒/ユーットで移動.
            // 移動値は２点間の距離で割ればいい.
            pathValue = m_BaseDistance / m_MoveValue;
        }

        if (m_LineType == LineType.Moving)
        {
            // A Moving line stays unrotated because UpdateAnimation rotates its curved offset
            // instead. A Scaling line is turned toward the target so its x scale runs along the
            // path.
            this.SetAngle(0.0f);
        }
        else
        {
            this.SetAngle(m_RotAngleZ);
        }

        // 削除待機時間を追加する
        float totalTime = pathValue + m_DeleteWaitTime;

        // 移動割合を設定.
        m_MoveRate = 0.0f;

        // ゼロ除算.
        if (totalTime > 0.0f)
        {
            // With 0.5 s of travel and the default 2.0 s wait, the total is 2.5 s and m_MoveRate
            // is 0.2, so travel takes the first fifth of the play.
            m_MoveRate = pathValue / totalTime;
        }

        if (m_MoveRate <= 0.0f)
        {
            // A zero rate would divide by zero in UpdateAnimation; a rate of 1 makes travel span
            // the whole play instead.
            m_MoveRate = 1.0f;
        }

        m_MoveFlag = true;
        // MoveByTime gets no end callback. Arrival is reported through OnMoveEnd from
        // UpdateAnimation once rate reaches 1.
        this.MoveByTime(startPos, targetPos, totalTime, null);

        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ParticleMove);
    }

    private void OnMoveEnd()
    {
        m_MoveFlag = false;
        // The flag is cleared first so that later updates return early and the callback fires once
        // per Move.
        if (m_cbReachedLine != null)
        {
            m_cbReachedLine(m_LineIndex);
        }
    }

    /// <summary>
    /// 角度を設定する
    /// </summary>
    /// <param name="angleZ"></param>
    private void SetAngle(float angleZ)
    {
        // The transform and the renderer's transform get the same z angle; either one may be
        // absent.
        if (m_TargetTransform != null)
        {
            Vector3 ange = m_TargetTransform.localEulerAngles;
            ange.z = angleZ;
            m_TargetTransform.localEulerAngles = ange;
        }

        if (m_TargetRenderer != null)
        {
            Vector3 angle = m_TargetRenderer.Trans.localEulerAngles;
            // 角度を設定.
            angle.z = angleZ;
            m_TargetRenderer.Trans.localEulerAngles = angle;
        }
    }

    //=====================================
    // PuzzleMoveAnimator
    //=====================================
    /// <summary>
    /// 実際の演出を再生するメソッド. アニメーションの設定など.
    /// </summary>
    /// <param name="deltaTime">フレーム経過時間.</param>
    /// <param name="playRate">再生進捗率.</param>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (!m_MoveFlag) { return; }

        // ゼロ除算対策.
        float rate = 1.0f; 
        if (playRate < m_MoveRate)
        {
            // Example: m_MoveRate 0.2 and playRate 0.1 give a rate of 0.5. From playRate 0.2 on,
            // the rate stays 1.
            rate = playRate / m_MoveRate;
        }

        Vector2 pos;
        // 曲線移動.
        if (m_LineType == LineType.Moving && m_Curve != null)
        {
            pos = Vector3.zero;
            if (rate < 1.0f)
            {
                pos.x += (m_BaseDistance * rate);
                // A curve value c gives an offset of sin(0.9 * PI * c) * m_CurveMax, perpendicular
                // to the path: about 31.6 for c = 0.5 with the default of 32. The offset is then
                // rotated to the path angle and moved to the start point.
                pos.y += Mathf.Sin(m_Curve.Evaluate(rate) * 180.0f * 0.005f * Mathf.PI) * m_CurveMax;
                pos = Quaternion.Euler(0.0f, 0.0f, m_RotAngleZ) * pos;

                pos.x += m_startPosition.x;
                pos.y += m_startPosition.y;
            }
            else
            {
                // At the end, the point snaps exactly to start plus distance and drops any curve
                // offset.
                pos = m_startPosition + m_distance;
            }

        }
        else
        {
            pos = m_startPosition + (m_distance * rate);

            // サイズ伸縮対応.
            if (m_LineType == LineType.Scaling)
            {
                // The x scale is the covered length divided by 100; for example, 200 units gives a
                // scale of 2.
                float scale = Vector2.Distance(m_startPosition, pos) * 0.01f;
                Vector3 scaling;
                if (m_TargetTransform != null)
                {
                    scaling = m_TargetTransform.localScale;
                    scaling.x = scale;
                    m_TargetTransform.localScale = scaling;
                }

                if (m_TargetRenderer != null)
                {
                    scaling = m_TargetRenderer.GetScale();
                    scaling.x = scale;
                    m_TargetRenderer.SetScale(scaling);
                }

                // Y座標を補正する.
                pos.x = m_startPosition.x + (pos.x - m_startPosition.x) * 0.5f;
                // Halving the offset on both axes puts the object midway between the start point
                // and the current point.
                pos.y = m_startPosition.y + (pos.y - m_startPosition.y) * 0.5f;
            }
        }

        this.UpdateTargetPosition(pos);

        if (rate >= 1.0f)
        {
            this.OnMoveEnd();
        }
    }
}
