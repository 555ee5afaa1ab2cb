/*
 * Wall mark that shows renderer 0 for a left wall and renderer 1 for a bottom wall, showing both
 * for BrickLeftBottom, and plays one shared animation on both.
 */
using UnityEngine;

public class BrickMark : BaseMark {

	public override void Initialize(int index,PuzzleSetting.BoardBitType bit,Vector3 position) {
		base.Initialize(index,bit,position);

		m_Renderers[0].IsRendererEnable = (bit == PuzzleSetting.BoardBitType.BrickLeft || bit == PuzzleSetting.BoardBitType.BrickLeftBottom);
		m_Renderers[1].IsRendererEnable = (bit == PuzzleSetting.BoardBitType.BrickBottom || bit == PuzzleSetting.BoardBitType.BrickLeftBottom);
	}

	protected override SpriteAnimeData GetAnimationData(MarkSpriteAnimeDataSet.Kind animationName) {
		// Every brick variant uses the animation data stored under BrickLeft.
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Mark.GetData(PuzzleSetting.BoardBitType.BrickLeft,animationName);
	}

	protected override void PlayAnimation(MarkSpriteAnimeDataSet.Kind animationName) {
		SpriteAnimeData animeData = GetAnimationData(animationName);
		if(animeData == null) {
			return;
		}
		// Only the first two sprite animations are played, and null slots are skipped.
		for (int i = 0;i < 2;i++) {
			if (m_SpriteAnimations[i] == null) {
				continue;
			}
			m_SpriteAnimations[i].Play(animeData,1f,-1,0f);
		}
	}
}
