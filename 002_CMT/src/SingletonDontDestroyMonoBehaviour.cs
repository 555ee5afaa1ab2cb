/*
 * Extends the scene singleton so that a missing instance is created on demand on a new GameObject
 * and kept across scene loads. After OnApplicationQuit, s_IsQuit stops creation, so calls made
 * during shutdown return null instead of spawning objects.
 */
using UnityEngine;

/// <summary>
/// シーンをまたいで残るシングルトン基底。GetInstance は見つからなければ GameObject を作って付ける
/// (IsExist は作らずに調べる)。アプリ終了後は作り直さない。
/// </summary>
public abstract class SingletonDontDestroyMonoBehaviour<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
{
	/// <summary>
	/// Each closed type T has its own copy of this flag.
	/// </summary>
	private static bool s_IsQuit = false;

	public static new T Instance { get { return GetInstance(); } }

	public static new T GetInstance()
	{
		T found = SingletonMonoBehaviour<T>.GetInstance();
		if (found == null && !s_IsQuit)
		{
			T comp = new GameObject(typeof(T).Name).AddComponent<T>();
			// AddComponent で Awake が走り instance が入る
			if (instance == null) instance = comp;
			found = instance;
		}
		return found;
	}

	protected override void Awake()
	{
		base.Awake();
		// Only the instance that claimed the slot in base.Awake is kept across loads. A duplicate
		// has already been destroyed there.
		if (ReferenceEquals(instance, this))
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	protected virtual void OnApplicationQuit()
	{
		s_IsQuit = true;
	}
}
