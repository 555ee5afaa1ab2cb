/*
 * Holds the per-use state of a skill: the piece that fired it, its master data, and target groups
 * indexed by execution step and then by sub index. InitTarget resets all of this, then calls
 * InitExecuteTargetSub before ReserveExecuteTarget, so both hooks can read m_MasterData. Blink,
 * execute and position queries take an exec index, an optional sub index and an optional min
 * index. A negative sub or min index falls back to the wider overload, and an out-of-range index
 * yields null, no action or Vector3.zero. Two counters track running effects and running
 * executions.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象の探索機能を提供する基底クラス
/// これを継承したクラスを作ってスキルを実行します
/// ・直線に消す場合は SkillExecuteLineTargetBase
/// ・周囲/指定した範囲に消す場合は SkillExecuteAreaTargetBase
/// どちらかの基底クラスを継承してください
/// </summary>
public abstract class SkillExecuteTargetBase
{
	//! スキルによって変わる変数などを設定する
	//! @param skillPieceIndex	スキルを使用したピースの添字
	//! @param skillMasterData	スカウトしたスキルのマスターデータ
	public void InitTarget( int skillPieceIndex, SkillMasterData skillMasterData )
	{
		// 探索エラー判定
		isTargetError = false;

		// 実行ターゲット情報
		executeTargetDatas = new List<SkillTargetsData[]>();
		// Resetting here lets one instance be reused for a new skill use without stale targets.
		executeNum = 0;

		m_SkillPieceIndex = skillPieceIndex;
		m_MasterData = skillMasterData;

		// ターゲット指定した実行情報
		reserveTargetIndexes = null;
		// Reserve state is cleared before the subclass hooks run, so ReserveExecuteTarget starts
		// from a null list at use index 0.
		reserveTargetUseIndex = 0;
		searchTargetNum = 0;

		// 実行対象に使うパラメータを初期化
		InitExecuteTargetSub();

		// 実行対象の予約情報を設定
		ReserveExecuteTarget();
	}

	//! スキルピースが使った瞬間の添字
	public int SkillPieceIndex
	{
		get{ return m_SkillPieceIndex; }
	}

	//! 探索がエラーしたか
	public bool isTargetError { get; protected set; }

	//! 実行対象情報
	public List<SkillTargetsData[]> executeTargetDatas { get; protected set; }
	//! 実行まで何番目か
	public int executeNum { get; protected set; }

	//! これまでに探索した数
	protected int searchTargetNum { get; set; }

	//! 探索範囲などが予約してある場合の情報
	protected List<int> reserveTargetIndexes { get; set; }
	//! 予約情報で、すでに使っている場所
	protected int reserveTargetUseIndex { get; set; }

	/// <summary>
	/// Not clamped: IsPlayEffect stays true until every EffectCountUp has a matching
	/// EffectCountDown, and extra downs push the count below zero.
	/// </summary>
	public int execEffectCounter { get; private set; }
	public bool IsPlayEffect
	{
		get
		{
			return execEffectCounter > 0;
		}
	}
	public void EffectCountUp()
	{
		execEffectCounter++;
	}
	public void EffectCountDown()
	{
		execEffectCounter--;
	}

	/// <summary>
	/// Works like execEffectCounter: each ExecuteCountUp needs a matching ExecuteCountDown before
	/// IsExecOn turns false.
	/// </summary>
	public int execCounter{ get; private set; }
	public bool IsExecOn
	{
		get
		{
			return execCounter > 0;
		}
	}
	public void ExecuteCountUp()
	{
		execCounter++;
	}
	public void ExecuteCountDown()
	{
		execCounter--;
	}

	//! 実行位置を点滅させる
	public void BlinkExecuteTarget( int execIndex )
	{
		var dataList = GetDeleteTargetIndexes( execIndex );
		if ( dataList == null ) return;

		for( int i = 0, max = dataList.Length; i < max; ++i )
		{
			// Each group of the step is blinked whole, with minIndex -1.
			BlinkExecuteTarget( dataList[i], -1 );
		}
	}
	//! 実行位置を点滅させる（サブ番号なし）
	public void BlinkExecuteTarget( int execIndex, int subIndex )
	{
		// A negative sub index blinks every group of the step instead of one.
		if ( subIndex < 0 ){ BlinkExecuteTarget( execIndex ); return; }

		BlinkExecuteTarget( GetDeleteTargetIndex( execIndex, subIndex ), -1 );
	}
	//! 実行位置を点滅させる（サブ番号あり）
	public void BlinkExecuteTarget( int execIndex, int subIndex, int minIndex )
	{
		if ( minIndex < 0 ){ BlinkExecuteTarget( execIndex, subIndex ); return; }

		BlinkExecuteTarget( GetDeleteTargetIndex( execIndex, subIndex ), minIndex );
	}
	//! 実行位置を点滅させる
	protected virtual void BlinkExecuteTarget( SkillTargetsData target, int minIndex )
	{
		if ( target == null ) return;
		// A null target from an out-of-range lookup is skipped by the check above.
		target.SetBlink( minIndex );
	}

	//! 点滅を解除する
	public void ResetBlinkExecuteTarget( int execIndex )
	{
		var dataList = GetDeleteTargetIndexes( execIndex );
		if ( dataList == null ) return;

		for( int i = 0, max = dataList.Length; i < max; ++i )
		{
			ResetBlinkExecuteTarget( dataList[i] );
		}
	}
	//! 点滅を解除する（サブ番号あり）
	public void ResetBlinkExecuteTarget( int execIndex, int subIndex )
	{
		if ( subIndex < 0 ){ ResetBlinkExecuteTarget( execIndex ); return; }

		ResetBlinkExecuteTarget( GetDeleteTargetIndex( execIndex, subIndex ) );
	}
	//! 点滅を解除する
	protected virtual void ResetBlinkExecuteTarget( SkillTargetsData target )
	{
		if ( target == null ) return;
		target.ResetBlink();
	}

	//! 添字のidから削除対象のSkillExecTargetDataを返す
	public virtual SkillTargetsData[] GetDeleteTargetIndexes( int execIndex )
	{
		// Both bounds are checked; with 2 steps, execIndex 2 or -1 returns null.
		if ( executeTargetDatas.Count <= execIndex ) return null;
		if ( execIndex < 0 ) return null;
		
		return executeTargetDatas[ execIndex ];
	}

	public virtual SkillTargetsData GetDeleteTargetIndex( int execIndex, int subIndex )
	{
		var dataList = GetDeleteTargetIndexes( execIndex );
		if ( dataList == null ) return null;

		// Out-of-range sub indexes give null rather than throwing.
		if ( subIndex < 0 || subIndex >= dataList.Length ) return null;

		return dataList[ subIndex ];
	}

	//! ターゲットの実行
	public virtual void ExecuteTargets( int execIndex )
	{
		var dataList = GetDeleteTargetIndexes( execIndex );
		if ( dataList == null ) return;

		for( int i = 0, max = dataList.Length; i < max; ++i )
		{
			var targetIndexes = dataList[i].targetIndexes;
			// Groups without index lists are skipped; each inner int[] goes to
			// ExecuteTargetIndexes as one call.
			if( targetIndexes == null ) continue;

			for( int j = 0, num = targetIndexes.Count; j < num; ++j )
			{
				ExecuteTargetIndexes( targetIndexes[j] );
			}
		}
	}
	//! ターゲットの実行（サブ番号あり）
	public virtual void ExecuteTargets( int execIndex, int subIndex )
	{
		if ( subIndex < 0 ){ ExecuteTargets( execIndex ); return; }

		var data = GetDeleteTargetIndex( execIndex, subIndex );
		if( data == null ) return;

		var targetIndexes = data.targetIndexes;
		if( targetIndexes == null ) return;

		for( int j = 0, num = targetIndexes.Count; j < num; ++j )
		{
			ExecuteTargetIndexes( targetIndexes[j] );
		}
	}
	//! ターゲットの実行（サブ番号もあり）
	public virtual void ExecuteTargets( int execIndex, int subIndex, int minIndex )
	{
		if ( minIndex < 0 ){ ExecuteTargets( execIndex, subIndex ); return; }

		var data = GetDeleteTargetIndex( execIndex, subIndex );
		if( data == null ) return;

		// minIndex is bounded by targetNum, so this relies on targetNum matching the number of
		// index arrays in targetIndexes.
		if ( data.targetNum <= minIndex ) return;

		var targetIndexes = data.targetIndexes;
		if( targetIndexes == null ) return;

		ExecuteTargetIndexes( targetIndexes[ minIndex ] );
	}
	
	//! ターゲットの中央位置を取得
	public Vector3 GetTargetCenterPosition( int execIndex )
	{
		// Uses sub index 0 and the group's center rather than a single cell.
		return GetTargetCenterPosition( execIndex, 0, -1 );
	}
	//! ターゲットの中央位置を取得
	public virtual Vector3 GetTargetCenterPosition( int execIndex, int subIndex, int minIndex = -1 )
	{
		var data = GetDeleteTargetIndex( execIndex, subIndex );
		if( data == null ) return Vector3.zero;

		// A negative or too-large minIndex returns the group's center point, or zero if that
		// center has no valid index.
		if ( minIndex < 0 || minIndex >= data.targetNum )
		{
			if ( data.targetCenterPoint.m_Index < 0 ) return Vector3.zero;
			return data.targetCenterPoint.GetBoardPosition();
		}
		
		if ( data.targetIndexes[ minIndex ] == null || data.targetIndexes[ minIndex ].Length == 0 ) return Vector3.zero;
		
		// Otherwise the position of the first cell in that index array is returned.
		return PuzzlePointData.GetBoardPosition( data.targetIndexes[ minIndex ][ 0 ] );
	}


	public virtual Vector3 GetSkillPieceCenterPosition()
	{
		// Uses the index stored at InitTarget, not wherever the piece is now.
		return PuzzlePointData.GetBoardPosition( SkillPieceIndex );
	}

//-----------------------------------------------
	//! 探索対象の初期化系
	protected abstract void InitExecuteTargetSub();
	//! 実行対象の予約情報を設定
	protected abstract void ReserveExecuteTarget();

	//! 検索対象より範囲が広い見た目（とか）追加範囲対象の検索
	public abstract void AddExecuteTarget();

	// 指定範囲を実行（削除か、はたまた多色化か）
	public abstract void ExecuteTargetIndexes( int[] index );
	
	protected SkillMasterData m_MasterData;
	/// <summary>
	/// Stays -1 until InitTarget sets it.
	/// </summary>
	protected int m_SkillPieceIndex = -1;
}
