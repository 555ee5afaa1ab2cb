/*
 * Scales this object uniformly from the camera's orthographic size and a reference screen size,
 * once in Awake, and falls back to the main camera when none is assigned.
 */
using UnityEngine;

public class Canvas3DScaler : MonoBehaviour
{
    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private Vector2 m_ScreenSize = new Vector2(640.0f, 1136.0f);

    private void Awake()
    {
        if (m_Camera == null)
        {
            m_Camera = Camera.main;
        }
        Scaling();
    }

    private void Scaling()
    {
        if (m_Camera == null) { return; }
        if (m_ScreenSize.x <= 0 || m_ScreenSize.y <= 0) { return; }
        float cameraRate = m_ScreenSize.x / m_ScreenSize.y;
        float scale = (m_Camera.orthographicSize / cameraRate) * 0.1f;
        //横が1136(1080)の時はオリジナルのスケールを採用するので無処理.
        if (!DisplaySetting.IsScreenAspectHeight)
        {
            // When the screen is not height-fitted, 640x1136 on a 1080x1920 screen multiplies the
            // scale by 1.775 * 0.5625 ≈ 0.998.
            scale *= (m_ScreenSize.y / m_ScreenSize.x) * ((float)Screen.width / Screen.height);
        }
        this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
    }
}
