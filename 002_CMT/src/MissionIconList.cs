/*
 * Loads mission icon sprites in two stages. The first is a shared default prefab kept across scene
 * loads; the second is an optional per-event override prefab. Icon lookups try the override before
 * the defaults. MissionIconRequest starts the default load if needed, polls static flags until it
 * finishes, then has the default instance load its override and calls back when that is done. The
 * default state lives in static fields and the override state lives on the default instance.
 * Destroying that instance clears the static state, so the next request loads again.
 */
using System.Collections;
using UnityEngine;

public class MissionIconRequest
{
    private MissionIconLoadDelegate m_Callback;
    public void Request(MissionIconLoadDelegate callback)
    {
        IEnumerator coroutine = null;
        // Picks the full default-plus-override chain while the default is not yet loaded, and only
        // the override step once it is.
        if (!MissionIconList.IsDefaultDone)
        {
            // デフォルト完了してない
            coroutine = OnDefaultAndOverride(callback);
        }
        else
        {
            // デフォルト完了している
            coroutine = OnOverride(callback);
        }

        if (coroutine != null)
        {
            AppSystemManager appSys = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
            appSys.RegisterCoroutine(coroutine);
        }
        else
        {
            if (callback != null)
            {
                callback(true, MissionIconList.Instance);
            }
        }
    }

    /// <summary>
    /// Starts the default load and polls each frame until the static done flag is set. It then runs
    /// the override step as a registered coroutine and waits for it.
    /// </summary>
    private static IEnumerator OnDefaultAndOverride(MissionIconLoadDelegate callback)
    {
        MissionIconList.PrepareDefault();
        while (!MissionIconList.IsDefaultDone)
        {
            yield return null;
        }
        // 上書きロードする
        AppSystemManager appSys = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();
        yield return appSys.RegisterCoroutine(OnOverride(callback));
    }

    private static IEnumerator OnOverride(MissionIconLoadDelegate callback)
    {
        // A failed default load still sets the done flag, so the failure reaches the caller here
        // as (false, null).
        if (MissionIconList.Instance == null)
        {
            // インスタンスが無い
            if (callback != null)
            {
                callback(false, null);
            }
            yield break;
        }

        // For Normal events this finishes at once. A repeat request for the event that is already
        // loading returns early, so the wait below also covers a load started by an earlier
        // request.
        MissionIconList.Instance.PrepareOverrideList();

        while (!MissionIconList.Instance.IsOverrideDone)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback(true, MissionIconList.Instance);
        }
    }
}

public class MissionIconList : MonoBehaviour
{
    private const string PREFAB_NAME = "MissionIcon";
    private const string OVERRIDE_PREFAB_NAME = "OverrideMissionIcon";

    #region default dataset
    /// <summary>
    /// Static state shared by every request: the loaded instance, whether loading has finished
    /// (with or without success), whether it failed, and whether a load is in flight.
    /// </summary>
    private static MissionIconList m_DefaultInstance = null;
    private static bool m_IsDefaultDone = false;
    private static bool m_IsError = false;
    private static bool m_IsPreparedDefault = false;

    public static MissionIconList Instance
    {
        get
        {
            return m_DefaultInstance;
        }
    }

    public static bool IsDefaultDone
    {
        get
        {
            return m_IsDefaultDone;
        }
    }

    public static void PrepareDefault()
    {
        // Calls made while the default is loaded or loading do nothing, so concurrent requests
        // share one load.
        if (m_IsDefaultDone || m_IsPreparedDefault)
        {
            return;
        }
        m_IsError = false;

        AppSystemManager app = SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance();

        app.StartCoroutine(RequestDefaultPrefab());
    }

