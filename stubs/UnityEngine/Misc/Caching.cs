// Stand-in for the Unity engine: Caching, the disk cache of downloaded asset bundles. A bundle fetched with a
// version hash (UnityWebRequest.GetAssetBundle) is kept in <data folder>/UnityCache/<bundle name>/<hash> and read
// from there the next time instead of being downloaded again.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Caching
	{
		internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }
		public static bool ready { get { return true; } }

		/// <summary>The file of one cached version of a bundle.</summary>
		internal static string FileOf(string bundleName, Hash128 hash)
		{
			return Path.Combine(Folder, Safe(Path.GetFileName(bundleName)), Safe(hash.ToString()), "__data");
		}
		private static string Safe(string s)
		{
			foreach (char c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
			return s.Length == 0 ? "_" : s;
		}

		/// <summary>Removes every cached bundle; false when a file could not be removed.</summary>
		public static bool ClearCache()
		{
			try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; }
			catch (IOException) { return false; }
			catch (UnauthorizedAccessException) { return false; }
		}

		/// <summary>Removes the cached versions of a bundle (known by its file name) other than the given one.</summary>
		public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
		{
			string dir = Path.Combine(Folder, Safe(Path.GetFileName(assetBundleName)));
			if (!Directory.Exists(dir)) return true;
			string keep = Safe(hash.ToString());
			bool ok = true;
			foreach (string v in Directory.GetDirectories(dir))
			{
				if (Path.GetFileName(v) == keep) continue;
				try { Directory.Delete(v, true); } catch (IOException) { ok = false; }
			}
			return ok;
		}
	}
}
