// Stand-in for the Unity engine's UnityEngine.EventSystems.UIBehaviour: the base of UI components, with
// overridable messages that the frame loop calls.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return !Object.IsAlive(this); }
	}
}
