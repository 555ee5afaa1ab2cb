using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップのランキングボタン.
/// </summary>
public class DropRankingButton : TransitionButton {
	
	/// <summary>
	/// 遷移先の準備.
	/// </summary>
	protected override int PrepareTransition ()
	{
		// イベントランキングのポップアップを開く.
		return (int)PopupWindowManager.PopupKind.EventRanking;
	}
}
