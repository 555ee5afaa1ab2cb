// Stand-in for the Growthbeat GrowthPush Unity SDK (push notifications): GrowthPush. Written from
// the game's caller (GrowthPushInit). Nothing is registered anywhere; each call is kept in
// GrowthPush.Calls.
using System.Collections.Generic;

public class GrowthPush
{
	public enum Environment
	{
		Development,
		Production,
	}

	/// <summary>呼ばれた順の記録 ("Initialize(appId,credentialId,Production)", "RequestDeviceToken(senderId)")。</summary>
	public static readonly List<string> Calls = new List<string>();

	private static readonly GrowthPush s_Instance = new GrowthPush();

	private GrowthPush()
	{
	}

	public static GrowthPush GetInstance()
	{
		return s_Instance;
	}

	public void Initialize(string applicationId, string credentialId, Environment environment)
	{
		Calls.Add("Initialize(" + applicationId + "," + credentialId + "," + environment + ")");
	}

	public void RequestDeviceToken(string senderId)
	{
		Calls.Add("RequestDeviceToken(" + senderId + ")");
	}
}
