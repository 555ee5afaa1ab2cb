/*
 * Downloads the asset bundle manifest from the asset server, caches the bundles it lists, and then
 * loads, reference-counts and unloads single bundles on demand for the rest of the app.
 * PrepareAssetBundles resets state and starts DownloadAndCacheAssetBundles. That coroutine
 * registers each needed bundle name in m_Bundles with a null value and finally sets IsPrepared,
 * and LoadAssetBundle accepts only names registered this way. LoadAssetBundle loads a bundle's
 * dependencies first and then the bundle, storing an AssetBundleReferenceData whose counts
 * UnloadAssetBundle lowers before freeing the bundle and, recursively, its dependencies. The
 * LoadAsset family reads from bundles already loaded, and the static version helpers compare and
 * persist the bundle version in PlayerPrefs.
 */
using UnityEngine;
using System.Linq;

public partial class AssetBundleProcessor : SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>
{
    /// <summary>
    /// Per-bundle download limit in seconds, measured against timeStamp; when it expires, the wait
    /// loop is left early.
    /// </summary>
    private const float ASSET_BUNDLE_TIME_OUT = 60f;

    /// <summary>
    /// Used both as a folder name and as the manifest file name in SetupPath.
    /// </summary>
    private const string Platform = "Android";

    private const string ASSET_BUNDLE_URL = "https://cdn.example/asset";
    private const string ASSET_REVIEW_URL = "https://review-cdn.example/asset";

    /// <summary>
    /// Version folder used in the download URLs; IsAssetUpdated overwrites it with the server's
    /// value, and SaveAssetVersion persists it.
    /// </summary>
    public string SERVER_VERSION = "0.0.0";

    /// <summary>
    /// Set by SetupPath: the folder that manifest bundle paths are appended to, next to the
    /// manifest bundle's own URL below.
    /// </summary>
    private string m_AssetBundlePath;
    private string m_ManifestPath;

    //ab参照管理
    private System.Collections.Generic.Dictionary<string, AssetBundleReferenceData> m_Bundles = null;

    /// <summary>
    /// Flag per bundle that is true while a load of that name is running, so a second top-level
    /// LoadAssetBundle for the same name waits. Keys are always added together with m_Bundles,
    /// where a null value means registered but not loaded yet.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, bool> m_LoadingBundles = null;

    /// <summary>
    /// Kept after the manifest bundle itself is unloaded; UnloadAssetBundles destroys it.
    /// </summary>
    private UnityEngine.AssetBundleManifest m_Manifest = null;
    /// <summary>
    /// Snapshot of the manifest's bundle list shared by nested lookups, guarded by the m_CacheCount
    /// nesting counter; see CreateAllAssetCaches.
    /// </summary>
    private string[] m_AllAssetCaches = null;
    private int m_CacheCount = 0;

    /// <summary>
    /// Memo from a short bundle name to the full manifest path found by
    /// SearchAssetFullPathInManifest; UnloadAssetBundles drops it.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> m_AssetFullPathDict = null;

    private bool m_Prepared = false;

    public bool IsPrepared
    {
        get
        {
            return m_Prepared;
        }
    }

    /// <summary>
    /// Singleton teardown unloads every bundle and the manifest before the base release.
    /// </summary>
    protected override void Release()
    {
        UnloadAssetBundles();
        base.Release();
    }

    public AssetPack PackState
    {
        get
        {
            // Stored pack selection, 0 when it was never set, cast directly to AssetPack.
            int pack = UnityEngine.PlayerPrefs.GetInt("ASSET_PACK", 0);
            return (AssetPack)pack;
        }
    }

