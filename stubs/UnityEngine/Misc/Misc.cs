// Stand-in for the Unity engine: small things without a home of their own: CreateAssetMenu, ThreadPriority and
// ScreenCapture (a capture of the screen, where nothing is drawn: a black PNG of the screen's size).
using System;
using System.IO;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }
		public string fileName { get; set; }
		public int order { get; set; }
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class ScreenCapture
	{
		/// <summary>Writes the screen as a PNG; a relative name goes under the data folder, as on a phone.</summary>
		public static void CaptureScreenshot(string filename)
		{
			Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			RenderTexture before = RenderTexture.active;
			RenderTexture.active = null;
			shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			RenderTexture.active = before;
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes(path, shot.EncodeToPNG());
		}
	}
}