    private static IEnumerator RequestDefaultPrefab()
    {
        // StartCoroutine runs this body up to its first yield at once, so the in-flight flag is
        // set before PrepareDefault returns.
        if (m_IsPreparedDefault)
        {
            // 他から呼ばれてる
            yield break;
        }
        m_IsPreparedDefault = true;

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        SkinLoaderRequest loader = SkinLoaderRequest.Create(AppDefine.EventType.Normal, 0);
        loader.Request(PREFAB_NAME);

        while (!loader.Done)
        {
            yield return wait;
        }
        yield return wait;

        // Success requires both a successful load and a non-null object.
        m_IsError = !(loader.Success && loader.SkinObject != null);
        if (m_IsError == false)
        {
            GameObject obj = loader.SkinObject;

            // A loaded object without this component is destroyed and counted as an error, which
            // leaves Instance null.
            m_DefaultInstance = obj.GetComponent<MissionIconList>();
            if (m_DefaultInstance == null)
            {
                // 破棄
                Destroy(obj);
                m_IsError = true;
            }
            else
            {
                DontDestroyOnLoad(obj);
            }
            obj = null;
        }

        // Done is set whether or not the load succeeded, which releases every request that is
        // polling for it.
        m_IsDefaultDone = true;
        m_IsPreparedDefault = false;
    }

    /// <summary>
    /// Resets the static state so the next PrepareDefault starts a fresh load. It is called only
    /// when the default instance itself is destroyed.
    /// </summary>
    private static void ClearDefaultPrefab()
    {
        m_DefaultInstance = null;
        m_IsPreparedDefault = false;
        m_IsDefaultDone = false;
    }
    #endregion // default dataset

    [Header("オーダー用アイコン(特殊コマ合成含む)")]
    [SerializeField]
    private Sprite[] m_OrderIcons = new Sprite[1015];

    [Header("オーダー用アイコン(オブジェクトID使用)")]
    [SerializeField]
    private BoardObjectIconSet[] m_OrderIconsByBoardBit;

    [Header("破壊対象用アイコン")]
    [SerializeField]
    private BoardObjectIconSet[] m_BreakIcons;

    [Header("落下物用アイコン")]
    [SerializeField]
    private BoardObjectIconSet[] m_DropIcons;

    [Header("銅像用アイコン(0=汎用アイコン)")]
    [SerializeField]
    private Sprite[] m_StatueIcons;

    private Transform m_Transform;

    void Awake()
    {
        m_Transform = gameObject.transform;
    }

    private void OnDestroy()
    {
        // Only the default instance clears the static state, but every instance cancels its own
        // override load.
        if (m_DefaultInstance == this)
        {
            ClearDefaultPrefab();
        }

        CancelOverrideLoad();
    }

    #region override list
    /// <summary>
    /// Per-instance override state: the loader helper, the loaded override list that every getter
    /// consults first, the running load coroutine and a done flag.
    /// </summary>
    private SkinOverrideObject<MissionIconList> m_OverrideList = new SkinOverrideObject<MissionIconList>();
    private MissionIconList m_OverrideMissionIconList = null;

    private IEnumerator m_OverrideLoadCoroutine = null;
    private bool m_IsOverrideDone = false;
    public bool IsOverrideDone
    {
        get
        {
            return m_IsOverrideDone;
        }
    }

    public void PrepareOverrideList()
    {
        AppDefine.EventType et = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
        int eventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;

        // Normal events use no override. Any pending load is cancelled and the list is marked done
        // at once.
        if (et == AppDefine.EventType.Normal)
        {
            CancelOverrideLoad();
            m_IsOverrideDone = true;
            return;
        }

        // A request for the event that is already loading leaves that load running instead of
        // restarting it.
        if (m_OverrideList.IsSameLoading(et, eventId))
        {
            return;
        }

        // Any other event cancels and unloads the previous override before the new load starts.
        CancelOverrideLoad();
        m_OverrideLoadCoroutine = LoadOverrideList(et, eventId);
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(m_OverrideLoadCoroutine);
    }

    private IEnumerator LoadOverrideList(AppDefine.EventType eventType, int eventId)
    {
        bool loading = true;
        // On failure the callback leaves the override empty. Loading ends either way, so
        // IsOverrideDone becomes true even when no override was found, and lookups then use the
        // defaults.
        m_OverrideList.RequestPrefab(eventType, eventId, OVERRIDE_PREFAB_NAME, m_Transform
            , delegate(bool success, MissionIconList overridelist)
            {
                if(success)
                {
                    m_OverrideMissionIconList = overridelist;
                }
                loading = false;
            });

        while (loading)
        {
            yield return null;
        }

        m_OverrideLoadCoroutine = null;
        m_IsOverrideDone = true;
    }

