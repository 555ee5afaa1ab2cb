// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): FB, AccessToken and the
// result interfaces. Written from the game's callers (FacebookManager, SNSLinkSettingWindow,
// OptionWindow). There is no Facebook here: Init succeeds, nobody is ever logged in, and a log-in
// or token refresh answers at once with an error result. Every call is kept in FB.Calls.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result);

	public interface ILoginResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface IAccessTokenRefreshResult
	{
		string Error { get; }
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		/// <summary>ログイン中のトークン。ここでは誰もログインしないので常に null。</summary>
		public static AccessToken CurrentAccessToken { get; private set; }

		private AccessToken()
		{
		}

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
	}

	public static class FB
	{
		/// <summary>ログインの失敗に付ける文言。</summary>
		public const string NotAvailableError = "Facebook sign-in is not available in this build";

		/// <summary>呼ばれた順の記録 ("Init", "ActivateApp", "LogInWithReadPermissions(email,public_profile)" ...)。</summary>
		public static readonly List<string> Calls = new List<string>();

		private class Result : ILoginResult, IAccessTokenRefreshResult
		{
			public string Error { get; set; }
			public string RawResult { get; set; }
			public AccessToken AccessToken { get { return null; } }
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
		{
			Calls.Add("Init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			Calls.Add("ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Calls.Add("LogInWithReadPermissions(" + (permissions == null ? "" : string.Join(",", permissions)) + ")");
			if (callback != null) callback(ErrorResult());
		}

		public static void LogOut()
		{
			Calls.Add("LogOut");
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
			{
				Calls.Add("Mobile.RefreshCurrentAccessToken");
				if (callback != null) callback(ErrorResult());
			}
		}

		private static Result ErrorResult()
		{
			string error = IsInitialized ? NotAvailableError : "FB.Init has not been called";
			return new Result
			{
				Error = error,
				RawResult = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "error", error } }),
			};
		}
	}
}
