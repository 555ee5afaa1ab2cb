/*
 * Turns on the friend icons that match a friend's state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンドに対して紐付いているframe取得
/// </summary>
public class FriendTypeIcon : MonoBehaviour
{
	[SerializeField] private Image[] m_IconImages = new Image[3];

	/// <summary>
	/// フレンドアイコンの初期化 
	/// </summary>
	/// <param name="m_Info"></param>
	public void Init(FriendInfo m_Info)
	{
		// A completed friend always shows icon 0, and icons 1 and 2 only for the Twitter and
		// Facebook kinds. Anyone else has all three icons hidden.
		if (m_Info.IsFriend)
		{
			if (m_IconImages[0] != null)
			{
				m_IconImages[0].enabled = true;
			}

			if (m_IconImages[1] != null)
			{
				m_IconImages[1].enabled = m_Info.IsFriendKind(AppDefine.FriendType.Twitter);
			}

			if (m_IconImages[2] != null)
			{
				m_IconImages[2].enabled = m_Info.IsFriendKind(AppDefine.FriendType.Facebook);
			}
		}
		else
		{
			for (int i = 0, max = 3; i < max; i++)
			{
				if (m_IconImages[i] == null)
				{
					continue;
				}
				m_IconImages[i].enabled = false;
			}
		}
	}
}
