/*
 * Uploads the used count of one puzzle item kind, taken from the play log, as a coroutine
 * registered with AppSystemManager; callers poll IsConnecting and then read IsError. A kind with
 * no recorded use finishes successfully without a request. On success the play log count is
 * cleared; on failure ReUsedItem is called on the play log for the kind and IsError becomes true.
 * Connect replaces the stored coroutine, so one instance handles one item at a time.
 */
using System.Collections;

/// <summary>
/// パズルアイテム使用通信
/// </summary>
public class PuzzleItemUsedConnection
{
    // ==============================
    // private
    // ==============================
    // 通信中のコルーチンオブジェクト
    private IEnumerator		m_ConnectEnumerator = null;

    // =======================================
    // public variable methods
    // =======================================
    /// <summary>
    /// 通信中どうかのフラグ
    /// </summary>
    public bool IsConnecting
    {
        get { return (m_ConnectEnumerator != null); }
    }

    /// <summary>
    /// 通信に失敗しているかのフラグ
    /// </summary>
    public bool IsError{ get; private set; }

    /// <summary>
    /// 通信の開始
    /// </summary>
    public void Connect(PuzzleItem itemKind)
    {
        IsError = false;

        // コルーチンの設定
        m_ConnectEnumerator = OnConnectFinish(itemKind);

        // コルーチンの登録
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(m_ConnectEnumerator);
    }
    private IEnumerator OnConnectFinish(PuzzleItem itemKind)
    {
        Connections connection = new Connections();
        int packetNumber;
        packetNumber = -1;

        {
            int num = SingletonBase<PuzzlePlayLogInfo>.GetInstance().GetItemUsedNum(itemKind);
            // Counts of zero or less send nothing and fall through to End(true).
            if(0 < num)
            {
                packetNumber = connection.UpdatePuzzleUsedItem(itemKind, num);
                if (0 <= packetNumber)
                {
                    while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                    {
                        yield return new UnityEngine.WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                    }
                    yield return new UnityEngine.WaitForEndOfFrame();

                    // 通信キャンセルが入ったかどうか
                    if (HTTP.PacketCanceled(packetNumber))
                    {
                        yield break;
                    }

                    // 通信成功しているか
                    if (!HTTP.PacketSuccession(packetNumber))
                    {
                        SingletonBase<PuzzlePlayLogInfo>.GetInstance().ReUsedItem(itemKind);
                        End(false);
                        yield break;
                    }
                    
                    // 更新された時点でクリア（ここのタイミングならロジック的にはいらないけど念のため）
                    SingletonBase<PuzzlePlayLogInfo>.GetInstance().ClearItemUsedNum(itemKind);
                }
            }
        }

        // Reached when nothing was used, when no request could be issued (a negative packet
        // number), or after a successful update.
        End(true);
    }

    public void End(bool isSuccess)
    {
        // IsError is set before the enumerator is cleared, so once IsConnecting reads false the
        // error flag is already final.
        IsError = !isSuccess;
        if (m_ConnectEnumerator != null)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_ConnectEnumerator);
        }
        m_ConnectEnumerator = null;
    }
}
