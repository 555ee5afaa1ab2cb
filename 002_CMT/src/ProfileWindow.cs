/*
 * Shows a profile popup for either the player or another user. OpenWindow packs user id, card id,
 * card level and the friend and applying flags into PopupWindowManager's shared parameters and
 * pushes the Profile window. Init reads these values back and sets isMyProfile by comparing the id
 * with user_info. It then calls SetDisplayContent, which binds either the player's own widget set
 * or the other user's set for name, id and badge. Open calls FetchProfile, whose API callback
 * fills those bound widgets through OnSelectIcon and SetupUI, so the binding done in Init must
 * come first. OnClose may send a changed name type through the UpdateNameType coroutine before
 * popping the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ProfileWindow : PopupWindowBase
{
    /// <summary>
    /// Values are cast from UserProfile.name_type, so GAME is 0, FACEBOOK 1 and TWITTER 2; any
    /// other number reaches the default case in SetupUI.
    /// </summary>
    public enum UserProfileType
    {
        GAME,
        FACEBOOK,
        TWITTER
    }

    [SerializeField]
    private Image m_CardImage = null;
    [SerializeField]
    private Image m_GameIcon = null;
    [SerializeField]
    private Image m_FacebookIcon = null;
    [SerializeField]
    private Image m_TwitterIcon = null;

    [SerializeField]
    private Text m_MyUserName = null;
    [SerializeField]
    private Text m_MyUserID = null;
    [SerializeField]
    private Image m_MyPinbatchIcon = null;
    [SerializeField]
    private Text m_MyPinbatchUnowned = null;

    [SerializeField]
    private Text m_OtherUserName = null;
    [SerializeField]
    private Text m_OtherUserID = null;
    [SerializeField]
    private Image m_OtherPinbatchIcon = null;
    [SerializeField]
    private Text m_OtherPinbatchUnowned = null;

    [SerializeField]
    private Text m_TotalFriend = null;
    [SerializeField]
    private Text m_ClearPuzzleNum = null;
    [SerializeField]
    private Text m_CardCollection = null;
    [SerializeField]
    private Text m_TotalAchivement = null;

    [SerializeField]
    private GameObject m_NameEditButton = null;
    [SerializeField]
    private ProfileCardViewer m_CardIconViewer = null;
    [SerializeField]
    private PlayerIconViewer m_IconViewer = null;

    [SerializeField]
    private GameObject m_MyDataArea = null;
    [SerializeField]
    private GameObject m_FriendDataArea = null;

    [SerializeField]
    private PopupButton m_FriendButton = null;

    [SerializeField]
    private RectTransform _transFriendButtons = null;
    [SerializeField]
    private PopupButton _buttonClose = null;
    [SerializeField]
    private CardButton _buttonCardChange = null;

    [SerializeField]
    private GameObject[] m_DecoObj = null;

    private const string FORMAT = "{0}/{1}";
    private const string ACHIVEMENT_FORMAT = "{0}";

    /// <summary>
    /// Keys used both when OpenWindow fills TempInitParam and when Init reads it back.
    /// </summary>
    public class InitParameter : BaseParameter
    {
        public const int UserID = 2;
        public const int CardID = 3;
        public const int CardLevel = 4;
        public const int IsFriend = 5;
        public const int IsApplying = 6;
    }

    /// <summary>
    /// -1 means no name type has been chosen; FetchProfile resets it to -1, and UpdateNameType
    /// sends nothing while it is negative.
    /// </summary>
    private int m_CurrentNameType = -1;

    /// <summary>
    /// These four point at either the own or the other widget set, as chosen in SetDisplayContent,
    /// and stay null until Init has run.
    /// </summary>
    private Text m_UserNameText;
    private Text m_UserID;
    private Image m_PinbatchIcon;
    private Text m_PinbatchUnowned;
    /// <summary>
    /// Defaults kept when Init's dictionary lacks the matching key.
    /// </summary>
    private int m_UserId = 2;
    private string m_UserName = string.Empty;
    private string m_UserCryptedId = string.Empty;
    private int m_CardId = 1;
    private int m_CardLevel = 1;
    private ThumbnailLoader m_PinbatchLoader;
    private bool isFriend;
    private bool isMyProfile;
    private bool isApplying;

    /// <summary>
    /// The argument types must match the direct casts in Init: ints for the ids and level, bools
    /// for the two flags.
    /// </summary>
    public static void OpenWindow(int user_id, int user_card_Id, int user_card_level, bool isFriend = false, bool isApplying = false)
    {
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(InitParameter.UserID, user_id);
        PopupWindowManager.TempInitParam.Add(InitParameter.CardID, user_card_Id);
        PopupWindowManager.TempInitParam.Add(InitParameter.CardLevel, user_card_level);
        PopupWindowManager.TempInitParam.Add(InitParameter.IsFriend, isFriend);
        PopupWindowManager.TempInitParam.Add(InitParameter.IsApplying, isApplying);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().
             PushWindow(PopupWindowManager.PopupKind.Profile, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    /// <summary>
    /// 初期表示時か、OpenWindow時に送られる情報
    /// </summary>
    /// <param name="initData"></param>
    public override void Init(Dictionary<int, object> initData)
    {
        // 基底の初期化
        base.Init(null);

        // Each key is optional, and an absent one leaves the field as it was.
        if (initData.ContainsKey(InitParameter.UserID))
        {
            m_UserId = (int)initData[InitParameter.UserID];
        }

        if (initData.ContainsKey(InitParameter.CardID))
        {
            m_CardId = (int)initData[InitParameter.CardID];
        }

        if (initData.ContainsKey(InitParameter.CardLevel))
        {
            m_CardLevel = (int)initData[InitParameter.CardLevel];
        }

        if( initData.ContainsKey(InitParameter.IsFriend) )
        {
            isFriend = (bool)initData[InitParameter.IsFriend];
        }

        if( initData.ContainsKey(InitParameter.IsApplying))
        {
            isApplying = (bool)initData[InitParameter.IsApplying];
        }

        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
        {
            var info = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
            // user_id in user_info is a string and is parsed here, and int.Parse throws
            // FormatException on non-numeric text; a user_id of "42" with m_UserId 42 marks the
            // profile as the player's own.
            isMyProfile = int.Parse(info.user_id) == m_UserId;
        }
        else
        {
            isMyProfile = false;
        }

        // 表示内容の設定
        SetDisplayContent();
    }

    private void FetchProfile()
    {
        var connection = new Connections();
        var param = ApiDataManager.RequestParam();
        param["user_id"] = m_UserId;
        int result = connection.CallAPI<UserProfile>(AppDefine.ApiDefine.user_profile, (_data, isError) =>
        {
            // On failure only an error is logged, and the widgets keep what they showed before.
            if (_data == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }
            // Only the player's own profile is written back into GamePlayData, which is the
            // user_profile entry that UpdateNameType and the pin badge list read.
            if (isMyProfile)
            {
                SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.user_profile, _data);
            }

            // Resetting to -1 before OnSelectIcon makes it adopt the fetched name_type instead of
            // switching it to GAME, unless the fetched type is itself -1.
            m_CurrentNameType = -1;
            m_UserName = _data.name;
            m_UserCryptedId = _data.crypted_user_id;
            // OnSelectIcon runs first because it may rewrite name_type, which SetupUI then uses to
            // choose the displayed name.
            this.OnSelectIcon(_data);
            SetupUI(_data);
        },
        param);
    }
    public override void Open(bool isFast = false)
    {
        // The request is started before base.Open, and the widgets are filled from its callback.
        this.FetchProfile();
        base.Open(isFast);
    }
    private void SetupUI(UserProfile userProfileData)
    {
        // name_type picks the displayed name and whether renaming is offered: GAME shows the
        // in-game name with the edit button, FACEBOOK and TWITTER show the SNS name and hide the
        // button.
        var type = (UserProfileType)userProfileData.name_type;

        switch (type)
        {
            case UserProfileType.GAME:
                m_UserNameText.text = userProfileData.name;
                m_NameEditButton.SetActive(true);
                break;
            case UserProfileType.FACEBOOK:
                m_UserNameText.text = userProfileData.fb_name;
                m_NameEditButton.SetActive(false);
                break;
            case UserProfileType.TWITTER:
                m_UserNameText.text = userProfileData.tt_name;
                m_NameEditButton.SetActive(false);
                break;
            default:
                m_UserNameText.text = string.Empty;
                m_NameEditButton.SetActive(false);
                break;
        }

        if (this.m_UserID != null)
            this.m_UserID.text = this.m_UserCryptedId;

        if (this.m_CardCollection != null)
            this.m_CardCollection.text = userProfileData.card_collection.ToString();
        if (this.m_ClearPuzzleNum != null)
            this.m_ClearPuzzleNum.text = userProfileData.stage_clear.ToString();

        // The 30 is a fixed denominator, so a friend_count of 12 shows as 12/30.
        if (this.m_TotalFriend != null)
            this.m_TotalFriend.text = string.Format(FORMAT, userProfileData.friend_count, 30);
        if (this.m_TotalAchivement != null)
            this.m_TotalAchivement.text = string.Format(ACHIVEMENT_FORMAT, userProfileData.achivement_count);

        // A master id of 0 or below is treated as no badge: the unowned text is shown and the icon
        // hidden.
        if (userProfileData.pinbatch_master_id > 0)
        {
            // The loader is created once and bound to m_PinbatchIcon as set at that moment, which
            // is why SetDisplayContent has to run beforehand.
            if (this.m_PinbatchLoader == null)
            {
                m_PinbatchLoader = new ThumbnailLoader();
                m_PinbatchLoader.SetTarget(this.m_PinbatchIcon);
            }
            this.m_PinbatchLoader.LoadThumbnail(ObjKind.Pinbatch, userProfileData.pinbatch_master_id);

            if (this.m_PinbatchIcon != null)
            {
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
    }

    private void SetDisplayContent()
    {
        if (this.m_MyDataArea != null)
        {
            this.m_MyDataArea.SetActive(this.isMyProfile);
        }
        if (this.m_FriendDataArea != null)
        {
            this.m_FriendDataArea.SetActive(!this.isMyProfile);
        }

        if( this.m_FriendButton != null )
        {
            m_FriendButton.gameObject.SetActive(!isMyProfile);
        }
        // The friend button can be pressed only when the user is not already a friend, and the
        // isApplying check at the end disables it as well.
        if( m_FriendButton != null )
        {
            m_FriendButton.SetTouchActive(!isFriend);
        }

        // This choice also decides which widget set the callback in FetchProfile writes to.
        if (isMyProfile)
        {
            this.m_UserNameText = this.m_MyUserName;
            this.m_UserID = this.m_MyUserID;
            this.m_PinbatchIcon = this.m_MyPinbatchIcon;
            this.m_PinbatchUnowned = this.m_MyPinbatchUnowned;
            _buttonClose.gameObject.SetActive(true);
            _transFriendButtons.gameObject.SetActive(false);

            _buttonCardChange.gameObject.SetActive(true);

            // m_DecoObj needs at least two entries; only the first two are toggled.
            m_DecoObj[0].SetActive(true);
            m_DecoObj[1].SetActive(true);
        }
        else
        {
            this.m_UserNameText = this.m_OtherUserName;
            this.m_UserID = this.m_OtherUserID;
            this.m_PinbatchIcon = this.m_OtherPinbatchIcon;
            this.m_PinbatchUnowned = this.m_OtherPinbatchUnowned;
            _buttonClose.gameObject.SetActive(false);
            _transFriendButtons.gameObject.SetActive(true);

            _buttonCardChange.gameObject.SetActive(false);

            m_DecoObj[0].SetActive(false);
            m_DecoObj[1].SetActive(false);
        }

        if( m_FriendButton != null && isApplying )
        {
            m_FriendButton.SetTouchActive(false);
        }

    }

    public void OnClose()
    {
        // When AppSystemManager exists, the pop waits for UpdateNameType to finish sending any
        // changed name type; otherwise the window pops at once and nothing is sent.
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.IsExist)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(UpdateNameType(() =>
            {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
            }));
        }
        else
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
        }

    }

    public void OnChangeName()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().
         PushWindow(PopupWindowManager.PopupKind.NameChange, null, PopupWindowManager.WindowBackType.Default);

    }

    public void OnCopyCryptedUserId()
    {
        // Copying requires user_info to be loaded, but the value copied is the viewed user's
        // crypted id from the last fetch.
        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
        {
            Clipboard.Copy(this.m_UserCryptedId);
        }
    }

    public void OnChangePinbatch()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().
            PushWindow(PopupWindowManager.PopupKind.PinbatchList, null, PopupWindowManager.WindowBackType.Default);
    }

    [EnumAction(typeof(UserProfileType))]
    public void OnSelectIcon(UserProfile userProfileData)
    {
        if (this.m_CardIconViewer != null)
        {
            this.m_CardIconViewer.SetCardSkillLevel(this.m_CardLevel);
            this.m_CardIconViewer.SetCardId(this.m_CardId);
        }
        // Choosing the type that is already current switches back to GAME, and the passed profile
        // object's name_type is overwritten either way.
        if ( m_CurrentNameType == userProfileData.name_type )
        {
            userProfileData.name_type = (int)UserProfileType.GAME;
        }

        m_CurrentNameType = userProfileData.name_type;
        // The edit button is shown only for GAME.
        m_NameEditButton.SetActive(m_CurrentNameType == (int)UserProfileType.GAME);
    }

    public void OnClickHelp()
    {
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.
            Add(PopupWindowBase.kInit_Param_Index_Title, SystemTextManager.GetText(SystemTextManager.Keywords.sns_btn_description_title));

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().
              PushWindow(PopupWindowManager.PopupKind.SNSBtnDescription,
              PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    private IEnumerator UpdateNameType(System.Action callback)
    {
        var up = (UserProfile)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_profile];

        // No request is sent when nothing was chosen or the choice matches the stored name_type,
        // but the callback still runs so closing goes ahead; the indexer read needs user_profile
        // to be in apiData.
        if (m_CurrentNameType < 0 || m_CurrentNameType == up.name_type)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        var connection = new Connections();
        int packetNumber = connection.EditUserNameType(m_CurrentNameType);

        // Polls every CONNECTION_WAIT seconds until ApiDataManager is no longer busy, then waits
        // for the end of a frame.
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }

        yield return new WaitForEndOfFrame();

        connection = null;

        // The callback runs before the packet result is checked, so the window is popped whether
        // or not the request succeeded.
        if (callback != null)
        {
            callback();
        }
        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield break;
        }
    }
    public void OnClickFriendRequest()
    {
        // Built from the fields set by Init and the last fetch; m_UserName and m_UserCryptedId are
        // still empty if no fetch has completed.
        FriendInfoSer info = new FriendInfoSer();
        info.name = m_UserName;
        info.crypted_user_id = m_UserCryptedId;
        info.chara_id_1 = m_CardId;
        info.chara_id_1_skill_level = m_CardLevel;
        info.Status = AppDefine.FriendStatus.None;
        info.user_id = m_UserId;
        // The window is pushed with null parameters, so the friend data reaches it only through
        // the SetData call that follows.
        FriendRequestWindow window = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.FriendRequest, null, PopupWindowManager.WindowBackType.Default) as FriendRequestWindow;
        window.SetData(info);
    }
}
