/*
 * Item for the mission list. MissionEndlessItemData wraps a MissionInfo, and its IsUnsolved is
 * false for states 2, 3 and 4 and true for every other state. SetData fills the icon, count, text,
 * progress bar, NEW mark and end-date text, then SetUnsolvedItem picks which buttons and marks to
 * show from the mission state. The state switch alone controls visibility, so when new states are
 * added they must get a case there or they fall into the default, where everything is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionEndlessItemData : EndlessListItemData
{
    public MissionInfo  MissionInfo;

    // 解決済みか.
    public bool         IsUnsolved { get { return ((MissionInfo.state == 2 || MissionInfo.state == 3 || MissionInfo.state == 4) ? false : true); } }

    public MissionEndlessItemData(MissionInfo _missionInfo)
    {
        MissionInfo     = _missionInfo;
    }
}

public class MissionEndlessItem : EndlessListItem
{
    #region SERIALIZE

    [SerializeField]
    private Image imgIcon;              // イメージ

    private ThumbnailLoader iconLoader;

    [SerializeField]
    private Text txtCount;              // カウント表示

    [SerializeField]
    private Text txtName;               // タイトル画像

    [SerializeField]
    private Text txtContent;            // 内容

    [SerializeField]
    private GameObject btnGet;          // まだミッションが達成されてないとき出る
    [SerializeField]
    private GameObject resolvedMark;    // カウントや実行されると解決済みマーク表示
    [SerializeField]
    private GameObject btnGasha_Pre;
    [SerializeField]
    private GameObject btnGasha_Flower;
    [SerializeField]
    private GameObject btnTxt_Get;

    [SerializeField]
    private MissionTextBar bar;         // バー

    [SerializeField]
    private Text dueDateText;           // 期間終了テキスト.

    [SerializeField]
    private GameObject m_NewIcon;       // NEWアイコン表示.

    #endregion

    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data, dataIndex);

        // The cast throws if data is not a MissionEndlessItemData.
        var missionInfo = ((MissionEndlessItemData)data).MissionInfo;

        if (imgIcon != null)
        {
            // The ThumbnailLoader is created once per item and reused on later SetData calls.
            if (iconLoader == null)
            {
                iconLoader = new ThumbnailLoader();
                iconLoader.SetTarget(imgIcon);
            }
            iconLoader.LoadThumbnail((ObjKind)missionInfo.obj_kind, missionInfo.obj_id);
        }

        // The name text is always blanked when present; no mission name is shown.
        if(txtName != null)
        {
            txtName.text = string.Empty;
        }

        txtCount.text       = missionInfo.obj_value.ToString();
        txtContent.text     = missionInfo.text.ToString();
        if(bar != null)
        {
            // The bar gets key1 and check_3, unlike MissionClearEndlessItem, which passes check_3
            // twice.
            bar.UpdateBar(missionInfo.key1, missionInfo.check_3);
        }

        // NEWアイコン.
        if(m_NewIcon != null)
        {
            // Set on both branches, because a reused item must not keep the NEW mark from earlier
            // data.
            if(missionInfo.new_flag == true)
            {
                m_NewIcon.SetActive(true);
            }
            else
            {
                m_NewIcon.SetActive(false);
            }
        }

        // 期間.
        if( missionInfo.term_display_flag == true )
        {
            // to_date is parsed by DateUtils and shown as month/day hour:minute; dueDateText must
            // be assigned because it is not null-checked.
            dueDateText.text = DateUtils.GetDateTimeFromString( missionInfo.to_date ).ToString( "MM/dd HH:mm" );
        }
        else
        {
            // Missions without a displayed term show the fixed no-limit text.
            dueDateText.text = "無期限";
        }

        // Called last, so the button state always matches the data just set.
        SetUnsolvedItem( missionInfo );
    }
 
    public void SetUnsolvedItem(MissionInfo info)
    {
        // Every case sets all four objects, so reused items do not keep visibility from a previous
        // state.
        switch (info.state)
        {
            case 0:     
            case 1:// 未達成
                // Unfinished missions may show one gasha-style button chosen by target scene ID:
                // 20 shows btnGasha_Flower, 21 shows btnGasha_Pre, and any other ID shows neither.
                if (info.terget_scene_id == 20)
                {
                    btnGasha_Pre.SetActive(false);
                    btnGasha_Flower.SetActive(true);
                }
                else if (info.terget_scene_id == 21)
                {
                    btnGasha_Pre.SetActive(true);
                    btnGasha_Flower.SetActive(false);
                }
                else
                {
                    btnGasha_Pre.SetActive(false);
                    btnGasha_Flower.SetActive(false);
                }
                btnGet.SetActive(false);
                btnTxt_Get.SetActive(false);
                resolvedMark.SetActive(false);
                break;

            // 解決していない
            case 2:     
            // States 2 and 4 are treated the same: the GET button and its text are shown.
            case 4:// 成功条件クリア済み
                //カード： 詳細内容文章
                //ボタン： ＧＥＴ
                btnGet.SetActive(true);
                btnGasha_Pre.SetActive(false);
                btnGasha_Flower.SetActive(false);
                btnTxt_Get.SetActive(true);
                resolvedMark.SetActive(false);
                break;
            // A completed mission shows only the resolved mark.
            case 3:// 完了
                //カード： 詳細内容文章
                //ボタン： COMP!!
                btnGet.SetActive(false);
                btnGasha_Pre.SetActive(false);
                btnGasha_Flower.SetActive(false);
                btnTxt_Get.SetActive(false);
                resolvedMark.SetActive(true);
                break;
            // Unknown states hide every button and mark.
            default:
                btnGet.SetActive(false);
                btnGasha_Pre.SetActive(false);
                btnGasha_Flower.SetActive(false);
                btnTxt_Get.SetActive(false);
                resolvedMark.SetActive(false);
                break;
        }
    }
}
