/*
 * Holds the raw text of each master table in a string array indexed by the MasterDataType value.
 * PrepareLoad reads the chosen tables from Resources under LOCAL_MATER_PATH, and Load reads every
 * table from the asset bundle at SERVER_MASTER_PATH. Both run as coroutines on AppSystemManager
 * and raise their flag only at the end, so callers poll IsPrepareLoaded or IsLoaded before calling
 * GetRawMaster.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// マスターデータのみ管理を行うクラス.
/// </summary>
public class LocalDataHolder
{
	private const string MASTER_BUNDLE = "master_data";
	public const string SERVER_MASTER_PATH = "Data/MasterData/Server";
	public const string LOCAL_MATER_PATH = "Data/MasterData/Local/";

	private string[] m_MasterDataRaw;

	public bool IsLoaded { get; private set; }
	public bool IsPrepareLoaded { get; private set; }

	public void PrepareLoad(MasterDataType[] types)
	{
		IsPrepareLoaded = false;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadPrepareMasterRawDataAsync(types));
	}

	private IEnumerator LoadPrepareMasterRawDataAsync(MasterDataType[] types)
	{
		// With null types the coroutine ends here, before the array is allocated, and
		// IsPrepareLoaded stays false.
		if(types == null) yield break;

		// 各マスターのロード
		int totalMasterTables = (int)MasterDataType.Max;
		// Each load allocates a fresh array, dropping any text from an earlier load.
		m_MasterDataRaw = new string[totalMasterTables];

		int loadNum = types.Length;

		for (int i = 0; i < loadNum; ++i)
		{
			TextAsset masterText = Resources.Load<TextAsset>(LOCAL_MATER_PATH + types[i].ToString());
			
			// 有効なマスター確認
			if (masterText != null && !string.IsNullOrEmpty(masterText.text))
			{
				m_MasterDataRaw[(int)types[i]] = masterText.text.Trim();
			}
			yield return null;
		}

		IsPrepareLoaded = true;
	}

	public void Load()
	{
		IsLoaded = false;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadAllMasterRawDataAsync());
	}

	private IEnumerator LoadAllMasterRawDataAsync()
	{
		// 各マスターのロード
		int totalMasterTables = (int)MasterDataType.Max;
		m_MasterDataRaw = new string[totalMasterTables];

		var assetBundleLoader = new AssetBundleLoader();
		assetBundleLoader.Init(SERVER_MASTER_PATH, null);

		// ロード待ち
		while (assetBundleLoader.IsLoading)
		{
			yield return null;
		}

		for (int i = 0; i < totalMasterTables; ++i)
		{
			// Asset names come from the enum names, so slot i holds the entry named after
			// MasterDataType i; a missing or empty entry leaves its slot null.
			TextAsset masterText = assetBundleLoader.LoadText(((MasterDataType)i).ToString());
			
			// 有効なマスター確認
			if (masterText != null && !string.IsNullOrEmpty(masterText.text))
			{
				m_MasterDataRaw[i] = masterText.text.Trim();
			}
		}

		yield return new WaitForEndOfFrame();
		assetBundleLoader.UnLoad();
		assetBundleLoader = null;

		IsLoaded = true;
	}

	public string GetRawMaster(MasterDataType masterData)
	{
		if (m_MasterDataRaw == null) return null;
		// Returns null before any load, after Clear, for values at or past Max, and for tables
		// whose text was missing or empty.
		if((int)masterData >= (int)MasterDataType.Max) return null;

		return m_MasterDataRaw[(int)masterData];
	}
	
	public void Clear()
	{
		m_MasterDataRaw = null;
		IsLoaded = false;
		IsPrepareLoaded = false;
	}
}
