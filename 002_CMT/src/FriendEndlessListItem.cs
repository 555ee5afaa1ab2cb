/*
 * Shows one friend row and drives the actions behind its buttons. FriendEndlessListItemData
 * carries the FriendInfoSer that SetData reads to fill the name, ID, icon, SNS markers and pin
 * badge, and to pick which buttons and sprites appear from the friend's Status.
 * OnClickNegativeButton fills the shared static PopupWindowManager.TempInitParam with a title, a
 * body and one of ReleaseFriend, CancelRequest or RejectAccespt, then pushes a yes/no popup. Each
 * of those methods reads the row's current Data, sends its request through a new Connections, and
 * on success reuses TempInitParam for an Ok popup. OpenUserProfile opens the friend's profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendEndlessListItemData : EndlessListItemData
{
    /// <summary>
    /// フレンドの情報
    /// </summary>
    public FriendInfoSer FriendInfo;
}

public class FriendEndlessListItem : TouchScrollEndlessListItem
{
    /// <summary>
    /// Ordinals index negativeBtnImg_Sprite: Release 0, Withdraw 1, Rejection 2.
    /// </summary>
    public enum NegativeBtn
    {
        Release, // フレンド解除
        Withdraw, // リクエスト撤回
        Rejection, // フレンド拒否
    }
    /// <summary>
    /// Ordinals index positiveBtnImg_Sprite: HeartSend 0, Request 1, Become 2, SentHeart 3, so that
    /// array needs at least four sprites in this order for every state to show.
    /// </summary>
    public enum PositiveBtn
    {
        HeartSend, // ハート送る
        Request, // リクエスト
        Become, // 承認
        SentHeart, // 送信済み
    }

    [SerializeField]
    private PlayerIconViewer m_IconViewer;

    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtID;
    [SerializeField]
    private Text positiveBtnTxt;
    [SerializeField]
    private Text negativeBtnTxt;

    [SerializeField]
    private Image iconTwitter;
    [SerializeField]
    private Image iconFacebook;
    [SerializeField]
    private ExclusionButton positiveBtn;
    [SerializeField]
    private ExclusionButton negativeBtn;

    [SerializeField]
    private Sprite[] positiveBtnImg_Sprite;
    [SerializeField]
    private Image positiveBtnImg;

    [SerializeField]
    private Sprite[] negativeBtnImg_Sprite;
    [SerializeField]
    private Image negativeBtnImg;

    [SerializeField]
    private Text loginKind;

    [SerializeField]
    private Image m_PinbatchIcon;

    /// <summary>
    /// Created on the first SetData that has a pin badge to show, bound to m_PinbatchIcon, and
    /// reused on later calls.
    /// </summary>
    ThumbnailLoader m_PinbatchLoader = null;
    [SerializeField]
    private Text m_PinbatchUnowned;

    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data, dataIndex);

        // data must be a FriendEndlessListItemData with FriendInfo set; the fields below are read
        // without further checks.
        FriendEndlessListItemData _data = data as FriendEndlessListItemData;

        FriendInfoSer _friendInfo = _data.FriendInfo;
        if (txtName != null)
        {
            txtName.text = _friendInfo.name;
        }
        if (txtID != null)
        {
            txtID.text = string.Format(FriendInfo.ID_FORMAT, _friendInfo.crypted_user_id);
        }

        // Without an SNS image the icon is built from the lead character and its skill level;
        // otherwise it comes from the SNS image keyed by the encrypted ID.
        if (string.IsNullOrEmpty(_friendInfo.sns_image))
        {
            m_IconViewer.Set(_friendInfo.name, _friendInfo.chara_id_1, _friendInfo.chara_id_1_skill_level);
        }
        else
        {
            m_IconViewer.Set(_friendInfo.name, _friendInfo.sns_image, _friendInfo.crypted_user_id);
        }


        if (iconTwitter != null)
        {
            iconTwitter.enabled = _friendInfo.twitter > 0;
        }
        if (iconFacebook != null)
        {
            iconFacebook.enabled = _friendInfo.facebook > 0;
        }

        // Both buttons start hidden and the positive one touchable, so only the buttons the status
        // switch below turns on are visible. A row earlier set to the sent-heart state also
        // accepts touches again.
        if (positiveBtn != null)
        {
            positiveBtn.gameObject.SetActive(false);
            positiveBtn.SetTouchActive(true);
        }
        if (negativeBtn != null)
        {
            negativeBtn.gameObject.SetActive(false);
        }

        // A positive pinbatch_id loads that badge's thumbnail and hides the unowned text; zero or
        // less shows the unowned text instead.
        if (_friendInfo.pinbatch_id > 0)
        {
            if (this.m_PinbatchIcon != null)
            {
                if (m_PinbatchLoader == null)
                {
                    m_PinbatchLoader = new ThumbnailLoader();
                    m_PinbatchLoader.SetTarget(m_PinbatchIcon);
                }

                this.m_PinbatchLoader.LoadThumbnail(ObjKind.Pinbatch, _friendInfo.pinbatch_id);
                this.m_PinbatchIcon.gameObject.SetActive(true);
            }

            if (this.m_PinbatchUnowned != null)
            {
                this.m_PinbatchUnowned.gameObject.SetActive(false);
            }
        }
        else
        {
            if (this.m_PinbatchUnowned != null)
            {
                this.m_PinbatchUnowned.gameObject.SetActive(true);
            }
            if (this.m_PinbatchIcon != null)
            {
                this.m_PinbatchIcon.gameObject.SetActive(false);
            }
        }
        if (loginKind != null)
        {
            loginKind.text = _friendInfo.login_date_kind;
        }
        // Status picks the buttons: None and SNS show Request only; Accespt shows Become and
        // Rejection; Request shows Withdraw only; any other status shows Release plus the heart
        // button.
        switch (_friendInfo.Status)
        {
            case AppDefine.FriendStatus.None:
            case AppDefine.FriendStatus.SNS:
                SetBtnImage(ref positiveBtnImg, ref positiveBtnImg_Sprite, (int)PositiveBtn.Request);
                if (positiveBtn != null)
                {
                    positiveBtn.gameObject.SetActive(true);
                }
                break;
            case AppDefine.FriendStatus.Accespt:
                SetBtnImage(ref positiveBtnImg, ref positiveBtnImg_Sprite, (int)PositiveBtn.Become);
                SetBtnImage(ref negativeBtnImg, ref negativeBtnImg_Sprite, (int)NegativeBtn.Rejection);
                if (positiveBtn != null)
                {
                    positiveBtn.gameObject.SetActive(true);
                }
                if (negativeBtn != null)
                {
                    negativeBtn.gameObject.SetActive(true);
                }
                break;
            case AppDefine.FriendStatus.Request:
                SetBtnImage(ref negativeBtnImg, ref negativeBtnImg_Sprite, (int)NegativeBtn.Withdraw);
                if (negativeBtn != null)
                {
                    negativeBtn.gameObject.SetActive(true);
                }
                break;
            default:
                SetBtnImage(ref negativeBtnImg, ref negativeBtnImg_Sprite, (int)NegativeBtn.Release);
                if (positiveBtn != null)
                {
                    positiveBtn.gameObject.SetActive(true);
                }
                if (negativeBtn != null)
                {
                    negativeBtn.gameObject.SetActive(true);
                }
                // An is_heart of 1 shows SentHeart and makes the button untouchable; any other
                // value shows HeartSend and keeps it touchable.
                if (_friendInfo.is_heart == 1)
                {
                    SetBtnImage(ref positiveBtnImg, ref positiveBtnImg_Sprite, (int)PositiveBtn.SentHeart);
                    positiveBtn.SetTouchActive(false);//ハート送った状態なので　もう一度送れないように　ボタンを無効にする
                }
                else
                {
                    SetBtnImage(ref positiveBtnImg, ref positiveBtnImg_Sprite, (int)PositiveBtn.HeartSend);
                    positiveBtn.SetTouchActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// ボタンの画像設定
    /// </summary>
    /// <param name="img"></param>
    /// <param name="sprite"></param>
    /// <param name="nIdx">-1の場合無効にする</param>
    private void SetBtnImage(ref Image img, ref Sprite[] sprite, int nIdx)
    {
        // A missing image, a missing sprite array or an index outside the array leaves the image
        // unchanged, so -1 or a short array is ignored rather than throwing.
        if (img == null)
        {
            return;
        }
        if (sprite == null)
        {
            return;
        }
        if (nIdx < 0 || nIdx >= sprite.Length)
        {
            return;
        }

        img.sprite = sprite[nIdx];
        // The image is resized to the sprite's own rect size, so a 120x40 sprite gives a sizeDelta
        // of (120, 40).
        img.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite[nIdx].rect.width, sprite[nIdx].rect.height);
    }

    /// <summary>
    /// Only asks for confirmation; the server call runs later in the callback chosen by Status.
    /// </summary>
    public void OnClickNegativeButton()
    {
        FriendEndlessListItemData _data = this.Data as FriendEndlessListItemData;
        if (_data == null)
        {
            return;
        }

        FriendInfoSer _friend = _data.FriendInfo;

        // Rows without a positive user_id open no popup.
        if (_friend == null || _friend.user_id <= 0)
        {
            return;
        }


        // TempInitParam is shared static state, and clearing it first keeps keys from an earlier
        // popup out. Key 0 is the title, key 1 the body and key 2 the callback handed to the
        // yes/no popup.
        PopupWindowManager.TempInitParam.Clear();
        switch (_friend.Status)
        {
            case AppDefine.FriendStatus.None:
            case AppDefine.FriendStatus.SNS:
                break;
            case AppDefine.FriendStatus.Accespt:
                PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.title_friend_reject));
                PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.body_friend_reject));
                PopupWindowManager.TempInitParam.Add(2, new System.Action(RejectAccespt));
                break;
            case AppDefine.FriendStatus.Request:
                PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.title_withdrawal));
                PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_withdrawal));
                PopupWindowManager.TempInitParam.Add(2, new System.Action(CancelRequest));
                break;
            default:
                PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.friend_release_confirm_title));
                PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.friend_release_confirm_text));
                PopupWindowManager.TempInitParam.Add(2, new System.Action(ReleaseFriend));
                break;
        }

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.YesNo,
            PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);


    }
    private void ReleaseFriend()
    {
        // Reads Data when the popup callback runs, so it acts on whatever friend this row holds at
        // that moment.
        FriendEndlessListItemData _data = this.Data as FriendEndlessListItemData;

        FriendInfoSer _friend = _data.FriendInfo;

        Connections _con = new Connections();

        // The completion popup appears only when the call reports success and no error; otherwise
        // nothing is shown here.
        int request = _con.Friend_Release(_friend.user_id, delegate(bool _bool, bool isError)
        {
            if (_bool && !isError)
            {
                // フレンド削除完了メッセージ設定
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.friend_release_title));
                PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.friend_release_text));
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok,
                    PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
            }

        });
    }

    /// <summary>
    /// 撤回ボタン
    /// </summary>
    private void CancelRequest()
    {
        FriendEndlessListItemData _data = this.Data as FriendEndlessListItemData;


        FriendInfoSer _friend = _data.FriendInfo;

        Connections _con = new Connections();

        // Withdraws the pending request for this user; on success an Ok popup confirms the
        // withdrawal.
        int request = _con.FriendList_Request_Delete(_friend.user_id, delegate(bool isSendSuccess, bool isError)
        {
            if (isSendSuccess && !isError)
            {
                // フレンド申請撤回完了メッセージ設定
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.title_withdrawal));
                PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_withdrawal_accept));
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok,
                    PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
            }
        });
    }

    /// <summary>
    /// 拒否ボタン
    /// </summary>
    private void RejectAccespt()
    {
        FriendEndlessListItemData _data = this.Data as FriendEndlessListItemData;

        FriendInfoSer _friend = _data.FriendInfo;

        Connections _con = new Connections();

        // false as the second argument answers the incoming request with a rejection; the Ok popup
        // follows only on success without error.
        int request = _con.FriendList_Request_Auth(_friend.user_id, false, delegate(bool isSendSuccess, bool isError)
        {
            if (isSendSuccess && !isError)
            {
                // フレンド申請拒否完了メッセージ設定
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.title_friend_reject));
                PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.accespt_friend_reject));
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok,
                    PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
            }

        });
    }

    public void OpenUserProfile()
    {

        // Does nothing while ApiDataManager reports busy, so taps during a pending request are
        // dropped.
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            return;
        }

        FriendEndlessListItemData _data = this.Data as FriendEndlessListItemData;
        if (_data == null)
        {
            return;
        }


        FriendInfoSer _friendInfo = _data.FriendInfo;

        if (_friendInfo == null)
        {
            return;
        }

        // The flags pass whether Status is Friend and whether it is Request; any other status
        // gives false for both.
        ProfileWindow.OpenWindow(_friendInfo.user_id, _friendInfo.chara_id_1, _friendInfo.chara_id_1_skill_level, _friendInfo.Status == AppDefine.FriendStatus.Friend, _friendInfo.Status == AppDefine.FriendStatus.Request);


    }


}
