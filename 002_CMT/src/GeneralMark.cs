/*
 * Default mark that looks up animation data by its own board bit and plays it on every non-null
 * sprite animation it holds; it returns early when no data exists.
 */
using UnityEngine;

public class GeneralMark : BaseMark {

	protected override SpriteAnimeData GetAnimationData(MarkSpriteAnimeDataSet.Kind animationName) {
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Mark.GetData(GetBoardBit,animationName);
	}

	protected override void PlayAnimation(MarkSpriteAnimeDataSet.Kind animationName) {
		SpriteAnimeData animeData = GetAnimationData(animationName);
		if(animeData == null) {
			return;
		}
		for (int i = 0,length = m_SpriteAnimations.Length;i < length;i++) {
			if (m_SpriteAnimations[i] == null) {
				continue;
			}
			m_SpriteAnimations[i].Play(animeData,1f,-1,0f);
		}
	}
}
