/*
 * Shows reward progress for two views, friend total and self, keeping per-view state in
 * two-element arrays indexed by the mode's integer value. That state is the reward list, a display
 * index per reward that groups rewards with the same NeedNum, the next-reward info and the current
 * target reward index. InitViewInfo or InitResultView fill the state for one mode. ChangeViewMode
 * and UpdateResultTargetView then lay out the row of DropCompTarget slots: slots before the
 * target's display index end, the target slot shows Next, and later slots show Prev.
 * SetEnableButton shows or hides the buttons and the rank viewer, and the ranking button only in
 * Self mode.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップ情報表示ボード.
/// </summary>
public class DropInfoBoard : MonoBehaviour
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

	//----------------------------------------------------------------
	// インスペクタ設定.
	//----------------------------------------------------------------
	#region インスペクタ設定

	/// <summary>
	/// ドロップ報酬の数表示.
	/// </summary>
	[SerializeField]
	private DropViewer m_TotalNumViewer;
	
	/// <summary>
	/// ドロップ報酬表示ビュア.
	/// </summary>
	[SerializeField]
	private DropCompTarget[] m_DropCompTargets;

	/// <summary>
	/// The help and mode-change buttons are shown only while buttons are enabled.
	/// </summary>
	[SerializeField]
	private ExclusionButton m_HelpButton;
	[SerializeField]
	private ExclusionButton m_ModeChangeButton;

	/// <summary>
	/// 順位ビュア.
	/// </summary>
	[SerializeField]
	private DropMyRankViewer m_RankViewer;

	/// <summary>
	/// 順位一覧ボタン.
	/// </summary>
	[SerializeField]
	private ExclusionButton m_RankingButton;
	#endregion

	/// <summary>
	/// 表示モード.
	/// </summary>
	private DropViewer.ViewMode m_ViewMode;

	/// <summary>
	/// 表示モードが変わった時のコールバック.
	/// </summary>
	public Action<DropViewer.ViewMode> OnViewModeChangeCallback;

	/// <summary>
	/// ボタンの有効フラグ.
	/// </summary>
	private bool m_IsEnableButton;

	/// <summary>
	/// 次に見える報酬情報.
	/// </summary>
	private EventNextRewardInfo[] m_NextRewardInfo = new EventNextRewardInfo[2];

	/// <summary>
	/// ドロップの現在のターゲットとなるコンプリートのインデックス.
	/// </summary>
	private int[] m_DropCurrentTargetCompIndex = new int[2];

	/// <summary>
	/// コンプリートリスト.
	/// </summary>
	private List<EventRewardInfo>[] m_CompList = new List<EventRewardInfo>[2];

	/// <summary>
	/// 見た目のインデックス.
	/// </summary>
	private int[] m_ViewCompListIndex = new int[2];

	/// <summary>
	/// 見た目に表示するコンプリートのポイントのリスト.
	/// </summary>
	private List<int>[] m_CompPointList = new List<int>[2];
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
		// -1 means no target has been worked out yet. UpdateResultTargetView then searches from
		// index 0, and GetCompPointTargetIndex returns -1, so no slot is ended.
		m_DropCurrentTargetCompIndex[0] = -1;
		m_DropCurrentTargetCompIndex[1] = -1;
	}
	#endregion
	
	
	//----------------------------------------------------------------
	// 通常の表示の設定.
	//----------------------------------------------------------------
	#region 通常の表示の設定
	
	/// <summary>
	/// ボタンのオンオフの設定.
	/// </summary>
	public void SetEnableButton(bool flag)
	{
		m_IsEnableButton = flag;

		if(m_ModeChangeButton != null) {
			// The label names the other mode: in FriendTotal it shows the self-points text, and in
			// any other mode the friends text.
			m_ModeChangeButton.SetText((m_ViewMode == DropViewer.ViewMode.FriendTotal)? 
			                           SystemTextManager.GetText (SystemTextManager.Keywords.drop_point_self) :
			                           SystemTextManager.GetText (SystemTextManager.Keywords.drop_point_friends));
			if(flag == true) m_ModeChangeButton.Show();
			else m_ModeChangeButton.Hide();
		}

		if(m_HelpButton != null) {
			if(flag == true) m_HelpButton.Show();
			else m_HelpButton.Hide();
		}

		if(m_RankViewer != null) {
			if(flag == true) m_RankViewer.Show();
			else m_RankViewer.Hide();
		}

		if(m_RankingButton != null) {
			// The ranking button needs both enabled buttons and Self mode.
			if(flag == true && m_ViewMode == DropViewer.ViewMode.Self) m_RankingButton.Show();
			else m_RankingButton.Hide();
		}
	}

	/// <summary>
	/// コンプリートリストの生成.
	/// </summary>
	private void InitCompList(DropViewer.ViewMode mode, List<EventRewardInfo> list)
	{
		m_CompList[(int)mode] = list;
		m_CompPointList[(int)mode] = new List<int>();
		// A null or empty list leaves an empty display-index list for this mode.
		if(list == null || list.Count <= 0) return;

		int pointIndex = 0;
		int point = list[0].NeedNum;
		// Consecutive rewards with equal NeedNum share one display index. For example, NeedNum 10,
		// 10, 20, 30, 30 gives 0, 0, 1, 2, 2, and a value that repeats after a different one gets
		// a new index.
		for(int i = 0, max = list.Count; i < max; i++) {
			if(list[i].NeedNum != point) {
				point = list[i].NeedNum;
				pointIndex ++;
			}
			m_CompPointList[(int)mode].Add(pointIndex);
		}
	}

	/// <summary>
	/// コンプリートリストのインデックスから見た目上のインデックスを求める.
	/// </summary>
	private int GetCompPointTargetIndex(DropViewer.ViewMode mode, int compListIndex)
	{
		if(m_CompPointList[(int)mode] == null)	return -1;
		// A negative index returns -1. An index past the end returns the slot count, so every slot
		// is ended; for example, index 5 with five rewards returns m_DropCompTargets.Length.
		if(compListIndex < 0)	return -1;
		if(m_CompPointList[(int)mode].Count <= compListIndex) return m_DropCompTargets.Length;
		return m_CompPointList[(int)mode][compListIndex];
	}
	
	/// <summary>
	/// 表示の初期化.
	/// </summary>
	public void InitViewInfo(DropViewer.ViewMode mode, List<EventRewardInfo> list, EventNextRewardInfo next)
	{
		InitCompList(mode, list);
		this.m_NextRewardInfo[(int)mode] = next;
		// A null or empty list leaves the target at -1.
		m_DropCurrentTargetCompIndex[(int)mode] = -1;
		if(list == null) return;
		if(list.Count <= 0) return;

		// Count marks every reward as reached. It stays so when next is null or every reward's
		// IsGet is true.
		m_DropCurrentTargetCompIndex[(int)mode] = list.Count;
		//次を見るということは達成報酬がすべてもらえている状態なので、インデックスを進める
		if(next == null) return;

		// Otherwise the first reward not yet received becomes the target; for example, IsGet true,
		// true, false gives 2.
		for(int i = 0, max = list.Count; i < max; i++) {
			if(list[i].IsGet == false) {
				m_DropCurrentTargetCompIndex[(int)mode] = i;
				break;
			}
		}
	}

	/// <summary>
	/// 表示モードの変更.
	/// </summary>
	public void ChangeViewMode(DropViewer.ViewMode mode)
	{
		this.m_ViewMode = mode;
		// The stored button flag is reapplied so the mode label and the ranking button match the
		// new mode.
		this.SetEnableButton(this.m_IsEnableButton);

		//数値表示
		if(m_TotalNumViewer != null) {
			m_TotalNumViewer.SetMode(this.m_ViewMode);
		}

		int max = m_DropCompTargets.Length;
		//セットする表示のインデックス
		int targetPointIndex = GetCompPointTargetIndex(this.m_ViewMode, m_DropCurrentTargetCompIndex[(int)mode]);

		//最初は見た目上のインデックス.
		int i = 0;
		// If the target display index is 2, slots 0 and 1 end, slot 2 shows the next reward, and
		// the rest show Prev. A target of -1 skips this loop, so slot 0 becomes the next-reward
		// slot.
		for(i = 0; i < targetPointIndex; i++) {
			if(i >= max) break;
			if(m_DropCompTargets[i] == null) continue;
			m_DropCompTargets[i].End(false);
		}

		// The next-reward slot gets the group reward in FriendTotal and the single reward in Self.
		// With no next-reward info it gets neither Next nor Prev, but i still advances past it.
		if(i < max) {
			EventNextRewardInfo.Reward reward = null;
			if(m_NextRewardInfo[(int)mode] != null) {
				switch(mode) {
				case DropViewer.ViewMode.FriendTotal:	reward = m_NextRewardInfo[(int)mode].group;		break;
				case DropViewer.ViewMode.Self:			reward = m_NextRewardInfo[(int)mode].single;	break;
				}
				if(m_DropCompTargets[i] != null) {
					m_DropCompTargets[i].Next(reward);
				}
			}
			i++;
		}

		//報酬表示
		for(; i < max; i++) {
			// Slots after the next-reward slot show their Prev state.
			if(m_DropCompTargets[i] == null) continue;
			m_DropCompTargets[i].Prev();
		}
	}

	/// <summary>
	/// モード変更を押した.
	/// </summary>
	public void OnChangeViewMode()
	{
		// Self switches to FriendTotal and FriendTotal switches to Self.
		DropViewer.ViewMode mode = DropViewer.ViewMode.FriendTotal;
		if(this.m_ViewMode == DropViewer.ViewMode.FriendTotal) mode = DropViewer.ViewMode.Self;

		//2つのモードの表示を変更するときは、演出等を時間差で実行する場合があるので処理を後回しにしてもらう
		if(OnViewModeChangeCallback != null) {
			// The callback runs before this board's own change. DropEventBoard uses it to update
			// only its frames.
			OnViewModeChangeCallback(mode);
		}

		ChangeViewMode(mode);
	}
	
	#endregion
	
	//----------------------------------------------------------------
	// 獲得演出の設定.
	//----------------------------------------------------------------
	#region 獲得演出の設定
	
	/// <summary>
	/// 全てのビューワのパーティクル表示
	/// </summary>
	public void ShowParticleEffect()
	{
		// This is applied to every reward slot in the row.
		foreach (DropCompTarget target in m_DropCompTargets) 
		{
			target.ShowParticle();
		}
	}
	
	/// <summary>
	/// 全てのビューワのパーティクル表示を消す
	/// </summary>
	public void HideParticleEffect()
	{
		foreach (DropCompTarget target in m_DropCompTargets) 
		{
			target.HideParticle();
		}
	}

	#endregion
	
	//----------------------------------------------------------------
	// レベル表示.
	//----------------------------------------------------------------
	#region レベル表示

	/// <summary>
	/// リザルト表示用のデータで初期化.
	/// </summary>
	public void InitResultView(List<EventRewardInfo> compList, int addNum)
	{
		// The result view always shows the player's own totals, and that mode's target index is
		// reset.
		m_ViewMode = DropViewer.ViewMode.Self;

		// Only the Self list is replaced; the FriendTotal state is kept as it was.
		InitCompList(m_ViewMode, compList);

		//数値表示
		if(m_TotalNumViewer != null) {
			m_TotalNumViewer.SetMode(m_ViewMode);
		}

		// Layout starts from the total before the gain. For example, a total of 120 with addNum 20
		// lays out for 100 while the counter is prepared to add the 20.
		int num = DropViewer.GetDropNum(m_ViewMode);
		if(addNum > 0) {
			if(m_TotalNumViewer != null) {
				m_TotalNumViewer.InitAddEffect(addNum);
			}
			num -= addNum;
		}
		m_DropCurrentTargetCompIndex[(int)m_ViewMode] = -1;
		// isInit is true so the slots in front are ended without the non-initial End flag.
		UpdateResultTargetView(num, true);

		// Buttons, the rank viewer and the ranking button are hidden in the result view.
		SetEnableButton(false);
	}

	/// <summary>
	/// 獲得ゲージを更新.
	/// </summary>
	public void UpdateResultTargetView(int currentDropNum, bool isInit)
	{
		// A negative count means "use the counter's displayed number". This is how the per-frame
		// redraw follows the count-up.
		if(currentDropNum < 0) {
			currentDropNum = m_TotalNumViewer.CurrentViewNum;
		}

		int i = 0;
		int mode = (int)m_ViewMode;
		List<EventRewardInfo> compList = m_CompList[mode];
		
		//見た目上更新する必要があるかどうかを探す

		if(compList != null && compList.Count > 0) {
			// The search resumes from the current target, so the target only moves forward.
			if(m_DropCurrentTargetCompIndex[mode] >= 0) {
				i = m_DropCurrentTargetCompIndex[mode];
			}

			m_DropCurrentTargetCompIndex[mode] = compList.Count;

			// The target becomes the first reward whose NeedNum exceeds the count, or Count if
			// none does. For example, NeedNum 10, 20, 30 with a count of 25 gives 2.
			for(int count = compList.Count; i < count; i++) {
				if(compList[i].NeedNum > currentDropNum) {
					m_DropCurrentTargetCompIndex[mode] = i;
					break;
				}
			}
		}

		int max = m_DropCompTargets.Length;
		int compIndex = m_DropCurrentTargetCompIndex[mode];
		int targetPointIndex = GetCompPointTargetIndex(this.m_ViewMode, compIndex);
		// A target of Count (all reached) or -1 gives no next-reward slot.
		bool isUpdate = (compIndex >= 0 && compIndex < compList.Count);

		//最初は見た目上のインデックス.
		i = 0;
		for(i = 0; i < targetPointIndex; i++) {
			if(i >= max) break;
			if(m_DropCompTargets[i] == null) continue;
			// End receives true on every call except the initial layout.
			m_DropCompTargets[i].End(!isInit);
		}

		if(i < max && isUpdate == true) {
			// The target slot gets its reward and the current count.
			m_DropCompTargets[i].Next(compList[compIndex], currentDropNum);
			i++;
		}

		//報酬表示
		for(; i < max; i++) {
			if(m_DropCompTargets[i] == null) continue;
			m_DropCompTargets[i].Prev();
		}
	}

	/// <summary>
	/// ポットゲージ演出中であるか.
	/// </summary>
	public bool IsPlayingPotFull()
	{
		// The result is true while any slot's pot-full animation is playing.
		for(int i = 0, max = m_DropCompTargets.Length; i < max; i++) {
			if(m_DropCompTargets[i] == null) continue;
			if(m_DropCompTargets[i].IsPlayingPotFull == true) return true;
		}
		return false;
	}

	/// <summary>
	/// Countupエフェクト再生.
	/// </summary>
	public void PlayAddEffect(Action callback)
	{
		if(m_TotalNumViewer != null) {
			// When there is no counter, the callback runs at once so the caller's sequence still
			// continues.
			m_TotalNumViewer.PlayAddEffect(callback);
		} else if(callback != null){
			callback();
		}
	}
	#endregion
}
