using UnityEngine;

/// <summary>
/// ADV中の送り待ち用
/// </summary>
public class AdvTouchNavi : FadeAnimation
{
	/// <summary>表示非表示切り替えに使うやつ</summary>
	private AppRenderer m_Renderer;

	/// <summary>初期化フラグ</summary>
	private bool m_Init;

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool IsShowing { get { return IsPlaying; } }

	/// <summary>
	/// 参照データの初期化
	/// </summary>
	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// 参照データの初期化
	/// </summary>
	private void Init()
	{
		if (m_Init)
		{
			return;
		}

		// Init may run from Show or Hide before Awake, so the renderer lookup is guarded by
		// m_Init.
		m_Renderer = gameObject.GetComponent<AppRenderer>();

		// 要素を追加
		AddTargetImage(m_Renderer);

		m_Init = true;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		Init();

		if (m_Renderer != null)
		{
			m_Renderer.IsRendererEnable = true;
		}

		// フェードアウトから開始
		OnFadeOut();
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		Init();

		if (m_Renderer != null)
		{
			m_Renderer.IsRendererEnable = false;
		}
		// Clearing the stop callback before Stop keeps the fade loop from restarting itself.
		OnStopEvent = null;

		// 演出途中でも終了させる
		Stop();
	}

	/// <summary>
	/// フェードイン（透明になってく演出）
	/// </summary>
	private void OnFadeIn()
	{
		// フェードアウトに切り替える
		OnStopEvent = OnFadeOut;
		// Each fade sets the other as its stop callback, so the prompt pulses until Hide clears
		// the callback.
		Play(true);
	}

	/// <summary>
	/// フェードイン（不透明になってく演出）
	/// </summary>
	private void OnFadeOut()
	{
		// フェードインに切り替える
		OnStopEvent = OnFadeIn;
		Play(false);
	}

	/// <summary>
	/// 再生開始
	/// </summary>
	/// <param name="isFadeOut"></param>
	/// <param name="animationTime"></param>
	/// <param name="playSpeed"></param>
	/// <param name="loopCount"></param>
	/// <param name="delayTime"></param>
	public override void Play(bool isFadeOut, float animationTime = -1.0f, float playSpeed = 1.0f, int loopCount = 1, float delayTime = 0)
	{
		base.Play(isFadeOut, animationTime, playSpeed, loopCount, delayTime);
		// Logged on every play, so this prints once per fade step while the prompt shows.
		Log.i(" => IsPlaying = " + IsPlaying + "/" + m_FadeStatus);
	}
}
