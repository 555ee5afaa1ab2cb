/*
 * Turns mouse or single-finger touch input into two callbacks, OnTouchMove and OnTouchUp, on one
 * scene object that persists across scene loads, and holds an inspector-edited array of button
 * setting records. The Instance getter finds or creates that object and calls Init when it obtains
 * it. Each frame, Update reads the mouse in the editor and touches elsewhere, then invokes
 * whichever delegates are attached.
 */
using UnityEngine;

/// <summary>
/// ボタンの挙動を総合的に管理するクラス
/// </summary>
public class EffectButtonSetting : MonoBehaviour
{
    private static EffectButtonSetting instance;

    [SerializeField] public TSUMBtnSettingData[] TSUMBtnSettingDatas; //エディット上でいじる

    public delegate void ToucDel(Vector2 touchScreenPos);     //タッチ関連

    public ToucDel OnTouchUp;
    public ToucDel OnTouchMove;

    /// <summary>
    /// A copy already in the scene wins; the Resources prefab is instantiated only when none is
    /// found. Later calls return the cached object without searching.
    /// </summary>
    public static EffectButtonSetting Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<EffectButtonSetting>();

                if (instance != null)
                {
                    instance.Init();
                }
            }

            if (instance == null)
            {
                instance = Instantiate(Resources.Load<GameObject>("Prefabs/EffectButtonSetting")).GetComponent<EffectButtonSetting>();

                if (instance != null)
                {
                    instance.Init();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Reads the static field directly, so checking it never triggers the find-or-create in
    /// Instance.
    /// </summary>
    public static bool IsDestroy
    {
        get
        {
            return (instance == null);
        }
    }

    private void Init()
    {
        gameObject.SetActive(true);
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Application.isEditor)
        {
            InputUpdate_PC();
        }
        else
        {
            InputUpdate_Phone();
        }
    }

    private void InputUpdate_PC()
    {
        // GetMouseButton is true on every held frame, so OnTouchMove fires even when the cursor is
        // still; on the release frame it is false and only OnTouchUp fires.
        if (Input.GetMouseButton(0))
        {
            if (OnTouchMove != null) OnTouchMove(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (OnTouchUp != null) OnTouchUp(Input.mousePosition);
        }
    }
    private void InputUpdate_Phone()
    {
        // With two or more fingers neither callback fires; a Stationary or Canceled touch also
        // fires neither, so a cancelled touch never raises OnTouchUp.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
            }
            else if (touch.phase == TouchPhase.Moved)       //動いたら
            {
                if (OnTouchMove != null) OnTouchMove(touch.position);
            }
            if (touch.phase == TouchPhase.Ended)   //離したら
            {
                if (OnTouchUp != null) OnTouchUp(touch.position);
            }
        }
    }
}

//ボタンセッティング保存クラス
[System.Serializable]
public class TSUMBtnSettingData
{
    public string Caption = "通常のボタン";
    public Vector3 MaxScale = new Vector3(1.1f, 1.1f, 1.1f); //最大倍率
    public float ScaleLerp = 0.6f; //ボタン押したときの倍率補完度
    public float ClickDaley = 0.24f; //ボタン押したからの遅延時間
    public float DownUpEffectTime = 0.3f; //ボタン押し引きの境目デリート

    public bool IsDisappearWhenInactive; //オフになったら消える
    public bool IsPlayShowAni = true; //出現イベント
    public bool IsExecuteClickEventImmediately; //ダウンとアップでイベント発行するか

    public AnimationCurve ShowEffectCurve; //出現カーブ
    public AnimationCurve ClickEffectCurve; //クリック時のカーブ
    public AnimationCurve ClickBrightnessCurve; //クリック時の明るさカーブ
    public float MaxMoveDisPerToForceUp = 0.13f; //ダウンしたあと動いた割合がこれ以上だったら強制アップ（これ以上動いてからアップしてもイベントは発行しない）

    public Color DisableColor = Color.white; //非活性中の色
}
