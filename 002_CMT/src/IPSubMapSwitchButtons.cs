using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サブマップ切り替えボタンクラス.
/// <para>メインクエストサブ画面専用.</para>
/// </summary>
public class IPSubMapSwitchButtons : MonoBehaviour
{
	// サブマップ切り替えボタンスクリプト.
	[SerializeField] private List<IPSubMapButton> btns;
	
	// 非選択中スプライト.
	[SerializeField] private Sprite notSelected;
	
	// 選択中スプライト.
	[SerializeField] private Sprite beSelected;
	
	// 切り替えコールバック.
	private IntParameterDel onChangeSubMap;
	
	// 選択中マップ.
	private int nowSelectSubMapID;
	
	// プレイヤーが行けるマップの最大数.
	private int maxSubMapID;
	
	
	/// <summary>
	/// サブマップ切り替えボタン情報初期化.
	/// </summary>
	/// <param name="canPlayMaxSubMapID"> プレイヤーが行けるマップの最大数. </param>
	/// <param name="initSubMapID"> 初期マップ. </param>
	/// <param name="onChangeSubMap"> サブマップ切り替え体コールバック. </param>
	public void Init(int canPlayMaxSubMapID, int initSubMapID, IntParameterDel onChangeSubMap)
	{
		this.onChangeSubMap = onChangeSubMap;
		this.maxSubMapID = canPlayMaxSubMapID;
		
		for(int i = 0; i < this.btns.Count; i++)
		{
			// Buttons are 0-based and IDs 1-based, so with a maximum of 3 only buttons 0 to 2 stay
			// active and the rest are hidden.
			if(i > canPlayMaxSubMapID-1)
			{
				this.btns[i].gameObject.SetActive(false);
			}
			else
			{
				this.btns[i].gameObject.SetActive(true);
			}
		}
		
		// 初期マップ設定.
		this.UpdateButtonSprite(initSubMapID);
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
			this.onChangeSubMap(subMapID);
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

		for(int i = 0; i < this.btns.Count; i++)
		{
			// Button index i stands for sub-map ID i + 1; exactly one button gets the selected
			// sprite, or none if the ID is out of range.
			if(i == nowSubMapID - 1)
			{
				// 選択中にする.

				this.btns[i].Selected(true, beSelected);
			}
			else
			{
				// 未選択にする.

				this.btns[i].Selected(false, notSelected);
			}
		}
	}
	
	
	/// <summary>
	/// 前へ（1～に遷移）.
	/// </summary>
	public void Prev()
	{
		// 現在のMAPが1以下の場合は押せない.
		if(this.nowSelectSubMapID <= 1)
		{
			return;
		}
		
		// Unlike IPSubMapChangeArea, the swipe sound always plays here once the move is allowed.
		SoundManager sm = SoundManager.GetInstance();
		sm.PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_SwipeChgList);
		
		this.OnClick_Switch(this.nowSelectSubMapID - 1);
	}
	
	
	/// <summary>
	/// 次へ.
	/// </summary>
	public void Next()
	{
		// 現在のMAPが最大以上の場合は押せない.
		if(this.nowSelectSubMapID >= this.maxSubMapID)
		{
			return;
		}
		
		SoundManager sm = SoundManager.GetInstance();
		sm.PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_SwipeChgList);
		
		// Next is bounded by maxSubMapID, not by the button count.
		this.OnClick_Switch(this.nowSelectSubMapID + 1);
	}
}
