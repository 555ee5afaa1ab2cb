/*
 * Wraps the Facebook SDK for sign-in, sign-out and token refresh. Init starts the SDK once and
 * pauses game time while the SDK hides the game. Login saves three callbacks that AuthCallback
 * later uses to report success, error or cancellation. UpdateStatus passes the current AccessToken
 * to the saved success callback, both after login and when Init finds a user already logged in. A
 * token refresh triggers a coroutine, run through AppSystemManager, that sends the new token,
 * expiry and user id to the game server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

///<summary>
///Facebook連携
///</summary>
public class FacebookManager : SingletonBase<FacebookManager>
{
	/// <summary>
	/// 連携完了の際に呼ばれるデリゲート
	/// </summary>
	private System.Action<AccessToken> m_OnLoginSucceed = null;

	/// <summary>
	/// エラー時の際に呼ばれるデリゲート.
	/// </summary>
	private System.Action<Facebook.Unity.ILoginResult> m_LoginErrorCallback = null;

	/// <summary>
	/// キャンセルした際のデリゲート.
	/// </summary>
	private System.Action m_LoginCanceledCallback = null;

	/// <summary>
	/// IsLoggedIn用プロパティ（ラッパー）
	/// </summary>
	public bool IsLoggedIn
	{
		get
		{
			return FB.IsLoggedIn;
		}
	}

	#region Initialization
	
	/// <summary>
	/// このクラスのインスタンスが使用されるときに呼ばれる関数です
	/// </summary>
	protected override void Initialize()
	{
	}

	/// <summary>
	/// アプリの初期化時に呼ばれます。Facebook SDK のセットアップを開始します。
	/// </summary>
	public void Init()
	{
		
		if (!FB.IsInitialized)
		{
			// Init's two callbacks are InitCallback, run when setup finishes, and OnHideUnity, run
			// when the SDK shows or hides the game; once initialized, later Init calls only
			// activate the app.
			FB.Init( this.InitCallback, this.OnHideUnity, null);
		}
		else
		{
			// アプリのアクティベート
			FB.ActivateApp();
		}
	}

	/// <summary>
	/// 初期化が終わった際に呼ばれます
	/// </summary>
	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			// アプリのアクティベート
			// アプリを起動したかを正確に判断できるようにするには必要です
			FB.ActivateApp();
			Debug.Log("Facebook Init Done");
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}


		// The success callback here is whatever the last Login call stored, so it may still be
		// null and then nothing is reported.
		if (FB.IsLoggedIn)
		{
			// ログイン時の処理			
			this.UpdateStatus();
		}
	}

	/// <summary>
	/// ゲームにフォーカスした時の処理。ポーズ処理
	/// </summary>
	/// <param name="isGameShown">Is game shown.</param>
	private void OnHideUnity(bool isGameShown)
	{
		// Sets time scale to exactly 1 on show rather than to a saved value, so any other time
		// scale in use is overwritten.
		if (!isGameShown)
		{
			//. 停止
			Time.timeScale = 0;
		}
		else
		{
			//. スタート
			Time.timeScale = 1;
		}
	}
	#endregion

#region API Method
	/// <summary>
	/// ログイン処理
	/// </summary>
	public void Login(System.Action<AccessToken> onLogin, System.Action<ILoginResult>  errorCallback, System.Action loginCanceledCallback = null)
	{
		// Each Login call replaces all three callbacks, so a pending earlier login reports to the
		// newest caller.
		m_OnLoginSucceed = onLogin;
		m_LoginErrorCallback = errorCallback;
		m_LoginCanceledCallback = loginCanceledCallback;
		var perms = new List<string>(){"email", "public_profile"};
		FB.LogInWithReadPermissions(perms, this.AuthCallback);
	}

	/// <summary>
	/// ログアウト処理
	/// </summary>
	public void Logout(System.Action onLogout = null)
	{
		FB.LogOut();

		if(onLogout != null)
		{
			onLogout();
		}
	}

	/// <summary>
	/// ログイン後のコールバック
	/// </summary>
	/// <param name="result">結果</param>
	private void AuthCallback(ILoginResult result)
	{
		// An error is reported only if an error callback was given; with an error but no callback,
		// control falls through to the logged-in check and usually to the cancel branch.
		if (!string.IsNullOrEmpty(result.Error) && m_LoginErrorCallback != null) 
		{
			m_LoginErrorCallback(result);
		}
		else if (FB.IsLoggedIn) 
		{
			UpdateStatus();
		}
		else
		{
			Debug.Log("User cancelled login");

			if(m_LoginCanceledCallback != null)
			{
				m_LoginCanceledCallback();
			}
		}
	}

	/// <summary>
	/// 状態の更新をかける
	/// </summary>
	private void UpdateStatus()
	{
		// AccessTokenを取得する
		var token = AccessToken.CurrentAccessToken;

		// The token comes from the SDK's global current token, not from the login result.
		if(m_OnLoginSucceed != null)
		{
			m_OnLoginSucceed(token);
		}
	}

	/// <summary>
	/// アクセストークンの更新をかける
	/// </summary>
	public void RefreshCurrentAccessToken()
	{
		// フェイスブックログイン済みの場合のみ、処理を行う
		if (FB.IsLoggedIn)
		{
			// Does nothing when the user is not logged in, so no refresh callback will arrive.
			FB.Mobile.RefreshCurrentAccessToken(OnRefreshCurrentAccessToken);
		}
	}

	/// <summary>
	/// フェイスブックのトークンを更新する
	/// </summary>
	/// <param name="token">更新されたトークン</param>
	void OnRefreshCurrentAccessToken( IAccessTokenRefreshResult token )
	{
		// エラーが返ってきた場合やトークンが見当たらない場合は更新処理を終了する。
		if (token == null)
		{
			return;
		}

		// Stops without sending anything if the result is null, carries a non-empty Error, or has
		// no token.
		if (!string.IsNullOrEmpty(token.Error))
		{
			return;
		}

		if (token.AccessToken == null)
		{
			return;
		}

		// The upload runs only if AppSystemManager exists, because it owns the coroutine that
		// sends it.
		if( SingletonDontDestroyMonoBehaviour<AppSystemManager>.IsExist )
		{
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.Instance.RegisterCoroutine( UpdateAccessToken( token ) );
		}
	}

	#endregion

	/// <summary>
	/// アクセストークンの更新(非同期通信)
	/// </summary>
	private IEnumerator UpdateAccessToken(IAccessTokenRefreshResult token)
	{
		AccessToken aToken = token.AccessToken;
		Connections connection = new Connections();
		// The expiry is sent as text in the form "yyyy-MM-dd HH:mm:ss", for example 2030-01-31
		// 23:59:59; the third and sixth arguments are passed as null.
		int packetNumber = connection.RegisterSNS( (int)AppDefine.SNSType.Facebook , aToken.TokenString, null, aToken.ExpirationTime.ToString("yyyy-MM-dd HH:mm:ss"), aToken.UserId, null);

		// Polls every ApiDataManager.CONNECTION_WAIT seconds until the API manager is no longer
		// busy, then waits one more frame before checking the packet result.
		while (ApiDataManager.Instance.IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}

		yield return new WaitForEndOfFrame();

		connection = null;

		// パケット終了まち
		if (!HTTP.PacketSuccession(packetNumber))
		{
			yield break;

		}
	}
}
