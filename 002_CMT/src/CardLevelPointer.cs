/*
 * Shows level pips for a card; icon slot i stands for level i+2 because level 1 has no pip.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardLevelPointer : MonoBehaviour
{
	[SerializeField, Header("Lv1は最初からあるのでLv2の位置から設定")]
	private AppRenderer[] m_LevelIconds;

	[SerializeField, Header("レベルアップ時に再生させるアニメーションを設定")]
	private LevelUPAnimation[] m_LevelUPAnimation;

	public void Set(int level, bool isAnimation = false)
	{
		if (m_LevelIconds == null)
		{
			return;
		}
		// After the shift, slot i is lit when i is at most level minus 2: level 3 lights slots 0
		// and 1, and level 1 lights none.
		level -= 2;
		for (int i = 0, max = m_LevelIconds.Length; i < max; i++)
		{
			if (m_LevelIconds[i] == null)
			{
				continue;
			}
			// Animated mode only starts level-up animations for the reached slots and leaves icon
			// visibility as it is.
			if (isAnimation)
			{
				if (m_LevelUPAnimation[i] == null)
				{
					continue;
				}
				if (i <= level)
				{
					m_LevelUPAnimation[i].gameObject.SetActive(true);
					m_LevelUPAnimation[i].Play();
				}
			}
			else
			{
				m_LevelIconds[i].IsRendererEnable = (i <= level);
			}
		}
	}
}
