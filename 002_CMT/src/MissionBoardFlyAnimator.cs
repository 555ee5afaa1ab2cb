/*
 * Plays an effect that flies from a board position to a mission target, then tells the mission
 * board and target that it has arrived. CreateAndPlay takes an instance from the shared effect
 * cache. Init fixes the destination from the mission target, and MoveByTime starts one timed
 * playback covering both the flight and a trailing wait. UpdateAnimation spends the first part of
 * that playback travelling and calls OnMoveEnd on arrival. Stop hands the object back to the
 * cache, and Pop and Push show or hide it while cached.
 */
using UnityEngine;

/// <summary>ミッションボードの飛んでくる演出</summary>
public class MissionBoardFlyAnimator : PuzzleMoveAnimator, IPuzzleObjectCasheGroup
{
    // チェッカーボードと対象のミッションボード
    private MissionBoard m_MissionBoard = null;
    private MissionTarget m_MissionTarget = null;

    [SerializeField] private RenderGroups m_RenderGroups = null;

    // 追加値
    private float m_SkillGaugeAddValue = 0.0f;

    [SerializeField] private CanvasOrderList.CanvasKind m_CanvasKind = CanvasOrderList.CanvasKind.EffectFrontArea;
    [SerializeField] private int m_SortingOrder = 1;

    //目的地の地
    Vector3 m_LocalTargetPosition = Vector3.zero;

    [SerializeField] private float m_MoveTime = 0.5f;
    [SerializeField] private float m_DeleteWaitTime = 2.0f;

    private float m_MoveRate = 0.5f;

    private bool m_MoveFlag = false;

    [SerializeField] private AnimationCurve m_Curve;
    [SerializeField] private float m_CurveMax = 32.0f;

    private float m_BaseDistance = 0.0f;

    private float m_RotAngleZ = 0.0f;

    // 挙動を監視
    private bool m_IsExecute = false;

    /// <summary>外から作成</summary>
    public static void CreateAndPlay(Vector3 startBoardPosition, MissionBoard missionBoard, MissionTarget missionTarget, float addValue)
    {
        if (missionBoard == null)
        {
            return;
        }

        if (missionTarget == null)
        {
            return;
        }

        // A null result ends the call without playing anything. A clone without this component is
        // destroyed rather than left in the scene.
        GameObject cloneObj = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.MissionBoardFxFly);
        if (cloneObj == null)
        {
            return;
        }

        MissionBoardFlyAnimator animator = cloneObj.GetComponent<MissionBoardFlyAnimator>();
        if (animator == null)
        {
            GameObject.Destroy(cloneObj);
            return;
        }

