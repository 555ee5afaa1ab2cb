using System;
using System.Text;
using UnityEngine;

/// <summary>
/// 不足していた定義: 端末に保存するユーザーIDと、通信ヘッダ・応答の変換。
/// ユーザーIDは user_init / transfer_do でサーバーが渡したものを PlayerPrefs に置き、メモリにも持つ。
/// 新しく何かを隠すことはしない: App-Id はサーバーが渡した crypted_user_id そのもの。
/// </summary>
public static class CryptographicProtection
{
	private const string USER_ID_KEY = "user_id";
	private const string CRYPTED_USER_ID_KEY = "crypted_user_id";

	// PlayerPrefs の写し (null なら未読込)
	private static string m_UserId;
	private static string m_CryptedUserId;

	/// <summary>サーバーが発行したユーザーID (未作成なら空)</summary>
	public static string UserId
	{
		get
		{
			if (m_UserId == null) m_UserId = PlayerPrefs.GetString(USER_ID_KEY, string.Empty);
			return m_UserId;
		}
	}

	/// <summary>サーバーが発行した暗号化済みユーザーID (未作成なら空)</summary>
	public static string CryptedUserId
	{
		get
		{
			if (m_CryptedUserId == null) m_CryptedUserId = PlayerPrefs.GetString(CRYPTED_USER_ID_KEY, string.Empty);
			return m_CryptedUserId;
		}
	}

	/// <summary>この端末にユーザーが作られているか (false ならタイトルは user_init から)</summary>
	public static bool HasUser
	{
		get { return !string.IsNullOrEmpty(UserId) && !string.IsNullOrEmpty(CryptedUserId); }
	}

	/// <summary>
	/// user_init / transfer_do で受け取ったIDを保存する。
	/// </summary>
	public static void CreateUser(string userId, string cryptedUserId)
	{
		m_UserId = userId ?? string.Empty;
		m_CryptedUserId = cryptedUserId ?? string.Empty;
		PlayerPrefs.SetString(USER_ID_KEY, m_UserId);
		PlayerPrefs.SetString(CRYPTED_USER_ID_KEY, m_CryptedUserId);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// メモリ上のIDだけを捨てる (PlayerPrefs.DeleteAll の後に呼ばれ、次の参照で読み直す)。
	/// </summary>
	public static void CleraLocalMemoryUUId()
	{
		m_UserId = null;
		m_CryptedUserId = null;
	}

	/// <summary>
	/// App-Id ヘッダの値。サーバーが渡した crypted_user_id で、ユーザー未作成なら空。
	/// </summary>
	public static string EncryptAppId()
	{
		return CryptedUserId;
	}

	/// <summary>
	/// 引き継ぎで送る SNS の person_id。sns_register が平文で登録した値とサーバーが突き合わせるので、そのまま送る。
	/// </summary>
	public static string EncryptSNSID(string snsId)
	{
		return snsId ?? string.Empty;
	}

	/// <summary>
	/// 応答ヘッダ decode: 1 が付いた本文を戻す。送信の api_param と同じく UTF-8 を Base64 にしたもの。
	/// Base64 でなければ受け取ったまま返す (ResponseHandler が JSON として判定する)。
	/// </summary>
	public static string ResponseDecode(string responseText)
	{
		if (string.IsNullOrEmpty(responseText)) return responseText;
		try
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(responseText.Trim()));
		}
		catch (FormatException)
		{
			return responseText;
		}
	}

	/// <summary>アプリのバージョン (app_public_check の app_ver)</summary>
	public static string GetApplicationVersion()
	{
		return Application.version;
	}
}
