/*
 * Drives a set of particle systems on the inherited timed playback and does no per-frame work of
 * its own. Play starts the timer and every system. EndLoop and Stop halt emission. The systems
 * come from the inspector array, or, when that is null or empty, from all children including
 * inactive ones, and the search result is cached.
 */
using UnityEngine;

/// <summary>
/// パーティクルの演出
/// Play の時間 (0以下なら m_DefaultTime) を1回分として loopCount 回まわし、終わったら OnStopEvent。
/// </summary>
public class ParticleAnimation : AppAnimationBase
{
	[SerializeField]
	private ParticleSystem[]	m_Particles		= null;		// 再生するパーティクル (nullなら子から)
	[SerializeField]
	private float				m_DefaultTime	= 1f;		// 1回分の標準の時間

	private AppParticleRenderer	m_Renderer		= null;

	/// <summary>パーティクルの描画</summary>
	public AppParticleRenderer Renderer
	{
		get
		{
			// Looked up on first access and cached after that.
			if (m_Renderer == null)
			{
				m_Renderer = GetComponent<AppParticleRenderer>();
			}
			return m_Renderer;
		}
	}

	private ParticleSystem[] Particles
	{
		get
		{
			// An empty inspector array also triggers the child search. The result replaces the
			// field, so the search repeats only while it keeps finding nothing.
			if (m_Particles == null || m_Particles.Length <= 0)
			{
				m_Particles = GetComponentsInChildren<ParticleSystem>(true);
			}
			return m_Particles;
		}
	}

	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		// A non-positive time falls back to m_DefaultTime, so Play(0) with the default of 1 runs
		// one-second cycles.
		base.Play((totalTime > 0f) ? totalTime : m_DefaultTime, playSpeed, loopCount, delayTime);

		ParticleSystem[] particles = Particles;
		for (int i = 0; i < particles.Length; i++)
		{
			if (particles[i] != null)
			{
				// Passing true also plays the child systems of each entry.
				particles[i].Play(true);
			}
		}
	}

	/// <summary>
	/// ループを今の回で終わりにする (放出を止めて、回の終わりで停止)
	/// </summary>
	public void EndLoop()
	{
		if (!IsPlaying)
		{
			return;
		}
		// Only the loop count changes here and the timer is not stopped, while emission is cut
		// straight away.
		m_LoopCount = 1;
		StopParticles();
	}

	public override void Stop()
	{
		// Emission is halted before the base playback stops.
		StopParticles();
		base.Stop();
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
	}

	private void StopParticles()
	{
		ParticleSystem[] particles = Particles;
		for (int i = 0; i < particles.Length; i++)
		{
			if (particles[i] != null)
			{
				particles[i].Stop(true);
			}
		}
	}
}
