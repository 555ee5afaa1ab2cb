using UnityEngine;

/// <summary>
/// ログ出力。i は情報 (色名は目印で、出力には付けない)、e はエラー。
/// </summary>
public static class Log
{
	public static void i(object message, string color = null)
	{
		Debug.Log(message);
	}

	public static void e(object message)
	{
		Debug.LogError(message);
	}
}
