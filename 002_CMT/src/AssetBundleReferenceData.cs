/*
 * Tracks one loaded AssetBundle with separate counts for direct references and for references held
 * as a dependency of another bundle. AddReference and SubReference adjust the chosen counter,
 * which never drops below zero. IsAnyReference and IsAnyDependency report whether either kind of
 * use remains, and Unload releases the bundle and resets both counts.
 */
using UnityEngine;

public class AssetBundleReferenceData
{
    AssetBundle m_Data = null;
    int m_ReferenceCount;
    int m_DependencyCount;

    public AssetBundleReferenceData(AssetBundle _data)
    {
        m_Data = _data;
        m_DependencyCount = 0;
        m_ReferenceCount = 0;
    }

    public AssetBundle Data
    {
        get
        {
            return m_Data;
        }
    }

    public void AddReference(bool isDependency)
    {
        if(isDependency)
        {
            ++m_DependencyCount;
        }
        else
        {
            ++m_ReferenceCount;
        }
    }

    public void SubReference(bool isDependency)
    {
        if(isDependency)
        {
            if(m_DependencyCount > 0)
            {
                --m_DependencyCount;
            }
        }
        else
        {
            if(m_ReferenceCount > 0)
            {
                --m_ReferenceCount;
            }
        }        
    }

    public bool IsAnyDependency()
    {
        return m_DependencyCount > 0;
    }

    public bool IsAnyReference()
    {
        return m_ReferenceCount > 0;
    }

    /// <summary>
    /// With the default false, Unity's AssetBundle.Unload keeps objects already loaded from the
    /// bundle alive. Because m_Data is then set to null, a second call no longer touches the
    /// bundle.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects = false)
    {
        if(m_Data != null)
        {
            m_Data.Unload(unloadAllLoadedObjects);
        }
        m_Data = null;

        m_DependencyCount = 0;
        m_ReferenceCount = 0;
    }
}
