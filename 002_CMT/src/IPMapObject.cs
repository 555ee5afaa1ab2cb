/*
 * A base map object whose Init, when isPlayEffect is false, stops each ParticleSystem that
 * Helper.GetAllComponents returns for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class IPMapObject : MonoBehaviour
{
	public virtual void Init(bool isPlayEffect)
	{
		if (!isPlayEffect)
		{
			// エフェクトを再生しない場合、エフェクトをstopさせる。
			List<ParticleSystem> comp = Helper.GetAllComponents<ParticleSystem>(gameObject);
			foreach (ParticleSystem ps in comp)
			{
				ps.Stop(false);
			}
		}
	}
}
