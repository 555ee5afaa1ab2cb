using UnityEngine;

/// <summary>
/// パーティクル制御クラス。
/// </summary>
public class ParticleControl : MonoBehaviour
{
    [SerializeField]
    /// <summary>時間計測用。</summary>
    private float m_DeleteTime;

    private float m_Time;

    void Start ()
    {
        m_Time = 0.0f;
    }
	
	// Update is called once per frame
	void Update ()
	{
        m_Time += Time.deltaTime;

        // Destroys the whole GameObject, not just this component, once elapsed time strictly
        // exceeds m_DeleteTime.
        if (m_Time > m_DeleteTime)
        {
            Destroy(this.gameObject);
        }
	}
}
