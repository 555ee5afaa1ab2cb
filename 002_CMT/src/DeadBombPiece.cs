/*
 * Defines the dead bomb, a matchable colored piece with a turn counter shown by a separately
 * created bomb renderer. Initialize builds that renderer once and sets the counter to
 * BOMB_BURST_TURN. Each OnEndTurn then lowers the counter by one, unless the piece is bound or was
 * created or released from bind in that turn. When the counter reaches zero, SetBombTurn sets the
 * shared IsBurstBomb flag and plays a burst effect; at five or fewer it loops a warning animation.
 * Layer changes and push/pop are passed to the bomb renderer.
 */
using UnityEngine;

//デッドボム
public class DeadBombPiece : BasePiece
{
    private const int BOMB_BURST_DEFAULT_TURN = 9;

    // 爆弾のターンが0になるとTrueになる
    public static bool IsBurstBomb { get; set; }

    [SerializeField]
    GameObject m_BombSrcPrefab = null;
    [SerializeField]
    Transform m_BombRendererParent = null;
    
    /// <summary>
    /// Created lazily in Initialize and kept across later reinitializations; every user checks it
    /// for null.
    /// </summary>
    GimmickBombRenderer m_BombRenderer = null;

    /// <summary>
    /// Counter value at or below which the warning animation loops.
    /// </summary>
    private const int LIMIT_TURN = 5;
    
    AppAnimationBase m_LimitAnimation = null;

    [SerializeField]
    GameObject m_BurstAnimationPrefab = null;

    [SerializeField]
    private float m_LimitAnimationTime = 0.5f;

    /// <summary>
    /// Set by Initialize and ReleaseFromBind so that the next OnEndTurn skips one decrement. It is
    /// cleared by OnPrepareTurn or by that skip.
    /// </summary>
    protected bool m_GeneratedInTurn = false;

    /// <summary>
    /// Shared by all dead bombs; Initialize uses it as the starting counter.
    /// </summary>
    static private int m_BombBurstTurn = BOMB_BURST_DEFAULT_TURN;

    public static int BOMB_BURST_TURN
	{
	    set
		{
			// Zero or a negative value falls back to the default, so setting -3 stores 9.
			if(value <= 0)
			{
	        	m_BombBurstTurn = BOMB_BURST_DEFAULT_TURN;
			}
			else
			{
				m_BombBurstTurn = value;
			}
	    }

	    get { return m_BombBurstTurn; }
	}

	public override bool IsTargetOfColorOrSynthsize
    {
        get { return true; }
    }

    public override bool MatchableObject
    {
        get { return true; }
    }

    /////////////////////////////////////////////////////////
    //      初期化      //
    /////////////////////////////////////////////////////////
    #region initialized

    public override void Initialize(int index, BoardObjectData bit = null, BasePiece.PieceColor col = BasePiece.PieceColor.RandomColor)
    {
		// Runs only while no renderer exists, so repeated Initialize calls reuse the one already
		// built.
		if ((null == m_BombRenderer) && (null != m_BombSrcPrefab))
		{
			var prefab = Instantiate(m_BombSrcPrefab);
			m_BombRenderer = prefab.GetComponent<GimmickBombRenderer>();
			
			if (null == m_BombRenderer)
			{
				// A prefab without GimmickBombRenderer is discarded and the field stays null, so
				// the next Initialize tries again.
				Destroy(prefab);
			}
			else if (null != m_BombRendererParent)
			{
                prefab.transform.SetParent(m_BombRendererParent, false);
			}
            if (null != m_BombRenderer)
            {
                m_LimitAnimation = m_BombRenderer.LimitAnimation;
            }
		}
		
        base.Initialize(index, bit, col);

        if (null != m_BombRenderer)
        {
            m_BombRenderer.SetColor(ThisPieceColor);
        }

        if (null != m_LimitAnimation)
        {
            m_LimitAnimation.Stop();
        }

        // Keeps the first OnEndTurn from counting down a bomb created in the same turn.
        m_GeneratedInTurn = true;

        SetBombTurn(BOMB_BURST_TURN);
    }

    protected override void InitializeStatus()
    {
        // Does not call the base version; kind and category are set here alone.
        m_kind = PuzzleSetting.BoardBitType.DeadBomb;
        m_category = PieceCategory.MatchPiece;
    }

    #endregion

    /////////////////////////////////////////////////////////
    //      表示設定      //
    /////////////////////////////////////////////////////////
    #region Render

    protected override void SetAlpha(float alpha)
    {
        base.SetAlpha(alpha);

        if (null != m_BombRenderer)
        {
            m_BombRenderer.SetAlpha(alpha);
        }
    }

    //アルファ値設定
    protected override void SetBaseAlpha(float alpha)
    {
        base.SetBaseAlpha(alpha);

        {
            if (null != m_BombRenderer)
            {
                // Alpha only toggles the bomb renderer's visibility: any nonzero value shows it
                // and zero hides it.
                m_BombRenderer.SetVisible(0 != alpha);
            }
        }
    }

