/*
 * Delete effect driven by two Animators. The main one plays "BirdDeleteFx" on the first update;
 * the sub animator is never told which state to play here, only its speed is set. Stop freezes the
 * sub animator before the base Stop freezes the main one. Push and Pop switch both animators and
 * the child renderers off and on for the effect cache, restoring the enabled flags captured in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmPieceDeleteAnimator : PieceDeleteAnimator
{
    private Renderer[] m_Renderers = null;
    private bool[] m_BackRendererEnables = null;

    [SerializeField] private Animator m_SubAnimator;


    // Use this for initialization
    protected virtual void Awake()
    {
        InitializeRenderers();
    }


    public override void Stop()
    {
        if (m_SubAnimator != null)
        {
            m_SubAnimator.speed = 0.0f;
        }

        base.Stop();
    }

    public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
    {
        // PlaySpeedは変更しない
        playSpeed = 1.0f;
        // Any requested speed is replaced by 1 before it reaches the base Play.
        base.Play(totalTime, playSpeed, loopCount, delayTime);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        // Runs only on the first update after Play, because m_IsPlaying is set at the end.
        if (m_IsPlaying == false)
        {
            if (m_Animator != null)
            {
                m_Animator.speed = m_PlaySpeed;
                // Start削除
                m_Animator.Play("BirdDeleteFx", 0, 0.0f);
            }

            if (m_SubAnimator != null)
            {
                m_SubAnimator.speed = m_PlaySpeed;
            }

            m_IsPlaying = true;
        }
    }

    /// <summary>隙間演出待ちのための表示ズレ</summary>
    public override void OnRandomChangePosition()
    {
        // 動かさない
    }
    public void Push()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = false;
        }
        if (m_SubAnimator != null)
        {
            m_SubAnimator.enabled = false;
        }

        // With no child renderers, only the animators are switched.
        if (m_Renderers == null || m_Renderers.Length <= 0)
        {
            return;
        }

        for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
        {
            m_Renderers[i].enabled = false;
        }
    }

    public void Pop()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = true;
        }
        if (m_SubAnimator != null)
        {
            m_SubAnimator.enabled = true;
        }

        if (m_Renderers == null || m_Renderers.Length <= 0)
        {
            return;
        }

        for (int i = 0, imax = m_Renderers.Length; i < imax; i++)
        {
            m_Renderers[i].enabled = m_BackRendererEnables[i];
        }
    }

    private void InitializeRenderers()
    {
        if (m_Renderers != null)
        {
            // Runs once; the snapshot covers every child Renderer, so Pop restores each one's
            // original enabled flag.
            return;
        }

        System.Collections.Generic.List<Renderer> renderers = new System.Collections.Generic.List<Renderer>(gameObject.GetComponentsInChildren<Renderer>());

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
    }
}
