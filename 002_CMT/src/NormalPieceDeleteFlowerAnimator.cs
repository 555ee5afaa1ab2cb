/*
 * Plays the flower-style delete effect for a normal piece through an Animator, with a static
 * flower sprite shown until the first update. SetPlayInfo picks the colour and shows the idle
 * piece sprite. Play delays the start in proportion to the distance from the converge target. The
 * first UpdateAnimation clears the sprite and starts the animator state. Push and Pop hide and
 * restore the cached child renderers, particles and animator as the object moves in or out of the
 * effect cache.
 */
using System.Collections.Generic;
using UnityEngine;

public class NormalPieceDeleteFlowerAnimator : PieceDeleteAnimator, IPuzzleObjectCasheGroup
{
    private AppRenderer m_ThisRenderer = null;
    private Renderer[] m_Renderers = null;
    private bool[] m_BackRendererEnables = null;
    private ParticleSystem[] m_PartcleSystems = null;
    private bool[] m_DefaultActive = null;

    [SerializeField] private AppRenderer m_BaseFlowerRenderer;
    [SerializeField] private Vector2 m_RandomRangeX = new Vector2(-5.0f, 5.0f);
    [SerializeField] private Vector2 m_RandomRangeY = new Vector2(-5.0f, 5.0f);

    /// <summary>
    /// Colour as an int taken from m_PieceColor. The animator receives it plus one, so 0 in the
    /// "color" parameter means no colour.
    /// </summary>
    private int colorIndex = 0;

    protected virtual void Awake()
    {
        m_ThisRenderer = gameObject.GetComponent<AppRenderer>();

        InitializeRenderers();
    }

