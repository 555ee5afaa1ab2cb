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
		// Returns a scene ID, so this button opens the ranking scene.
		return (int)DefineGameScene.SceneId.DROP_EVENT_RANKING;
	}
}
