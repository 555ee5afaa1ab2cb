/*
 * Loads a single asset from an asset bundle asynchronously and hands it to a callback. Each Load
 * overload builds a LoadCoroutine and registers it with AppSystemManager so that it runs. The
 * coroutine creates or reuses an AssetBundleLoader and waits for it to finish. It then picks a
 * loader method by the requested type T and calls the delegate. A loader the coroutine created
 * itself is unloaded after the callback, while a loader passed in stays with the caller.
 */
using System.IO;
using System.Collections;
using UnityEngine;

public class AssetBundleLoadHelper : SingletonBase<AssetBundleLoadHelper>
{
    protected override void Initialize()
    {

    }

    /// <summary>
    /// Drops the directory and the extension, so "ui/icons/star.png" gives "star".
    /// </summary>
    public static string GetAssetNameFromPath(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }

    public void Load<T>(string bundleName, string assetName, OnAssetBundleLoadHelp<T> helpDeleagte) where T : class
    {
        // A null loader makes the coroutine create and later unload its own. Without a resource
        // name, that loader's Resources fallback folder is the bundle name itself, because Create
        // stores bundleMainPath as the resource path.
        var pollerCoroutine = LoadCoroutine<T>(bundleName, assetName, null, false, null, helpDeleagte);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(pollerCoroutine);
    }

    public void Load<T>(string bundleName, string assetName, string resourceName, OnAssetBundleLoadHelp<T> helpDeleagte) where T : class
    {
        // The resource name becomes the Resources fallback folder, used when the asset can't be
        // read from the bundle.
        var pollerCoroutine = LoadCoroutine<T>(bundleName, assetName, resourceName, true, null, helpDeleagte);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(pollerCoroutine);
    }

    public AssetBundleLoader LoadAndGetLoader<T>(string bundleName, string assetName, OnAssetBundleLoadHelp<T> helpDeleagte) where T : class
    {
        // Loading starts here. Because the loader is passed into the coroutine it is not
        // auto-released, so the caller owns the returned loader and must call UnLoad on it.
        AssetBundleLoader loader = AssetBundleLoader.Create(bundleName, null);
        var pollerCoroutine = LoadCoroutine<T>(bundleName, assetName, null, false, loader, helpDeleagte);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(pollerCoroutine);
        return loader;
    }

    public IEnumerator LoadCoroutine<T>(string bundleName, string assetName, string resourceName, bool withResourceName, AssetBundleLoader loader, OnAssetBundleLoadHelp<T> helpDeleagte) where T : class
    {
        // If bundles aren't prepared, the callback gets (null, false) and a caller-supplied loader
        // is unloaded before the coroutine stops.
        if (false == SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().IsPrepared)
        {
            Debug.LogError("AssetBundle Not Downloaded Yet!");
            if (null != helpDeleagte)
            {
                helpDeleagte(null, false);
            }
            if (null != loader)
            {
                loader.UnLoad();
            }
            yield break;
        }

        bool autoRelease = false;

        if (null == loader)
        {
            autoRelease = true;

            if (withResourceName)
            {
                loader = AssetBundleLoader.CreateWithResourcePath(bundleName, resourceName);
            }
            else
            {
                loader = AssetBundleLoader.Create(bundleName);
            }

        }

        // IsInitialized only turns true when the loader's own load coroutine ends, whether it
        // succeeded or failed.
        while (false == loader.IsInitialized)
        {
            yield return null;
        }

        // Failures are only logged here. The loader methods below still fall back to
        // ResourceManager when the bundle isn't usable.
        if (loader.IsError)
        {
            Debug.LogError("AssetBundleLoader Init Fail" + bundleName);
        }

        while (true == loader.IsLoading)
        {
            yield return null;
        }

        if (false == loader.IsSuccessed)
        {
            Debug.LogError("AssetBundleLoader Load Fail" + bundleName);
        }

        object loadedObject = null;

        // Only these four types produce an object; any other T leaves loadedObject null and the
        // callback reports failure. Prefabs are loaded with normalize false, so the clone keeps
        // the prefab's own transform values.
        if (typeof(T) == typeof(GameObject))
        {
            loadedObject = loader.LoadPrefab(assetName, false);
        }

        if (typeof(T) == typeof(TextAsset))
        {
            loadedObject = loader.LoadText(assetName);
        }

        if (typeof(T) == typeof(Sprite))
        {
            loadedObject = loader.LoadSprite(assetName);
        }

        if (typeof(T) == typeof(AudioClip))
        {
            loadedObject = loader.LoadAudioClip(assetName);
        }

        if (typeof(T) == typeof(Texture2D))
        {

        }

        yield return new WaitForEndOfFrame();

        if (null != helpDeleagte)
        {
            if (null == loadedObject)
            {
                helpDeleagte(null, false);
            }
            else
            {
                helpDeleagte(loadedObject as T, true);
            }
        }

        // The loader is released one frame after the callback, so the bundle is still loaded
        // during the frame in which the callback runs.
        yield return new WaitForEndOfFrame();

        if (autoRelease)
        {
            loader.UnLoad();
        }
    }
}
