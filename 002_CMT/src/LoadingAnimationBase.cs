/*
 * Base for loading animations that react to visibility changes. SetVisible ignores repeated
 * values; on a change it updates the shown objects and then starts or stops the animation. Gauge
 * updates are left to subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class LoadingAnimationBase : MonoBehaviour
{
    protected abstract void UpdateVisibleObject(bool visible);

    protected abstract void Play();

    protected abstract void Stop();

    public abstract void UpdateGauge(float rate);

    private bool m_Visible = true;

    protected virtual void Awake()
    {
        // Starting from true guarantees that the SetVisible(false) below is a change, so every
        // instance is hidden and stopped after Awake.
        m_Visible = true;
        //既定値が「表示状態」だったので違和感なく見えるようにするための調整
        this.SetVisible(false);
    }

    public virtual void SetVisible(bool flag)
    {

        if (m_Visible == flag)
        {
            return;
        }

        m_Visible = flag;

        UpdateVisibleObject(m_Visible);

        if (m_Visible)
        {
            Play();
        }
        else
        {
            Stop();
        }
    }

    public virtual void SelfDestroy()
    {
        GameObject.Destroy(this.gameObject);
    }
}
