/*
 * Plays named motion kinds as sequences: each kind maps to a CharactorMotionPlayData whose entries
 * play in order, each for its own loop count. Play(kind) starts entry 0. When the base reports a
 * finished motion, OnFinishMotion replays it, moves to the next entry or stops. Stop clears the
 * kind so the same kind can start again.
 */
using UnityEngine;

public class Live2DCharactor :Live2DModelBase
{
	public enum MotionKind
	{
		None = -1,
		Idle,
		Combo,
		Clear,
		GameOver,
	};
  
	[SerializeField]
	private CharactorMotionPlayData[] m_MotionPlayDatas = null;
	/// <summary>
	/// None means no kind is active; Play ignores a request for the current kind, so Stop and
	/// PlayAwakeMotion reset this first.
	/// </summary>
	private MotionKind m_MotionKind = MotionKind.None;

	// 再生中のモーションデータ
	private CharactorMotionPlayData m_CurrentPlayData = null;

	// 再生中のインデックス
	private int m_CurrentPlayIndex = 0;

	/// <summary>
	/// Returns the first entry whose kind matches, or null when the array is null, empty or has no
	/// match.
	/// </summary>
	private CharactorMotionPlayData GetMotionPlayData( MotionKind kind )
	{
		if( m_MotionPlayDatas == null ||
			m_MotionPlayDatas.Length <= 0 ){
			return null;
		}

		for( int i = 0, imax = m_MotionPlayDatas.Length; i < imax; ++i ){
			if( m_MotionPlayDatas[i].m_Kind == kind ){
				return m_MotionPlayDatas[i];
			}
		}
		return null;
	}
	
	protected override void PlayAwakeMotion ()
	{
		m_MotionId = -1;
		m_MotionKind = MotionKind.None;
		Play( (MotionKind)m_AwakeMotionId );
	}

	public void Play( MotionKind m_Kind )
	{
		if( m_MotionKind == m_Kind ){
			return;
		}

		m_MotionKind = m_Kind;
		m_CurrentPlayData = GetMotionPlayData( m_Kind );

		// 初期化
		m_CurrentPlayIndex = 0;

		if( m_CurrentPlayData == null ){
			return;
		}

		Live2DPlayData data = m_CurrentPlayData.GetPlayData( m_CurrentPlayIndex );

		if( data == null ){
			return;
		}

		Play( data.m_MotionId, data.m_LoopCount );
	}

	protected override void Stop ()
	{
		m_MotionKind = MotionKind.None;
		m_CurrentPlayData = null;
		m_CurrentPlayIndex = 0;
		base.Stop ();
	}

	/// <summary>
	/// For an entry with loop count 3 the motion replays twice, then on the third finish the index
	/// advances; a negative count never reaches 0, so that entry repeats forever.
	/// </summary>
	protected override void OnFinishMotion ()
	{
		if( m_LoopCount > 0 ){
			m_LoopCount--;
		}

		// ループ中
		if( m_LoopCount != 0 ){
			if( OnLoopEvent != null ){
				OnLoopEvent();
			}
			UpdateMotion(0);
			return;
		}

		// インデックスを進める
		m_CurrentPlayIndex++;

		// Past the last entry GetPlayData returns null, so the sequence ends in Stop.
		Live2DPlayData data = m_CurrentPlayData == null ? null : m_CurrentPlayData.GetPlayData( m_CurrentPlayIndex );

		if( data != null ){
			Play( data.m_MotionId, data.m_LoopCount );
			return;
		}

		// このモーションは終わった。。
		Stop();	
	}
}
