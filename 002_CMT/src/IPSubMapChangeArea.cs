/*
 * Shows the selected map's number and name with previous and next cursors. Map IDs run from 1 to
 * the maximum passed to Init, and nowSelectSubMapID holds the current value. Prev and Next step by
 * one within that range, optionally play a sound effect, and go through OnClick_Switch.
 * OnClick_Switch refreshes the labels and cursors and then notifies the callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択中マップ変更ボタンクラス.
/// <para>メインクエストサブ画面専用.</para>
/// </summary>
public class IPSubMapChangeArea : MonoBehaviour
{
	/*==========================================================================*/
	/* CONST */
	
	/** マップNo文字表示形式. */
	private const string MAPNO_FORMAT = "MAP{0}";
	
	
	/*==========================================================================*/
	/* MEMBER */
	
	// マップNo表記.
	[SerializeField] private Text m_MapNoText;
	
	// マップ名.
	[SerializeField] private Text m_MapNameText;
	
	// マップ名（全部）
	[SerializeField] private string[] m_MapNames;
	
	// 切り替えコールバック.
	private IntParameterDel onChangeSubMap;
	
	// 選択中マップ.
	private int nowSelectSubMapID;
	
	// プレイヤーが行けるマップの最大数.
	private int maxSubMapID;
	
	// ボタンカーソル（0:前へ, 1:次へ）.
	[SerializeField] private ExclusionButton[] m_Cursors = new ExclusionButton[2];
	
	
	/*==========================================================================*/
	/* METHOD */
	
	/// <summary>
	/// サブマップ切り替えボタン情報初期化.
	/// </summary>
	/// <param name="canPlayMaxSubMapID"> プレイヤーが行けるマップの最大数. </param>
	/// <param name="initSubMapID"> 初期マップ. </param>
	/// <param name="onChangeSubMap"> サブマップ切り替え体コールバック. </param>
	public void Init(int canPlayMaxSubMapID, int initSubMapID, IntParameterDel onChangeSubMap)
	{
		// Store the maximum before UpdateButtonSprite, because UpdateCursors compares against it.
		this.onChangeSubMap = onChangeSubMap;
		this.maxSubMapID = canPlayMaxSubMapID;
		
		// 初期マップ設定.
		UpdateButtonSprite(initSubMapID);
	}
	
	
	/// <summary>
	/// マップ切り替え成功時.
	/// </summary>
	public void OnClick_Switch(int subMapID)
	{
		// 各Sprite更新.
		this.UpdateButtonSprite(subMapID);
		
		// サブマップ切り替え流れなら下記実装.
		if(this.onChangeSubMap != null)
		{
			// The display is already updated when the callback runs.
			this.onChangeSubMap(subMapID);
		}
	}
	
	
	/// <summary>
	/// 各Cursor情報更新.
	/// </summary>
	private void UpdateCursors()
	{
		// 過去ステージカーソル.
		if(this.m_Cursors[0] != null)
		{
			// The previous cursor is hidden at map 1 or below, matching the guard in Prev.
			if(this.nowSelectSubMapID <= 1)
			{
				this.m_Cursors[0].Hide();
			}
			else
			{
				this.m_Cursors[0].Show();
			}
		}
		// 未来ステージカーソル.
		if(this.m_Cursors[1] != null)
		{
			// The next cursor is hidden once the selection reaches the maximum, matching the guard
			// in Next.
			if(this.nowSelectSubMapID >= this.maxSubMapID)
			{
				this.m_Cursors[1].Hide();
			}
			else
			{
				this.m_Cursors[1].Show();
			}
		}
	}
	
	
	/// <summary>
	/// ボタンSprite情報更新.
	/// </summary>
	/// <param name="nowSubMapID"> 初期マップ. </param>
	public void UpdateButtonSprite(int nowSubMapID)
	{
		// 最新状態を保持.
		this.nowSelectSubMapID = nowSubMapID;
		
		if(this.m_MapNoText != null)
		{
			// For example, ID 3 displays "MAP3".
			this.m_MapNoText.text = string.Format(MAPNO_FORMAT, nowSelectSubMapID);
		}
		if(this.m_MapNameText != null)
		{
			// IDs are 1-based, so ID 3 reads m_MapNames[2]. The array needs at least as many
			// entries as the highest ID shown.
			this.m_MapNameText.text = this.m_MapNames[nowSelectSubMapID - 1];
		}
		
		// カーソル表示状態更新.
		this.UpdateCursors();
	}
	
	
	/// <summary>
	/// 前へ（1～に遷移）.
	/// </summary>
	public void Prev(bool isSeOn)
	{
		// 現在のMAPが1以下の場合は押せない.
		if(this.nowSelectSubMapID <= 1)
		{
			// Pressing at the lower bound does nothing: no sound and no callback.
			return;
		}
		
		if(isSeOn == true)
		{
			SoundManager sm = SoundManager.GetInstance();
			sm.PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_SwipeChgList);
		}
		
		// The sound plays before the switch. Passing false lets callers step silently.
		this.OnClick_Switch(this.nowSelectSubMapID - 1);
	}
	
	
	/// <summary>
	/// 次へ.
	/// </summary>
	public void Next(bool isSeOn)
	{
		// 現在のMAPが最大以上の場合は押せない.
		if(this.nowSelectSubMapID >= this.maxSubMapID)
		{
			// The upper bound is the maximum given to Init.
			return;
		}
		
		if(isSeOn == true)
		{
			SoundManager sm = SoundManager.GetInstance();
			sm.PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_SwipeChgList);
		}
		
		this.OnClick_Switch(this.nowSelectSubMapID + 1);
	}
}
