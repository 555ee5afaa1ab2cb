using UnityEngine;

/// <summary>
/// Moves a star from a given world position toward its parent's local origin. Each position axis
/// and the scale follow their own animation curve, evaluated at the play rate the base class
/// supplies.
/// </summary>
public class CompStarMoveAnimation : AppAnimationBase
{
    [SerializeField]
    private UnityEngine.Transform m_Transform;

    [SerializeField]
    private AnimationCurve m_ScaleCurve;
    [SerializeField]
    private AnimationCurve m_PositionXCurve;
    [SerializeField]
    private AnimationCurve m_PositionYCurve;


    private Vector3 m_StartPosition = Vector3.zero;
    private Vector3 m_DistancePosition = Vector3.zero;


    /// <summary>
    /// Applies the pose for play rate 0 as soon as the component wakes.
    /// </summary>
    private void Awake()
    {
        UpdateAnimation(0, 0);
    }

    public void Init(Vector3 worldStartPosition)
    {
        if(m_Transform != null)
        {
            m_Transform.position = worldStartPosition;
        }
        // The distance is the negated start offset, so a curve value of 1 lands on local (0, 0).
        // For example, a start of (120, -40) with rateX 0.5 gives x = 60.
        m_StartPosition = m_Transform.localPosition;
        m_DistancePosition = new Vector3(-m_StartPosition.x, -m_StartPosition.y, 0.0f);
        UpdateAnimation(0, 0);
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (m_Transform != null)
        {
            float rateX = m_PositionXCurve.Evaluate(playRate);
            float rateY = m_PositionYCurve.Evaluate(playRate);
            m_Transform.localPosition = new Vector3(m_StartPosition.x + m_DistancePosition.x * rateX, m_StartPosition.y + m_DistancePosition.y * rateY, 0.0f);

            // The curve output is multiplied by 100, so a curve value of 1 gives a scale of 100 on
            // every axis.
            float rate = m_ScaleCurve.Evaluate(playRate) * 100;
            m_Transform.localScale = new Vector3(rate, rate, rate);
        }
    }
}
