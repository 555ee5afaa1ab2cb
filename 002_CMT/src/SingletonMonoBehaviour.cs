/*
 * Tracks one component of type T per closed generic type in the static instance field. Awake
 * claims the slot or destroys the duplicate component, then calls Initialize. OnDestroy calls
 * Release only for an instance that initialized, and frees the slot only if it still holds this
 * object. GetInstance fills the slot lazily by searching the loaded scenes, so callers can reach
 * an object before its Awake has run.
 */
using UnityEngine;

/// <summary>
/// シーンに置かれたコンポーネントのシングルトン基底。Awake で instance を覚え (非アクティブになっても参照できる)、
/// Awake 前に呼ばれたときはシーンから (非アクティブのものも含めて) 探す。自分では作らない。
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>現在のインスタンス (IPMapManager などは自分で null に戻す)</summary>
	public static T instance;

	/// <summary>
	/// Set only on the instance that claims the slot, so a destroyed duplicate never runs Release.
	/// </summary>
	private bool m_IsInitialized = false;

	public static T Instance { get { return GetInstance(); } }

	public static bool IsExist { get { return GetInstance() != null; } }

	public static T GetInstance()
	{
		if (instance == null)
		{
			instance = FindInScene();
		}
		return instance;
	}

	/// <summary>アクティブなものを先に、無ければ非アクティブのものをシーンから探す (プレハブ資産は除く)</summary>
	protected static T FindInScene()
	{
		T found = FindObjectOfType<T>();
		if (found != null) return found;
		// FindObjectsOfTypeAll also returns inactive objects and prefab assets. A root found among
		// its own scene's root objects belongs to a scene, which filters out the assets.
		foreach (T c in Resources.FindObjectsOfTypeAll<T>())
		{
			GameObject root = c.transform.root.gameObject;
			if (System.Array.IndexOf(root.scene.GetRootGameObjects(), root) >= 0) return c;
		}
		return null;
	}

	protected virtual void Awake()
	{
		if (instance != null && !ReferenceEquals(instance, this))
		{
			// 二つ目は使わない
			Debug.LogWarning("SingletonMonoBehaviour<" + typeof(T).Name + "> duplicate on " + name);
			// Destroy(this) removes only the component and leaves its GameObject in place.
			Destroy(this);
			return;
		}
		instance = this as T;
		m_IsInitialized = true;
		Initialize();
	}

	protected virtual void OnDestroy()
	{
		if (m_IsInitialized)
		{
			m_IsInitialized = false;
			Release();
		}
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
	}

	/// <summary>Awake で一度呼ばれる</summary>
	protected virtual void Initialize() { }

	/// <summary>OnDestroy で呼ばれる</summary>
	protected virtual void Release() { }
}
