/// <summary>
/// Main menu popup. When the open sound plays it switches the BGM to the menu track and records
/// that, so closing or destroying the window can restore the map BGM. It also holds the button
/// handlers for returning to the title, the friend ranking window and the player's own profile.
/// </summary>
public class MainMenuWindow : PopupWindowBase
{
    /// <summary>.
    /// BGMを戻すか
    /// </summary>
    private bool m_IsChangeMapBgm = false;

    /// <summary>.
    /// メインメニューを開く
    /// </summary>
    public static void Open()
    {
        // No init parameters are passed; the window opens with the default back behaviour.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow( PopupWindowManager.PopupKind.MainMenu, null, PopupWindowManager.WindowBackType.Default );
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Restores the BGM even if the window is destroyed without OnClose; the flag in ResetBgm
        // keeps this from restoring twice.
        ResetBgm();
    }

    protected override void PlayOpenSE()
    {
        base.PlayOpenSE();
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlayBgm( SoundFileSettingMasterData.SoundFileIds.BGM_Menu );
        // Set only here, so the map BGM is restored only if the menu BGM was actually started.
        m_IsChangeMapBgm = true;
    }

    /// <summary>.
    /// 元の音楽に戻す
    /// </summary>
    private void ResetBgm()
    {
        if( !m_IsChangeMapBgm )
        {
            return;
        }
        // Cleared before the restore, so a second call, such as OnClose followed by OnDestroy,
        // does nothing.
        m_IsChangeMapBgm = false;

        // The IP map manager takes priority; MapManager is used only when no IP map manager
        // exists, and with neither nothing is played.
        if( SingletonMonoBehaviour<IPMapManager>.IsExist )
        {
            SingletonMonoBehaviour<IPMapManager>.GetInstance().PlayBgm();
        }
        else if( MapManager.instance != null )
        {
            MapManager.instance.PlayBgm();
        }
    }

    public void OnClose()
    {
        Log.i( " ========>>> CHK000000" );
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
        ResetBgm();
    }

    public void OnReturnTitle()
    {
        TitleSceneUtils.ReturnTitle();
    }

    public void OnOpenFriendRankingWindww()
    {
        RankingFriendListWindow.ConnectAndOpen();
    }

    public void OnOpenProfile()
    {
        // Without game data or a player there is no card to show, so the profile is not opened.
        if( SingletonMonoBehaviour<GamePlayData>.GetInstance( ) == null || SingletonMonoBehaviour<GamePlayData>.GetInstance().Player == null )
        {
            return;
        }

        int _nCardID = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();        // 自分のカードＩＤ
        UserCardData _UserCardData = UserCardData.GetUserCardData( _nCardID );
        // Opens the profile for the player's own user ID and main card, with the skill level read
        // from that card's data.
        ProfileWindow.OpenWindow( SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetUserIdNum(), _nCardID, _UserCardData.GetSkillLevel(), false, false );
    }
}
