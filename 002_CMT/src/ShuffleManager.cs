using UnityEngine;

/// <summary>
/// シャッフルのチェッカー
/// </summary>
public class ShuffleManager : SingletonBase<ShuffleManager>
{
	/// <summary>
	/// シャッフルの上限値
	/// </summary>
	private const int SHUFFLE_MAX = 2;

	/// <summary>
	/// シャッフル回数
	/// </summary>
	private int m_ShuffleCount = 0;

	/// <summary>
	/// シャッフルエラーか
	/// </summary>
	public static bool IsShuffleError
	{
		get
		{
			// With no instance, shuffling counts as an error and Shuffle returns false.
			if (instance == null)
			{
				return true;
			}
			
			// 上限かどうか
			if (instance.m_ShuffleCount >= SHUFFLE_MAX)
			{
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// シャッフルを実行する
	/// </summary>
	/// <returns>シャッフルしたらtrue</returns>
	public static bool Shuffle()
	{
		// シャッフル上限値
		if (IsShuffleError)
		{
			return false;
		}

		instance.m_ShuffleCount++;
		return true;
	}

	/// <summary>
	/// シャッフルチェッカーを初期化する
	/// </summary>
	public static void Reset()
	{
		if (instance == null)
		{
			return;
		}

		instance.m_ShuffleCount = 0;
	}

	protected override void Initialize()
	{
	}
}
