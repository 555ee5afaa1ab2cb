/*
 * Party slot icons register themselves in a static four-slot table by party number. The static
 * Select lights the selection frame on one slot and remembers the chosen slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyCardSelectViewer : CardIconViewer
{
	private static PartyCardSelectViewer[] m_Viewers = new PartyCardSelectViewer[4];
	private static int m_SelectPartyNo = -1;
	public static int SelectPartyNo
	{
		get
		{
			return m_SelectPartyNo;
		}
	}
	public static void Select(int no)
	{
		// A non-negative number selects that slot unless it is already selected; a negative number
		// re-applies the stored selection, falling back to slot 0.
		if (no >= 0)
		{
			//選択済みなので何もしない
			if (m_SelectPartyNo == no)
			{
				return;
			}
		}
		else
		{
			no = m_SelectPartyNo;
			if (no < 0)
			{
				no = 0;
			}
		}
		for (int i = 0; i < 4; i++)
		{
			if (m_Viewers[i] == null)
			{
				continue;
			}
			m_Viewers[i].SetSelectFrame(i == no);
		}
		m_SelectPartyNo = no;
	}

	[SerializeField]
	private Text m_NoText;//選択枠NoText
	[SerializeField]
	private Image m_SelectedImage;//選択された
	protected override void Awake()
	{
		// m_ViewPartyNo must be 0 to 3 to fit the table.
		m_Viewers[m_ViewPartyNo] = this;
		base.Awake();
	}
	void OnDestroy()
	{
		if (m_Viewers[m_ViewPartyNo] == this)
		{
			m_Viewers[m_ViewPartyNo] = null;
		}
	}
	private void SetSelectFrame(bool flag)
	{
		if (m_SelectedImage != null)
		{
			m_SelectedImage.enabled = flag;
		}
	}
	//タップ時の処理
	public void OnSelected()
	{
		Select(m_ViewPartyNo);
	}
	public void OnSelectedAndGotoCard()
	{
		Select(m_ViewPartyNo);
		// Opens the card scene in PartyChange mode and passes the current scene as the one to
		// return to.
		AppSystemManager.GetInstance().SetSceneChangeParam(0, CardSceneLayouter.ViewMode.PartyChange);
		AppSystemManager.GetInstance().SetSceneChangeParam(1, AppSystemManager.GetInstance().CurrentScene);
		AppSystemManager.GetInstance().ChangeScene(AppSystemManager.SceneId.Card);
	}
}