        animator.Init(missionBoard, missionTarget);
        animator.MoveByTime(startBoardPosition, addValue);
    }

    private void Init(MissionBoard missionBoard, MissionTarget missionTarget)
    {
        m_MissionBoard = missionBoard;

        // 対象をセット
        m_MissionTarget = missionTarget;

        // 描画キャンバスと順番を設定
        if (m_RenderGroups != null)
        {
            m_RenderGroups.SetSortingCanvas(m_CanvasKind, m_SortingOrder);
        }

        // 親変更
        gameObject.transform.SetParent(m_MissionTarget.transform, false);
        // At zero local position under the mission target, the world position saved next is the
        // target's own. Restoring it after the move under the canvas keeps the object over the
        // target, and that local position, scaled by POSITION_COEFFICIENT, becomes the
        // destination.
        gameObject.transform.localPosition = Vector3.zero;

        // ローカルのスケールを維持
        // 座標系を保つためworldの位置を一時的に保存
        Vector3 savePosition = gameObject.transform.position;
        // 親子関係の変更
        CanvasOrderList.SetObjectParent(m_CanvasKind, gameObject.transform, false);
        // Worldの位置を元に戻す
        gameObject.transform.position = savePosition;

        // 目的地のローカル座標を設定しておく
        m_LocalTargetPosition = gameObject.transform.localPosition * POSITION_COEFFICIENT;

        //ターゲットのトランスフォーム登録
        SetTarget(gameObject.transform);
        // 動きを止める
        m_MoveFlag = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        RemoveExecute();
    }

    public void Pop()
    {
        if (m_RenderGroups != null)
        {
            m_RenderGroups.View();
        }
        // Showing the renderers does not restart movement; only MoveByTime sets m_MoveFlag again.
        m_MoveFlag = false;
    }

    public void Push()
    {
        if (m_RenderGroups != null)
        {
            m_RenderGroups.Hide();
        }
        m_MoveFlag = false;

        RemoveExecute();
    }

    // エフェクトを途中で終了したいとき
    public override void Stop()
    {
        // Only a playing effect reaches base.Stop and is handed back to the cache.
        if (IsPlaying == false)
        {
            return;
        }
        base.Stop();

        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PieceEffectPrefabList.Ids.MissionBoardFxFly, gameObject);
    }

    private void AddExecute(float addValue)
    {
        if (m_IsExecute == true)
        {
            return;
        }
        m_IsExecute = true;
    }

    private void RemoveExecute()
    {
        if (m_IsExecute == false)
        {
            return;
        }
        m_IsExecute = false;
    }

    // 移動
    public void MoveByTime(Vector3 startBoardPosition, float addValue)
    {
        //演出の移動ON
        m_MoveFlag = true;

        AddExecute(addValue);
        UpdateTargetPosition(startBoardPosition);

        // start is read back from the target after UpdateTargetPosition has placed it at
        // startBoardPosition.
        Vector3 start = GetTargetPosition();
        Vector3 end = m_LocalTargetPosition;

        // Fraction of the playback spent travelling. With the defaults 0.5 and 2.0 it is 0.5 / 2.5
        // = 0.2, so the effect arrives at a fifth of the playback and the rest is the delete wait.
        m_MoveRate = m_MoveTime / (m_MoveTime + m_DeleteWaitTime);

        // A zero move time would give 0 here and a division by zero in UpdateAnimation, so the
        // whole playback becomes travel instead.
        if (m_MoveRate <= 0.0f)
        {
            m_MoveRate = 1.0f;
        }


        m_BaseDistance = Vector2.Distance(start, end);

        // シュッと移動するために、その方向を取得しておく
        m_RotAngleZ = Mathf.Atan2(end.y - start.y, end.x - start.x) * (180.0f / Mathf.PI);


        // MoveByTimeでMoveの徐々に移動をしていきつつ、
        MoveByTime((Vector2)start, (Vector2)end, m_MoveTime + m_DeleteWaitTime, null);
    }

    // ミッションボード演出終了時の処理
    private void OnMoveEnd()
    {
        //演出の移動OFF
        m_MoveFlag = false;

        //目的地のミッションボードで演出終了コールバック
        if (m_MissionBoard != null)
        {
            m_MissionBoard.EndAnimation();
        }

        //ミッションターゲットに演出終了を通知
        if (m_MissionTarget != null)
        {
            // 止めると不整合が起きるので、ミッションターゲットに任せる
            m_MissionTarget.PlayAnimation();

            // 変動していない場合、最終的な値をセットしとく
            m_MissionTarget.SetViewValue();
        }

        RemoveExecute();
    }

    /// <summary>更新</summary>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // OnMoveEnd, Pop and Push all clear m_MoveFlag. Updates after arrival or while cached
        // therefore do nothing, and OnMoveEnd runs once per flight.
        if (m_MoveFlag == false)
        {
            return;
        }

        float moveRate = 1;
        //playRate=0～0.5　moveRate=0～1　0～1は大体2倍の速度で動いてることになるので
        //playRate=0.5～1　moveRate=0　止まる

        if (playRate < m_MoveRate)
        {
            // With m_MoveRate 0.2, playRate 0.1 gives moveRate 0.5, and from playRate 0.2 onward
            // moveRate stays 1.
            moveRate = playRate / m_MoveRate;
        }

        if (m_Curve != null)
        {
            Vector3 targetMoveVal = Vector3.zero;
            // x follows the curve while y advances linearly, which bends the path. At moveRate
            // 0.5, y is half way and x is at m_Curve.Evaluate(0.5) of the horizontal distance.
            targetMoveVal.x += m_distance.x * m_Curve.Evaluate(moveRate);
            targetMoveVal.y += (m_distance * moveRate).y;

            targetMoveVal.x += m_startPosition.x;
            targetMoveVal.y += m_startPosition.y;

            UpdateTargetPosition(targetMoveVal);
        }
        else
        {
            // 徐々に移動！
            base.UpdateAnimation(deltaTime, moveRate);
        }

        if (1 <= moveRate)
        {
            OnMoveEnd();
        }
    }
}
