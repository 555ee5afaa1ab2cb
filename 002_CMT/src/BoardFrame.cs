/*
 * Positions and sizes one sprite through the AppRenderer on the same GameObject. The renderer is
 * looked up once and cached, and every setter does nothing when no renderer is attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardFrame : MonoBehaviour
{
    private AppRenderer m_Renderer = null;
    public AppRenderer ThisRenderer
    {
        get
        {
            if (m_Renderer == null)
            {
                m_Renderer = gameObject.GetComponent<AppRenderer>();
            }
            return m_Renderer;
        }
    }

    public void SetImageType(Image.Type type)
    {
        if (ThisRenderer != null)
        {
            ThisRenderer.SetImageType(type);
        }
    }

    public void Set(Vector3 localPosition, Vector2 pivot, Sprite sprite, float width, float height)
    {
        if (ThisRenderer == null)
        {
            return;
        }

        ThisRenderer.SetSprite(sprite, false);

        // The int cast truncates toward zero, so a width of 12.9 becomes 12.
        ThisRenderer.SetSize((int)width, (int)height);
        ThisRenderer.SetPivot(pivot);
        ThisRenderer.SetLocalPosition(localPosition);
    }
}
