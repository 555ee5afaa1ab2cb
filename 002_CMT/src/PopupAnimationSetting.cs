/*
 * Holds the animation style, the curve to sample and the duration, once for opening and once for
 * closing.
 */
using UnityEngine;

[System.Serializable]
public class PopupAnimationSetting
{
	public enum AnimationType
	{
		Scale,
		Fade,
		SlideV,
		SlideH,
	}
	
	public	AnimationType	openAnimeType;
	public	AnimationCurve	openCurve;
	public	float			openTime = 0.4f;
	
	public	AnimationType	closeAnimeType;
	public	AnimationCurve	closeCurve;
	public	float			closeTime = 0.4f;
}
