/*
 * Holds the character icon and event name for an IP play button, and loads them from an asset
 * bundle. OnGraphicsLoading is a coroutine that requests one prefab and yields at each end of
 * frame until the loader's callback has run. A caller's coroutine therefore finishes only after
 * the callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class IPPlayButtonGraphics : MonoBehaviour
{
    private const string GRAPHICS_PATH = "IPChangeButtonGraphics";

    public Sprite m_CharaIconImage;

    public string m_IPEventName = string.Empty;

    public static IEnumerator OnGraphicsLoading(string prefabPath, int eventId, System.Action<int, IPPlayButtonGraphics> callback)
    {
        // With the format "IP{0:D4}" and event id 12, the asset name is "IP0012".
        string assetName = string.Format(prefabPath, eventId);
        string bundleName = GRAPHICS_PATH;
        bool loading = true;

        SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<GameObject>(bundleName, assetName, delegate(GameObject data, bool result)
        {
            if (result)
            {
                GameObject loadedObject = data;
                if (callback != null) {
                    callback(eventId, loadedObject.GetComponent<IPPlayButtonGraphics>());
                }
            }
            else
            {
                if (callback != null) {
                    // A failed load reports event id 0 with null graphics.
                    callback(0, null);
                }
            }
            loading = false;
        });

        while (loading) {
            yield return new WaitForEndOfFrame();
        }
    }

    public string GetEventNameText()
    {
        if (string.IsNullOrEmpty(m_IPEventName)) {
            return string.Empty;
        }

        // A name such as "A<br>B" shows on two lines.
        return m_IPEventName.Replace("<br>", "\n");
    }
}
