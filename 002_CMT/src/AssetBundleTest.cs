/// <summary>
/// Debug panel that reads a bundle name and an asset name typed as bundle/asset into one input
/// field and loads a prefab or a sprite through an AssetBundleLoader. Each button handler checks
/// the text, ignores clicks while the loader is busy, and starts a coroutine that calls Init and
/// polls IsLoading. On success it parents the prefab returned by LoadPrefab under m_PrefabParent or
/// shows the sprite in m_LoadImage.
/// </summary>
public class AssetBundleTest : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    [UnityEngine.Header("AssetBundle名/Asset名")]
    private UnityEngine.UI.InputField m_InputLoadNameField;

    [UnityEngine.SerializeField]
    UnityEngine.Transform m_PrefabParent;

    private UnityEngine.GameObject m_LoadPrefab;

    [UnityEngine.SerializeField]
    UnityEngine.UI.Image m_LoadImage;

    private UnityEngine.Sprite m_LoadSprite;

    AssetBundleLoader m_Loader = new AssetBundleLoader();

    public void OnLoadPrefab()
    {
        if (m_InputLoadNameField == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_InputLoadNameField.text))
        {
            return;
        }

        if (m_Loader.IsLoading)
        {
            return;
        }

        // Input such as ui/title gives bundle ui and asset title; any further segments are ignored
        // here.
        string[] nameInfo = m_InputLoadNameField.text.Split('/');

        if (nameInfo == null || nameInfo.Length < 2)
        {
            return;
        }

        StartCoroutine(OnLoadAssetBundlePrefab(nameInfo[0].Trim(), nameInfo[1].Trim()));
    }

    private System.Collections.IEnumerator OnLoadAssetBundlePrefab(string bundleName, string assetName)
    {
        // The previous prefab is destroyed first, so each load replaces the last one.
        if (m_LoadPrefab != null)
        {
            UnityEngine.Object.Destroy(m_LoadPrefab);
        }

        m_LoadPrefab = null;

        m_Loader.Init(bundleName, null);

        while (m_Loader.IsLoading)
        {
            yield return null;
        }

        if (!m_Loader.IsError)
        {
            m_LoadPrefab = m_Loader.LoadPrefab(assetName, true);

            if (m_LoadPrefab != null && m_PrefabParent != null)
            {
                m_LoadPrefab.transform.SetParent(m_PrefabParent, false);
            }
        }

		// Frees assets left unreferenced, such as those of a destroyed prefab.
		UnityEngine.Resources.UnloadUnusedAssets();
    }

    public void OnLoadSprite()
    {
        if (m_InputLoadNameField == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_InputLoadNameField.text))
        {
            return;
        }

        if (m_Loader.IsLoading)
        {
            return;
        }

        string[] nameInfo = m_InputLoadNameField.text.Split('/');

        if (nameInfo == null || nameInfo.Length < 2)
        {
            return;
        }

        // Exactly two segments load the whole sprite; a third names one sprite inside a
        // multi-sprite asset.
        if (nameInfo.Length == 2)
        {
            StartCoroutine(OnLoadAssetBundleSprite(nameInfo[0].Trim(), nameInfo[1].Trim(), null));
        }
        else
        {
            StartCoroutine(OnLoadAssetBundleSprite(nameInfo[0].Trim(), nameInfo[1].Trim(), nameInfo[2].Trim()));
        }
    }

    private System.Collections.IEnumerator OnLoadAssetBundleSprite(string bundleName, string assetName, string spriteName)
    {
        m_Loader.Init(bundleName, null);

        while (m_Loader.IsLoading)
        {
            yield return null;
        }

        if (!m_Loader.IsError)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                m_LoadSprite = m_Loader.LoadSprite(assetName);
            }
            else
            {
                m_LoadSprite = m_Loader.LoadSprite(assetName, spriteName);
            }
            
            if (m_LoadSprite != null && m_LoadImage != null)
            {
                m_LoadImage.sprite = m_LoadSprite;
            }
        }

		UnityEngine.Resources.UnloadUnusedAssets();
	}
}
