/*
 * Shows quest progress as a bar whose width is set from a 0 to 1 rate. Awake orders the configured
 * min and max widths and starts the bar at the min width. SetInit passes the base class's rate for
 * the current value to the width update. IsPlaying exposes the base update flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestProgressGauge : GaugeBase
{
	[SerializeField]
	protected RectTransform	m_GaugeTransform		= null;	//< ゲージの横幅
	[SerializeField]
	protected Image			m_GaugeBaseImage		= null;	//< ゲージの台座画像
	[SerializeField]
	protected Image			m_GaugeUpImage			= null;	//< ゲージの画像(上に重ねて)
	[SerializeField]
	protected float			m_GaugeMinSize			= 0.0f;	//< ゲージの最小サイズ
	protected float			m_GaugeAddSize			= 0.0f;	//< ゲージの加算サイズ
	[SerializeField]
	protected float			m_GaugeMaxSize			= 256f;	//< ゲージの最大サイズ

	//同一クエストを隣接して受けてシーン変遷するとIsPlayingがまだ生きてて表示がおかしくなったため追加
	public bool IsPlaying { get{ return m_IsUpdate; } }

	/// <summary>
	/// Awake
	/// </summary>
	protected virtual void Awake()
	{
		// 設定されたゲージサイズの誤り訂正
		if(m_GaugeMinSize > m_GaugeMaxSize)
		{
			// Swapping keeps m_GaugeAddSize non-negative. For example, min 300 and max 256 become
			// min 256 and max 300.
			float tmp = m_GaugeMinSize;
			m_GaugeMinSize = m_GaugeMaxSize;
			m_GaugeMaxSize = tmp;
		}

		// ゲージサイズの計算
		m_GaugeAddSize = m_GaugeMaxSize - m_GaugeMinSize;

		// 初期化処理
		SetGaugeWidth(m_GaugeMinSize);
	}

	/// <summary>
	/// 縦横タイプの初期化
	/// </summary>
	/// <param name="current">現在値</param>
	/// <param name="max">限界値</param>
	public override void SetInit(int current,int max)
	{
		base.SetInit(current,max);
		UpdateViewGauge(GetRate(current));
	}
	
	/// <summary>
	/// ゲージの横幅サイズをセットする
	/// </summary>
	/// <param name="size">ゲージ横幅サイズ</param>
	private void SetGaugeWidth(float size)
	{
		if (m_GaugeTransform == null)
		{
			return;
		}

		Vector2 sizeDelta = m_GaugeTransform.sizeDelta;
		sizeDelta.x = size;
		// サイズをセット
		m_GaugeTransform.sizeDelta = sizeDelta;
	}

	/// <summary>
	/// プログレスバーを非表示にする
	/// </summary>
	public void Hide()
	{
		if (m_GaugeBaseImage != null)
		{
			m_GaugeBaseImage.enabled = false;
		}

		if (m_GaugeUpImage != null)
		{
			m_GaugeUpImage.enabled = false;
		}
	}

	/// <summary>
	/// ゲージアニメーションアップデート
	/// 	ゲージ再生中の処理
	/// </summary>
	/// <param name="rate">0.0f～1.0fの補完率</param>
	protected override void UpdateViewGauge(float rate)
	{
		// The width is the max size times the rate, not the min plus the added size. A rate of 0.5
		// with max 256 gives 128 whatever the min is.
		SetGaugeWidth(m_GaugeMaxSize * rate);
	}
}
