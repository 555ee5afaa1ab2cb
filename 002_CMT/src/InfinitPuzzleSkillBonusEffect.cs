/*
 * Shows a bonus score number and plays an animation, using clip 1 on narrow screens and clip 0
 * otherwise. An animation event calls AddScore, which forwards to the stored callback, and the
 * object destroys itself when the animation finishes.
 */
using UnityEngine;

public class InfinitPuzzleSkillBonusEffect : MecanimAnimation {
	[SerializeField]
	private NumberViewer numberViewer;

	NoParameterDel OnAddScore;

	public void SetAddScoreAndPlay (int score , NoParameterDel onAddScore) {
		if (m_Animator != null) {
			m_Animator.GetComponent<Animator>().enabled = false;
		}
		if (numberViewer != null) {
			numberViewer.SetValue (score, false);
		}
		OnAddScore = onAddScore;
		if (m_Animator != null) {
			m_Animator.GetComponent<Animator> ().enabled = true;
		}
		// In low resolution, will violate the frame
		if ( IsNarrowDevice () ) {
			Play (1);
		} else {
			Play (0);
		}
	}

	private bool IsNarrowDevice() {
		float width = Screen.width;
		float height = Screen.height;

		float standardWidth = 640;
		float standardHeight = 1336;

		// Width a 640:1336 screen would have at this height, for example 640 * 2400 / 1336 ≈
		// 1149.7; a 1080-wide screen falls below it and counts as narrow.
		float standardHWidth = standardWidth * height / standardHeight;
		return width < standardHWidth;
	}

	
	/// <summary>
/// ScoreDrawing.DrawAdd当時に呼び出される
	/// </summary>
	public void AddScore() {
		if( OnAddScore != null ) {
			OnAddScore();
		}
	}

	/// <summary>
	/// Raises the finish event.
	/// </summary>
	protected override void OnFinish() {
		// Clears the callback so no score is added after the object finishes.
		OnAddScore = null;
		m_Animator = null;
		if( this.gameObject != null ) {
			Destroy( this.gameObject );
		}

		base.OnFinish();
	}
}
