/*
 * Shifts a perspective camera with device tilt to fake a 3D parallax. Each FixedUpdate reads the
 * gyro attitude in Unity axes and adds the frame's change in its x and y parts to a running slide
 * vector. Each axis is clamped to ±m_MaxGyroVec, and the camera's local x and y are set from them
 * times m_GyroScaling. A static count of enabled views turns the device gyro off when the last
 * enabled one is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 疑似3D風の表現を行うスクロールビュー.
/// </summary>
public class ParallaxScrollView : MonoBehaviour
{
    //遠近感をつけるためのカメラ
    [SerializeField]
    protected Camera m_ScrollCamera;
    protected Transform m_ScrollCameraTransform;
    protected bool m_IsInit = false;
    protected Quaternion m_DefaultRot;
    protected Quaternion m_OldRot;

    //ジャイロの最大値
    [SerializeField]
    [Range(0f, 1f)]
    protected float m_MaxGyroVec = 1f;

    //ジャイロの結果倍率
    [SerializeField]
    [Header("ジャイロの結果倍率")]
    protected Vector2 m_GyroScaling = Vector2.zero;
    protected Vector2 m_SlideVec = Vector2.one;

    private static int ParallaxScrollViewCount = 0;

    void Awake()
    {
        if (!SystemInfo.supportsGyroscope)
        {
            enabled = false;
            return;
        }
        // The component always starts disabled, whether or not a gyroscope exists.
        enabled = false; //数を調整する為、強制的にoffに.
    }

    void OnDestroy()
    {
        if (enabled)
        {
            // Only views still enabled when destroyed reduce the count, and the gyro is switched
            // off once it reaches zero.
            ParallaxScrollViewCount -= 1;
            if (ParallaxScrollViewCount <= 0)
            {
                Input.gyro.enabled = false;
            }
        }
    }

    void FixedUpdate()
    {
        Quaternion rotate = GetGyroRotation();

        if (!m_IsInit)
        {
            m_DefaultRot = new Quaternion(0, rotate.y, rotate.z, rotate.z);
            m_OldRot = m_DefaultRot;
            m_IsInit = true;
        }

        // Accumulates per-frame differences rather than the absolute attitude, so the offset is
        // relative to the first reading.
        m_SlideVec.x += rotate.x - m_OldRot.x;
        m_SlideVec.y += rotate.y - m_OldRot.y;
        m_OldRot = rotate;

        // The axes are swapped: rotation y drives camera x, and rotation x drives camera y,
        // negated below.
        float gyroVecX = m_SlideVec.y;
        float gyroVecY = m_SlideVec.x;

        if (Mathf.Abs(gyroVecX) > m_MaxGyroVec)
        {
            // For example, with m_MaxGyroVec 0.5 a slide of -0.8 becomes -0.5.
            gyroVecX = gyroVecX < 0 ? -m_MaxGyroVec : m_MaxGyroVec;
        }
        if (Mathf.Abs(gyroVecY) > m_MaxGyroVec)
        {
            gyroVecY = gyroVecY < 0 ? -m_MaxGyroVec : m_MaxGyroVec;
        }

        if (m_ScrollCameraTransform != null)
        {
            Vector3 localPos = m_ScrollCameraTransform.localPosition;
            localPos.x = gyroVecX * m_GyroScaling.x;
            localPos.y = -gyroVecY * m_GyroScaling.y;
            m_ScrollCameraTransform.localPosition = localPos;
        }
    }

    private Quaternion GetGyroRotation()
    {
        Quaternion origRot = Input.gyro.attitude;
        // Flips the gyro's right-handed attitude into Unity's left-handed axes and turns it 90°
        // about x, so a device held upright is the reference pose.
        return new Quaternion(-origRot.x, -origRot.z, -origRot.y, origRot.w) * Quaternion.Euler(90f, 0, 0);
    }
}
