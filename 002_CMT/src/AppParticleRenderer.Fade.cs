/*
 * Fades the alpha of the renderer's material colour in or out over a set duration. Fade starts a
 * fade and applies its first alpha at once, Update then advances it by each frame's time through
 * FadeUpdate, and SkipTime can push the elapsed time forward or straight to the end. The alpha
 * goes to _Color when the material has it, otherwise to _TintColor.
 */
using UnityEngine;

/// <summary>
/// アプリ用ParticleのFadeIn/FadeOut
/// </summary>
public partial class AppParticleRenderer {

	protected float _fadeTime;
	protected float _elapsedFadeTime;

	public bool IsPlayingFade { get; private set; }
	public bool IsFadeOut     { get; private set; }

	/// <summary>
	/// フェードの開始
	/// </summary>
	public void Fade(bool isFadeOut, float time) {
		IsPlayingFade = true;
		IsFadeOut     = isFadeOut;
		// A negative duration becomes 1 second; zero is kept and makes FadeUpdate finish at once
		// with alpha 1 for fade-in or 0 for fade-out.
		_fadeTime     = time < 0.0f ? 1.0f : time;

		_elapsedFadeTime = 0.0f;
		// Writes the starting alpha now (0 for fade-in, 1 for fade-out with a positive duration)
		// instead of waiting for the next Update.
		FadeUpdate(0.0f);
	}

	/// <summary>
	/// 残り時間を指定した時間分進める 正の値で加算、負の値で一気に進める
	/// </summary>
	public void SkipTime(float time) {
		if(!IsPlayingFade) {
			return;
		} else if (time == 0.0f) {
			return;
		}

		// A negative value jumps to the end; the FadeUpdate(0) call then stops the fade and writes
		// the final alpha.
		if(time < 0.0f) {
			_elapsedFadeTime = _fadeTime;
		} else {
			_elapsedFadeTime += time;
		}
		FadeUpdate(0.0f);
	}

	/// <summary>
	/// フェード更新処理
	/// </summary>
	private void FadeUpdate(float deltaTime) {
		if(!IsPlayingFade) {
			return;
		}

		_elapsedFadeTime += deltaTime;
		if(_elapsedFadeTime >= _fadeTime) {
			IsPlayingFade    = false;
			_elapsedFadeTime = _fadeTime;
		}

		// Elapsed time is clamped above, so the ratio stays within 0 to 1; e.g. duration 2,
		// elapsed 0.5 gives 0.25, or 0.75 when fading out.
		float alpha = _fadeTime > 0.0f ? _elapsedFadeTime / _fadeTime : 1.0f;
		if(IsFadeOut) { alpha = 1.0f - alpha; }

		var 
		idColor = Shader.PropertyToID("_Color");
		var 
		idTintColor = Shader.PropertyToID("_TintColor");
		// Only the alpha channel changes; the colour's RGB is kept.
		if(ThisRenderer.material.HasProperty(idColor)) {
			var color = ThisRenderer.material.GetColor(idColor);
			color.a   = alpha;
			ThisRenderer.material.SetColor(idColor, color);
		}
		else if(ThisRenderer.material.HasProperty(idTintColor)) {
			var color = ThisRenderer.material.GetColor(idTintColor);
			color.a   = alpha;
			ThisRenderer.material.SetColor(idTintColor, color);
		}
	}

	private void Update() {
		FadeUpdate(Time.deltaTime);
	}
}