    public string ManifestHashCode
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetString("MANIFEST_CODE", string.Empty);
        }
        set
        {
            UnityEngine.PlayerPrefs.SetString("MANIFEST_CODE", value);
        }
    }

    public void UnloadAll()
    {
        UnloadAssetBundles();
    }

    /// <summary>
    /// 準備
    /// </summary>
    /// <param name="req">既存のリクエストがなければ新規作成</param>
    /// <returns></returns>
    public AssetBundleFetchRequest PrepareAssetBundles(AssetBundleFetchRequest req = null)
    {
        // Cleared first so IsPrepared stays false for the whole download, including retries that
        // come back in here.
        m_Prepared = false;

        if (m_Bundles == null)
        {
            m_Bundles = new System.Collections.Generic.Dictionary<string, AssetBundleReferenceData>();
            m_LoadingBundles = new System.Collections.Generic.Dictionary<string, bool>();
        }
        else
        {
            // On a repeat call everything loaded so far is unloaded and both dictionaries are
            // emptied, so every bundle must be loaded again afterwards.
            UnloadAssetBundles();
        }

        SetupPath();
                
        // A retry passes the caller's request back in, so the caller keeps polling the same
        // object.
        if(req == null)
        {
            req = new AssetBundleFetchRequest();
            req.pack = PackState;
        }

        // Returns at once; the caller polls req.progress, which reaches 1.0 when preparation
        // finishes.
        StartCoroutine(DownloadAndCacheAssetBundles(req));

        return req;
    }

    private void SetupPath()
    {
        // Review builds read from a separate host and otherwise use the same layout, e.g. version
        // 1.2.0 gives base/1.2.0/Android/ for bundles and base/1.2.0/Android/Android for the
        // manifest.
        if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().IsReviewApp)
        {
            this.m_AssetBundlePath = string.Format("{0}/{1}/{2}/", ASSET_REVIEW_URL, SERVER_VERSION, Platform);
            this.m_ManifestPath = string.Format("{0}/{1}/{2}/{3}", ASSET_REVIEW_URL, SERVER_VERSION, Platform, Platform);
        }
        else
        {
            this.m_AssetBundlePath = string.Format("{0}/{1}/{2}/", ASSET_BUNDLE_URL, SERVER_VERSION, Platform);
            this.m_ManifestPath = string.Format("{0}/{1}/{2}/{3}", ASSET_BUNDLE_URL, SERVER_VERSION, Platform, Platform);
        }
    }

    public void UnloadAssetBundle(string assetBundleName)
    {
        UnloadAssetBundle(assetBundleName, false);
    }

    /// <summary>
    /// Releases one reference. isDependency marks a release that comes from a parent bundle, whose
    /// name arrives as a full manifest path.
    /// </summary>
    private void UnloadAssetBundle(string assetbundleName, bool isDependency)
    {
        Log.i(" UnloadAssetBundle :" + assetbundleName + ", " + isDependency,"purple");

        if (m_Bundles == null)
        {
            return;
        }

        // Opened here and closed by ReleaseAllAssetCaches on each of the three exit paths, so the
        // recursive dependency calls share one bundle-list snapshot.
        CreateAllAssetCaches();

        if (isDependency)
        {
            //依存関係の場合はアセット名が直接来るので
            assetbundleName = ConvertAssetBundleName(assetbundleName);
        }

        if (!this.IsBundleLoaded(assetbundleName))
        {
            ReleaseAllAssetCaches(false);
            return;
        }

        AssetBundleReferenceData refData = m_Bundles[assetbundleName];
        // Lowers either the dependency count or the direct count, matching the isDependency flag
        // that was passed to AddReference when loading.
        refData.SubReference(isDependency);

        // The bundle stays loaded while any direct user or any dependent bundle still holds it.
        if (refData.IsAnyDependency() || refData.IsAnyReference())
        {
            //別のアセットバンドルが依存してるので解放しない
            ReleaseAllAssetCaches(false);
            return;
        }

        //解放
        refData.Unload(false);
        // The key is kept with a null value, so the name stays registered and can be loaded again.
        m_Bundles[assetbundleName] = null;

        System.String assetFullPath = SearchAssetFullPathInManifest(assetbundleName);
        // GetAllDependencies needs the full manifest path. Each dependency then loses one
        // dependency reference and is freed recursively once both of its counts reach zero.
        System.String[] dependencies = m_Manifest.GetAllDependencies(assetFullPath);

        foreach (var dependency in dependencies)
        {
            UnloadAssetBundle(dependency, true);
        }

        ReleaseAllAssetCaches(false);
    }

    private void UnloadAssetBundles()
    {
        if (m_Bundles == null)
        {
            return;
        }

        // Frees each loaded entry, empties both dictionaries, destroys the manifest and drops the
        // path memo, then asks Unity to unload assets nothing references any more.
        foreach (AssetBundleReferenceData assetBundle in m_Bundles.Values)
        {
            if (assetBundle != null)
                assetBundle.Unload(false);
        }

        m_Bundles.Clear();
        m_LoadingBundles.Clear();

        UnityEngine.Object.DestroyImmediate(m_Manifest, true);
        m_Manifest = null;

        if (m_AssetFullPathDict != null)
        {
            m_AssetFullPathDict.Clear();
            m_AssetFullPathDict = null;
        }

        UnityEngine.Resources.UnloadUnusedAssets();
    }

    private System.Collections.IEnumerator DownloadAndCacheAssetBundles(AssetBundleFetchRequest request)
    {
        // Unity's cache must be ready before hash-versioned downloads can be stored in it.
        while (!UnityEngine.Caching.ready)
        {
            yield return null;
        }

        Log.i(m_ManifestPath, "green");

        // The manifest bundle is fetched with WWW and polled every half second rather than every
        // frame.
        UnityEngine.WWW manifestRequest = new UnityEngine.WWW(m_ManifestPath);

        while (!manifestRequest.isDone)
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }

        //リトライ
        if (!string.IsNullOrEmpty(manifestRequest.error))
        {
            Debug.LogError("AssetBundle Error :" + manifestRequest.error);
            Debug.LogError("Retry AssetBundleManifest");

            // On a network error the loading screen switches to its unreachable state, and the
            // restart below repeats for as long as the manifest keeps failing.
            if (LoadingCanvas.IsExist)
            {
                LoadingCanvas.GetInstance().SetReachable(false);
            }

            manifestRequest.Dispose();

            // Restarts the whole preparation with the same request object and ends this coroutine.
            PrepareAssetBundles(request);

            yield break;
        }
        else
        {
            if (LoadingCanvas.IsExist)
            {
                LoadingCanvas.GetInstance().SetReachable(true);
            }
        }

        yield return new UnityEngine.WaitForEndOfFrame();

        UnityEngine.AssetBundle manifestBundle = manifestRequest.assetBundle;

        // A response that holds no bundle is handled like a network error and also restarts
        // preparation.
        if (manifestBundle == null)
        {
            Debug.LogError("Can't download manifest bundle");
            manifestRequest.Dispose();
            PrepareAssetBundles(request);
            yield break;
        }

        UnityEngine.AssetBundleManifest manifest = manifestBundle.LoadAsset<UnityEngine.AssetBundleManifest>("AssetBundleManifest");
        m_Manifest = manifest;
        string[] assets = FetchNeedAssetList(manifest, request.pack);

        // Unload(false) frees the container bundle but keeps the manifest object already loaded
        // from it and stored in m_Manifest.
        manifestBundle.Unload(false);

        int totalAB = assets.Length;
        // Each downloaded bundle adds this share to progress, e.g. 4 bundles give 0.25 each. With
        // no bundles the result is infinity, but the loop never adds it and progress is set to 1
        // below.
        float stepValue = 1.0f / totalAB;

        manifestRequest.Dispose();

        // When the stored version already equals the server version, the bundles are treated as
        // cached: names are only registered (converted, null value, not loading) and nothing is
        // downloaded.
        if (SERVER_VERSION.Equals(AssetBundleVersion))
        {
            foreach (var asset in assets)
            {
                string finalAsset = ConvertAssetBundleName(asset);
                m_Bundles[finalAsset] = null;
                m_LoadingBundles[finalAsset] = false;
            }

            request.progress = 1.0f;
            m_Prepared = true;
            yield break;
        }

        foreach (var asset in assets)
        {
            // The bundle path from the manifest is appended to the version folder.
            string loadURL = m_AssetBundlePath + asset;
            float timeStamp = UnityEngine.Time.realtimeSinceStartup;
            bool isSucceed = false;

            do
            {
                // Passing the manifest hash makes Unity serve a cached copy with that hash or
                // download and cache it; crc 0 skips the CRC check.
                using (UnityEngine.Networking.UnityWebRequest uRequest = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(loadURL, manifest.GetAssetBundleHash(asset), 0))
                {
                    Debug.Log("<color=green>Loading:" + asset + "</color>");

                    while (!uRequest.isDone)
                    {
                        yield return uRequest.Send();

                        if ((UnityEngine.Time.realtimeSinceStartup - timeStamp) >= ASSET_BUNDLE_TIME_OUT)
                        {
                            Debug.LogError("TimeOut:" + "Retry");
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(uRequest.error))
                    {
                        if (LoadingCanvas.IsExist)
                        {
                            LoadingCanvas.GetInstance().SetReachable(false);
                        }

                        Debug.LogError("WWW download had an error:" + uRequest.error);
                        // continue in a do-while jumps to the while test, and isSucceed is still
                        // false, so the same bundle is requested again with a new UnityWebRequest.
                        continue;
                    }
                    else
                    {
                        // Keeps only the hash just downloaded in the cache for this bundle name.
                        UnityEngine.Caching.ClearOtherCachedVersions(asset, manifest.GetAssetBundleHash(asset));

                        if (LoadingCanvas.IsExist)
                        {
                            LoadingCanvas.GetInstance().SetReachable(true);
                        }
                    }

                    // Registered under the converted name, with the path up to resources/ removed,
                    // which is the key LoadAssetBundle and the lookups use.
                    string finalAsset = ConvertAssetBundleName(asset);

                    m_Bundles[finalAsset] = null;
                    m_LoadingBundles[finalAsset] = false;

                    isSucceed = true;
                    request.progress += stepValue;
                }
            }
            while (!isSucceed);
        }

        // Reached only after every bundle has succeeded, since each do-while repeats until its
        // bundle downloads.
        request.progress = 1.0f;
        m_Prepared = true;
    }

    /// <summary>
    /// ALL takes every bundle. TUTORIAL keeps names containing .tutorial or .init, and any other
    /// pack keeps only .init names; the names are matched as substrings.
    /// </summary>
    private string[] FetchNeedAssetList(UnityEngine.AssetBundleManifest manifest, AssetPack pack)
    {
        string[] assets = null;

        if (pack == AssetPack.ALL)
        {
            assets = manifest.GetAllAssetBundles();
        }
        else if (pack == AssetPack.TUTORIAL)
        {
            string[] full = manifest.GetAllAssetBundlesWithVariant();
            assets = full.Where(x => x.Contains(".tutorial") || x.Contains(".init")).ToArray();
        }
        else
        {
            string[] full = manifest.GetAllAssetBundlesWithVariant();
            assets = full.Where(x => x.Contains(".init")).ToArray();
        }

        return assets;
    }

    /// <summary>
    /// Strips everything up to and including the first resources/ segment, e.g.
    /// chara/resources/hero becomes hero, and Replace also removes any later resources/ in the
    /// rest. A name without resources/, or one starting with it at index 0, is returned unchanged.
    /// </summary>
    public static string ConvertAssetBundleName(string origin)
    {
        int pos = origin.IndexOf("resources/");

        if (pos <= 0)
        {
            return origin;
        }

        string convert = string.Empty;

        if (pos > 0 && pos < origin.Length)
        {
            convert = origin.Substring(pos);
            convert = convert.Replace("resources/", string.Empty);
        }

        return convert;
    }

    /// <summary>
    /// アセットバンドル読み込み
    /// </summary>
    /// <param name="bundle"></param>
    public AssetBundleFetchRequest LoadAssetBundle(string bundle)
    {
        AssetBundleFetchRequest req = new AssetBundleFetchRequest();

        StartCoroutine(LoadAssetBundle(bundle, req));

        return req;
    }

    /// <summary>
    /// Keeps an exact registered name; otherwise it appends .tutorial and then .init when such a
    /// key exists, e.g. ui.title becomes ui.title.init if only that variant was registered.
    /// m_Bundles must already exist, so PrepareAssetBundles must have run.
    /// </summary>
    public string GetBundleNameWithVariant(string bundleName)
    {
        string ret = bundleName;

        if(!m_Bundles.ContainsKey(bundleName))
        {
            

            if (m_Bundles.ContainsKey(bundleName + ".tutorial"))
            {
                ret += ".tutorial";
            }

            if (m_Bundles.ContainsKey(bundleName + ".init"))
            {
                ret += ".init";
            }
        }

        return ret;
    }

    /// <summary>
    /// Top-level loads (isDependency false) open one level of the cache snapshot and set progress
    /// to 1 when they finish. Dependency loads receive full manifest paths, share the parent's
    /// request so their failures set IsError on it, and report back through callback, which every
    /// exit path invokes.
    /// </summary>
    private System.Collections.IEnumerator LoadAssetBundle(string assetbundleName, AssetBundleFetchRequest request, bool isDependency = false, System.Action callback = null)
    {
        // 外部からの読み込みの場合処理を始める前にキャッシュを作る
        // 自分が最初に呼んだ場合はキャッシュを解放する、人に呼ばれた場合は解放しない
        if (!isDependency)
        {
            CreateAllAssetCaches();
        }

        if (isDependency)
        {
            //依存関係の場合はアセット名が直接来るので
            assetbundleName = ConvertAssetBundleName(assetbundleName);
        }

        // Resolved before the existence check because both the dependency lookup and the download
        // URL need the manifest path.
        string assetFullPath = SearchAssetFullPathInManifest(assetbundleName);

        // Only names registered during preparation are accepted; any other name fails at once with
        // IsError set.
        if (!IsAssetBundleExist(assetbundleName))
        {
            request.IsError = true;
            request.progress = 1.0f;
            
            if (!isDependency)
            {
                ReleaseAllAssetCaches(false);
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        Log.i("LoadAssetBundle " + assetbundleName + "(" + isDependency + "," + m_LoadingBundles[assetbundleName] + ")");

        // Only top-level loads wait for a running load of the same name; dependency loads skip
        // this wait.
        while (!isDependency && m_LoadingBundles[assetbundleName])
        {
            yield return null;
        }

        m_LoadingBundles[assetbundleName] = true;
        
        //読み込み済み
        if (IsBundleLoaded(assetbundleName))
        {
            // Already loaded: it only counts one more reference of the caller's kind.
            m_Bundles[assetbundleName].AddReference(isDependency);
            m_LoadingBundles[assetbundleName] = false;

            if (!isDependency)
            {
                request.progress = 1.0f;
            }

            if (!isDependency)
            {
                ReleaseAllAssetCaches(false);
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        // Each dependency load starts at once as its own coroutine. Each callback raises
        // loadedCount, and the wait below ends when all have called back, whether they succeeded
        // or failed.
        string[] dependencies = m_Manifest.GetAllDependencies(assetFullPath);

        int depLength = dependencies.Length;
        int loadedCount = 0;

        foreach (var dependency in dependencies)
        {
            Log.i("Depend:" + dependency, "green");

            StartCoroutine(LoadAssetBundle(dependency, request, true, () =>
            {
                loadedCount++;
            }));
        }

        //依存ファイルの読み込み終了を待つ
        while (loadedCount < depLength)
        {
            yield return null;
        }

        //ロードした依存ファイルを参照した
        if (IsBundleLoaded(assetbundleName))
        {
            // Checked again because other coroutines may have loaded this bundle during the waits
            // above.
            m_Bundles[assetbundleName].AddReference(isDependency);
            m_LoadingBundles[assetbundleName] = false;

            if (!isDependency)
            {
                request.progress = 1.0f;
            }

            if (!isDependency)
            {
                ReleaseAllAssetCaches(false);
            }

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        string loadURL = m_AssetBundlePath + assetFullPath;

        // Same URL and hash as in preparation, so this normally resolves from Unity's cache.
        using (UnityEngine.Networking.UnityWebRequest uRequest = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(loadURL, m_Manifest.GetAssetBundleHash(assetFullPath), 0))
        {
            yield return uRequest.Send();

            // Checked again after the network wait; if another load finished first, it takes that
            // bundle and does not store this download's result.
            if (IsBundleLoaded(assetbundleName))
            {
                m_Bundles[assetbundleName].AddReference(isDependency);
                m_LoadingBundles[assetbundleName] = false;

                if (!isDependency)
                {
                    request.progress = 1.0f;
                }

                if (!isDependency)
                {
                    ReleaseAllAssetCaches(false);
                }

                if (callback != null)
                {
                    callback();
                }

                yield break;
            }

            if (!string.IsNullOrEmpty(uRequest.error))
            {
                Debug.LogError("asset bundle load error : " + assetbundleName + ", " + uRequest.error);
                request.IsError = true;
                m_LoadingBundles[assetbundleName] = false;

                if (!isDependency)
                {
                    request.progress = 1.0f;
                }

                if (!isDependency)
                {
                    ReleaseAllAssetCaches(false);
                }

                if (callback != null)
                {
                    callback();
                }

                yield break;
            }

            // Wraps the downloaded bundle and counts its first reference.
            m_Bundles[assetbundleName] = new AssetBundleReferenceData(UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(uRequest));
            m_LoadingBundles[assetbundleName] = false;
            m_Bundles[assetbundleName].AddReference(isDependency);

            // Dependency loads return here without releasing the snapshot, since they never opened
            // one.
            if (isDependency)
            {
                if (callback != null)
                {
                    callback();
                }

                yield break;
            }

            request.progress = 1.0f;
        }

        if (!isDependency)
        {
            ReleaseAllAssetCaches(false);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Nesting counter: the first open while a manifest exists takes a snapshot of all bundle
    /// names. The snapshot lasts until ReleaseAllAssetCaches brings the count back to zero, e.g.
    /// two nested opens and two releases go 1, 2, 1, 0.
    /// </summary>
    private void CreateAllAssetCaches()
    {
        m_CacheCount++;

        if (m_AllAssetCaches == null && m_Manifest != null)
        {
            m_AllAssetCaches = m_Manifest.GetAllAssetBundles();
        }
    }

    /// <summary>
    /// Clamps the counter at zero and drops the snapshot; forceRelease does this whatever the count
    /// is.
    /// </summary>
    private void ReleaseAllAssetCaches(bool forceRelease = false)
    {
        m_CacheCount--;

        if (forceRelease || m_CacheCount <= 0)
        {
            m_CacheCount = 0;
            m_AllAssetCaches = null;
        }
    }

    /// <summary>
    /// Maps a short name to the first manifest bundle path that contains it as a substring, e.g.
    /// hero matches chara/resources/hero. Hits are memoised; misses return the input unchanged and
    /// are not memoised.
    /// </summary>
    private string SearchAssetFullPathInManifest(string assetbundleName)
    {
        // マニフェストが無ければなにもしない
        if (m_Manifest == null || System.String.IsNullOrEmpty(assetbundleName))
        {
            return assetbundleName;
        }

        // 辞書の作成
        if (m_AssetFullPathDict == null)
        {
            m_AssetFullPathDict = new System.Collections.Generic.Dictionary<string, string>();
        }

        if (m_AssetFullPathDict.ContainsKey(assetbundleName))
        {
            return m_AssetFullPathDict[assetbundleName];
        }

        System.String[] assets = null;

        // Uses the shared snapshot when a caller has opened one, instead of asking the manifest
        // for a new list on every lookup.
        if (m_AllAssetCaches != null)
        {
            assets = m_AllAssetCaches;
        }
        else
        {
            assets = m_Manifest.GetAllAssetBundles();
        }

        if (assets == null)
        {
            return assetbundleName;
        }

        foreach (System.String assetFullPath in assets)
        {
            if (assetFullPath.Contains(assetbundleName))
            {
                m_AssetFullPathDict.Add(assetbundleName, assetFullPath);
                return assetFullPath;
            }
        }

        return assetbundleName;
    }

    /// <summary>
    /// アセットバンドルからアセット読み込み
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetName"></param>
    /// <param name="bundle"></param>
    /// <returns></returns>
    public UnityEngine.AssetBundleRequest LoadAssetAsync<T>(string assetName, string bundleName) where T : UnityEngine.Object
    {
        // Precondition: LoadAssetBundle has finished for bundleName; the entry is read without
        // checks.
        UnityEngine.AssetBundle bundle = m_Bundles[bundleName].Data;

        UnityEngine.AssetBundleRequest request = bundle.LoadAssetAsync<T>(assetName);

        return request;
    }

    /// <summary>
    /// サブアセットを含む
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="bundleName"></param>
    /// <returns></returns>
    public System.Collections.Generic.List<UnityEngine.AssetBundleRequest> LoadAllAssetsAsync<T>(string bundleName) where T : UnityEngine.Object
    {
        System.Collections.Generic.List<UnityEngine.AssetBundleRequest> requests = new System.Collections.Generic.List<UnityEngine.AssetBundleRequest>();

        // Starts one request per asset name in the bundle, in the order GetAllAssetNames returns
        // them.
        UnityEngine.AssetBundle bundle = m_Bundles[bundleName].Data;

        string[] assetNames = bundle.GetAllAssetNames();

        foreach (string name in assetNames)
        {
            requests.Add(bundle.LoadAssetAsync<T>(name));
        }

        return requests;
    }

    /// <summary>
    /// アセットバンドルからアセット読み込み
    /// 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetName"></param>
    /// <param name="bundle"></param>
    /// <returns></returns>
    public T LoadAsset<T>(string assetName, string bundleName) where T : UnityEngine.Object
    {
        // Same precondition on the entry; only a null Data inside it returns null.
        UnityEngine.AssetBundle bundle = m_Bundles[bundleName].Data;

        if (bundle == null)
        {
            return null;
        }

        return bundle.LoadAsset<T>(assetName);
    }

    public UnityEngine.TextAsset LoadTextAsset(string assetName, string bundleName)
    {
        UnityEngine.AssetBundle bundle = m_Bundles[bundleName].Data;

        if (bundle == null)
        {
            return null;
        }

        return bundle.LoadAsset(assetName, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
    }

    public UnityEngine.Sprite LoadSpriteAssetInMultiSprite(string assetName, string bundleName, string fname)
    {
        UnityEngine.AssetBundle bundle = m_Bundles[bundleName].Data;

        if (bundle == null)
        {
            return null;
        }

        // Loads every sprite stored under assetName and returns the one named fname, or null when
        // none has that name.
        UnityEngine.Sprite[] sprites = bundle.LoadAssetWithSubAssets<UnityEngine.Sprite>(assetName);

        if (sprites == null)
        {
            return null;
        }

        return System.Array.Find(sprites, item => item.name == fname);
    }

    /// <summary>
    /// アセットバンドルが読み込まれてるか
    /// </summary>
    /// <param name="assetbundleName"></param>
    /// <returns></returns>
    public bool IsBundleLoaded(string assetbundleName)
    {
        // Returns false before PrepareAssetBundles has created the dictionary.
        if (m_Bundles == null)
        {
            return false;
        }

        //code:null は依存関係にあるシーン等が読み込まれる前
        return m_Bundles.ContainsKey(assetbundleName) && m_Bundles[assetbundleName] != null;
    }

    public bool IsAssetBundleExist(string name)
    {
        if (m_Bundles == null)
        {
            return false;
        }

        // True for any registered name, loaded or not.
        return m_Bundles.ContainsKey(name);
    }

    public string[] GetAllAssetNames(string assetbundleName)
    {
        if (!IsBundleLoaded(assetbundleName))
        {
            return null;
        }

        UnityEngine.AssetBundle bundle = m_Bundles[assetbundleName].Data;

        if (bundle == null)
        {
            return null;
        }

        return bundle.GetAllAssetNames();
    }

    public void ResetShaders(UnityEngine.Object asset)
    {
    }

    public UnityEngine.Shader GetShader(string shaderName)
    {
        return UnityEngine.Shader.Find(shaderName);
    }

    public static bool IsAssetUpdated(string serverVersion)
    {
        // An empty version counts as updated. Otherwise the value is stored in SERVER_VERSION
        // before comparing, so later downloads use it. System.Version compares numerically per
        // component, e.g. 1.10.0 is newer than 1.2.0, and it throws on strings that are not
        // dot-separated numbers.
        if (string.IsNullOrEmpty(serverVersion))
        {
            // serverVersiionの作成時でCDNから帰ってくるため、取得失敗してる可能性がある
            return true;
        }

        SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().SERVER_VERSION = serverVersion;

        System.Version curVersion = new System.Version(AssetBundleVersion);
        System.Version serverVer = new System.Version(serverVersion);

        Debug.Log("<color=yellow>cur:" + AssetBundleVersion + "</color>");
        Debug.Log("<color=red>server:" + serverVersion + "</color>");

        return serverVer > curVersion;
    }

    public static void SaveAssetVersion()
    {
        if (SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().PackState == AssetPack.INIT)
        {
            // 利用不可ファイルはしかバージョン保持しないので、早期リターン
            return;
        }

        // Persists SERVER_VERSION so the next preparation skips the download when the versions
        // match.
        if (!AssetBundleVersion.Equals(SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().SERVER_VERSION))
        {
            AssetBundleVersion = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().SERVER_VERSION;
        }
    }

    public static void OverrideAssetVersion(string version)
    {
        // Sets the stored version directly, without the pack check that SaveAssetVersion makes.
        if (!AssetBundleVersion.Equals(version))
        {
            AssetBundleVersion = version;
        }
    }

    //既存データの上書き
    private static string AssetBundleVersion
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetString(ASSET_VERSION_KEY, "0.0.0");
        }

        set
        {
            UnityEngine.PlayerPrefs.SetString(ASSET_VERSION_KEY, value);
            // Writes to disk at once rather than waiting for application quit.
            UnityEngine.PlayerPrefs.Save();
        }
    }

    public const string ASSET_VERSION_KEY = "bundle_version";
}
