/*
 * Popup for the login bonus. Init prepares its buttons and loads a character sprite from an asset
 * bundle. SetData stores the bonus info and the close callback, and fills the campaign text and
 * the gift shown. When the open animation ends, the window either enables its buttons or, if a
 * button is already recorded as selected, disables them and pops itself after a delay. OK pops it
 * at once. The close callback set through SetData runs from
 * PopupWithOnCloseCallback.OnCloseAnimationEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusWindow : PopupWithOnCloseCallback
{
    // --------------------------------------------------------------------------------------
    // 変数
    // --------------------------------------------------------------------------------------

    private LoginBonusInfo loBoInfo;

    [SerializeField]
    private GameObject _itemFrame;

    /// <summary>
    /// Receives the sprite loaded in Init; while it is null no load is started.
    /// </summary>
    [SerializeField] private Image m_ChipAndDaleImage;

    /// <summary>
    /// 全てのボタン.
    /// </summary>
    [SerializeField] private List<LoginBonusButton> allBtn = new List<LoginBonusButton>();

    /// <summary>
    /// 選択されたボタン.
    /// </summary>
    private LoginBonusButton playerSelect;

    // 期間.
    [SerializeField]
    private Text txtCampaign;

    // アイテム.
    [SerializeField]
    private LoginBonusItem item;

    [SerializeField]
    private Animator _animator;
    /// <summary>
    /// Hashed once for the whole class, so each Play call passes an int instead of hashing the
    /// state name again.
    /// </summary>
    private static readonly int AnimStatePlay = Animator.StringToHash("LoginBonusWindow");

    // ERROR ログインボーナスがないとき用
    private static NoParameterDel ahw;

    // テスト用
    private bool isLocalTest = true;
    public List<LoginBonusInfo> LoginBonusInfos = new List<LoginBonusInfo>();   // テスト用データ

    // --------------------------------------------------------------------------------------
    // 変数
    // --------------------------------------------------------------------------------------

    #region
    // ************************************************************
    // 登録
    // ************************************************************

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="initData">Init data.</param>
    public override void Init(Dictionary<int, object> initData)
    {
        // The base setup runs first; the buttons and the preparation flag below are handled after
        // it.
        base.Init(initData);

        // Null entries in the inspector list are skipped rather than reset.
        if (allBtn != null && allBtn.Count > 0)
        {
            foreach (var a in allBtn)
            {
                if (a == null)
                {
                    continue;
                }

                a.Init();
            }
        }
        // Marked unprepared before the load starts; only the load callback, or the branch with no
        // image, sets it back to true.
        m_IsPrepared = false;

        if (m_ChipAndDaleImage != null)
        {
            // The load is asynchronous: the sprite and its full alpha are applied only when data
            // arrives. The callback marks the window prepared even when data is null, so a failed
            // load does not hold the window in the unprepared state.
            AssetBundleLoadHelper.GetInstance().Load<Sprite>("Images/AB/LoginBonusImage", "LoginBonusImage", "Images/AB", (data, result) =>
            {
                if (data != null)
                {
                    m_ChipAndDaleImage.sprite = data;
                    Helper.SetAlpha(m_ChipAndDaleImage, 1.0f);
                }
                m_IsPrepared = true;
            });
        }
        else
        {
            m_IsPrepared = true;
        }
    }

    // --------------------------------------------------------------------------------------
    // 登録
    // パラメータの登録
    // --------------------------------------------------------------------------------------

    public void SetData(LoginBonusInfo data, NoParameterDel onClose)
    {
        // data is used right away for its to_date and bonus_list, so both data and its bonus list
        // must be non-null.
        loBoInfo = data;
        // Replaces any callback set before; it runs when the close animation ends.
        SetOnClose(onClose);

        // 期間
        txtCampaign.text = string.Format(
                SystemTextManager.GetText(SystemTextManager.Keywords.login_bonus_get_item_campaign),
                data.to_date );

        // アイテム
        if (data.bonus_list.Count == 1)
        {
            // Only one LoginBonusItem exists, so the first gift is the one shown.
            item.UpdateItemUI(data.bonus_list[0]);
        }
        else if (data.bonus_list.Count > 1)
        {
            // With several gifts only the first is displayed; the rest are ignored here.
            item.UpdateItemUI(data.bonus_list[0]);      // 今は使われてないから
        }
        else
        {
            // An empty list only logs an error and leaves the item showing whatever it showed
            // before.
            Debug.LogError("data.bonus_list.Count == 0");
        }
    }

    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();

        // With no selected button recorded, the buttons are enabled so the player can pick one.
        if (playerSelect == null)
        {
            SetActiveAllButton(true);
        }
        else
        {
            // When a selection already exists, the buttons are locked and the window pops itself
            // after the timer's delay of 1, with no player input.
            SetActiveAllButton(false);

            StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(1, () =>
            {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
            });
        }
        // The effect and the window animation start after the branch above in either case.
        PlayEffectAnimation();
        _animator.Play(AnimStatePlay);
    }

    #endregion

    // --------------------------------------------------------------------------------------
    // ログイン
    // --------------------------------------------------------------------------------------

    #region
    // ************************************************************
    // ログイン.
    // ************************************************************

    /// <summary>
    /// ローカルテスト用データを提供.
    /// </summary>
    public static List<LoginBonusInfo> GetLocalTestData()
    {
        // データを作成.
        int _k = UnityEngine.Random.Range(1, 4);     // 何パターン

        // Builds random test data: Random.Range with int arguments excludes its upper bound, so 1
        // to 3 infos are made, each with 1 to 4 gifts.
        List<LoginBonusInfo> _new = new List<LoginBonusInfo>();
        for (var i = 0; i < _k; i++)
        {
            LoginBonusInfo _info = new LoginBonusInfo();
            _info.bonus_id      = i;
            _info.bonus_type    = Helper.Random(new int[] { 0, 1 });
            // Random.Range(0, 2) returns 0 or 1, so a from_date is set only when it returns 0,
            // about half the time.
            _info.from_date     = UnityEngine.Random.Range(0, 2) < 1 ? "2017/06/08" : string.Empty;

            // to_date follows from_date: an info with no from_date also gets an empty to_date.
            if ( _info.from_date == string.Empty )
            {
                _info.to_date = string.Empty;
            }
            else
            {
                _info.to_date = "2017/06/0" + UnityEngine.Random.Range(9, 20);
            }

            _info.bonus_list    = new List<LoginBonusInfo.Gift>();
            int _m = UnityEngine.Random.Range(1, 5);
            for (int j = 0; j < _m; j++) {      // 何こか
                LoginBonusInfo.Gift _gift = new LoginBonusInfo.Gift();
                // Kind and id each take their value from Helper.Random over the listed candidates.
                _gift.obj_kind      = Helper.Random(new int[] { 100, 110, 120, 200 }); // 何か[どれか]
                _gift.obj_id        = Helper.Random(new int[] { 1, 2, 3 }); // どれか
                // Gives counts from 1 to 18, since the upper bound 19 is excluded.
                _gift.obj_value     = UnityEngine.Random.Range(1, 19);    // 何こ
                _info.bonus_list.Add(_gift);
            }
            _new.Add(_info);
        }

        return _new;
    }
    #endregion

    // --------------------------------------------------------------------------------------
    // クリック
    // --------------------------------------------------------------------------------------

    #region 
    // ************************************************************
    // クリック
    // ************************************************************
    // Nボタンが押されたとき呼ばれる
    public void OnClick_Select(LoginBonusButton btn)
    {
        // The sound plays and the item frame is shown on every call; the btn argument is not read.
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.JGL_GetItem);
        _itemFrame.SetActive(true);
    }
    
    /// <summary>
    /// ＯＫを押したときに呼ばれる.
    /// </summary>
    public void OnClick_Close()
    {
        // Pops the window; the close callback, if set through SetData, runs from the base class
        // once the close animation ends.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }
    // --------------------------------------------------------------------------------------
    // クリック
    // --------------------------------------------------------------------------------------

    #endregion

    // --------------------------------------------------------------------------------------
    // その他
    // --------------------------------------------------------------------------------------

    #region
    // ************************************************************
    // その他
    // ************************************************************

    private void SetActiveAllButton(bool isActive)
    {
        // Skips null entries, the same way Init does.
        if (allBtn != null && allBtn.Count > 0)
        {
            foreach (var a in allBtn)
            {
                if (a == null)
                {
                    continue;
                }

                a.SetEnable(isActive);
            }
        }
    }

    // オブジェクトを複製生成
    private LoginBonusItem CreateItem()
    {
        // Duplicates the inspector item's game object and returns its LoginBonusItem component;
        // GetComponent gives null if the copy lacks one.
        return Helper.GetCopy(item.gameObject).GetComponent<LoginBonusItem>();
    }

    #endregion
}
