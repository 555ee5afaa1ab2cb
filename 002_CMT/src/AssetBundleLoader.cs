/*
 * Wraps one asset bundle loaded through AssetBundleProcessor and reads assets from it, falling
 * back to ResourceManager when the bundle is unavailable. Create or CreateWithResourcePath runs an
 * Init method, which builds a lower-case bundle name and registers OnLoadAssetBundle as a
 * coroutine. That coroutine resolves the variant name, waits for the processor's request, and then
 * sets the state flags. Callers poll IsInitialized or IsLoading and then call the Load methods.
 * These use the bundle only when IsSuccessed is true, and otherwise look the asset up in Resources
 * under m_ResourcePath. UnLoad releases the bundle by its resolved name and clears all state.
 */
using System.Collections;
using UnityEngine;

public class AssetBundleLoader
{
    bool m_IsInit = false;
    bool m_IsError = false;
    bool m_IsLoading = false;
    
    /// <summary>
    /// Holds the lower-cased bundle name, which is replaced by the variant-resolved name once
    /// loading starts; UnLoad passes that resolved name to the processor and then sets this field
    /// to null.
    /// </summary>
    string m_TargetBundleName;
    /// <summary>
    /// Folder prefix for the ResourceManager fallback; when it is null or empty, asset names are
    /// passed without a prefix.
    /// </summary>
    string m_ResourcePath;
    bool m_IsOriginalResourcePath = false;

    public AssetBundleLoader()
    {

    }

    public static AssetBundleLoader Create(string bundleMainPath, string bundleName = null)
    {
        AssetBundleLoader loader = new AssetBundleLoader();
        loader.Init(bundleMainPath, bundleName);
        return loader;
    }

    public static AssetBundleLoader CreateWithResourcePath(string bundleMainPath, string resourcePath)
    {
        AssetBundleLoader loader = new AssetBundleLoader();
        loader.InitWithResourcePath(bundleMainPath, resourcePath);
        return loader;
    }

    public bool IsInitialized
    {
        get
        {
            return m_IsInit;
        }
    }

    public bool IsError
    {
        get
        {
            return m_IsError;
        }
    }

    public bool IsLoading
    {
        get
        {
            return m_IsLoading;
        }
    }

    /// <summary>
    /// Stays false while loading, since m_IsInit is only set when the load coroutine ends.
    /// </summary>
    public bool IsSuccessed
    {
        get
        {
            return (m_IsInit && !m_IsError);
        }
    }

