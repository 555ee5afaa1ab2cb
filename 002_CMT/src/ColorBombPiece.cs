/*
 * Defines the color bomb, a special piece that cannot be swapped and that picks a target color
 * when it fires before handing off to the shared deletion flow. Delete requests, bomb damage and
 * pair activation all pass through SetupState, which moves m_State, and then through Activate,
 * which acts on that state. A pair activation leaves the bomb hidden in INSTANT_KILL, and a later
 * delete or bomb hit can still fire it from there. The wait loop animator is hidden when the bomb
 * fires or the piece is pushed, and restarted on pop.
 */
using UnityEngine;

// カラー爆弾
public class ColorBombPiece : SpecialPiece
{
    [SerializeField]
    PieceLineAnimator m_LineAnimator = null;

    [SerializeField]
    private Animator _animWait;
    private readonly int AnimStateWait = Animator.StringToHash("ColorBombLoop");

    private enum State
    {
        IDLE,
        ACTIVATED,
        DAMAGE_ACTIVATED,    //ダメージ巻き込み発火時
        PAIR_AFFECTION,
        INSTANT_KILL,
    }

    /// <summary>
    /// Reset to IDLE by Initialize; IDLE and INSTANT_KILL are the only states that accept a new
    /// activation.
    /// </summary>
    private State m_State = State.IDLE;

    /// カラー爆弾がターゲットとする色ピースの色
    BasePiece.PieceColor m_targetColor = BasePiece.PieceColor.Error;
    /// <summary>
    /// RandomColor after Initialize. It is replaced by a real color at activation unless
    /// SetTargetColor has already set one.
    /// </summary>
    public override BasePiece.PieceColor GetSpTargetColor
    {
        get { return m_targetColor; }
    }
    
    // スワップ不可
    public override bool MatchableObject
    {
        get { return false; }
    }

    public ColorBombPiece()
        : base()
    {
    }

    private void SetupState(State state)
    {
        // Both activation requests end as ACTIVATED, from IDLE or INSTANT_KILL. A piece in any
        // other state keeps it, so it cannot fire twice.
        switch (state)
        {
            case State.ACTIVATED:
            case State.DAMAGE_ACTIVATED:
                if ((m_State == State.IDLE) || (m_State == State.INSTANT_KILL))
                {
                    m_State = State.ACTIVATED;
                }
                break;
            case State.PAIR_AFFECTION:
                // A pair request is ignored once the bomb is ACTIVATED or INSTANT_KILL.
                if (m_State == State.IDLE)
                {
                    m_State = State.PAIR_AFFECTION;
                }
                break;
            case State.INSTANT_KILL:
            default:
                break;
        }
    }

    private void Activate(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // エフェクトが被らないようにカラー爆弾を消す
        SetDrawState(false);

        // カラー爆弾オフの場合は消えるだけ
        if (IsSpecialBombOff)
        {
            // Returns before the state switch, so no target color is chosen and m_State stays as
            // SetupState left it.
            OnServed();
            return;
        }

        switch (m_State)
        {
            case State.ACTIVATED:
            case State.DAMAGE_ACTIVATED:
                // Fills in a random color only if none was chosen yet, and does it before
                // DeletePiece so the color is already fixed when deletion runs.
                SetupTargetColor();
                DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
                _animWait.gameObject.SetActive(false);
                break;
            case State.PAIR_AFFECTION:
                // The bomb is now hidden but not deleted; INSTANT_KILL still lets DeletePiece or
                // OnDamagedByBomb fire it later.
                m_State = State.INSTANT_KILL;
                break;
        }
    }


    public override void Initialize(int index, BoardObjectData bit = null, PieceColor col = PieceColor.RandomColor)
    {
        base.Initialize(index, bit, col);
        // The bomb carries no color of its own; only m_targetColor is used when it fires.
        ThisPieceColor = PieceColor.Error;

        m_targetColor = BasePiece.PieceColor.RandomColor;
        m_State = State.IDLE;
    }

    protected override void InitializeStatus()
    {
        base.InitializeStatus();
        m_kind = PuzzleSetting.BoardBitType.ColorBomb;
    }

