// Stand-in for the Unity engine: Handheld, the platform's full-screen movie player. Nothing is shown: a movie
// "plays" when its file is there (a path, a file URL, or a path under the StreamingAssets folder).
using System;
using System.IO;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		/// <summary>True when the movie file was found.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			if (string.IsNullOrEmpty(path)) return false;
			if (Uri.TryCreate(path, UriKind.Absolute, out Uri u) && u.IsFile) path = u.LocalPath;
			string file = Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path);
			bool found = File.Exists(file);
			if (!found) Debug.LogWarning("PlayFullScreenMovie: no movie at " + file);
			return found;
		}
	}
}
