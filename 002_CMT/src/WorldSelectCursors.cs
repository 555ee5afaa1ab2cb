/*
 * Loops an animation that offsets two cursors along x by m_CursorMoveCurve's value in opposite
 * directions, and toggles their images. Show starts the loop, and Hide stops it and puts both
 * cursors back at the origin. Each SimpleTimer run lasts the curve's length, and its stop callback
 * starts the next run.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldSelectCursors : MonoBehaviour
{
	[SerializeField] private Image[] m_CursorImages = new Image[2];
	[SerializeField] private RectTransform[] m_CursorTransforms = new RectTransform[2];
	[SerializeField] private AnimationCurve m_CursorMoveCurve = new AnimationCurve();

	private float m_AnimationTime = 0f;
	private SimpleTimer m_AnimationTimer = new SimpleTimer();
	private bool m_IsShowing = false;
	private bool m_IsPrepared = false;

	private void Awake()
	{
		// Run length defaults to 1 second and becomes the time of the curve's last key when the
		// curve has keys.
		m_AnimationTime = 1f;

		if ((this.m_CursorMoveCurve != null) && (this.m_CursorMoveCurve.keys != null) && (this.m_CursorMoveCurve.keys.Length > 0)) {
			this.m_AnimationTime = this.m_CursorMoveCurve.keys[this.m_CursorMoveCurve.keys.Length - 1].time;
		}
	}

	private void Start()
	{
		// Applies the initial hidden state only if Show or Hide was not already called before
		// Start.
		if (!this.m_IsPrepared) {
			if (this.m_IsShowing) {
				this.Show();
			} else {
				this.Hide();
			}
		}
	}

	private void OnDestroy()
	{
		// On destroy, the callbacks are cleared and the timer stopped without touching the
		// transforms.
		this.StopAnimation(true);
	}

	public void Show()
	{
		// Once prepared, repeated Show or Hide calls are ignored, so the animation is not
		// restarted.
		if (this.m_IsPrepared && this.m_IsShowing) {
			return;
		}

		this.m_IsShowing = true;
		this.m_IsPrepared = true;
		this.PlayAnimation();
		for (int i = 0; i < 2; i++) {
			if (this.m_CursorImages[i] == null) {
				continue;
			}
			this.m_CursorImages[i].enabled = true;
		}
	}

	public void Hide()
	{
		if (this.m_IsPrepared && !this.m_IsShowing) {
			return;
		}

		this.m_IsShowing = false;
		this.m_IsPrepared = true;
		this.StopAnimation(false);
		for (int i = 0; i < 2; i++) {
			if (this.m_CursorImages[i] == null) {
				continue;
			}
			this.m_CursorImages[i].enabled = false;
		}
	}

	private void PlayAnimation()
	{
		this.StopAnimation(false);
		this.m_AnimationTimer.OnStopEvent = this.OnAnimationEnd;
		this.m_AnimationTimer.OnUpdateEvent = this.OnAnimationUpdate;
		this.m_AnimationTimer.Play(this.m_AnimationTime);
	}

	private void StopAnimation(bool isDestroy)
	{
		this.m_AnimationTimer.OnStopEvent = null;
		this.m_AnimationTimer.OnUpdateEvent = null;
		this.m_AnimationTimer.Stop();
		if (!isDestroy) {
			for (int i = 0; i < 2; i++) {
				if (this.m_CursorTransforms[i] == null) {
					continue;
				}
				this.m_CursorTransforms[i].anchoredPosition3D = Vector3.zero;
			}
		}
	}

	private void OnAnimationUpdate(SimpleTimer timer)
	{
		Vector3 vector;
		// Elapsed time is run length minus remaining seconds; e.g. with a 1 s curve and 0.25 s
		// left, the curve is read at 0.75. Cursor 0 gets the negated value and cursor 1 the value
		// itself.
		float value = this.m_CursorMoveCurve.Evaluate(this.m_AnimationTime - timer.RemainingSeconds);
		
		if (this.m_CursorTransforms[0] != null) {
			vector = this.m_CursorTransforms[0].anchoredPosition3D;
			vector.x = -value;
			this.m_CursorTransforms[0].anchoredPosition3D = vector;
		}
		if (this.m_CursorTransforms[1] != null) {
			vector = this.m_CursorTransforms[1].anchoredPosition3D;
			vector.x = value;
			this.m_CursorTransforms[1].anchoredPosition3D = vector;
		}
	}

	private void OnAnimationEnd()
	{
		this.PlayAnimation();
	}
}
