/*
 * Applies alpha, sort-order and visibility changes to every assigned AppRenderer, skipping empty
 * slots. It also pauses or restarts the optional Animator. Push hides the renderers and freezes
 * the Animator; Pop shows them and restarts the animation from the beginning.
 */
using UnityEngine;

/// <summary>
/// 特殊駒に重ねて出す待機演出。駒本体と同じ透明度・描画順・プールの出し入れに従う。
/// </summary>
public class PieceWaitAnimator : MonoBehaviour
{
	[SerializeField]
	protected AppRenderer[] m_Renderers = null;
	[SerializeField]
	protected Animator m_Animator = null;

	public void SetAlpha(float alpha)
	{
		ForEachRenderer(r => r.SetAlpha(alpha));
	}

	public void SetBaseAlpha(float alpha)
	{
		ForEachRenderer(r => r.SetBaseAlpha(alpha));
	}

	public void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		ForEachRenderer(r => r.SetSortingCanvas(canvasKind));
	}

	public void ChangeDefaultLayer()
	{
		ForEachRenderer(r => r.ReSetSortingOrder());
	}

	/// <summary>
	/// プールへ戻る時: 隠して止める
	/// </summary>
	public virtual void Push()
	{
		ForEachRenderer(r => r.IsRendererEnable = false);
		if (m_Animator != null)
		{
			m_Animator.enabled = false;
		}
	}

	/// <summary>
	/// プールから出る時: 表示して最初から再生
	/// </summary>
	public virtual void Pop()
	{
		ForEachRenderer(r => r.IsRendererEnable = true);
		if (m_Animator != null)
		{
			m_Animator.enabled = true;
			// Re-enabling alone would resume mid-clip, so playback restarts on layer 0 at
			// normalized time 0.
			m_Animator.Play(0, 0, 0f);
		}
	}

	private void ForEachRenderer(System.Action<AppRenderer> action)
	{
		// A null array turns every renderer operation into a no-op.
		if (m_Renderers == null)
		{
			return;
		}
		for (int i = 0; i < m_Renderers.Length; i++)
		{
			if (m_Renderers[i] != null)
			{
				action(m_Renderers[i]);
			}
		}
	}
}
