/*
 * Keeps one loading canvas that shows at most one loading animation at a time, chosen from
 * per-type visibility flags. The static SetVisible and SetDelayVisible record a flag for a type,
 * activate the canvas object when something is shown, and deactivate it when nothing is left.
 * Pending delayed requests are kept per type in a static array, and any newer request for that
 * type cancels them. Initialize spawns the Loading and Connecting animations from prefabs, while
 * Downloading is shown through a separate AssetDownloadUI.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ローディングに使用する演出を
/// 表示状態、進捗率などの変更要求に
/// 添って変化させます
/// </summary>
public class LoadingCanvas : SingletonMonoBehaviour<LoadingCanvas>
{
    /// <summary>
    /// ローディング演出の種類
    /// </summary>
    public enum ViewType : byte
    {
        /// <summary>
        /// 通信確認演出
        /// </summary>
        Connecting = 0,

        /// <summary>
        /// ローディング演出
        /// </summary>
        Loading,

        /// <summary>
        /// DL中演出
        /// DLボタンを使用するUI
        /// それがローディング中の表示から
        /// 若干のタイムラグをしてしまった
        /// 時に表示するものです
        /// </summary>
        Downloading,

        /// <summary>
        /// Max is a count used to size the per-type arrays, not a view type.
        /// </summary>
        Max,
    }

    /// <summary>
    /// ローディング演出のパーティクルを生成するときに使用するプレハブ
    /// </summary>
    [SerializeField]
    private GameObject m_LoadingAnimePrefab;

    /// <summary>
    /// 通信確認演出のパーティクルを生成するときに使用するプレハブ
    /// </summary>
    [SerializeField]
    private GameObject m_ConnectingAnimePrefab;

    /// <summary>
    ///  アセットDL用のUI
    ///  仕様が固まっていないので、
    ///  プレハブ化していない
    /// </summary>
    [SerializeField]
    private AssetDownloadUI m_AssetDownloadUI;

    /// <summary>
    /// Indexed by ViewType and filled only for Loading and Connecting in Initialize, so the
    /// Downloading slot stays null.
    /// </summary>
    private LoadingAnimationBase[] m_LoadingAnimations = new LoadingAnimationBase[(int)ViewType.Max];

    /// <summary>
    /// Holds the requested visibility per type, which can differ from what is shown, since only the
    /// highest flagged type is displayed.
    /// </summary>
    private bool[] m_AnimationVisible = new bool[(int)ViewType.Max];

    /// <summary>
    /// 強制的に演出が収まってしまうケースがあったため、
    /// フレームチェック機能を廃止
    /// </summary>
    private static bool m_IsInitVisible = false;

    /// <summary>
    /// Static, so pending delays outlive a canvas instance. Each slot holds the coroutine
    /// registered with AppSystemManager for that type, or null.
    /// </summary>
    private static IEnumerator[] m_DelayVisibleList = new IEnumerator[(int)ViewType.Max];

    /// <summary>
    /// 遅延処理
    /// 中にフラグチェックを使用しているので、
    /// 削除しておかないと、
    /// フラグをコントロールできなくなる
    /// </summary>
    /// <param name="type"></param>
    private static void CancelDelayVisible(ViewType type)
    {
        if (m_DelayVisibleList[(int)type] == null) return;

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_DelayVisibleList[(int)type]);

        m_DelayVisibleList[(int)type] = null;
    }

    /// <summary>
    /// 指定時間後に表示操作を行います
    /// </summary>
    /// <param name="type"></param>
    /// <param name="flag"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    private static IEnumerator OnDelayVisible(ViewType type, bool flag, float delay)
    {
        yield return new WaitForSeconds(delay);
        // SetVisible first cancels the delay for this type, which clears this coroutine's slot.
        SetVisible(type, flag);
    }

    /// <summary>
    /// 表示状態の指定を遅延して行います
    /// </summary>
    /// <param name="type"></param>
    /// <param name="flag"></param>
    /// <param name="delay"></param>
    public static void SetDelayVisible(ViewType type, bool flag, float delay)
    {
        // A zero or negative delay applies at once, and through SetVisible it also cancels any
        // pending delay.
        if (delay <= 0)
        {
            SetVisible(type, flag);
            return;
        }
        // Only the newest delayed request for a type survives, e.g. a hide in 2 s followed by a
        // show in 1 s leaves only the show.
        CancelDelayVisible(type);

        m_DelayVisibleList[(int)type] = OnDelayVisible(type, flag, delay);

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(m_DelayVisibleList[(int)type]);
    }

    /// <summary>
    /// ローディング演出の表示状態を設定する
    /// 
    /// 各演出は表示される状態にしても
    /// それが他の演出の表示状態になることはありません。
    /// 
    /// 他の演出が非表示になる条件は、
    /// 何らかの演出が「表示状態」でセットされたとき、
    /// もしくは全てのローディング演出が「非表示状態」で
    /// セットされたときです。
    /// 
    /// 
    /// ダウンロード演出以外は以下の動作です。
    /// 別の演出が表示状態にセットされても前回に表示した
    /// 演出のプレハブがアクティブで残ってしまいます。
    /// 
    /// 表示→別のローディングが「表示」→(ここで前回の描画内容が残っている)
    /// →非表示してもアクティブが残ってしまい、
    /// ゲーム画面操作中に上記の描画が残ってしまう
    /// 可能性があります。
    /// </summary>
    /// <param name="type"></param>
    /// <param name="flag"></param>
    public static void SetVisible(ViewType type, bool flag)
    {
        // With no canvas instance the request is dropped, and any pending delay for the type is
        // left in place.
        if (!SingletonMonoBehaviour<LoadingCanvas>.IsExist) return;


        CancelDelayVisible(type);

        if(flag)
        {
        
            // The canvas object is activated before the animations are updated; it is deactivated
            // below only when no type remains flagged.
            SingletonMonoBehaviour<LoadingCanvas>.instance.gameObject.SetActive(true);

        }

        SingletonMonoBehaviour<LoadingCanvas>.instance.AnimationVisible(type, flag);
        if (!flag && !SingletonMonoBehaviour<LoadingCanvas>.instance.IsAnyVisible())
        {
            SingletonMonoBehaviour<LoadingCanvas>.instance.gameObject.SetActive(false);
        }
        // Records that visibility has been set, so Update does not hide everything; this static
        // flag is never reset.
        m_IsInitVisible = true;
    }

    /// <summary>
    /// 指定の演出の表示状態を更新します
    /// </summary>
    /// <param name="type"></param>
    /// <param name="rate"></param>
    public static void UpdateGauge(ViewType type, float rate)
    {
        if (!SingletonMonoBehaviour<LoadingCanvas>.IsExist)
        {
            return;
        }
        // Types without a spawned animation, such as Downloading, are ignored.
        if (SingletonMonoBehaviour<LoadingCanvas>.instance.m_LoadingAnimations[(int)type] == null)
        {
            return;
        }
        // Clamps the rate to 0–1, e.g. 1.3 becomes 1 and -0.2 becomes 0.
        if (rate < 0)
        {
            rate = 0;
        }
        if (rate > 1)
        {
            rate = 1;
        }
        SingletonMonoBehaviour<LoadingCanvas>.instance.m_LoadingAnimations[((int)type)].UpdateGauge(rate);
    }

    protected override void Initialize()
    {
        if (m_LoadingAnimePrefab != null)
        {
            var obj = GameObject.Instantiate(m_LoadingAnimePrefab, Vector3.zero, Quaternion.identity, this.gameObject.transform);
            if (obj != null)
            {
                m_LoadingAnimations[(int)ViewType.Loading] = obj.GetComponent<LoadingAnimationBase>();
                // A prefab without a LoadingAnimationBase is destroyed, and its slot stays null.
                if (m_LoadingAnimations[(int)ViewType.Loading] == null)
                {
                    GameObject.Destroy(obj);
                }

            }
        }
        if (m_ConnectingAnimePrefab != null)
        {
            var obj = GameObject.Instantiate(m_ConnectingAnimePrefab, Vector3.zero, Quaternion.identity, this.gameObject.transform);
            if (obj != null)
            {
                m_LoadingAnimations[(int)ViewType.Connecting] = obj.GetComponent<LoadingAnimationBase>();
                if (m_LoadingAnimations[(int)ViewType.Connecting] == null)
                {
                    GameObject.Destroy(obj);
                }
            }
        }
    }

    protected override void Release()
    {
        // Each spawned animation is destroyed along with its object, and every visibility flag is
        // cleared.
        for (int i = m_LoadingAnimations.Length - 1; i >= 0; i--)
        {
            if (m_LoadingAnimations[i] != null)
            {
                m_LoadingAnimations[i].SelfDestroy();
            }
            m_LoadingAnimations[i] = null;
            m_AnimationVisible[i] = false;
        }
    }

    void Update()
    {

        // Runs once, because the component disables itself before doing anything else.
        this.enabled = false;

        // If no SetVisible has happened yet, every type is hidden, which also deactivates the
        // canvas object because no flag remains.
        if (!m_IsInitVisible)
        {
            for (int i = m_LoadingAnimations.Length - 1; i >= 0; i--)
            {
                SetVisible((ViewType)i, false);
            }
        }
    }

    private bool IsAnyVisible()
    {
        for (int i = m_AnimationVisible.Length - 1; i >= 0; i--)
        {
            if (m_AnimationVisible[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ローディング演出毎のSetVisibleのカスタム版
    /// </summary>
    /// <param name="type"></param>
    /// <param name="flag"></param>
    private void AnimationVisible(ViewType type, bool flag)
    {
        m_AnimationVisible[(int)type] = flag;

        //前回表示しているアニメを終了させるため、
        //後ろから
        //表示中のものを上から探して表示を停止します
        int i = (int)ViewType.Max - 1;
        // Walks from the highest type down, hiding types that are not flagged and showing the
        // first flagged one. For example, with Connecting and Loading both flagged, Loading (1) is
        // shown.
        for (; i >= 0; i--)
        {
            if (m_AnimationVisible[i])
            {
                if (m_LoadingAnimations[i] != null)
                {
                    m_LoadingAnimations[i].SetVisible(true);
                }

                //後ろから探して合致したときに上も
                //チェックすると、
                //表示中のものがすべて表示状態になります
                break;
            }
            else
            {
                if (m_LoadingAnimations[i] != null)
                {
                    m_LoadingAnimations[i].SetVisible(false);
                }
            }
        }

        //何らかの演出がセットされたので
        //その１つ前のアニメーションから全て非表示モードにします
        i--;
        // After the break, i is the shown type, so the decrement starts at the type below it and
        // every lower animation is hidden, such as Connecting in the example. Flagging Downloading
        // therefore hides both spawned animations. When nothing is flagged, the first loop ends at
        // -1 and this loop does not run.
        for (; i >= 0; i--)
        {
            if (m_LoadingAnimations[i] == null) continue;

            m_LoadingAnimations[i].SetVisible(false);
        }
    }

    /// <summary>
    /// ダウンロード演出が
    /// 強制的に表示しっぱなしになってしまう場合の対処
    /// </summary>
    public void ForceDisplayDownload(bool flag)
    {
        // Only toggles the UI object; the Downloading flag and the canvas object's active state
        // are unchanged.
        m_AssetDownloadUI.gameObject.SetActive(flag);
    }

    /// <summary>
    /// UI側が表示状態になっているときは、
    /// Setvisibleも合わせて発行することによって、
    /// UI側のフラグをチェックせず動作を安定化させている
    /// </summary>
    public void DisplayAssetDownload()
    {
        // Init runs on every call, before the UI is shown if it is hidden. Marking Downloading
        // visible then activates the canvas and, because Downloading is the highest type, hides
        // the other animations.
        m_AssetDownloadUI.Init();
        if (!m_AssetDownloadUI.IsVisible)
        {
            m_AssetDownloadUI.Visible(true);
        }
        SetVisible(ViewType.Downloading, true);
    }

    public void UpdateAssetProgress(float progress)
    {
        m_AssetDownloadUI.UpdateProgress(progress);
    }

    public void FinishAssetDownload()
    {
        // Clears the flag first, which may deactivate the canvas object, and then hides the UI.
        SetVisible(ViewType.Downloading, false);
        m_AssetDownloadUI.Visible(false);
    }

    public void SetReachable(bool isReachable)
    {
        // The only call to the download UI here that checks for a missing reference.
        if(m_AssetDownloadUI != null)
        {
            m_AssetDownloadUI.SetReachable(isReachable);
        }
    }
}
