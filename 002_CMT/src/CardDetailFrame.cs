/*
 * Shows a card's frame sprite and level pointer. SetRarity loads the frame sprite whose name is
 * built from the rarity number, then re-applies the cached level. SetLevel creates the
 * level-pointer prefab on first use, choosing it by rarity and by whether the frame renders in 3D.
 * Reset clears the sprite, the pointer and the cached values.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardDetailFrame : MonoBehaviour
{
	// 横長カードフレーム画像のパス.
	private const string CARD_FRAME_HORIZON_PATH = "Images/HorizonCardFrame/";
	// カードフレーム名のフォーマット.
	private const string CARD_FRAME_FORMAT = "CardFrame{0:D2}";
	// Lvポインター.
	private const string CARD_LEVEL_POINTER_2D_PATH = "Prefabs/CardDetail/LevelPointer/2D/";
	private const string CARD_LEVEL_POINTER_3D_PATH = "Prefabs/CardDetail/LevelPointer/3D/";

	[SerializeField]
	private AppRenderer m_CardFrame = null;
		
	private CardLevelPointer m_LevelPointer = null;		// Lvポインター.

	// カード情報.
	private CardDataDefine.Rarity m_Rarity = CardDataDefine.Rarity.None;
	private int m_Level = 1;

	/// <summary>
	/// Read once in Awake from the frame renderer; selects the 2D or 3D pointer prefab folder.
	/// </summary>
	private bool m_Is3DRender = false;

	void Awake()
	{
		if (m_CardFrame != null)
		{
			m_Is3DRender = m_CardFrame.Is3DRender;
		}
		enabled = false;
	}

	void OnDestroy()
	{
	}

	// レアリティ設定.
	public void SetRarity(CardDataDefine.Rarity rarity)
	{
		// An unchanged rarity skips the reload, and Reset sets None, so the next real rarity after
		// a Reset loads again.
		if (m_Rarity == rarity)
		{
			return;
		}
		if (m_CardFrame == null)
		{
			return;
		}

		m_Rarity = rarity;
				
		// The rarity goes through byte to int and is padded to two digits, so value 3 gives
		// CardFrame03.
		string frameFileName = string.Format(CARD_FRAME_FORMAT, (int)(byte)rarity);
		
		m_CardFrame.SetSprite(SingletonBase<ResourceManager>.GetInstance().LoadSprite(CARD_FRAME_HORIZON_PATH + frameFileName, frameFileName), false);
		m_CardFrame.SetAlpha(1.0f);
		SetLevel(m_Level);
	}

	// レベル設定.
	public void SetLevel(int level, bool isAnimation = false)
	{
		m_Level = level;
		// The pointer is created only once, and a later rarity change keeps the existing one until
		// Reset destroys it.
		if (m_LevelPointer == null)
		{
			GameObject frameObj = null;
			if(m_Is3DRender == true){
				frameObj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab(CARD_LEVEL_POINTER_3D_PATH + (int)(byte)m_Rarity);
			}else{
				frameObj = SingletonBase<ResourceManager>.GetInstance().LoadPrefab(CARD_LEVEL_POINTER_2D_PATH + (int)(byte)m_Rarity);
			}

			if (frameObj == null)
			{
				return;
			}
			m_LevelPointer = frameObj.GetComponent<CardLevelPointer>();
			// If the loaded object has no CardLevelPointer, it is destroyed and no level is shown.
			if (m_LevelPointer == null)
			{
				Destroy(frameObj);
				return;
			}
			frameObj.transform.SetParent(gameObject.transform, false);
		}
		m_LevelPointer.Set(m_Level, isAnimation);
	}
	
	public void Reset()
	{
		m_Rarity = CardDataDefine.Rarity.None;
		m_Level = 1;
		
		if (m_LevelPointer != null)
		{
			Destroy(m_LevelPointer.gameObject);
			m_LevelPointer = null;
		}

		if (m_CardFrame != null)
		{
			m_CardFrame.SetSprite(null, false);
			m_CardFrame.SetAlpha(0.0f);
		}
	}	
}