    protected override void SetAlpha(float alpha)
    {
        base.SetAlpha(alpha);
        if (null != m_LineAnimator)
        {
            m_LineAnimator.SetAlpha(alpha);
        }
    }

    protected override void SetBaseAlpha(float alpha)
    {
        base.SetBaseAlpha(alpha);
        if (null != m_LineAnimator)
        {
            m_LineAnimator.SetBaseAlpha(alpha);
        }
    }

    protected override Animator CreateGenerateAnimation()
    {
        m_GeneratePrefabId = PieceEffectPrefabList.Ids.ColorBombGenerate;
        GameObject anime =
            SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(m_GeneratePrefabId);
        if (null != anime)
        {
            anime.transform.SetParent(gameObject.transform, false);
            anime.transform.localPosition = Vector3.zero;
            return anime.GetComponent<Animator>();
        }
        return null;
    }

    protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
    {
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetColorBombPieceData(animationName);
    }

    protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
    {
        return CreateDeleteAnimation(PieceEffectPrefabList.Ids.ColorBombDelete);
    }

    // 他のピースにより爆破を受けたとき。
    public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        if (IsDeleted)
        {
            return false;
        }
        // Refuses when the bomb is neutralized or has already fired; only IDLE and INSTANT_KILL
        // get past this check.
        if ((NeutralizeBomb)
            || ((m_State != State.IDLE) && (m_State != State.INSTANT_KILL)))
        {
            return false;
        }
        // Picks the color here, so SetupTargetColor leaves it unchanged.
        m_targetColor = GetRandomPieceColor();
        SetupState(State.DAMAGE_ACTIVATED);
        Activate(convergeTargetIndex, kindOfDamagedPiece);
        return true;
    }

    protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        // Same guard as in OnDamagedByBomb, so a repeated delete request on a fired bomb does
        // nothing.
        if ((m_State != State.IDLE) && (m_State != State.INSTANT_KILL))
        {
            return;
        }
        SetupState(State.ACTIVATED);
        Activate(convergeTargetIndex, kindOfDeletedPiece);
    }

    // 土管などに引っかかった時などに実行する(爆弾巻き込みのスコア処理などはしない)
    public override bool ForceExecuteBomb(bool isCheck = false)
    {
        // With isCheck true it only returns true; otherwise it fires through DeletePiece with the
        // ColorBomb kind.
        if (false == isCheck)
        {
            DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.ColorBomb);
        }
        return true;
    }

    // ペアアクティベート
    public void PairActivated()
    {
        // Moves an IDLE bomb to PAIR_AFFECTION, which Activate turns into INSTANT_KILL without
        // deleting the piece.
        SetupState(State.PAIR_AFFECTION);
        Activate(-1);
    }


    public override void OnEndAnimationForSynthesizeDelete()
    {
        base.OnEndAnimationForSynthesizeDelete();
    }

    public void SetTargetColor(PieceColor col)
    {
        m_targetColor = col;
    }

    private void SetupTargetColor()
    {
        // RandomColor and Error both mean no color has been chosen yet.
        if ((m_targetColor == BasePiece.PieceColor.RandomColor)
            || (m_targetColor == BasePiece.PieceColor.Error))
        {
            m_targetColor = GetRandomPieceColor();
        }
    }

    public override void ChangeDefaultLayer()
    {
        base.ChangeDefaultLayer();
        if (null != m_LineAnimator)
        {
            m_LineAnimator.ChangeDefaultLayer();
        }
    }

    public override void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
    {
        base.ChangeLayer(canvasKind);
        if (null != m_LineAnimator)
        {
            m_LineAnimator.ChangeLayer(canvasKind);
        }
    }

    public override void Push()
    {
        base.Push();
        if (null != m_LineAnimator)
        {
            m_LineAnimator.Push();
        }
        
        // 無条件に非表示
        _animWait.gameObject.SetActive(false);
    }

    public override void Pop()
    {
        base.Pop();
        if (null != m_LineAnimator)
        {
            m_LineAnimator.Pop();
        }
        
        // 無条件に表示
        _animWait.gameObject.SetActive(true);
        // Restarts the ColorBombLoop state by its hash, so the loop begins again after a pop.
        _animWait.Play(AnimStateWait);
    }
}
