/*
 * Sends the button's skip and next-step presses to the scene's GachaEffectManager, doing nothing
 * when no manager exists, and keeps its touch graphic enabled only while the base class's show
 * flag is set.
 */
using UnityEngine;

public class GachaEffectSkipButton : ExclusionButton
{
	[SerializeField]
	private AppTouchGraphic m_TouchGraphics = null;

	protected override void UpdateEnableRender(){
		base.UpdateEnableRender();
		if( m_TouchGraphics != null ){
			m_TouchGraphics.enabled = m_IsShow;
		}
	}

	//特定のタイミングにジャンプさせる(デバッグ用)
	public void OnNextStep()
	{
		if( GachaEffectManager.IsExist == false ){
			return;
		}
		// 対象シーンのエフェクトマネージャ
		GachaEffectManager mgr = GachaEffectManager.GetInstance();
		mgr.OnEffectNext();
	}

	//連打時の処理
	public void OnSkip()
	{
		if( GachaEffectManager.IsExist == false ){
			return;
		}
		// 対象シーンのエフェクトマネージャ
		GachaEffectManager mgr = GachaEffectManager.GetInstance();
		mgr.OnEffectSkip();
	}
}
