/*
 * Plays one skill's visual sequence: a start effect once, an execute effect for each target, an
 * optional wait between targets, then an end effect, after which the object destroys itself.
 * Callers are expected to call Initialize and SetSkillMasterData before Play, because the
 * OnSkillExecute coroutine reads ExecTiming from the master data. The coroutine and the per-frame
 * UpdateAnimation talk through fields: OnSkillExecuteEnd raises m_SkillExecEndCounter, which the
 * coroutine waits on. Effect callbacks clear m_SkillStart, which the coroutine polls, and
 * m_SkillEndFlag passes control to UpdateAnimation to start the end effect. Between targets,
 * IsMatchingTime is raised and must be cleared by outside code before the sequence continues.
 * SkillTargetsData holds groups of board indexes and blinks, resets or searches them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パズルのアニメーション管理クラス
/// </summary>
public class SkillAnimator : AppAnimationBase
{
	protected PuzzleBoardManager 			m_boardManager;					// ボード管理クラス
	protected SkillMasterData 				m_SkillMasterData;				// スキルマスター
	protected SkillExecuteTargetBase		m_SkillExecTargetBase;			// スキル対象クラス
	protected int							m_SkillExecIndex;				// スキル実行インデックス
	/// <summary>
	/// Counts finished execute steps. The coroutine compares it with i + 1 and with executeNum to
	/// decide when to move on.
	/// </summary>
	private int								m_SkillExecEndCounter;			// スキル実行終了カウンタ

	/// <summary>
	/// A default that Initialize overwrites.
	/// </summary>
	private CanvasOrderList.CanvasKind m_CanvasId = CanvasOrderList.CanvasKind.EffectFrontArea;

	/// <summary>
	/// スキル開始エフェクトURL
	/// </summary>
	private GameObject 						m_SkillStartEffectPrefab;
	/// <summary>
	/// スキル開始エフェクト
	/// </summary>
	private SkillEffectAnimator				m_SkillStart;
	/// <summary>
	/// スキル実行エフェクトURL
	/// </summary>
	private GameObject 						m_SkillExecSrcPrefab;
	/// <summary>
	/// スキル実行遅延時間
	/// </summary>
	private float							m_SkillExecDelayTime;
	/// <summary>
	/// スキル終了エフェクトURL
	/// </summary>
	private GameObject 						m_SkillEndEffectPrefab;
	/// <summary>
	/// スキル終了エフェクト
	/// </summary>
	private SkillEffectAnimator				m_SkillEnd;

	/// <summary>
	/// スキル終了フラグ
	/// </summary>
	private bool 							m_SkillEndFlag;

	/// <summary>
	/// スキルのマッチに合わせて落ちるかどうか
	/// </summary>
	public bool                             IsMatchingTime;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="startPrefab">スキル開始プレハブ</param>
	/// <param name="execPrefab">スキル実行プレハブ</param>
	/// <param name="execDelay">スキル実行遅延時間</param>
	/// <param name="endPrefab">スキル終了プレハブ</param>
	public void Initialize( CanvasOrderList.CanvasKind canvasId, GameObject startPrefab, GameObject execPrefab, float execDelay, GameObject endPrefab )
	{
		m_CanvasId = canvasId;
		// 親の設定
		CanvasOrderList.SetObjectParent( m_CanvasId, this.gameObject.transform, false );
		// スキル開始
		m_SkillStartEffectPrefab = startPrefab;
		// スキル実行
		m_SkillExecSrcPrefab = execPrefab;
		// Used only when the master data's timing is Time and the value is above zero.
		m_SkillExecDelayTime = execDelay;
		// スキル終了
		m_SkillEndEffectPrefab = endPrefab;
	}

	/// <summary>
	/// スキルのマスターをセット
	/// </summary>
	public void SetSkillMasterData( int skillId )
	{
		// Must come before Play, because OnSkillExecute reads ExecTiming from this object.
		m_SkillMasterData = SkillMasterData.GetMasterData( skillId );
	}

	/// <summary>
	/// 再生
	/// </summary>
	public virtual void Play( float delayTime = 0f , Action m_SkillEndCallBack = null )
	{
		// ボード管理クラスの取得
		m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// 再生終了イベントにスキル終了通知を登録
		OnStopEvent = m_SkillEndCallBack;
		IsMatchingTime = false;
		m_SkillEndFlag = false;
		// These resets let a new Play start clean.
		m_SkillExecEndCounter = 0;
		// 再生
		base.Play( 1f, 1f, -1, delayTime );

		// A null result sends the coroutine straight to the miss effect.
		m_SkillExecTargetBase = SkillExecUtils.CreateExecuteTargetClass( SkillPiece.ExecutePointData.m_Index, m_SkillMasterData );

		if( m_SkillExecTargetBase != null)
		{
			// Prepares the first target. The coroutine adds each later one after its wait.
			m_SkillExecTargetBase.AddExecuteTarget();
		}
		m_SkillExecIndex = 0;

		StartCoroutine( OnSkillExecute() );
	}

	/// <summary>
	/// 再生処理
	/// </summary>
	/// <param name="deltaTime">メインループからの経過時間（秒）</param>
	/// <param name="playRate">再生率</param>
	protected override void UpdateAnimation( float deltaTime, float playRate )
	{
		// スキル終了エフェクト
		if( m_SkillEndFlag )
		{
			// Cleared first so the end effect is started only once.
			m_SkillEndFlag = false;
			m_SkillEnd = PlaySkillEffect( m_SkillEndEffectPrefab, 0, OnEndEffectEnd, false );
			if( m_SkillEnd == null )
			{
				// With no end prefab, the skill finishes at once.
				OnEndEffectEnd();
			}
		}
	}

	/// <summary>
	/// スキル実行の更新処理
	/// </summary>
	/// <param name="deltaTime">メインループからの経過時間（秒）</param>
	/// <param name="playRate">再生率</param>
	protected virtual bool UpdateSkillExecute( float deltaTime, float playRate )
	{
		return (playRate >= 1f);
	}

	/// <summary>
	/// 終了
	/// </summary>
	protected override void OnFinish()
	{
		base.OnFinish();
		// Unity destroys the object later in the frame, so the layer reset below still runs.
		GameObject.Destroy( this.gameObject );
		// パズルピースのレイヤーをデフォルトにする処理
		m_boardManager.ChangePieceLayerOnDefaultView();
	}

	/// <summary>
	/// スキル開始エフェクト終了
	/// </summary>
	protected virtual void OnStartEffectEnd()
	{
		if( m_SkillStart != null )
		{
			// Setting the field to null is the signal that the coroutine's wait loops poll for.
			m_SkillStart.CancelEvent();
			m_SkillStart = null;
		}
	}

	/// <summary>
	/// スキル実行処理
	/// </summary>
	protected IEnumerator OnSkillExecute()
	{
		// One wait object is reused for every polling loop in this coroutine.
		var wait = new UnityEngine.WaitForEndOfFrame();
		this.m_SkillExecEndCounter = 0;
		var timing = m_SkillMasterData.ExecTiming;

		// 対象クラスが無いとかだったら処理をおとす
		bool error = (m_SkillExecTargetBase == null);
		bool onStartPlayed = false;
		if( !error )
		{
			int successCounter = 0;
			for( int i = 0, max = m_SkillExecTargetBase.executeNum; i < max; i++ )
			{
				// Stays null when the target is in error or the prefab gives no effect, and the
				// next check handles that case.
				SkillEffectAnimator execSrc = null;
				// 操作可能な対象がいなければしない
				if (m_SkillExecTargetBase.isTargetError == false)
				{
					// 始動エフェクトも初回のみ
					if(onStartPlayed == false)
					{
						onStartPlayed = true;
						m_SkillStart = PlaySkillEffect( m_SkillStartEffectPrefab, 0, OnStartEffectEnd, false );
						// Stays at zero frames when the start prefab is null, because
						// PlaySkillEffect then returns null.
						while(m_SkillStart != null)
						{
							yield return wait;
						}
					}
					successCounter++;
					// Uses m_SkillExecIndex rather than i, so skipped targets do not use up an
					// effect index.
					execSrc = PlaySkillEffect( m_SkillExecSrcPrefab, m_SkillExecIndex, OnSkillExecuteEnd, true );
					m_SkillExecIndex++;
				}

				// 次へ（エフェクトがない時）
				if( execSrc == null )
				{
					// Counts the step as finished by hand so the counter waits below still add up
					// to executeNum.
					OnSkillExecuteEnd();
				}

				// ターゲットの時間差生成場合は間を空ける
				if( i < max - 1 )
				{
					// 指定さてている間後に実行されるタイミングの場合
					if(timing == CardSkillDefine.SkillExecDelayTiming.Time && m_SkillExecDelayTime > 0)
					{
						yield return new WaitForSeconds( m_SkillExecDelayTime );
					}
					// マッチによって実行されるタイミングの場合はマッチが終わったらマッチを見に行くようにする
					if( timing == CardSkillDefine.SkillExecDelayTiming.MatchAndFall )
					{
						// 今回実行されるスキルの対象となるピースがスキルの挙動を終わるまでは待つ
						while( this.m_SkillExecEndCounter < i + 1 )
						{
							yield return wait;
						}
						// そもそもマッチングの処理を動かしてるか
						while( m_SkillExecTargetBase.IsExecOn )
						{
							yield return wait;
						}

						// マッチしたかどうかを見に行く
						IsMatchingTime = true;

						while(IsMatchingTime)
						{
							yield return wait;
						}
					}
					// The next target is added only after the wait, so it sees the board after the
					// previous target resolved.
					m_SkillExecTargetBase.AddExecuteTarget();

				}
			}

			// 全部のスキルの挙動が起動するのを待つ
			while( m_SkillExecEndCounter < m_SkillExecTargetBase.executeNum )
			{
				yield return wait;
			}
			// 最後に起動したスキルの挙動が終わるのを待つ
			while( m_SkillExecTargetBase.IsPlayEffect )
			{
				yield return wait;
			}

			// そもそもマッチングの処理を動かしてるか
			while( m_SkillExecTargetBase.IsExecOn )
			{
				yield return wait;
			}

			// 成功カウンタが０だったらスキルが実行してないので失敗表示
			error = (successCounter <= 0);
		}

		// スキル対象クラスの作成失敗 || スキルエフェクトクラスの作成失敗 || スキル実行ブロックの作成失敗
		if( error )
		{
			// 失敗
			m_SkillStart = PlaySkillEffect( SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().GetSkillMissEffectSrcPrefab(), 0, OnStartEffectEnd, false );
			while( m_SkillStart != null )
			{
				yield return wait;
			}
		}
		// きっと終わるであろう
		m_SkillEndFlag = true;
	}

	/// <summary>
	/// スキル実行終了
	/// </summary>
	public void OnSkillExecuteEnd()
	{
		// Only the first step to end in a run releases the exec piece, because the counter is
		// reset in Play and at the start of the coroutine.
		if( m_SkillExecEndCounter <= 0 )
		{
			SkillPiece.ReleaseExecPiece();
		}
		m_SkillExecEndCounter++;
	}

	/// <summary>
	/// スキル終了エフェクト終了
	/// </summary>
	protected virtual void OnEndEffectEnd()
	{
		if( m_SkillStart != null )
		{
			m_SkillStart.CancelEvent();
			m_SkillStart = null;
		}
		if( m_SkillEnd != null )
		{
			m_SkillEnd.CancelEvent();
			m_SkillEnd = null;
		}
		// Ends the whole skill. Any start or end effect still referenced has its event cancelled
		// first so it cannot call back later.
		OnFinish();
	}

	/// <summary>
	/// Instantiates the prefab at the origin, gives it the target data and index, attaches the
	/// callback and plays it. It returns null for a null prefab or a missing SkillEffectAnimator,
	/// and callers treat null as "no effect" and run the callback themselves.
	/// </summary>
	protected SkillEffectAnimator PlaySkillEffect( GameObject prefab, int index, Action onNextEvent, bool isTargetPositioning )
	{
		if ( prefab == null )
		{
			return null;
		}

		SkillEffectAnimator execSrc = null;
		GameObject	effectGameObject = null;

		// プレハブからオブジェクトを生成
		effectGameObject = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;

		if ( effectGameObject != null )
		{
			// オブジェクトからスキルエフェクト処理クラスを取得
			execSrc = effectGameObject.GetComponent<SkillEffectAnimator>();
		}

		if ( execSrc != null )
		{
			// パラメータの設定
			execSrc.SetSkillParam( m_SkillExecTargetBase,index,isTargetPositioning );

			execSrc.OnNextEvent = onNextEvent;
			// 再生
			execSrc.Play();
		}
		else if ( effectGameObject != null )
		{
			// クラスがない場合はオブジェクトを削除する
			GameObject.Destroy( effectGameObject );
		}

		return execSrc;
	}

}

/// <summary>
/// スキル対象のデータ
/// </summary>
public class SkillTargetsData
{
	/// <summary>
	/// 対象の中心位置
	/// </summary>
	public PuzzlePointData targetCenterPoint { get; private set; }
	/// <summary>
	/// 対象の位置リスト
	/// </summary>
	public List<int[]> targetIndexes { get; private set; }
	/// <summary>
	/// 対象数
	/// </summary>
	public int targetNum { get; private set; }

	/// <summary>
	/// 対象位置の中心位置を設定
	/// </summary>
	public void SetCenter( int index )
	{
		// 中心位置を作成
		targetCenterPoint = new PuzzlePointData( index );
	}

	/// <summary>
	/// 対象位置を一つだけ追加
	/// </summary>
	public void AddTargetIndex( int index )
	{
		// Wraps the single index as a one-element group.
		AddTargetIndexes( new int[]{ index } );
	}

	/// <summary>
	/// 対象位置を複数追加
	/// </summary>
	public void AddTargetIndexes( int[] indexes )
	{
		// Null or empty groups are ignored, so targetNum counts only non-empty groups.
		if ( indexes == null || indexes.Length <= 0 ) { return; }
		// nullならば作る
		if ( targetIndexes == null ) { targetIndexes = new List<int[]>(); }
		targetIndexes.Add( indexes );
		// Kept equal to the list count, and the loops below use it as their bound.
		targetNum = targetIndexes.Count;
	}

	/// <summary>
	/// 点滅を設定
	/// </summary>
	public void SetBlink()
	{
		if ( targetIndexes == null ) { return; }
		for ( int i = 0; i < targetNum; i++ )
		{
			// Null entries are skipped.
			if ( targetIndexes[i] == null ) { continue; }
			SkillExecUtils.BlinkTargetBoards( targetIndexes[i] );
		}
	}

	/// <summary>
	/// リストのインデックスで点滅設定
	/// </summary>
	/// <param name="index">リスト上のインデックス値</param>
	public void SetBlink( int index )
	{
		if ( targetIndexes == null ) { return; }
		// An index at or past targetNum does nothing, and any negative index blinks all groups.
		if ( index >= targetNum )  { return; }
		if ( index < 0 ) { SetBlink(); return; }
		if ( targetIndexes[index] == null ) { return; }
		SkillExecUtils.BlinkTargetBoards( targetIndexes[index] );
	}

	/// <summary>
	/// 点滅のリセットを設定
	/// </summary>
	public void ResetBlink()
	{
		if ( targetIndexes == null ) { return; }
		for ( int i = 0; i < targetNum; i++ )
		{
			if ( targetIndexes[i] == null ) { continue; }
			SkillExecUtils.ResetTargetBoards( targetIndexes[i] );
		}
	}

	/// <summary>
	/// 対象のインデックスが含まれているか
	/// </summary>
	public bool ContainsTarget( int index )
	{
		// Scans every group in a straight line and returns true at the first match. With no groups
		// it returns false.
		if ( targetIndexes == null ) { return false; }
		for ( int i = 0; i < targetNum; i++ )
		{
			if ( targetIndexes[i] == null ) { continue; }
			var target = targetIndexes[i];
			for ( int j = 0, max = target.Length; j < max; j++ )
			{
				if ( target[j] == index )
				{
					return true;
				}
			}
		}
		return false;
	}
}
