// Stand-in for the native utility plug-in (Android): UtilsPlugin. Written from the game's caller
// (PlayerInfo.CreatePlatformId). The device id is the environment variable CMT_DEVICE_ID when set;
// otherwise 16 random hex digits made once and kept in "device_id.txt" under
// UnityEngine.Application.persistentDataPath, so it stays the same from run to run.
using System;
using System.IO;
using System.Security.Cryptography;

public static class UtilsPlugin
{
	public const string DeviceIdVariable = "CMT_DEVICE_ID";
	private const string DeviceIdFile = "device_id.txt";

	public static string GetAndroidId()
	{
		string fromEnv = Environment.GetEnvironmentVariable(DeviceIdVariable);
		if (!string.IsNullOrEmpty(fromEnv))
		{
			return fromEnv.Trim();
		}

		string path = Path.Combine(UnityEngine.Application.persistentDataPath, DeviceIdFile);
		if (File.Exists(path))
		{
			string saved = File.ReadAllText(path).Trim();
			if (saved.Length > 0)
			{
				return saved;
			}
		}

		string id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, id);
		return id;
	}
}
