/*
 * Passes display operations for a bomb gimmick piece on to up to four parts: a base renderer, a
 * second renderer, a turn-number viewer and a particle renderer. Each operation skips any part
 * that isn't assigned. The piece color chooses a sprite from the PuzzleAnimeDataList singleton.
 * The other methods set the turn count, alpha, visibility, enable state and sorting canvas on
 * every present part. MainRenderer, Turn and LimitAnimation expose parts to callers.
 */
using UnityEngine;

public class GimmickBombRenderer : MonoBehaviour {
    [SerializeField]
    private AppRenderer m_BaseRenderer = null;
    [SerializeField]
    private AppRenderer m_AddRenderer = null;
    [SerializeField]
    private NumberViewer m_TurnNumber = null;
    [SerializeField]
    private AppAnimationBase m_LimitAnimation = null;
    [SerializeField]
    private AppParticleRenderer m_ParticleRenderer = null;

    public AppRenderer MainRenderer { get { return m_BaseRenderer; } }
    /// <summary>
    /// Reads the value back from the number viewer, so it is 0 whenever no viewer is assigned.
    /// </summary>
    public int Turn { get {
            if (m_TurnNumber != null) return m_TurnNumber.CurrentNum;
            return 0;
        } }
    public AppAnimationBase LimitAnimation { get { return m_LimitAnimation;} }

    public void SetColor(BasePiece.PieceColor color)
    {
        // The sprite is looked up by the color cast to a byte. When the lookup returns null, both
        // renderers keep their current sprite.
        var sprite = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetDeadBombFlowerSprite((byte)color);

        if (sprite != null)
        {
			// Both renderers get the same sprite, so they always show the same flower.
			if (m_BaseRenderer != null) m_BaseRenderer.SetSprite(sprite, true);
			if (m_AddRenderer  != null) m_AddRenderer.SetSprite(sprite, true);
        }
    }

    public void SetTurn(int turn)
    {
        if (m_TurnNumber != null)
            m_TurnNumber.SetValue(turn, false, false);
    }

    public void SetAlpha(float alpha)
    {
        if (m_BaseRenderer != null) m_BaseRenderer.SetAlpha(alpha);
        if (m_AddRenderer  != null) m_AddRenderer.SetAlpha(alpha);
        if (m_TurnNumber   != null) m_TurnNumber.SetAlpha(alpha);
        // Particles have no alpha of their own here, so they are shown only at full opacity. For
        // example, alpha 0.5 hides them and 1.0 shows them.
        if (m_ParticleRenderer != null) m_ParticleRenderer.IsRendererEnable = (alpha >= 1.0f);
    }

    public void SetVisible(bool flag)
    {
        // Unlike SetAlpha, this sets the renderers' base alpha. When showing, it also calls
        // ReSetColor on both renderers; hiding leaves their color alone.
        if (flag)
        {
            if (m_BaseRenderer != null) { m_BaseRenderer.SetBaseAlpha(1); m_BaseRenderer.ReSetColor(); }
            if (m_AddRenderer  != null) { m_AddRenderer.SetBaseAlpha(1); m_AddRenderer.ReSetColor(); }
            if (m_TurnNumber   != null) m_TurnNumber.SetAlpha(1);
            if (m_ParticleRenderer != null) m_ParticleRenderer.IsRendererEnable = true;
        }
        else
        {
            if (m_BaseRenderer != null) m_BaseRenderer.SetBaseAlpha(0);
            if (m_AddRenderer  != null) m_AddRenderer.SetBaseAlpha(0);
            if (m_TurnNumber   != null) m_TurnNumber.SetAlpha(0);
            if (m_ParticleRenderer != null) m_ParticleRenderer.IsRendererEnable = false;
        }
    }

    public void SetEnable(bool flag)
    {
        // Only switches the parts' enable flags and leaves the alpha values untouched, which
        // SetVisible does not.
        if (m_BaseRenderer != null) m_BaseRenderer.IsRendererEnable = flag;
        if (m_AddRenderer  != null) m_AddRenderer.IsRendererEnable = flag;
        if (m_TurnNumber   != null) m_TurnNumber.SetEnable(flag);
        if (m_ParticleRenderer != null) m_ParticleRenderer.IsRendererEnable = flag;
    }

    public void SetSortingCanvas(CanvasOrderList.CanvasKind canvasKind)
    {
        // All four parts are moved to the same canvas kind so they keep layering together.
        if (m_BaseRenderer != null) m_BaseRenderer.SetSortingCanvas(canvasKind);
        if (m_AddRenderer  != null) m_AddRenderer.SetSortingCanvas(canvasKind);
        if (m_TurnNumber   != null) m_TurnNumber.SetSortingCanvas(canvasKind);
        if (m_ParticleRenderer != null) m_ParticleRenderer.SetSortingCanvas(canvasKind);
    }

    public void ReSetSortingOrder()
    {
        if (m_BaseRenderer != null) m_BaseRenderer.ReSetSortingOrder();
        if (m_AddRenderer != null) m_AddRenderer.ReSetSortingOrder();
        if (m_TurnNumber != null) m_TurnNumber.ReSetSortingOrder();
        if (m_ParticleRenderer != null) m_ParticleRenderer.ReSetSortingOrder();
    }
}
