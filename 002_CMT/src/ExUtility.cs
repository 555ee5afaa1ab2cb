/// <summary>
/// 小さな補助。
/// </summary>
public static class ExUtility
{
	/// <summary>a か b を半々の確率で返す</summary>
	public static T RandomHit<T>(T a, T b)
	{
		return UnityEngine.Random.Range(0, 2) == 0 ? a : b;
	}
}
