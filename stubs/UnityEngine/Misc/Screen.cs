// Stand-in for the Unity engine: Screen and SystemInfo. The screen is the game's design size (640x1136, portrait)
// until the host calls Screen.SetResolution; this machine has no gyroscope.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 1136;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height;
		}
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get { return false; } }
	}
}
