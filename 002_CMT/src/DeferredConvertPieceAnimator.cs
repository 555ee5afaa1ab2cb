/*
 * Moves a pooled effect object along a curve from a start world position to a board cell, then
 * calls back so the caller converts the piece at that cell. The public MoveByTime stores the piece
 * data and callback, marks the target piece as reserved, and starts one base timed animation
 * lasting move time plus delete wait time. UpdateAnimation plays the curve during the first part
 * of that time and calls OnMoveEnd when the curve ends. Pop and Push show or hide the render
 * groups for reuse, and Delete hands the object back to the effect cache once it is no longer
 * playing.
 */
using UnityEngine;

public class DeferredConvertPieceAnimator : PuzzleMoveAnimator, IPuzzleObjectCasheGroup {
	public delegate void ConvertPieceDel( int index, BoardObjectData data, bool isSkill );

	[SerializeField]
	private CanvasOrderList.CanvasKind	m_CanvasKind	= CanvasOrderList.CanvasKind.EffectBackArea;
	[SerializeField]
	private int				m_SortingOrder	= 1;

	[SerializeField]
	private RenderGroups	m_RenderGroups;

	//移動開始
	private int				m_TargetPieceIndex;
	private float			m_MoveRate;
	[SerializeField]
	private float			m_MoveTime			= 0.5f;
	[SerializeField]
	private float			m_DeleteWaitTime	= 2.0f;
	[SerializeField]
	private CurveUtils.AppAnimationCurve	m_CurrentMoveCurve;
	private float			m_RotAngleZ;
	private bool			m_DeleteFlag;

	private bool	m_MoveFlag;

	public bool IsMoving {
		get{ return m_MoveFlag; }
	}

	private BoardObjectData data;
	private PuzzleBoardManager mng;
	private bool isNewRandom;

	private ConvertPieceDel convertDel;

	/// <summary>
	/// Puts the object on its canvas layer and makes its own transform the base animator's move
	/// target, so base position updates move this object.
	/// </summary>
	private void Awake() {
		
		if( m_RenderGroups != null ) {
			m_RenderGroups.SetSortingCanvas( m_CanvasKind, m_SortingOrder );
		}		
		CanvasOrderList.SetObjectParent( m_CanvasKind, this.gameObject.transform, false );
		SetTarget( this.gameObject.transform );
	}

	public void Pop() {
		if( m_RenderGroups != null ) {
			m_RenderGroups.View();
		}

		m_MoveFlag	= false;
		m_DeleteFlag	= false;
	}

	//開放
	public void Push() {
		if( m_RenderGroups != null ) {
			m_RenderGroups.Hide();
		}

		m_MoveFlag	= false;
		m_DeleteFlag	= false;
	}

	//! 停止
	public override void Stop() {
		base.Stop();
		SelfDestroy();
	}

	//! 削除
	public void Delete() {
		m_DeleteFlag = true;
		SelfDestroy();
	}

	//! いらないリソース削除
	public void SelfDestroy() {
		//削除フラグがたっていなければなにもしない
		if( m_DeleteFlag == false ){
			// Delete and Stop both lead here, and nothing is cached unless Delete has set the
			// flag.
			return;
		}
		
		//再生中なら何もしない
		if( m_IsPlay ){
			return;
		}
		
		//死亡
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject( PieceEffectPrefabList.Ids.BomScoreTableUp, this.gameObject );
	}

	//移動開始
	public void MoveByTime( int targetIndex, Vector3 startWorldPosition, BoardObjectData _data, ConvertPieceDel _convertDel) {
		// The start position is applied first because the private MoveByTime reads it back through
		// GetTargetPosition as the curve start.
		data = _data;
		UpdateTargetWorldPosition( startWorldPosition );

		m_TargetPieceIndex	= targetIndex;
		convertDel = _convertDel;

		MoveByTime();
	}

	//時間で移動
	private void MoveByTime() {
		m_MoveFlag	= true;
		m_DeleteFlag	= false;

		Vector3			lStartPos	= GetTargetPosition();
		Vector3			lTargetPos;
		int			lIndex;
		BasePiece		lPiece;

		lTargetPos = PuzzlePointData.GetBoardPosition( m_TargetPieceIndex );

		lIndex = m_TargetPieceIndex;
		lPiece = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetPieceByIndex( lIndex );
		if( lPiece != null ){
			// Reserves the target piece for a change that the callback performs later.
			lPiece.ReserveChangePiece();
		}

		// Share of total play time spent moving, for example 0.5 / (0.5 + 2.0) = 0.2, so the curve
		// finishes at 20% and the remaining time is waiting; a zero result falls back to 1.
		m_MoveRate =  m_MoveTime / ( m_MoveTime + m_DeleteWaitTime );
		if( m_MoveRate <= 0.0f ) {
			m_MoveRate = 1.0f;
		}

		m_RotAngleZ = Mathf.Atan2( lTargetPos.y - lStartPos.y, lTargetPos.x - lStartPos.x ) * Mathf.Rad2Deg;

		m_CurrentMoveCurve.Set( lStartPos, lTargetPos );
		base.MoveByTime( lStartPos, lTargetPos, this.m_MoveTime + this.m_DeleteWaitTime );
	}
	
	//移動終了
	private void OnMoveEnd() {
		// Clearing the flag makes later updates return early, so the callback fires once per move.
		m_MoveFlag = false;

		ConvertPiece();
	}

	private void ConvertPiece() {
		if( convertDel != null) {
			convertDel( m_TargetPieceIndex, data, false );
		}
	}

	//アニメーション更新
	protected override void UpdateAnimation( float deltaTime, float playRate ) {
		if( m_MoveFlag == false ){
			return;
		}

		float	lMoveRate	= 1.0f;
		if( playRate < m_MoveRate ) {
			// Rescales play progress to curve progress, for example playRate 0.1 with m_MoveRate
			// 0.2 gives 0.5, the curve midpoint.
			lMoveRate = playRate / m_MoveRate;
		}

		Vector3			lPos = Vector3.zero;

		if( lMoveRate < 1.0f ) {
			lPos	= m_CurrentMoveCurve.Evaluate( lMoveRate );
		} else {
			lPos	= m_CurrentMoveCurve.EndPosition;
		}

		UpdateTargetPosition( lPos);

		//移動終了
		if( lMoveRate >= 1.0f ) {
			OnMoveEnd();
		}
	}

	protected override void UpdateTargetPosition( Vector3 position ) {
		base.UpdateTargetPosition( position );
	}
}
