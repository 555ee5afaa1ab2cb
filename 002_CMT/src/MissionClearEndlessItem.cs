/*
 * Item for the mission-clear list. It shows the reward's thumbnail, a category heading, the reward
 * count, the mission text and a progress bar, and can play a get animation on request.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries the cleared mission record; MissionClearEndlessItem.SetData casts incoming data to this
/// type.
/// </summary>
public class MissionClearEndlessItemData : EndlessListItemData
{
    public MissionNoticeClear m_MissionReward;
}

public class MissionClearEndlessItem : EndlessListItem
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
    private MissionTextBar bar;         // バー

    #endregion

    [SerializeField]
    private Animator _animator;
    /// <summary>
    /// Hashed once and shared by all items, so PlayAnimation does not hash the state name again.
    /// </summary>
    private static readonly int AnimStatePlay = Animator.StringToHash("MissionClearListWindowItemGet");

    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data, dataIndex);

        // The cast throws if data is not a MissionClearEndlessItemData.
        var missionReward = ((MissionClearEndlessItemData)data).m_MissionReward;

        if (imgIcon != null)
        {
            if (iconLoader == null)
            {
                iconLoader = new ThumbnailLoader();
                iconLoader.SetTarget(imgIcon);
            }
            // The loader is created on first use and reused for later data, as in LoginBonusItem.
            iconLoader.LoadThumbnail((ObjKind)missionReward.obj_kind, missionReward.obj_id);
        }

        txtName.text        = GetTextCategory((AppDefine.MissionKind)missionReward.category);
        txtCount.text       = missionReward.obj_value.ToString();
        txtContent.text     = missionReward.text.ToString();

        // check_3 is passed as both bar values.
        bar.UpdateBar(missionReward.check_3, missionReward.check_3);
    }

    // カテゴリ毎の文字を返す
    private string GetTextCategory(AppDefine.MissionKind kind)
    {
        // Any kind other than Daily, Weekly or Main returns the empty string set here.
        string _text = string.Empty;
        switch (kind)
        {
            case AppDefine.MissionKind.Daily:
                _text = "＊DAILYミッション＊";
                break;
            case AppDefine.MissionKind.Weekly:
                _text = "＊WEEKLYミッション＊";
                break;
            case AppDefine.MissionKind.Main:
                _text = "＊MAINミッション＊";
                break;
        }

        return _text;
    }

    /// <summary>
    /// Play animation
    /// </summary>
    public void PlayAnimation()
    {
        _animator.Play(AnimStatePlay);
    }
}