    override public void InitializePieceColor(BasePiece.PieceColor col)
    {
        base.InitializePieceColor(col);

        if (null != m_BombRenderer)
        {
            m_BombRenderer.SetColor(ThisPieceColor);
        }
    }
    #endregion

    /////////////////////////////////////////////////////////
    //     ピース削除に際したアニメーション生成、再生  //
    /////////////////////////////////////////////////////////
    #region Delete_Animation

    protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
    {
        if ( PuzzleSetting.ObjectDeleteKind.Skill == kindOfDeletedPiece ){
            return CreateDeleteAnimation( PieceEffectPrefabList.Ids.NormalDeleteBySkill );
        } else {
            return CreateDeleteAnimation( PieceEffectPrefabList.Ids.NormalDelete );
        }
    }

    protected override void PlayAnimationForDelete(bool spDelete, int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None, bool disable = true)
    {
        base.PlayAnimationForDelete(spDelete, convergeTargetIndex, kindOfDeletedPiece, disable);
        
        // Drawing is switched back on after the base delete animation has started.
        SetDrawState(true);

    }
    
    #endregion    
    
    public void AddBombTurn(int value)
    {
        if (null == m_BombRenderer)
        {
            return;
        }

        // Works from the counter held by the renderer. For example, turn 2 with value -3 gives -1,
        // which SetBombTurn clamps to 0 and bursts.
        SetBombTurn(m_BombRenderer.Turn + value);
    }

    public void SetBombTurn(int value)
    {
        if (null == m_BombRenderer)
        {
            return;
        }

        // Keeps the counter between 0 and 99.
        if (value < 0) { value = 0; }
        else if (value > 99) { value = 99; }

        m_BombRenderer.SetTurn(value);

        if (0 >= value)
        {
            // The flag is static and shared by all dead bombs; this method only ever sets it to
            // true.
            IsBurstBomb = true;
            Burst();
        }

        if (null != m_LimitAnimation)
        {
            // Example: going from 6 down to 5 starts the loop, and a later rise back to 6 stops
            // it.
            if (LIMIT_TURN >= value)
            {
                m_LimitAnimation.Play(m_LimitAnimationTime, 1f, -1, 0f);
            }
            else
            {
                m_LimitAnimation.Stop();
            }
        }
    }

    private bool Burst()
    {
        if (null == m_BurstAnimationPrefab)
        {
            return false;
        }
        var prefab = Instantiate(m_BurstAnimationPrefab);
        if (null == prefab)
        {
            return false;
        }
        var anime = prefab.GetComponent<AppAnimationBase>();
        if (null == anime)
        {
            Destroy(prefab);
            return false;
        }
        CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, prefab.transform, false);
        // Placed under the front effect canvas at the renderer's local position scaled by 0.01.
        prefab.transform.localPosition = ThisRenderer.GetLocalPosition() * 0.01f;
        anime.Play(1f, 1f, 1, 0.0f);
        SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().DelayPlayBrier(true, 1f, true);

        return true;
    }

    public override void OnPrepareTurn()
    {
        base.OnPrepareTurn();
        m_GeneratedInTurn = false;
    }

    public override void OnEndTurn()
    {
        base.OnEndTurn();

        // A bound bomb keeps its count.
        if (IsBind)
        {
            return;
        }
        
        // ターン開始と終了で、バインドが切れ
        // アクティベートしてない状態の、爆弾が爆発しないようにチェック。
        if (m_GeneratedInTurn)
        {
            m_GeneratedInTurn = false;
            return;
        }

        AddBombTurn(-1);
    }

    protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // Every delete of this piece scores BombDamage at its cell before the shared delete runs.
        m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.BombDamage, 1, false);
        DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
    }

    public override void ReleaseFromBind()
    {
        // Only a bound piece is released, so the skip flag is never set for an unbound one.
        if (!IsBind)
        {
            return;
        }
        base.ReleaseFromBind();
        // バインドから脱出したターンは爆弾のターンを減らさない
        m_GeneratedInTurn = true;
    }

	public override void ChangeDefaultLayer()
	{        
        if (null != m_BombRenderer)
        {
            m_BombRenderer.ReSetSortingOrder();
        }
	}
	
	public override void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		if (null != m_BombRenderer)
        {
			m_BombRenderer.SetSortingCanvas(canvasKind);
		}
	}

	public override void Push()
	{
		base.Push();

        if (null != m_BombRenderer)
        {
            m_BombRenderer.SetEnable(false);
        }
	}
	
	public override void Pop()
	{
		base.Pop();

        if (null != m_BombRenderer)
        {
            m_BombRenderer.SetEnable(true);
        }
	}
}