    /// <summary>駒のカラーを決定して、表示を初期化</summary>
    public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, System.Action m_cbForDelPiece)
    {
        base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);

        colorIndex = (int)m_PieceColor;

        if(m_ThisRenderer != null)
        m_ThisRenderer.SetLocalPosition(m_ViewPosition);

        if (m_BaseFlowerRenderer != null)
            m_BaseFlowerRenderer.SetSprite(SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Piece.GetNormalPieceSprite(colorIndex, PieceAnimeData.Kind.Idle, 0.0f), false);
    }

    public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
    {
        // Any caller-supplied delay is discarded. The delay comes only from the distance below,
        // and stays 0 without an animator.
        delayTime = 0.0f;

        if (m_Animator != null)
        {
            int convergId = 0;
            if (-1 < m_ConvergeTargetIndex && m_PieceIndex != m_ConvergeTargetIndex)
            {
                float distance = Vector3.Distance(PuzzlePointData.GetBoardPosition(m_PieceIndex), PuzzlePointData.GetBoardPosition(m_ConvergeTargetIndex));
                // Each full 66 units of distance adds 0.1 seconds of delay: a piece 140 units from
                // the target gives (int)(140 / 66) = 2 and a delay of 0.2. A missing target (-1),
                // or the target piece itself, starts at once.
                convergId = (int)(distance / 66.0f);
            }

            delayTime = convergId * 0.1f;
        }

        // PlaySpeedは変更しない
        playSpeed = 1f;
        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // The setup runs only on the first update after Play, because it sets m_IsPlaying; later
        // updates leave the running animator alone.
        if (m_IsPlaying == false)
        {
            if (m_BaseFlowerRenderer != null)
                m_BaseFlowerRenderer.SetSprite(null, false);

            m_Animator.speed = m_PlaySpeed;
            m_Animator.SetInteger("color", colorIndex + 1);
            // Start削除
            m_Animator.Play("DeletePieceIdle", 0, 0.0f);

            m_IsPlaying = true;
        }
    }

    /// <summary>隙間演出待ちのための表示ズレ</summary>
    public override void OnRandomChangePosition()
    {
        if (m_ThisRenderer == null)
        {
            return;
        }

        Vector3 pos = m_ThisRenderer.GetLocalPosition();
        pos.x += AppUtils.GetRandom(m_RandomRangeX.x, m_RandomRangeX.y);
        pos.y += AppUtils.GetRandom(m_RandomRangeY.x, m_RandomRangeY.y);
        m_ThisRenderer.SetLocalPosition(pos);
    }

    public override void Stop()
    {
        base.Stop();

        // Resetting the parameter to 0 restores the no-colour value that UpdateAnimation replaces
        // with colorIndex + 1.
        if (m_Animator != null)
        {
            m_Animator.SetInteger("color", 0);
        }
    }

    public void Push()
    {
        if (m_BaseFlowerRenderer != null)
            m_BaseFlowerRenderer.IsRendererEnable = false;

        if (m_Renderers != null)
        {
            for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                m_Renderers[i].enabled = false;
            }
        }

        if (m_PartcleSystems != null)
        {
            for (int i = 0, imax = m_PartcleSystems.Length; i < imax; i++)
            {
                if (m_PartcleSystems[i] == null)
                {
                    continue;
                }
                m_PartcleSystems[i].Stop(true);
                // Each particle object returns to the active state captured at initialisation, so
                // the next Pop starts from the same layout.
                m_PartcleSystems[i].gameObject.SetActive(m_DefaultActive[i]);
            }
        }

        if (m_Animator != null)
        {
            m_Animator.enabled = false;
        }
    }

    public void Pop()
    {
        if (m_BaseFlowerRenderer != null)
            m_BaseFlowerRenderer.IsRendererEnable = true;

        if (m_PartcleSystems != null)
        {
            for (int i = 0, imax = m_PartcleSystems.Length; i < imax; i++)
            {
                if (m_PartcleSystems[i] == null)
                {
                    continue;
                }
                // パーティクルのオン・オフはアニメーションイベントに任せる
                m_PartcleSystems[i].Play(true);
            }
        }

        if (m_Renderers != null)
        {
            for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
            {
                // Renderers get back the enabled flag recorded in InitializeRenderers rather than
                // simply true, so children hidden by default stay hidden.
                m_Renderers[i].enabled = m_BackRendererEnables[i];
            }
        }

        if (m_Animator != null)
        {
            m_Animator.enabled = true;
        }
    }

    /// <summary>キャッシュ化用</summary>
    private void InitializeRenderers()
    {
        // Runs once per instance; later calls keep the first snapshot.
        if (m_Renderers != null)
        {
            return;
        }

        // Every child Renderer is collected except the base flower's, which Push and Pop switch
        // through IsRendererEnable instead.
        List<Renderer> renderers = new List<Renderer>(gameObject.GetComponentsInChildren<Renderer>());

        // メインの花が含まれているからのぞく
        if (m_BaseFlowerRenderer != null && renderers.Contains(m_BaseFlowerRenderer.ThisRenderer))
            renderers.Remove(m_BaseFlowerRenderer.ThisRenderer);

        // With no other renderers, m_Renderers stays null, which Push and Pop check before
        // looping.
        if (0 < renderers.Count)
        {
            m_Renderers = renderers.ToArray();

            m_BackRendererEnables = new bool[m_Renderers.Length];
            for (int i = 0, imax = m_BackRendererEnables.Length; i < imax; i++)
            {
                m_BackRendererEnables[i] = m_Renderers[i].enabled;
            }
        }
        renderers.Clear();
        renderers = null;

        List<ParticleSystem> particles = new List<ParticleSystem>(gameObject.GetComponentsInChildren<ParticleSystem>());

        if (particles != null && 0 < particles.Count)
        {
            m_PartcleSystems = particles.ToArray();

            m_DefaultActive = new bool[m_PartcleSystems.Length];
            for (int i = 0, imax = m_PartcleSystems.Length; i < imax; i++)
            {
                m_DefaultActive[i] = m_PartcleSystems[i].gameObject.activeSelf;
            }
        }
    }
}