    /// <summary>
    /// Stops the registered load, drops the override list, unloads its prefab and clears the done
    /// flag, so waiters keep polling until a new load finishes.
    /// </summary>
    private void CancelOverrideLoad()
    {
        if (m_OverrideLoadCoroutine != null)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_OverrideLoadCoroutine);
        }

        m_OverrideLoadCoroutine = null;

        m_OverrideMissionIconList = null;
        m_OverrideList.UnLoadPreafb();
        
        m_IsOverrideDone = false;
    }
    #endregion // override list


    /// <summary>
    /// A non-null override sprite is returned first. Otherwise the default array is indexed
    /// directly.
    /// </summary>
    public Sprite GetOrderIcon(int targetId)
    {
        if(m_OverrideMissionIconList != null)
        {
            Sprite ovr = m_OverrideMissionIconList.GetOrderIcon(targetId);
            if(ovr != null)
            {
                return ovr;
            }
        }

        if (m_OrderIcons == null)
        {
            return null;
        }
        if (targetId < 0 || targetId >= m_OrderIcons.Length)
        {
            return null;
        }

        return m_OrderIcons[targetId];
    }

    /// <summary>
    /// Returns the first entry with the same kind and exactly the same addLife. A negative addLife
    /// is treated as 0, so kind 5 with addLife -1 matches an entry of (5, 0).
    /// </summary>
    private Sprite GetTargetIcon(BoardObjectIconSet[] icons, int targetKind, int addLife)
    {
        if(icons == null)
        {
            return null;
        }
        
        if(addLife < 0)
        {
            addLife = 0;
        }

        for(int i = 0, max = icons.Length; i < max; ++i)
        {
            if(icons[i] == null)
            {
                continue;
            }

            if((int)icons[i].m_Kind == targetKind && icons[i].m_AddLife == addLife)
            {
                return icons[i].m_IconImage;
            }
        }

        return null;
    }

    /// <summary>
    /// Tries the override list first, then the default table of order icons by board bit.
    /// </summary>
    public Sprite GetOrderIconByBoardBit(int targetKind, int addLife)
    {
        // オーダー出したアイテムから
        if (m_OverrideMissionIconList != null)
        {
            Sprite ovr = m_OverrideMissionIconList.GetOrderIconByBoardBit(targetKind, addLife);
            if (ovr != null)
            {
                return ovr;
            }
        }

        return GetTargetIcon(m_OrderIconsByBoardBit, targetKind, addLife);
    }

    /// <summary>
    /// Tries the override list first, then the default table of break-target icons.
    /// </summary>
    public Sprite GetBreakTargetIcon(int targetKind, int addLife)
    {
        if (m_OverrideMissionIconList != null)
        {
            Sprite ovr = m_OverrideMissionIconList.GetBreakTargetIcon(targetKind, addLife);
            if (ovr != null)
            {
                return ovr;
            }
        }

        return GetTargetIcon(m_BreakIcons, targetKind, addLife);
    }

    /// <summary>
    /// Tries the override list first, then the default table of drop icons.
    /// </summary>
    public Sprite GetDropTargetIcon(int targetKind, int addLife)
    {
        if (m_OverrideMissionIconList != null)
        {
            Sprite ovr = m_OverrideMissionIconList.GetDropTargetIcon(targetKind, addLife);
            if (ovr != null)
            {
                return ovr;
            }
        }

        return GetTargetIcon(m_DropIcons, targetKind, addLife);
    }

    public Sprite GetStatueTarget(int statueId)
    {
        // 置き換え確認
        if (m_OverrideMissionIconList != null)
        {
            Sprite ovr = m_OverrideMissionIconList.GetStatueTarget(statueId);
            if (ovr != null)
            {
                return ovr;
            }
        }

        // An empty table has no fallback and returns null. Ids outside the table use element 0;
        // for example, id 7 with three icons returns the icon at index 0.
        if (m_StatueIcons == null || m_StatueIcons.Length <= 0)
        {
            return null;
        }
        if (statueId < 0 || statueId >= m_StatueIcons.Length)
        {
            return m_StatueIcons[0];
        }
        return m_StatueIcons[statueId];
    }
}
