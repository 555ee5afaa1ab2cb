/*
 * Flies a skill-piece creation effect from a world position to a board cell, then turns that
 * cell's piece into a skill piece. Instances come from and go back to the shared effect cache:
 * CreateAndPlay takes one and starts MoveByTime, while Pop and Push show or hide it as the cache
 * hands it out or stores it. SelfDestroy returns it to the cache only after Delete has been
 * requested and playback is no longer running. Play time is the move time plus a wait time, and
 * the curve is covered in the first part.
 */
using UnityEngine;

public class SkillPieceCreateAnimator : PuzzleMoveAnimator, IPuzzleObjectCasheGroup {

    [SerializeField]
    private RenderGroups m_RenderGroups;

    [SerializeField]
    private CanvasOrderList.CanvasKind m_CanvasKind = CanvasOrderList.CanvasKind.EffectBackArea;

    [SerializeField]
    private int m_SortingOrder = 1;

    [SerializeField]
    private float m_MoveTime = 0.5f;

    [SerializeField]
    private float m_DeleteWaitTime = 2.0f;

    private int m_TargetPieceIndex = 0;

    private float m_MoveRate = 0;

    [SerializeField]
    private CurveUtils.AppAnimationCurve m_CurrentMoveCurve;

    private float m_RotAngleZ = 0;

    private void Awake() {
        if (m_RenderGroups != null) {
            m_RenderGroups.SetSortingCanvas(m_CanvasKind, m_SortingOrder);
        }
        // Parenting to the canvas for m_CanvasKind and targeting its own transform makes the base
        // animator move this object.
        CanvasOrderList.SetObjectParent(m_CanvasKind, this.gameObject.transform, false);
        SetTarget(this.gameObject.transform);
    }

    public void Pop() {
        if (m_RenderGroups != null) {
            m_RenderGroups.View();
        }
        // Both flags are cleared so that a reused instance starts with no pending move or delete.
        m_MoveFlag = false;
        m_DeleteFlag = false;
    }

    public void Push() {
        if (m_RenderGroups != null) {
            m_RenderGroups.Hide();
        }
        m_MoveFlag = false;
        m_DeleteFlag = false;
    }

    public override void Stop() {
        base.Stop();
        // This only caches the object if Delete was requested earlier and playback is not running.
        SelfDestroy();
    }

    public void Delete() {
        m_DeleteFlag = true;
        SelfDestroy();
    }

    public void SelfDestroy() {
        // Without a delete request the object stays where it is. While playing, caching is put off
        // until Stop calls this again.
        if (!m_DeleteFlag) {
            return;
        }
        if (m_IsPlay) {
            return;
        }
        //アニメーターのキャッシュ登録
        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PieceEffectPrefabList.Ids.SkillPieceGenerate, this.gameObject);
    }

    public static SkillPieceCreateAnimator CreateAndPlay(int targetIndex, Vector3 startWorldPosition) {
        var instance = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.SkillPieceGenerate);
        if (instance == null) {
            return null;
        }
        var componet = instance.GetComponent<SkillPieceCreateAnimator>();
        // A cached object that lacks this component is destroyed, not reused, and the caller gets
        // null.
        if (componet == null) {
            GameObject.Destroy(instance);
            return null;
        }
        componet.MoveByTime(targetIndex, startWorldPosition);
        return componet;
    }

    private bool m_MoveFlag = false;

    private bool m_DeleteFlag = false;

    public bool IsMoving {
        get {
            return m_MoveFlag;
        }
    }

    public void MoveByTime(int targetIndex, Vector3 startWorldPosition) {
        m_MoveFlag = true;
        m_DeleteFlag = false;
        UpdateTargetWorldPosition(startWorldPosition);
        var startPosition = GetTargetPosition();
        var endPosition = PuzzlePointData.GetBoardPosition(targetIndex);
        m_TargetPieceIndex = targetIndex;

        BasePiece piece = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetPieceByIndex(targetIndex);
        if (piece != null) {
            // The target piece, if there is one, is reserved for change as soon as the effect
            // starts.
            piece.ReserveChangePiece();
        }

        // Example: 0.5 / (0.5 + 2.0) = 0.2, so the move takes the first fifth of playback.
        m_MoveRate = m_MoveTime / (m_MoveTime + m_DeleteWaitTime);
        // A zero move time gives 0. Using 1 instead avoids dividing by zero in UpdateAnimation.
        if (m_MoveRate <= 0) {
            m_MoveRate = 1.0f;
        }

        m_RotAngleZ = Mathf.Atan2(endPosition.y - startPosition.y, endPosition.x - startPosition.x) * Mathf.Rad2Deg;

        m_CurrentMoveCurve.Set(startPosition, endPosition);

        // The base timer runs for move plus wait, so the effect stays visible for m_DeleteWaitTime
        // after it arrives.
        MoveByTime((Vector2)startPosition, (Vector2)endPosition, m_MoveTime + m_DeleteWaitTime, null);
    }

    private void OnMoveEnd() {
        m_MoveFlag = false;
        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangeNormalToSpecialPiece(m_TargetPieceIndex, PuzzleSetting.BoardBitType.Skill, false);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate) {

        if (!m_MoveFlag) {
            return;
        }

        float moveRate = 1.0f;
        if (playRate < m_MoveRate) {
            // With m_MoveRate 0.2, a playRate of 0.1 gives 0.5, which is halfway along the curve.
            moveRate = playRate / m_MoveRate;
        }

        Vector3 position = Vector3.zero;
        if (moveRate < 1) {
            position = m_CurrentMoveCurve.Evaluate(moveRate);
        } else {
            position = m_CurrentMoveCurve.EndPosition;
        }

        UpdateTargetPosition(position);

        if (moveRate >= 1) {
            // OnMoveEnd clears m_MoveFlag. The board change therefore happens once, and later
            // frames return early.
            OnMoveEnd();
        }
    }

    protected override void UpdateTargetPosition(Vector3 position) {
        //移動
        base.UpdateTargetPosition(position);
    }

}
