/*
 * Serializable entries, each tied to one board bit, that build either a class instance from a type
 * name or a prefab clone, but only when asked with that same bit. SetOverridePrefab copies another
 * entry's serialized sources into non-serialized override fields, which take precedence over this
 * entry's own.
 */
using UnityEngine;

[System.Serializable]
public class FactoryActivateData
{
	[SerializeField]
	protected string m_ClassTypeName;

	protected string m_OverrideClassTypeName;

	[SerializeField]
	private GameObject m_SrcPrefab;
	private GameObject m_OverridePrefab;

	[SerializeField]
	private PuzzleSetting.BoardBitType m_BoardBit = PuzzleSetting.BoardBitType.None;

	public PuzzleSetting.BoardBitType BoardBit { get { return m_BoardBit; } }

	public T CreateInstance<T>(PuzzleSetting.BoardBitType bit) where T : class
	{
		// A different bit returns null before the type name is resolved.
		if (m_BoardBit != bit) { return null; }

		string className = null;

		try
		{
			className = m_OverrideClassTypeName;
			if (string.IsNullOrEmpty(className)){ 
				className =  m_ClassTypeName; 
			}
			// An unknown name makes Type.GetType return null, so CreateInstance throws. That
			// error, or a failed cast to T, is logged and ends in null.
			return (T)System.Activator.CreateInstance(System.Type.GetType(className));
		}
		catch (System.Exception e)
		{
			Log.e(" Factory ActivateData CreateInstance (" + bit + "/" + className + ") Error " + e.ToString());
		}
		return null;
	}

	public GameObject CreateObject(PuzzleSetting.BoardBitType bit)
	{
		if (m_BoardBit != bit) { return null; }

		// The override prefab wins over m_SrcPrefab; with neither set, nothing is instantiated.
		if (m_OverridePrefab != null)
		{
			return  Object.Instantiate(m_OverridePrefab) as GameObject;
		}
		else if (m_SrcPrefab != null)
		{
			return  Object.Instantiate(m_SrcPrefab) as GameObject;
		}
		else 
		{
			return null;
		}
	}

	public void SetOverridePrefab(FactoryActivateData data)
	{
		if (data == null) { return; }

		// Copies the source's m_ClassTypeName as the override name; if it is empty, this entry
		// keeps using its own m_ClassTypeName.
		this.m_OverrideClassTypeName = data.m_ClassTypeName;
		this.m_OverridePrefab = data.m_SrcPrefab;
	}
}

[System.Serializable]
public class FactoryObjectData
{
	[SerializeField]
	private GameObject m_SrcPrefab;
	private GameObject m_OverridePrefab;

	[SerializeField]
	private PuzzleSetting.BoardBitType m_BoardBit = PuzzleSetting.BoardBitType.None;

	public PuzzleSetting.BoardBitType BoardBit { get { return m_BoardBit; } }

	public GameObject Create(PuzzleSetting.BoardBitType bit)
	{
		if (m_BoardBit != bit) { return null; }

		if (m_OverridePrefab != null)
		{
			return  Object.Instantiate(m_OverridePrefab) as GameObject;
		}
		else if (m_SrcPrefab != null)
		{
			return  Object.Instantiate(m_SrcPrefab) as GameObject;
		}
		else
		{
			return null;
		}
	}

	public void SetOverridePrefab(FactoryObjectData data)
	{
		if (data == null) { return; }
		
		// Only the prefab is copied here. A source without m_SrcPrefab clears the override, so
		// this entry falls back to its own prefab.
		this.m_OverridePrefab = data.m_SrcPrefab;
	}
}
