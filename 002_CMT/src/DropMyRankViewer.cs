/*
 * Shows the player's rank in the active drop event. While enabled, Update reads the rank every
 * frame and rewrites the text only when the value changes, formatting it with fmt_rank, or "--"
 * when the rank is 0. Show and Hide set the enabled flag and the listed Graphics together, so a
 * hidden viewer stops reading.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drop自分の順位表示.
/// </summary>
public class DropMyRankViewer : MonoBehaviour 
{
	//----------------------------------------------------------------
	// 定数.
	//----------------------------------------------------------------
	#region 定数

	#endregion
	
	//----------------------------------------------------------------
	// 変数.
	//----------------------------------------------------------------
	#region 変数
	
	#region インスペクタ設定
	[SerializeField]
	private Graphic[] m_Graphics;
	[SerializeField]
	private Text m_RankText;
	#endregion

	/// <summary>
	/// 現在の順位.
	/// </summary>
	private int m_RankValue;

	/// <summary>
	/// 表示フラグ.
	/// </summary>
	private bool m_IsEnable;

	#endregion
	
	
	//----------------------------------------------------------------
	// MonoBehaviourのイベント.
	//----------------------------------------------------------------
	#region MonoBehaviourのイベント

	/// <summary>
	/// スクリプトが有効になる前に呼び出されるメソッド.オブジェクト生成された直後に一回だけ呼ばれる.
	/// </summary>
	private void Awake()
	{
		m_RankValue = 0;
		if(m_RankText != null) {
			// Update only writes on a change from the stored 0, so this plain "0" stays until a
			// rank other than 0 is read.
			m_RankText.text = m_RankValue.ToString();
		}
		m_IsEnable = true;
	}

	/// <summary>
	/// 毎フレーム実行.
	/// </summary>
	private void Update () 
	{
		if(m_IsEnable == false) return;

		// 0 stands for no rank: no active event, no ranking data, or no own entry.
		int nextValue = 0;

		EventInfo info = EventInfoManager.GetInstance ().GetActiveEventInfo (EventInfo.Type.Drop);
		if(info != null) {
			EventRankingListInfo rankInfo = EventRankingData.GetInstance().GetMyRank(info.id);
			if(rankInfo != null && rankInfo.my != null) {
				nextValue = rankInfo.my.rank;
			}
		}
		
		// The text is rebuilt only when the rank changes, not on every frame.
		if(m_RankValue != nextValue) {
			m_RankValue = nextValue;
			if(m_RankText != null) {
				if(m_RankValue > 0) {
					m_RankText.text = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.fmt_rank), m_RankValue);
				}else{
					m_RankText.text = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.fmt_rank), "--");
				}
			}
		}
	}
	#endregion
	
	//----------------------------------------------------------------
	// 通常の表示の設定.
	//----------------------------------------------------------------
	#region 通常の表示の設定
	
	/// <summary>
	/// 表示.
	/// </summary>
	public void Show()
	{
		SetEnable(true);
	}
	
	/// <summary>
	/// 非表示.
	/// </summary>
	public void Hide()
	{
		SetEnable(false);
	}
	
	/// <summary>
	/// 表示のオンオフを設定.
	/// </summary>
	private void SetEnable(bool flag)
	{
		// Clearing the flag stops Update's per-frame rank reads while the graphics are hidden.
		m_IsEnable = flag;
		if(m_Graphics != null) {
			for(int i = 0, max = m_Graphics.Length; i < max; i++) {
				if(m_Graphics[i] == null) continue;
				m_Graphics[i].enabled = flag;
			}
		}
	}
	#endregion
}
