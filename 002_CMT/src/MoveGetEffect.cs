/*
 * Shows a floating number for moves gained, rising and fading over m_AnimationTime. When it ends,
 * it reports the value through a callback and returns its object to the effect list cache. The
 * board-index CreateAndPlay staggers effects that land on the same cell within a turn and shifts
 * each one by a cycling offset. It then defers to the position overload, which builds the object,
 * reparents it and calls Play. Initialize must run before the board-index overload, since that
 * overload indexes m_positionInFrame; EndTurn zeroes the per-cell counters and Release drops them.
 */
using UnityEngine;
using System;

/// <summary>
/// 手数獲得演出クラス
/// </summary>
public class MoveGetEffect : AppAnimationBase, IPuzzleObjectCasheGroup
{
	[SerializeField]
	[Header("アニメーション時間")]
	float m_AnimationTime = 1f;

	[SerializeField]
	[Header("上昇距離")]
	float m_UpDistance = 32f;

	/// <summary>
	/// Shared by every instance and cycles 0..15, but only its low two bits pick the offset, so the
	/// pattern repeats every four effects.
	/// </summary>
	static int m_randomPositionSeed;

	NumberViewer m_Viewer;
	Vector3 m_ViewPosition;
	int m_ViewValue;
	/// <summary>
	/// Cleared after its first call, so the gained moves are reported at most once, whichever of
	/// finish, destroy or Push comes first.
	/// </summary>
	Action<int> m_ConfirmCallback = null;
	
	/// <summary>
	/// 同フレームエフェクト
	/// </summary>
	static int[] m_positionInFrame = null;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public static void Initialize() 
	{
		// 獲得演出フレーム内ポジションインデックスリスト作成
		if( m_positionInFrame == null ) {
			// One counter per board cell, counting effects started on that cell since the last
			// EndTurn.
			m_positionInFrame = new int [ 99 ];
		}
		m_randomPositionSeed = 0;
	}

	/// <summary>
	/// 解放
	/// </summary>
	public static void Release() 
	{
		m_positionInFrame = null;
		m_randomPositionSeed = 0;
	}

	/// <summary>
	/// フレーム終了要求
	/// </summary>
	public static void EndTurn() 
	{
		// フレーム同位置獲得演出用インデックスリストクリア
		if( m_positionInFrame == null ) {
			return;
		}
		for( int i = 0, max = m_positionInFrame.Length ; i < max ; i ++ ) {
			m_positionInFrame [ i ] = 0;
		}
	}

	/// <summary>
	/// 演出表示
	/// </summary>
	public static MoveGetEffect CreateAndPlay( int addmove, int boardIndex, Action<int> callback ) 
	{
		if( addmove <= 0 ) {
			return null;
		}

		// Rejects cells outside the counter array before indexing it.
		if( boardIndex < 0 || boardIndex >= m_positionInFrame.Length ) {
			return null;
		}

		// 遅延時間の計算
		float delayRate = m_positionInFrame [ boardIndex ] * 0.05f;

		// 同位置獲得演出用インデックスをインクリメント
		m_positionInFrame [ boardIndex ] ++;

		// The n-th effect on a cell this turn waits n*0.05, so the third one waits 0.1.
		Vector3 vec = PuzzlePointData.GetBoardPosition( boardIndex );
		// Offset example: low bits 0 give x -16 and y -8; low bits 3 give x +8 and y -32.
		vec.x += ( m_randomPositionSeed & 3 ) * 8f - 16f;
		vec.y -= ( ( m_randomPositionSeed & 3 ) + 1 ) * 8f;
		m_randomPositionSeed = ( m_randomPositionSeed + 1 ) & 15;
		return CreateAndPlay( addmove, vec, callback, delayRate );
	}

	/// <summary>
	/// 演出表示
	/// </summary>
	public static MoveGetEffect CreateAndPlay( int addmove, Vector3 position, Action<int> callback, float delayTime = 0f ) 
	{
		// 獲得手数がない
		if( addmove <= 0 ) {
			return null;
		}

		// 獲得演出オブジェクトを作成
		GameObject obj = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject( PieceEffectPrefabList.Ids.GetTurnPlus );
		if( obj == null ) {
			return null;
		}

		// 獲得演出本体取得
		MoveGetEffect anime = obj.GetComponent<MoveGetEffect>();
		if( anime == null ) {
			GameObject.Destroy( obj );
			return null;
		}

		// 親オブジェクト変更
		CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.EffectFrontArea, obj.transform, false );

		anime.Play( addmove, position, delayTime, callback );

		return anime;
	}

	NumberViewer ThisViewer 
	{
		get 
		{
			if( m_Viewer == null ) {
				// Looked up once and cached for later frames.
				m_Viewer = base.gameObject.GetComponent<NumberViewer>();
			}
			return m_Viewer;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Destroying the object mid-animation still delivers the moves.
		ConfirmAddMove();
	}
	
	/// <summary>
	/// 演出開始
	/// </summary>
	public void Play( int addmove, Vector3 position, float delayTime, Action<int> callback ) 
	{
		if( ThisViewer != null ) {
			m_Viewer.SetValue( addmove );
			m_Viewer.SetViewPosition( position );
			// Starts invisible; UpdateAnimation then sets alpha to 1 - playRate.
			m_Viewer.SetAlpha( 0f );
		}
		
		m_ViewPosition = position;
		m_ViewValue = addmove;
		m_ConfirmCallback = callback;

		// One loop at normal speed after the given delay.
		Play( m_AnimationTime, 1f, 1, delayTime );
	}

	/// <summary>
	/// 演出更新
	/// </summary>
	protected override void UpdateAnimation(float deltaTime, float playRate) 
	{
		if( ThisViewer == null ) {
			return;
		}

		// 浮き表示
		Vector3 position = m_ViewPosition;
		// At playRate 0.5 the number sits m_UpDistance/2 (16 by default) above its start, with
		// alpha 0.5.
		position.y += m_UpDistance * playRate;
		m_Viewer.SetViewPosition( position );

		// 透明度
		m_Viewer.SetAlpha( 1f - playRate );
	}

	/// <summary>
	/// 演出終了
	/// </summary>
	protected override void OnFinish() 
	{
		base.OnFinish();

		// Reports the moves before the object goes back into the effect list cache for reuse
		// instead of being destroyed.
		ConfirmAddMove();

		// キャッシュ
		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject( PieceEffectPrefabList.Ids.GetTurnPlus, base.gameObject );
	}

	/// <summary>
	/// 追加ターン数確定
	/// </summary>
	void ConfirmAddMove() 
	{
		if( m_ConfirmCallback != null ) {
			m_ConfirmCallback( m_ViewValue );
		}
		m_ConfirmCallback = null;
	}

	/// <summary>
	/// スレーブ
	/// </summary>
	public void Push() 
	{
		// Push reports the gained moves immediately and hides the number; Pop only shows it again,
		// so the callback does not repeat.
		ConfirmAddMove();

		if( ThisViewer != null ) {
			m_Viewer.SetEnable( false );
		}
	}

	/// <summary>
	/// スレーブ復帰
	/// </summary>
	public void Pop() 
	{
		if( ThisViewer != null ) {
			m_Viewer.SetEnable( true );
		}
	}
}
