/*
 * A list node that shows one IP's icon and name and reports its IP id through a callback when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

/**
	@brief IPアイコンの処理持ちリストのノード
*/
public class SeriesIconNode : MonoBehaviour, IAppListNode
{
    [SerializeField]
	private IpIconViewer m_IconImage;
	[SerializeField]
    private Text m_Text;
	private int m_MyIpId;
	System.Action<int> m_OnClickedIconCallback;

	/// アイコン初期化
	public void Init(int ipId, System.Action<int> onClickedIconCallback)
	{
		// A negative id leaves the node unchanged, including its callback.
		if (ipId < 0)
		{
			return;
		}
		m_MyIpId = ipId;
        m_OnClickedIconCallback = onClickedIconCallback;

        //決め打ち
        if (m_MyIpId == IpIconViewer.ICON_ALL)
        {
            // The all-characters id uses a fixed label instead of a master data lookup.
            m_IconImage.SetIpIcon(m_MyIpId);
            m_Text.text = "全キャラクター";
            return;
        }

        var ip = CardIpMasterData.GetIpData(m_MyIpId);
        m_IconImage.SetIpIcon(m_MyIpId);
        m_Text.text = ip.IPName;
	}
	// ボタンが押された時のイベント
    public void OnClickedIcon()
	{
        if (m_OnClickedIconCallback != null)
         {
             m_OnClickedIconCallback(m_MyIpId);
         }
	}

	//-----------------------------------------------------
	private int m_ListIndex = -1;
	/// <summary>
	/// The owning list stores its index here; it is -1 until set.
	/// </summary>
	public int GetListIndex()
	{
		return m_ListIndex;
	}
	public void SetListIndex(int index)
	{
		m_ListIndex = index;
	}
}
