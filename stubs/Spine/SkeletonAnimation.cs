// Stand-in for the Spine runtime for Unity (spine-unity, namespace Spine.Unity): SkeletonAnimation,
// the component that owns an AnimationState and advances it each frame. Written from the game's
// callers (SpineAniController). Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		private Spine.AnimationState m_AnimationState;

		/// <summary>初めて読まれたときに空のスケルトンデータで作る。</summary>
		public Spine.AnimationState AnimationState
		{
			get
			{
				if (m_AnimationState == null)
				{
					m_AnimationState = new Spine.AnimationState(new AnimationStateData(new SkeletonData()));
				}
				return m_AnimationState;
			}
		}

		// フレームループが毎フレーム呼ぶ: 時間を進め、終わったトラックの Complete を出す
		void Update()
		{
			AnimationState.Update(Time.deltaTime);
		}
	}
}
