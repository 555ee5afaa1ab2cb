/*
 * Plays a charge effect through a Mecanim state and shows only the particle renderer that matches
 * the requested direction. Stop returns the object to the effect cache under BigCharge.
 */
using UnityEngine;

public class PotCharge : MecanimAnimation
{
	// 方向のインデックス
	[SerializeField] UnityEngine.ParticleSystem[] m_Particles;

	public void Play(Direction dir, int stateIndex, float playSpeed = -1.0f, int loopCount = -1, float delayTime = 0.0f)
	{
		int index = (int)dir;
		for (int i = 0, imax = m_Particles.Length; i < imax; i++)
		{
			if(m_Particles[i] == null)
			{
				continue;
			}

			// The Direction value is used as an array index, so m_Particles has to be ordered like
			// the enum, from TopLeft at 0 to BottomRight at 11.
			m_Particles[i].gameObject.GetComponent<Renderer>().enabled = i == index;
		}

		base.Play(stateIndex, playSpeed, loopCount, delayTime, 0.0f);
	}

	public override void Stop()
	{
		base.Stop();

		SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PieceEffectPrefabList.Ids.BigCharge, gameObject);
	}

    // 予約変数
    public enum Direction : byte
    {
        TopLeft,
        TopCenterLeft,
        TopCenterRight,
        TopRight,
        CenterTopLeft,
        CenterTopRight,
        CenterBottomLeft,
        CenterBottomRight,
        BottomLeft,
        BottomCenterLeft,
        BottomCenterRight,
        BottomRight,
    };

}
