/*
 * Builds a popup that shows the equipped pin badge and a scrollable list of owned badges, both
 * read from GamePlayData. Open runs SetupUI before the base open; SetupUI loads the current badge
 * first and then the owned list. Each of those two paths checks the pinbatch API list and falls
 * back to an unowned notice when the list is null or empty. List entries and the current-badge
 * icon are PinbatchNode instances made from the same prefab. Each list node is handed
 * UpdateSelectPinbadge through Setup; that method re-marks the selection against the profile's
 * pinbatch_master_id and redraws the current badge. A guide button opens a web view popup through
 * PopupWindowManager's shared init parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ピンバッジ一覧
/// </summary>
public class PinbatchListWindow : PopupWindowBase
{
    /// <summary>
    /// 現在使用しているピンバッジ
    /// </summary>
    [SerializeField]
    private GameObject m_PinbatchSpawnPoint = null;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    [SerializeField]
    private ScrollRect m_ScrollView;

    /// <summary>
    /// スクロールコンテンツ
    /// </summary>
    [SerializeField]
    private Transform m_ScrollContent;

    /// <summary>
    /// ピンバッジのアイコンのPrefab
    /// </summary>
    [SerializeField]
    private GameObject m_PinbatchIconPrefab = null;

    /// <summary>
    /// 選択中のピンバッジ名
    /// </summary>
    [SerializeField]
    private Text m_PinbatchName = null;

    /// <summary>
    /// 選択中のピンバッジの説明
    /// </summary>
    [SerializeField]
    private Text m_PinbatchDesc = null;

    /// <summary>
    /// 選択中のピンバッジ:未所持時に表示するテキスト
    /// </summary>
    [SerializeField]
    private Text m_CurrentPinbatchUnownedText = null;

    /// <summary>
    /// 一覧:未所持時に表示するテキスト
    /// </summary>
    [SerializeField]
    private Text m_AllPinbatchUnownedText = null;

    /// <summary>
    /// 一覧に表示するピンバッジ
    /// </summary>
    private List<PinbatchNode> m_PinbatchInList = new List<PinbatchNode>();

    /// <summary>
    /// 現在使用しているピンバッジ
    /// </summary>
    private PinbatchNode m_CurrentPinbatch = null;

    /// <summary>
    /// 開く時
    /// </summary>
    public override void Open(bool isFast = false)
    {

        // SetupUI runs before base.Open, so the badge texts and the list are filled in before the
        // base open is performed; a reopen rebuilds the list but reuses the current-badge node.
        SetupUI();

        base.Open(isFast);
    }

    /// <summary>
    /// UIのセットアップ
    /// </summary>
    private void SetupUI()
    {
        // 現在使用中のピンバッジを表示
        this.LoadCurrentPinbatch();

        // 取得しているピンバッジを一覧に表示
        this.LoadAcquiredPinbatch();

    }
    /// <summary>
    /// 現在使用中のピンバッジを表示
    /// </summary>
    private void LoadCurrentPinbatch()
    {
        // Whether anything is owned is decided from the pinbatch API list, while the badge
        // actually shown is then taken from the user_profile entry inside SetCurrentPinbatch.
        var pinbatchs = (List<UserPinbatch>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.pinbatch);
        if (pinbatchs != null && pinbatchs.Count > 0)
        {
            this.SetCurrentPinbatch();
        }
        else
        {
            this.SetCurrentPinbatchUnowned();
        }
    }

    /// <summary>
    /// 現在使用中のピンバッジを表示
    /// </summary>
    private void SetCurrentPinbatch()
    {
        // The current-badge node is instantiated once and kept in m_CurrentPinbatch, so later
        // calls, including those from UpdateSelectPinbadge, only re-run Setup on it; if
        // instantiation yields null the method returns before touching the texts.
        if (this.m_CurrentPinbatch == null)
        {
            var obj = GameObject.Instantiate(this.m_PinbatchIconPrefab, Vector3.zero, Quaternion.identity);
            if (obj == null) return;
            this.m_CurrentPinbatch = obj.GetComponent<PinbatchNode>();
        }

        // This reads apiData through the indexer, so the user_profile entry must already be
        // present; its pinbatch_master_id picks the master row whose name and description fill the
        // detail texts.
        var profile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
        var pinbatchMaster = PinbatchMasterData.GetMasterDataByPinbatchId(profile.pinbatch_master_id);
        this.m_PinbatchName.text = pinbatchMaster.name;
        this.m_PinbatchDesc.text = pinbatchMaster.description;
        this.m_CurrentPinbatch.Setup(pinbatchMaster, PinbatchNode.ViewType.Selected, null);
        // Passing false for worldPositionStays keeps the prefab's local layout under the spawn
        // point instead of preserving the world origin it was created at.
        this.m_CurrentPinbatch.transform.SetParent(this.m_PinbatchSpawnPoint.transform, false);

        // Hides the unowned notice that SetCurrentPinbatchUnowned may have shown on an earlier
        // open.
        if (this.m_CurrentPinbatchUnownedText != null)
        {
            this.m_CurrentPinbatchUnownedText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 現在使用中のピンバッジ:未所持時に表示するテキストを表示
    /// </summary>
    private void SetCurrentPinbatchUnowned()
    {
        if (this.m_PinbatchName != null)
        {
            this.m_PinbatchName.text = string.Empty;
        }
        
        if (this.m_PinbatchDesc != null)
        {
            this.m_PinbatchDesc.text = string.Empty;
        }

        if (this.m_CurrentPinbatchUnownedText != null)
        {
            this.m_CurrentPinbatchUnownedText.gameObject.SetActive(true);
        }

        if (this.m_ScrollView != null)
        {
            // With no badge owned the list cannot scroll vertically; SetAcquiredPinbatch turns
            // vertical scrolling back on when entries exist.
            this.m_ScrollView.vertical = false;
        }
    }

    /// <summary>
    /// 取得しているピンバッジを一覧に読み込み
    /// </summary>
    private void LoadAcquiredPinbatch()
    {
        var pinbatchs = (List<UserPinbatch>)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.pinbatch);
        if (pinbatchs != null && pinbatchs.Count > 0)
        {
            this.SetAcquiredPinbatch(pinbatchs);
        }
        else
        {
            this.SetAcquiredPinbatchUnownedText();
        }
    }

    /// <summary>
    /// 取得しているピンバッジを一覧に表示
    /// </summary>
    /// <param name="userPinbatchData">取得しているピンバッジ情報</param>
    private void SetAcquiredPinbatch(List<UserPinbatch> userPinbatchData)
    {
        // On a reopen the earlier nodes are destroyed and the list cleared, and the content is
        // moved back to the top, so entries from a previous open are not kept alongside the new
        // ones.
        if (m_PinbatchInList.Count > 0)
        {
            // 一度全削除
            m_PinbatchInList.ForEach(l => {
                GameObject.Destroy(l.gameObject);
            });
            m_PinbatchInList.Clear();
            m_ScrollContent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        foreach (var pb in userPinbatchData)
        {
            var obj = GameObject.Instantiate(this.m_PinbatchIconPrefab, Vector3.zero, Quaternion.identity);
            // A failed instantiation skips only that entry, and the loop goes on with the next
            // owned badge.
            if (obj == null) continue;
            obj.transform.SetParent(this.m_ScrollContent, false);
            var pinbatch = obj.GetComponent<PinbatchNode>();
            if (pinbatch != null)
            {
                // 表示するレベル毎に生成する
                var pinbatchMaster = PinbatchMasterData.GetMasterDataByLevel(pb.id, pb.level);
                // Master data is looked up by owned id and level, so one row per owned entry is
                // made at the level it holds; the node receives UpdateSelectPinbadge as its
                // callback through Setup.
                pinbatch.Setup(pinbatchMaster, PinbatchNode.ViewType.List, this.UpdateSelectPinbadge);
                this.m_PinbatchInList.Add(pinbatch);
            }
        }

        if (this.m_ScrollView != null)
        {
            this.m_ScrollView.vertical = true;
        }

        // 未所持時表示テキストを非表示
        if (this.m_AllPinbatchUnownedText != null)
        {
            this.m_AllPinbatchUnownedText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 取得しているピンバッジを一覧:未所持時に表示するテキストの表示
    /// </summary>
    private void SetAcquiredPinbatchUnownedText()
    {
        if (this.m_AllPinbatchUnownedText != null)
        {
            // Only the notice is toggled here; the scroll lock for the empty case is set by
            // SetCurrentPinbatchUnowned.
            this.m_AllPinbatchUnownedText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 一覧に表示されたピンバッジの選択状態を更新
    /// </summary>
    private void UpdateSelectPinbadge()
    {
        if (this.m_PinbatchInList != null)
        {
            // The profile is read again on each call, so a badge id stored in user_profile before
            // this runs is what the selection is matched against.
            var userProfile = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];
            this.m_PinbatchInList.ForEach(l => {
                // A node is marked selected when its id equals the profile's pinbatch_master_id;
                // for nodes with ids 3, 5 and 7 and a profile id of 5, only the node with id 5 is
                // marked.
                l.SetSelectState(l.id == userProfile.pinbatch_master_id);
            });

            // Then redraws the current badge, its name and its description from the same profile
            // entry.
            this.SetCurrentPinbatch();
        }
    }

    /// <summary>
    /// 閉じるボタン処理
    /// </summary>
    public void Close()
    {
        // Pops one window off the PopupWindowManager stack.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }

    /// <summary>
    /// 説明ボタン
    /// </summary>
    public void OnClickPinbatchGuide()
    {
        // ピンバッジガイドページを開く
        OpenHelp(true);
    }

    /// <summary>
    /// ヘルプ画面を開く
    /// </summary>
    /// <param name="isPush"></param>
    private void OpenHelp(bool isPush)
    {
        //webViewに初期設定をしてから開く
        string url = UrlHelper.DefaultBind(UrlMasterData.Data.pinbatch_guide);
        // TempInitParam is a static shared with other windows, so it is cleared first so that keys
        // left by an earlier caller do not reach this web view.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.WebParameterID.URL, url);
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.WebParameterID.TITLE, SystemTextManager.GetText(SystemTextManager.Keywords.title_pinbatch_guide));
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.WebParameterID.EXCEPTION_URL_LIST, null);
        PopupWindowManager.TempInitParam.Add((int)PopupWindowManager.WebParameterID.CLOSE_BUTTON_TEXT, SystemTextManager.GetText(SystemTextManager.Keywords.btn_close));

        // isPush chooses PushWindow instead of OpenWindow with the same parameters;
        // OnClickPinbatchGuide passes true.
        if (isPush)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
        }
        else
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
        }
    }

}
