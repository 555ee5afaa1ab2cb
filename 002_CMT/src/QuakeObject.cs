using UnityEngine;

public class QuakeObject : MonoBehaviour {

	/// <summary>
	/// Trans form
	/// </summary>
	private Transform m_Transform;

	/// <summary>
	/// Default position
	/// </summary>
	private Vector3 m_DefaultPosition;

	/// <summary>
	/// Initializes a new instance of the <see cref="QuakeObject"/> class.
	/// </summary>
	public QuakeObject() {
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		m_Transform		= gameObject.transform;
		// Captured once as the rest position; every shake offset is measured from here and Stop
		// returns to it.
		m_DefaultPosition	= m_Transform.localPosition;

		SingletonMonoBehaviour< QuakeManager >.GetInstance().AddNode( this );

		// Starts disabled; the manager was already given this node above.
		enabled = false;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy() {
		// Checked first so teardown never calls GetInstance when no manager exists.
		if( SingletonMonoBehaviour< QuakeManager >.IsExist ) {
			SingletonMonoBehaviour< QuakeManager >.GetInstance().RemoveNode( this );
		}
	}

	/// <summary>
	/// Quake the specified offsetX and offsetY.
	/// </summary>
	/// <param name="offsetX">Offset x.</param>
	/// <param name="offsetY">Offset y.</param>
	public void Quake( float offsetX, float offsetY ) {
		Vector3 lPosition;

		// Each call starts from the rest position, so offsets replace rather than accumulate:
		// Quake(2,0) twice leaves x at rest+2.
		lPosition	= m_DefaultPosition;
		lPosition.x	+= offsetX;
		lPosition.y	+= offsetY;
		m_Transform.localPosition = lPosition;
	}


	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void Stop() {
		m_Transform.localPosition = m_DefaultPosition;
	}
}
