/*
 * Keeps an Inspector table that maps each canvas kind to a parent canvas object, a sorting layer
 * id and a base sorting order, and lets other code reach it through static helpers on the
 * singleton instance. Layer names are resolved from DisplaySetting lazily. Initialize clears the
 * done flag, and every static helper retries the resolution, which does nothing until
 * DisplaySetting exists and then runs once. Lookups are linear scans by kind.
 */
using UnityEngine;

public class CanvasOrderList : SingletonMonoBehaviour<CanvasOrderList>
{
    [System.Serializable]
    public class ListData
    {
        public CanvasKind CanvasKind;
        public GameObject CanvasObject;
        public DisplaySetting.CanvasLayerId CanvasLayerId;

        //基本的に-20000から19000(参照は10000-20000の間に.) ※SortingIndex.csも参照.
        //20000 SwitchCameraがつかっているので否.
        //20100 アセットローディングのものが使っているので否.
        public int BaseSortingOrder;
        /// <summary>
        /// Filled at runtime from CanvasLayerId, so any value set in the Inspector is overwritten
        /// once resolution runs.
        /// </summary>
        public string CanvasLayerName;
    }

    public enum CanvasKind : byte
    {
        Back,
        UI,
        Front,
        SystemWindow,
        LocalFade,
        PieceArea,
        EffectBackArea,
        EffectFrontArea,
        ItemUsedArea,
        SkillUsedArea,
        SkillSpArea,

        None,                       // 指定なし
    }

    #region Inspector
    [SerializeField]
    private ListData[] m_Lists;
    #endregion Inspector

    #region Members
    private bool m_Initialize = false;    //DisplaySceneと呼び出し順で必ず初期化される順を好かないので苦し紛れにこう・・;

    #endregion Members

    protected override void Initialize()
    {
        m_Initialize = false;
        InitializeCanvasList();
    }

    protected override void Release()
    {
    }

    private void InitializeCanvasList()
    {
        if (m_Initialize) { return; }
        // An empty table leaves the flag unset, so later calls try again.
        if (m_Lists.Length <= 0) { return; }
        //ここは順番が確定しない( DisplaySettingのインスタンスを参照しているから )ので、存在しない場合は何もしない.
        if (!SingletonMonoBehaviour<DisplaySetting>.IsExist) { return; }

        int iMax = m_Lists.Length;
        for (int i = 0; i < iMax; i++)
        {
            m_Lists[i].CanvasLayerName = DisplaySetting.GetSortingLayerName(m_Lists[i].CanvasLayerId);
        }
        // Set only after every entry has its name, so a call that bailed out earlier is retried by
        // the next helper call.
        m_Initialize = true;
    }

    /// <summary>
    /// Reparents target under the first canvas object whose kind matches; nothing happens if the
    /// singleton, the target or a match is missing.
    /// </summary>
    public static void SetObjectParent(CanvasKind cKind, Transform target, bool isWorldPositionStay = false)
    {
        if (!SingletonMonoBehaviour<CanvasOrderList>.IsExist) { return; }
        if (SingletonMonoBehaviour<CanvasOrderList>.GetInstance() == null) { return; }
        if (target == null) { return; }

        ListData[] lists = SingletonMonoBehaviour<CanvasOrderList>.instance.m_Lists;
        if (lists == null) { return; }
        SingletonMonoBehaviour<CanvasOrderList>.instance.InitializeCanvasList();
        int iMax = lists.Length;
        for (int i = 0; i < iMax; i++)
        {
            if (lists[i].CanvasKind == cKind)
            {
                //テクスチャUIにエフェクト(エフェクトのSortingLayerはOrderInLayerから動かさない制約がある)を出すとき
                //UIの下に隠れてしまうので、テクスチャUIにSetParentさせないための苦肉対応。
                if (target.parent == lists[i].CanvasObject.transform) { return; }   //すでに親と描画Orderが等しくなっていれば処理しない
                target.SetParent(lists[i].CanvasObject.transform, isWorldPositionStay);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the first matching canvas transform, or null when the singleton, the table or a
    /// matching kind is missing.
    /// </summary>
    public static Transform GetObjectParent(CanvasKind cKind)
    {
        if (!SingletonMonoBehaviour<CanvasOrderList>.IsExist) { return null; }
        if (SingletonMonoBehaviour<CanvasOrderList>.GetInstance() == null) { return null; }

        ListData[] lists = SingletonMonoBehaviour<CanvasOrderList>.instance.m_Lists;
        if (lists == null) { return null; }
        SingletonMonoBehaviour<CanvasOrderList>.instance.InitializeCanvasList();
        int iMax = lists.Length;
        for (int i = 0; i < iMax; i++)
        {
            if (lists[i].CanvasKind == cKind)
            {
                return lists[i].CanvasObject.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Copies the layer name and adds the base order to the caller's order, e.g. base 10000 with
    /// sortingOrder 5 gives 10005. The scan does not stop at a match, so if kinds repeat, the last
    /// matching entry wins.
    /// </summary>
    public static void SetObjectSortingLayer(CanvasKind cKind, Renderer targetRenderer, int sortingOrder)
    {
        if (!SingletonMonoBehaviour<CanvasOrderList>.IsExist) { return; }
        if (SingletonMonoBehaviour<CanvasOrderList>.GetInstance() == null) { return; }
        if (targetRenderer == null) { return; }
        ListData[] lists = SingletonMonoBehaviour<CanvasOrderList>.instance.m_Lists;
        if (lists == null) { return; }
        SingletonMonoBehaviour<CanvasOrderList>.instance.InitializeCanvasList();
        int iMax = lists.Length;
        for (int i = 0; i < iMax; i++)
        {
            if (lists[i].CanvasKind == cKind)
            {
                targetRenderer.sortingLayerName = lists[i].CanvasLayerName;
                targetRenderer.sortingOrder = lists[i].BaseSortingOrder + sortingOrder;
            }
        }
    }
}
