/*
 * Notice count badges. NoticeNumBadgeInfo keeps a count per notice kind plus a running total. One
 * instance of it is stored in GamePlayData's api data. Each NoticeNumBadge registers itself in a
 * static AppExecuteList. UpdateNoticeNumBadge runs that list, and every badge re-reads its count
 * and shows or hides itself. Changing a count with UpdateNum, or toggling IsTutorial, triggers
 * that refresh. FetchAnyNoticeNum runs a coroutine that requests the present count, the friend
 * list and the friend receive count one after another. A flag keeps a second fetch from starting
 * while one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通知バッジ用コンポネント
/// </summary>
public class NoticeNumBadge : MonoBehaviour, IAppExecuteListNode
{
    /// <summary>
    /// Shown in place of the number when _exclamationMark is set.
    /// </summary>
    private const string EXCLAMATION_MARK = "!";

    [SerializeField]
    NoticeNumBadgeInfo.NoticeKind m_NoticeKind = NoticeNumBadgeInfo.NoticeKind.AnyBadge;			// バッジ種類
    [SerializeField]
    bool m_IsTotalGet;																				// トータルのお知らせ数を取得
    [SerializeField]
    Image m_NoticeBackImage;																		// 通知背景Image
    [SerializeField]
    Text m_NoticeNumText;																			// 通知件数Text

    [SerializeField]
    bool _exclamationMark;

	/// <summary>
	/// Receives the count on every check, whether or not the badge ends up visible.
	/// </summary>
	public UnityEngine.Events.UnityAction<int> onUpdateValue;

    /// <summary>
    /// NoticeNumBadgeをすべて更新する
    /// 
    /// [ 注意説明 ]
    /// この関数はNoticeNumBadgeInfoクラスではなくこっちにおいておく。
    /// 全データ更新とのタイミングはデータの更新順序などを考えると別のタイミングで
    /// 更新するべきだから、本関数はFetch系の通信が全て終わった or 画面遷移終了後に
    /// 呼ばないとダメ。
    /// </summary>
    static public void UpdateNoticeNumBadge()
    {
        // Runs Execute on every registered badge, which re-checks its count. The delta time is not
        // used by Execute.
        m_NoticeNumBadgeList.Execute(0.0f);
    }

    /// <summary>
    /// A badge is visible only while this flag is set and its count is above zero.
    /// </summary>
    protected bool		m_IsForcedViewFlag	= true;		// 強制表示フラグ
    protected bool		m_IsVisible			= true;		// 表示フラグ

    /// <summary>
    /// Holds the value the list stores through SetListIndex. It stays -1 until the list sets it.
    /// </summary>
    private int         m_ListIndex         = -1;

    /// <summary>
    /// Shared by all badges, so one call to UpdateNoticeNumBadge refreshes every live badge.
    /// </summary>
    static AppExecuteList m_NoticeNumBadgeList = new AppExecuteList(2);

    void Awake()
    {
        // m_IsVisible is set to true first so that SetVisible(false) does not return early and
        // really disables the image and text.
        m_IsVisible = true;
        SetVisible(false);
        Execute(0.0f);
        // The badge is checked once, then registered so later refreshes reach it.
        m_NoticeNumBadgeList.Add(this);
        this.enabled = false;
    }
    void OnDestroy()
    {
        // Unregistering keeps the shared list from running destroyed badges.
        m_NoticeNumBadgeList.Remove(this);
    }

    /// <summary>
    /// バッジを確実に表示する
    /// </summary>
    public void Show()
    {
        // This only clears the forced hide. A count of zero still keeps the badge hidden.
        m_IsForcedViewFlag = true;
        CheckVisible();
    }

    /// <summary>
    /// バッジを確実に非表示にする
    /// </summary>
    public void Hide()
    {
        m_IsForcedViewFlag = false;
        CheckVisible();
    }

    /// <summary>
    /// 表示状態変更
    /// </summary>
    /// <param name="flag">表示フラグ</param>
    private void SetVisible( bool flag )
    {
        // 表示状態が同一なら変更しない
        if( m_IsVisible == flag ) {
            return;
        }

        // 表示状態を更新する
        m_IsVisible = flag;
        // The image and text are toggled together. Either may be unassigned.
        if ( m_NoticeBackImage != null ) {
            m_NoticeBackImage.enabled = flag;
        }
        if ( m_NoticeNumText != null ) {
            m_NoticeNumText.enabled = flag;
        }
    }

    void CheckVisible()
    {
        // For example, with m_IsTotalGet set, a Present badge shows the total across all kinds.
        NoticeNumBadgeInfo.NoticeKind kind = m_IsTotalGet ? NoticeNumBadgeInfo.NoticeKind.AnyBadge : m_NoticeKind;
        int num = NoticeNumBadgeInfo.GetInstance().GetNoticeNum( kind );

		if (onUpdateValue != null)
		{
			onUpdateValue(num);
		}

        // For example, with num 3 the badge shows "3" if the forced flag is set and stays hidden
        // otherwise. With num 0 it is hidden either way.
        bool isVisible = ( num > 0 );		// 件数が0以上なら表示状態に設定する
        isVisible &= m_IsForcedViewFlag;	// フラグが立っていなかったら非表示状態に設定する

        // 表示状態の更新
        SetVisible(isVisible);

        // 件数の更新
        if( isVisible && ( m_NoticeNumText != null ) ) {
            if (_exclamationMark == false)
            {
                m_NoticeNumText.text = num.ToString();
            }
            else
            {
                m_NoticeNumText.text = EXCLAMATION_MARK.ToString();
            }
        }
    }

    #region IAppExecuteListNode メンバ

    public int GetListIndex()
    {
        return m_ListIndex;
    }

    public void SetListIndex(int index)
    {
        m_ListIndex = index;
    }

    public void Execute(float deltaTime)
    {
        CheckVisible();
    }

    #endregion
}

/// <summary>
/// 通知バッジ表示用情報クラス
/// </summary>
public class NoticeNumBadgeInfo
{
    /// <summary>
    /// Kinds below Max each have a slot in the count table. AnyBadge lies past Max and means the
    /// total.
    /// </summary>
    public enum NoticeKind
    {
        Present = 0,				// プレゼント
        FriendReceive,				// フレンド受信
        HeartUnsent,				// ハート送信なし
        RecieveMission_Daily,		// ミッション受取可能（日次）
        RecieveMission_Weekly,		// ミッション受取可能（週次）
        RecieveMission_Main,		// ミッション受取可能（メイン）
        RecieveMission_All,			// ミッション受取可能（全て）
        Max,
        // 合計
        AnyBadge
    }

    /// <summary>
    /// Seven slots, one per kind before Max.
    /// </summary>
    int[] m_NoticeNumTable = new int[(int)NoticeKind.Max];
    /// <summary>
    /// Kept equal to the sum of the table by UpdateNum.
    /// </summary>
    int m_NoticeTotalNum;

    public bool m_IsTutorial = false;
    public bool IsTutorial
    {
        get { return m_IsTutorial; }
        set
        {
            // Badges are refreshed only on a real change. While the tutorial flag is set, every
            // count reads as 0, so all badges hide.
            if(IsTutorial != value)
            {
                m_IsTutorial = value;
                NoticeNumBadge.UpdateNoticeNumBadge();
            }
        }
    }

    /// <summary>
    /// インスタンス取得
    /// </summary>
    /// <returns></returns>
    public static NoticeNumBadgeInfo GetInstance()
    {
        NoticeNumBadgeInfo info = null;

        // 情報がなかったら新規作成する
        if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.notice_num_badge_info))
        {
            info = new NoticeNumBadgeInfo();
            SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.notice_num_badge_info, info);
        }
        else
        {
            // 情報を取り出す
            info = (NoticeNumBadgeInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.notice_num_badge_info];
        }

        return info;
    }

    /// <summary>
    /// 数更新
    /// 
    /// [ 注意説明 ]
    /// 本関数はNoticeNumBadge.UpdateNoticeNumBadgeの更新とセットで
    /// 扱う。
    /// 勝手に外部から設定して大丈夫かは保証できない。
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="num"></param>
    public void UpdateNum( NoticeKind kind, int num )
    {
        // kind must be a per-kind value below Max, since it indexes the table directly.
        int index = (int)kind;

        // For example, with Present at 2 and a total of 5, UpdateNum(Present, 4) drops the total
        // to 3 and then raises it to 7.
        m_NoticeTotalNum -= m_NoticeNumTable[index];		// 対象情報を除く全件数を取得し
        m_NoticeNumTable[index] = num;						// 件数更新し
        m_NoticeTotalNum += num;							// 全件数にプラスする

        // Every count change refreshes all badges.
        NoticeNumBadge.UpdateNoticeNumBadge();
    }

    /// <summary>
    /// いずれかの通知件数が0以上かチェックする
    /// </summary>
    /// <returns>false=すべての通知件数が0 true=0以上の通知がある</returns>
    public bool IsExistAnyNotice()
    {
        if(IsTutorial)
        {
            return false;
        }
        return ( m_NoticeTotalNum > 0 );
    }

    /// <summary>
    /// 通知件数取得
    /// </summary>
    /// <param name="kind">通知種類</param>
    /// <returns>通知件数</returns>
    public int GetNoticeNum( NoticeKind kind )
    {
        if(IsTutorial)
        {
            return 0;
        }

        // AnyBadge returns the running total. Any other value at or above Max returns 0.
        if(kind == NoticeKind.AnyBadge)
        {
            return m_NoticeTotalNum;
        }

        if((int)kind >= (int)NoticeKind.Max)
        {
            return 0;
        }

        return m_NoticeNumTable[(int)kind];
    }

    bool m_IsFetchConnecting = false;
    public bool IsFetchConnectiong
    {
        get
        {
            return m_IsFetchConnecting;
        }
    }

    /// <summary>
    /// 任意のお知らせ件数取得
    /// </summary>
    public void FetchAnyNoticeNum()
    {
        // A call made while a fetch is running is ignored.
        if ( m_IsFetchConnecting ) {
            return;
        }
        m_IsFetchConnecting = true;

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnFetchAnyNoticeNum());
    }
    private IEnumerator OnFetchAnyNoticeNum()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        Connections connections = new Connections();
        // A negative packet number means no request was issued. The wait and the success check are
        // then skipped.
        int packetNumber = -1;

        // プレゼント数取得
        packetNumber = connections.FetchPresentCount();
        // The coroutine waits until ApiDataManager is idle, polling every CONNECTION_WAIT seconds,
        // then one more frame. A failed packet ends the fetch early and clears the flag.
        if ( packetNumber >= 0 ) {
            while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
            }
            yield return new WaitForEndOfFrame();
            if ( !HTTP.PacketSuccession(packetNumber) ) {
                EndFetchAnyNoticeNum();
                yield break;
            }
        }

        // ハート送信なし
        bool isEndHeartUnsendApi = false;
        packetNumber = connections.CallAPI<FriendInfoSer>(AppDefine.ApiDefine.friend_list, delegate(List<FriendInfoSer> _listData, bool isError)
        {
            if (_listData == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                isEndHeartUnsendApi = true;
                return;
            }

            // 未送信数更新
            int heartUnsent = _listData.Count(h => h.is_heart == 0);
            NoticeNumBadgeInfo.GetInstance().UpdateNum(NoticeNumBadgeInfo.NoticeKind.HeartUnsent, heartUnsent);
            // フラグ着弾
            isEndHeartUnsendApi = true;
            return;
        }, null);
        if (packetNumber >= 0)
        {
            while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
            }
            yield return new WaitForEndOfFrame();
            if (!HTTP.PacketSuccession(packetNumber))
            {
                EndFetchAnyNoticeNum();
                yield break;
            }
        }
        // 着弾待ち
        while (!isEndHeartUnsendApi)
        {
            yield return wait;
        }

        // フレンド受信
        packetNumber = connections.FetchFriendReceiveCount();
        if ( packetNumber >= 0 ) {
            while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
            }
            yield return new WaitForEndOfFrame();
            if ( !HTTP.PacketSuccession(packetNumber) ) {
                EndFetchAnyNoticeNum();
                yield break;
            }
        }

        // Every exit path clears the flag, so a later FetchAnyNoticeNum can start again.
        EndFetchAnyNoticeNum();
    }
    void EndFetchAnyNoticeNum()
    {
        m_IsFetchConnecting = false;
    }

    /// <summary>
    /// お知らせデータ更新
    /// </summary>
    public void UpdateAnyNoticeNum()
    {
        // フレンドリスト
        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.friend_list_server))
        {
            List<FriendInfoSer> allFriendList = (List<FriendInfoSer>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.friend_list_server];
            int heartUnsent = allFriendList.FindAll(h => h.is_heart == 0).Count;
            NoticeNumBadgeInfo.GetInstance().UpdateNum(NoticeNumBadgeInfo.NoticeKind.HeartUnsent, heartUnsent);
        }
    }
}
