/*
 * Holds one character's loaded data for the puzzle screen: its resource set from the asset bundle,
 * plus rarity, name and skill id taken from card master data. Load resets the pack with Release
 * and then starts OnLoad as a coroutine registered with AppSystemManager. OnLoad waits for the
 * AssetBundleLoader, takes a counted reference to the shared CharaResourceSet, copies the master
 * fields and then unregisters itself. IsLoading stays true from Load until OnLoad finishes.
 * Release cancels any pending coroutine, returns the resource set reference, unloads the bundle
 * and restores the defaults.
 */
using System.Collections;
using System.Collections.Generic;


/**
 * キャラ情報パック
 */
public class CharaDataPack
{
	/// <summary>
	/// Release writes this value back into m_UserData, so Data returns a default card whenever
	/// nothing is loaded.
	/// </summary>
	private static readonly UserCardData DEFAULT_USER_DATA = default(UserCardData);

	/// <summary>
	/// Zero means empty; Load compares this with the incoming CardId to skip a reload of the same
	/// card.
	/// </summary>
	private int m_CharaId = 0;	

	/** セットの参照 */
	private CharaResourceSet m_CharaSet;


	private UserCardData m_UserData = DEFAULT_USER_DATA;

	/** スキルID */
	private int m_SkillId = 0;
	private CardDataDefine.Rarity m_Rarity = CardDataDefine.Rarity.None;
	private string m_Name = string.Empty;
	private List<int> m_Colors = null;

	/** 表示中か */
	private bool m_IsView = false;

	/** ロード中？ */
	private bool m_IsLoading = false;

	/// <summary>
	/// Created on demand in OnLoad and unloaded and dropped in Release, so each load after a
	/// Release uses a new loader.
	/// </summary>
	private AssetBundleLoader m_AssetBundleLoader = null;

	/** ロード処理を表すコルーチン インスタンス。 */
	private IEnumerator m_LoadingEnumerator = null;

	public int CharaId
	{
		get { return m_CharaId; }
	}

	public CharaResourceSet CharaSet
	{
		get { return m_CharaSet; }
	}

	public UserCardData Data
	{
		get { return m_UserData; }
	}

	public int SkillId
	{
		get { return m_SkillId; }
	}

	public CardDataDefine.Rarity Rarity
	{
		get { return m_Rarity; }
	}

	public List<int> Colors
	{
		get { return m_Colors; }
	}

	public string Name
	{
		get { return m_Name; }
	}

	/** スキルコマ用のプレハブを取得する */
	public SkillPieceRenderer GetSkillPieceRenderer()
	{
		// Null while a load is still running and after Release.
		if (m_CharaSet == null)
		{
			return null;
		}

		return m_CharaSet.GetSkillPieceRenderer();
	}

	/// ロード中か調べる
	/// @return ロード中なら true
	public bool IsLoading
	{
		get { return m_IsLoading; }
	}


	//
	// 無印良品
	//

	/** キャラ情報をロードする */
	public void Load(UserCardData userData, bool isMain)
	{
		Log.i("@@@ userData(" + userData.CardId + "/" + m_CharaId + ")");

		// 持っているデータと新規に欲しいデータが等しいならロードしない
		if (m_CharaId == userData.CardId)
		{
			// Because an empty pack has id 0, a card whose CardId is 0 is never loaded into a
			// fresh pack.
			return;
		}

		// 破棄
		Release();

		// ロード開始
		m_IsLoading = true;
		// The enumerator is kept so that Release can unregister it if the pack is released
		// mid-load.
		m_LoadingEnumerator = OnLoad(userData, isMain);
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(m_LoadingEnumerator);
	}

	private IEnumerator OnLoad(UserCardData userData, bool isMain)
	{
		// Set before the first yield, so a repeated Load of the same card during loading returns
		// early.
		m_CharaId = userData.CardId;
		m_UserData = userData;

		if (m_AssetBundleLoader == null)
		{
			m_AssetBundleLoader = new AssetBundleLoader();
		}
		// PREFAB_NAME zero-pads the id to four digits; for example, id 12 becomes "Chara0012".
		m_AssetBundleLoader.Init(CharaResourceSet.SRC_PREFAB_PATH, string.Format(CharaResourceSet.PREFAB_NAME, m_CharaId));
		while (m_AssetBundleLoader.IsLoading)
		{
			yield return null;
		}

		// キャラクタ情報をロード
		{
			// Each successful call adds one to the cache's reference count, which Release gives
			// back; the result may be null.
			m_CharaSet = CharaResourceSet.LoadCharactorResourceSet(m_AssetBundleLoader,m_CharaId, isMain);
		}

		// カードマスタ情報を取得
		{
			CardMasterData cardMasterData = CardMasterData.GetMasterData(m_CharaId);
			m_Rarity = (CardDataDefine.Rarity)(byte)cardMasterData.Rare;
			m_Name = cardMasterData.chara_name;

			int skillLevel = m_UserData.GetSkillLevel();
			m_SkillId = cardMasterData.SkillId;
		}

		m_IsLoading = false;

		// The coroutine removes itself when done, so AppSystemManager no longer holds it.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_LoadingEnumerator);
		m_LoadingEnumerator = null;
	}

	public void Release()
	{
		// 特に念入りに確認
		Log.i("@@ CharaResourceSet : Release(" + m_CharaId + ")", "red");

		if (m_LoadingEnumerator != null)
		{
			// Checked so that Release still runs when the manager no longer exists.
			if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.IsExist)
			{
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_LoadingEnumerator);
			}
			m_LoadingEnumerator = null;
		}

		// テクスチャ解放
		CharaResourceSet.DeleteCharactorResourceSet(m_CharaSet, false);
		m_CharaSet = null;

		if (m_Colors != null)
		{
			m_Colors.Clear();
		}
		m_Colors = null;

		m_CharaId = 0;

		m_UserData = DEFAULT_USER_DATA;

		m_IsLoading = false;

		if (m_AssetBundleLoader != null)
		{
			m_AssetBundleLoader.UnLoad();
		}
		m_AssetBundleLoader = null;
	}
}
