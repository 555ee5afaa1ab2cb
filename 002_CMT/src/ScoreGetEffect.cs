/*
 * Shows a score number that floats upward from a board cell, fades out, and then goes back to the
 * effect cache instead of being destroyed. The static side holds two pieces of state shared by
 * every instance: a per-cell counter that staggers effects landing on the same cell, and a
 * round-robin seed that shifts each new effect's position. Initialize must run before the
 * board-index overload of CreateAndPlay, and EndTurn clears the per-cell counters. Each instance
 * remembers its start position and effect id in Play, then moves and fades the number in
 * UpdateAnimation, and hands itself back to the cache under that id in OnFinish.
 */
using UnityEngine;

//=============================================================================
/**
 * スコア獲得だよ！いえーい！
 */
//=============================================================================
public class ScoreGetEffect : AppAnimationBase, IPuzzleObjectCasheGroup
{
    [SerializeField, Header( "アニメーション時間" )]
    protected float m_AnimationTime = 1f;
    [SerializeField, Header( "上昇距離" )]
    protected float m_UpDistance = 32f;
    /// <summary>
    /// ビューワー
    /// </summary>
    protected NumberViewer m_Viewer = null;
    /// <summary>
    /// ビューを配置しているエフェクトＩＤ
    /// </summary>
    protected PieceEffectPrefabList.Ids m_ViewEffectId = PieceEffectPrefabList.Ids.None;
    /// <summary>
    /// ビューの表示位置
    /// </summary>
    protected Vector3 m_ViewPosition;

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Initialize()
    {
        // Keeps an existing array, so a second Initialize call does not throw away the counters.
        if( m_positionInFrame == null )
        {
            m_positionInFrame = new int[99];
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
    /// ターン終了
    /// </summary>
    public static void EndTurn()
    {
        if( m_positionInFrame == null ) { return; }
        // Zeroes every per-cell counter, so delays on the next turn start from 0 again.
        for( int i = 0, max = m_positionInFrame.Length; i < max; ++i )
        {
            m_positionInFrame[i] = 0;
        }
    }

    /// <summary>
    /// 生成と演出開始
    /// </summary>
    public static ScoreGetEffect CreateAndPlay( PieceEffectPrefabList.Ids effectId, int score, int boardIndex )
    {
        if( score <= 0 ) { return null; }
        // The index also picks the counter slot, so it must fall inside the array that Initialize
        // allocated.
        if( boardIndex < 0 || boardIndex >= m_positionInFrame.Length ) { return null; }
        // 生成位置が出る位置によって遅延させる
        float delayTime = m_positionInFrame[boardIndex] * 0.05f;
        // The count goes up after the delay is read, so repeat hits on one cell get delays of 0,
        // 0.05 and 0.1 seconds, and so on.
        m_positionInFrame[boardIndex]++;
        Vector3 position = PuzzlePointData.GetBoardPosition( boardIndex );
        // 横位置、縦位置に関してはラウンドロビンで似たような位置の集中パターンを軽減する
        position.x +=  ( m_randomPositionSeed & 3 ) * 8f - 16f;
        // The seed's low two bits give x offsets of -16, -8, 0 and +8 with y drops of 8, 16, 24
        // and 32. For example, seed 2 gives x+0 and y-24.
        position.y -= (( m_randomPositionSeed & 3 ) + 1 ) * 8f;
        // The seed wraps inside 0..15, and because only its low two bits are used, the offset
        // pattern repeats every four effects.
        m_randomPositionSeed = ( m_randomPositionSeed + 1 ) & 15;
        return CreateAndPlay( effectId, score, position, delayTime );
    }

    /// <summary>
    /// 生成と演出開始
    /// </summary>
    public static ScoreGetEffect CreateAndPlay( PieceEffectPrefabList.Ids effectId, int score, Vector3 position, float delayTime = 0f )
    {
        if( score <= 0 ) { return null; }
        // エフェクトオブジェクトを生成
        GameObject baseObject = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject( effectId );
        // Returns null when the effect list produced nothing for this id.
        if( baseObject == null ) { return null; }
        // エフェクトコンポーネントを取得
        ScoreGetEffect effector = baseObject.GetComponent<ScoreGetEffect>();
        if( effector == null )
        {
            // An object without this component is destroyed here rather than kept.
            Object.Destroy( baseObject );
            return null;
        }
        // 演出開始
        // 親の設定
        CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.EffectFrontArea, baseObject.transform, false );
        // Play runs after the object is reparented, so SetViewPosition works in the effect canvas
        // it now lives in.
        effector.Play( effectId, score, position, delayTime );
        return effector;
    }

    /// <summary>
    /// ビューワーコンポーネントの取得
    /// </summary>
    protected NumberViewer ThisViewer
    {
        get
        {
            // Fetched once and then cached. Play and UpdateAnimation read m_Viewer directly only
            // after this getter has filled it in.
            if( m_Viewer == null )
            {
                m_Viewer = base.gameObject.GetComponent<NumberViewer>();
            }
            return m_Viewer;
        }
    }

    /// <summary>
    /// 演出開始
    /// </summary>
    public virtual void Play( PieceEffectPrefabList.Ids effectId, int score, Vector3 position, float delayTime )
    {
        m_ViewEffectId = effectId;
        if( ThisViewer != null )
        {
            m_Viewer.SetValue( score, false, false );
            m_Viewer.SetViewPosition( position );
            // The number starts fully transparent, so it stays hidden until the first
            // UpdateAnimation call sets its alpha.
            m_Viewer.SetAlpha( 0f );
        }
        // Stored so that every update offsets from the original position instead of adding up
        // movement.
        m_ViewPosition = position;

        base.Play( m_AnimationTime, 1f, 1, delayTime );
    }

    /// <summary>
    /// 演出更新
    /// </summary>
    protected override void UpdateAnimation( float deltaTime, float playRate )
    {
        if( ThisViewer == null ) { return; }
        // プラス分の位置
        Vector3 diffPosition = m_ViewPosition;
        // The number rises linearly with playRate. For example, playRate 0.5 with the default 32
        // gives 16 units up, while alpha drops to 0.5.
        diffPosition.y += m_UpDistance * playRate;
        // 設定
        m_Viewer.SetViewPosition( diffPosition );
        m_Viewer.SetAlpha( 1f - playRate );
    }

    /// <summary>
    /// 破棄
    /// </summary>
    protected override void OnFinish()
    {
        // The stored effect id chooses which cache bucket gets this object back.
        base.OnFinish();
        // 破棄の代わりにキャッシュ
        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject( m_ViewEffectId, base.gameObject );
    }

    #region IPuzzleObjectCasheGroupの実装

    /// <summary>
    /// グループから取ってくるときの初期化
    /// </summary>
    public void Push()
    {
        if( ThisViewer != null )
        {
            // Hides the number.
            m_Viewer.SetEnable( false );
        }
    }

    /// <summary>
    /// グループから取ってくるわけではない時の初期化
    /// </summary>
    public void Pop()
    {
        if( ThisViewer != null )
        {
            // Shows the number again.
            m_Viewer.SetEnable( true );
        }
    }

    #endregion

    /// <summary>
    /// ランダムを偏らせないためのシード
    /// </summary>
    private static int m_randomPositionSeed = 0;
    /// <summary>
    /// フレームごとの出力位置リスト
    /// </summary>
    private static int[] m_positionInFrame = null;
}
