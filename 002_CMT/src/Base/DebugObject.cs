/*
 * Empty Base.Object class, plus a component that destroys its GameObject on Awake.
 */
namespace Base
{
	public class Object {}
}

public class DebugObject : UnityEngine.MonoBehaviour
{
	void Awake()
	{
		UnityEngine.Object.Destroy( gameObject );
	}
}
