// Stand-in for Twitter Kit for Unity (namespace TwitterKit.Unity): Twitter, TwitterSession and
// ApiError. Written from the game's callers (OptionWindow, SNSLinkSettingWindow). There is no
// Twitter here: nobody is ever logged in (Session is null) and LogIn answers at once through the
// failure callback. AwakeInit makes the "TwitterGameObject" that the callers look for. Every call
// is kept in Twitter.Calls.
using System.Collections.Generic;
using UnityEngine;

namespace TwitterKit.Unity
{
	public class TwitterAuthToken
	{
		public string token;
		public string secret;
	}

	public class TwitterSession
	{
		public long id;
		public string userName;
		public TwitterAuthToken authToken;
	}

	public class ApiError
	{
		public int code;
		public string message;

		public ApiError(int code, string message)
		{
			this.code = code;
			this.message = message;
		}
	}

	public static class Twitter
	{
		/// <summary>LogIn が失敗で返すコード(0 は「何もしない」扱いなので使わない)。</summary>
		public const int NotAvailableCode = -1;

		/// <summary>呼ばれた順の記録 ("AwakeInit", "Init", "LogIn", "LogOut")。</summary>
		public static readonly List<string> Calls = new List<string>();

		public static TwitterSession Session { get; private set; }

		public static void AwakeInit()
		{
			Calls.Add("AwakeInit");
			if (GameObject.Find("TwitterGameObject") == null)
			{
				var go = new GameObject("TwitterGameObject");
				Object.DontDestroyOnLoad(go);
			}
		}

		public static void Init()
		{
			Calls.Add("Init");
		}

		public static void LogIn(System.Action<TwitterSession> success, System.Action<ApiError> failure)
		{
			Calls.Add("LogIn");
			if (failure != null) failure(new ApiError(NotAvailableCode, "Twitter sign-in is not available in this build"));
		}

		public static void LogOut()
		{
			Calls.Add("LogOut");
			Session = null;
		}
	}
}
