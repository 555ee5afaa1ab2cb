// Stand-in for the Unity engine's Camera and Material, only as far as the UI layer names them (Canvas.worldCamera,
// BaseRaycaster.eventCamera, Graphic.material). Drop this file when the rendering stand-in brings its own.
namespace UnityEngine
{
	public class Camera : Behaviour { }

	public class Material : Object
	{
		public Material() { }
		public Material(Material source) { if (source != null) name = source.name; }
	}
}
