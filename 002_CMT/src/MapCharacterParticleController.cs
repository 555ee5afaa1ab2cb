using UnityEngine;

/// <summary>
/// パーティクル制御.
/// </summary>
public class MapCharacterParticleController : MonoBehaviour
{
	private ParticleSystem[] _particles;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// Includes inactive children, so particles under hidden objects are also controlled.
		_particles = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		Stop();
	}

	/// <summary>
	/// アクティブに変更.
	/// </summary>
	private void OnEnable()
	{
		// Enabling the object always stops particles, so a reactivated effect stays quiet until
		// Play.
		Stop();
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public void Play()
	{
		// Play can come before Start, so the particle list is gathered lazily.
		if (_particles == null)
		{
			_particles = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		foreach (var tempParticle in _particles)
		{
			tempParticle.Play();
		}
	}

	/// <summary>
	/// 停止.
	/// </summary>
	public void Stop()
	{
		if (_particles == null)
		{
			_particles = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}
		foreach (var tempParticle in _particles)
		{
			tempParticle.Stop();
		}
	}
}