    /// <summary>
    /// Calling UnLoad first releases any bundle this loader already held. For example ("UI/Common",
    /// "Icons") gives "ui/common/icons", and (null, "Icons") gives "icons" with no leading slash.
    /// The fallback path keeps the main path in its original case.
    /// </summary>
    public void Init(string bundleMainPath, string bundleName = null)
    {
        UnLoad();

        if(bundleMainPath == null)
        {
            bundleMainPath = string.Empty;
        }

        // The shared builder is cleared before and after use so that no leftover text from another
        // caller ends up in the name.
        AppUtils.ClearCommonStringBuilder();
        AppUtils.CommonStringBuilder.Append(bundleMainPath.ToLower());
        if (string.IsNullOrEmpty(bundleName) == false)
        {
            if(string.IsNullOrEmpty(bundleMainPath) == false)
            {
                AppUtils.CommonStringBuilder.Append("/");
            }
            AppUtils.CommonStringBuilder.Append(bundleName.ToLower());
        }
        m_TargetBundleName = AppUtils.CommonStringBuilder.ToString();
        AppUtils.ClearCommonStringBuilder();

        m_ResourcePath = bundleMainPath;
        m_IsOriginalResourcePath = false;

        // Set before the coroutine is registered, so a poller sees a load in progress right away.
        m_IsLoading = true;

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnLoadAssetBundle());
    }

    /// <summary>
    /// Here the bundle name comes only from bundleMainPath, and the fallback folder is the separate
    /// resourcePath, kept in its given case.
    /// </summary>
    public void InitWithResourcePath(string bundleMainPath, string resourcePath)
    {
        UnLoad();
        if(bundleMainPath == null)
        {
            bundleMainPath = string.Empty;
        }

        AppUtils.ClearCommonStringBuilder();
        AppUtils.CommonStringBuilder.Append(bundleMainPath.ToLower());
        m_TargetBundleName = AppUtils.CommonStringBuilder.ToString();
        AppUtils.ClearCommonStringBuilder();

        m_ResourcePath = resourcePath;
        m_IsOriginalResourcePath = true;

        m_IsLoading = true;

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnLoadAssetBundle());
    }

    IEnumerator OnLoadAssetBundle()
    {
        // Fails at once when no AssetBundleProcessor exists or the target name is empty. The flags
        // still mark the loader initialized, so pollers stop waiting.
        if (false == SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.IsExist || false == string.IsNullOrEmpty(m_TargetBundleName) == false)
        {
            m_IsError = true;
            m_IsInit = true;
            m_IsLoading = false;
            yield break;
        }

        // The name is swapped for the processor's variant name so that later asset lookups and
        // UnLoad use the same key.
        m_TargetBundleName = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().GetBundleNameWithVariant(m_TargetBundleName);

        var request = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadAssetBundle(m_TargetBundleName);

        while (false == request.IsDone)
        {
            yield return null;
        }

        // All three flags change together when the request ends, and IsSuccessed then mirrors the
        // request's error state.
        m_IsError = request.IsError;
        m_IsInit = true;
        m_IsLoading = false;
    }

    public void UnLoad()
    {
        // The processor is only asked to unload when a name is held and the processor still
        // exists. The flags are reset either way, leaving the loader as if it were never
        // initialized.
        if (string.IsNullOrEmpty(m_TargetBundleName) == false && SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.IsExist)
        {
            SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().UnloadAssetBundle(m_TargetBundleName);
        }
        m_TargetBundleName = null;
        m_IsInit = false;
        m_IsError = false;
        m_IsLoading = false;
    }

    /// <summary>
    /// When normalize is true, the result's local position and rotation are reset to zero and
    /// identity.
    /// </summary>
    public GameObject LoadPrefab(string assetName, bool normalize = true)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        GameObject newObj = null;
        bool useInstantiate = false;

        if(IsSuccessed)
        {
            // ResetShaders is applied to the bundle asset. Only a bundle asset is cloned with
            // Instantiate here, and the clone is returned rather than the asset itself.
            newObj = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadAsset<GameObject>(assetName, m_TargetBundleName);
            SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().ResetShaders(newObj);
            useInstantiate = (newObj != null);
        }

        // Fallback path example: with m_ResourcePath "UI/Common" and asset "Star", ResourceManager
        // receives "UI/Common/Star".
        if (newObj == null)
        {
            if (string.IsNullOrEmpty(m_ResourcePath))
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab(assetName);
            }
            else
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab(m_ResourcePath + '/' + assetName);
            }
        }

        if (newObj != null)
        {
            if (useInstantiate)
            {
                newObj = Object.Instantiate(newObj) as GameObject;
            }

            if (normalize)
            {
                newObj.transform.localPosition = Vector3.zero;
                newObj.transform.localRotation = Quaternion.identity;
            }
        }

        return newObj;
    }

    /// <summary>
    /// The fallback passes assetName as the sprite name as well, so the Resources sprite is looked
    /// up by the asset's own name.
    /// </summary>
    public Sprite LoadSprite(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        Sprite newObj = null;

        if (IsSuccessed)
        {
            newObj = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadAsset<Sprite>(assetName, m_TargetBundleName);
        }

        if(newObj == null)
        {
            if (string.IsNullOrEmpty(m_ResourcePath))
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadSprite(assetName, assetName);
            }
            else
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadSprite(m_ResourcePath + '/' + assetName, assetName);
            }
        }

        return newObj;
    }

    public Sprite LoadSprite(string assetName, string spriteName)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        Sprite newObj = null;

        if(IsSuccessed)
        {
            // Picks the sprite named spriteName out of an asset that holds several sprites.
            var targetAsset = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadSpriteAssetInMultiSprite(assetName, m_TargetBundleName, spriteName);
            newObj = targetAsset;
        }

        if(newObj == null)
        {
            if (string.IsNullOrEmpty(m_ResourcePath))
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadSprite(assetName, spriteName);
            }
            else
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadSprite(m_ResourcePath + '/' + assetName, spriteName);
            }
        }

        return newObj;
    }

    public TextAsset LoadText(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        TextAsset newObj = null;

        if (IsSuccessed)
        {
            newObj = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadTextAsset(assetName, m_TargetBundleName);
        }

        if (newObj == null)
        {
            if (string.IsNullOrEmpty(m_ResourcePath))
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadTextAsset(assetName);
            }
            else
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadTextAsset(m_ResourcePath + '/' + assetName);
            }
        }

        return newObj;
    }

    /// <summary>
    /// There is no Resources fallback here. It returns null when the bundle failed or has no
    /// TextAssetPackage by that name; otherwise it returns that package's assets array.
    /// </summary>
    public TextAsset[] LoadTextOfScriptable(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        TextAsset[] assets = null;

        if(IsSuccessed)
        {
            var asset = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadAsset<TextAssetPackage>(assetName, m_TargetBundleName);
            if(asset != null)
            {
                assets = asset.assets;
            }            
        }

        return assets;
    }

    public AudioClip LoadAudioClip(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        AudioClip newObj = null;

        if (IsSuccessed)
        {
            newObj = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().LoadAsset<AudioClip>(assetName, m_TargetBundleName);
        }

        if (newObj == null)
        {
            if (string.IsNullOrEmpty(m_ResourcePath))
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadAudioClip(assetName);
            }
            else
            {
                newObj = SingletonBase<ResourceManager>.GetInstance().LoadAudioClip(m_ResourcePath + '/' + assetName);
            }
        }

        return newObj;
    }

    /// <summary>
    /// Returns null unless the bundle loaded successfully.
    /// </summary>
    public string[] GetAllAssetNames()
    {
        if(IsSuccessed)
        {
            return SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().GetAllAssetNames(m_TargetBundleName);
        }

        return null;
    }
}
