/*
 * Advances the animation settings, the number viewers and then the renderers each frame, in that
 * order and with one delta.
 */
using UnityEngine;

public class GraphicsManager
{
	public static void Update( float deltaTime )
	{
		// アニメーションの設定更新
		AnimationSetting.GetInstance().Execute( deltaTime );

		// 数値表示のアニメーション更新
		NumberViewerBase.UpdateViewer( deltaTime );

		// 描画管理
		AppRenderer.UpdateRenderer();
	}
}
