using System;

/// <summary>
/// MonoBehaviour でないシングルトン基底。初めての GetInstance で作って Initialize を呼ぶ。
/// Release で手放し、次の GetInstance で作り直す。
/// </summary>
public abstract class SingletonBase<T> where T : SingletonBase<T>
{
	protected static T instance;

	public static bool IsExist { get { return instance != null; } }

	public static T GetInstance()
	{
		if (instance == null)
		{
			T created = (T)Activator.CreateInstance(typeof(T), true);
			instance = created;
			created.Initialize();
		}
		return instance;
	}

	protected virtual void Initialize() { }

	public virtual void Release()
	{
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
	}
}
