/*
 * Hides and restores a Mecanim-driven object's listed renderers and particle systems as one group
 * through the IPuzzleObjectCasheGroup Push/Pop pair. Awake records each renderer's enabled flag
 * and each particle object's active flag. Push turns the renderers off, stops the particles and
 * disables the animator. Pop puts the renderers back to their recorded flags, restarts the
 * particles and re-enables the animator. Awake has to run before Pop, because Pop reads the
 * recorded arrays.
 */
using UnityEngine;

public class CasheMecanimAnimation : MecanimAnimation, IPuzzleObjectCasheGroup {

    [SerializeField]
    private Renderer[] m_CasheRenderer;
    /// <summary>
    /// Index-parallel to m_CasheRenderer; a slot whose renderer is null keeps the default false.
    /// </summary>
    private bool[] m_DefaultEnable;

    [SerializeField]
    private ParticleSystem[] m_PartcleSystems;
    private bool[] m_DefaultActive;

    protected override void Awake()
    {
        base.Awake();

        if (m_CasheRenderer != null && m_CasheRenderer.Length > 0)
        {
            m_DefaultEnable = new bool[m_CasheRenderer.Length];
            // Null entries are skipped, so their recorded flag stays false, and Push and Pop skip
            // the same indexes.
            for (int i = 0, imax = m_CasheRenderer.Length; i < imax; ++i)
            {
                if (m_CasheRenderer[i] == null)
                    continue;

                m_DefaultEnable[i] = m_CasheRenderer[i].enabled;
            }
        }

        if (m_PartcleSystems != null && m_PartcleSystems.Length > 0)
        {
            m_DefaultActive = new bool[m_PartcleSystems.Length];
            for (int i = 0, imax = m_PartcleSystems.Length; i < imax; ++i)
            {
                if (m_PartcleSystems[i] == null)
                    continue;

                m_DefaultActive[i] = m_PartcleSystems[i].gameObject.activeSelf;
            }
        }
    }

    public void Push()
    {
        if (m_CasheRenderer != null)
        {
            for (int i = 0, imax = m_CasheRenderer.Length; i < imax; ++i)
            {
                if (m_CasheRenderer[i] == null)
                    continue;
                m_CasheRenderer[i].enabled = false;
            }
        }

        if (m_PartcleSystems != null)
        {
            for (int i = 0, imax = m_PartcleSystems.Length; i < imax; ++i)
            {
                if (m_PartcleSystems[i] == null)
                    continue;

                m_PartcleSystems[i].Stop(true);
                // After stopping the system and its children, the object is set back to its
                // Awake-time active state rather than simply deactivated, so Pop only needs to
                // call Play.
                m_PartcleSystems[i].gameObject.SetActive(m_DefaultActive[i]);
            }
        }

        if(m_Animator != null)
        {
            // m_Animator comes from MecanimAnimation; disabling it stops the animator from
            // updating while the group is pushed.
            m_Animator.enabled = false;
        }
    }

    public void Pop()
    {
        // The recorded flags exist only when Awake saw a non-empty renderer array, so with no
        // renderers this restore step is skipped.
        if (m_DefaultEnable != null)
        {
            for (int i = 0, imax = m_CasheRenderer.Length; i < imax; ++i)
            {
                if (m_CasheRenderer[i] == null)
                    continue;
                m_CasheRenderer[i].enabled = m_DefaultEnable[i];
            }
        }

        if (m_PartcleSystems != null)
        {
            for (int i = 0, imax = m_PartcleSystems.Length; i < imax; ++i)
            {
                if (m_PartcleSystems[i] == null)
                    continue;
                // Play(true) also restarts child systems; each object keeps the active state Push
                // gave it.
                m_PartcleSystems[i].Play(true);
            }
        }

        if (m_Animator != null)
        {
            m_Animator.enabled = true;
        }
    }
}
