/*
 * Turns raw master text from a LocalDataHolder into records by passing it, table by table, to
 * MasterDataHelper.LoadMasterRecords. PrepareMasterLoad handles only SystemTextMasterData from
 * local resources, and MasterLoad handles the other tables from the asset bundle. Both run as
 * coroutines, wait on the holder's flag and pause two frames between tables. They then clear and
 * drop the holder, so the next load builds a new one. IsPrepared and IsReady turn true only when
 * their coroutine finishes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MasterDataManager : SingletonBase<MasterDataManager>
{
	public bool IsReady { get; private set; }
	public bool IsPrepared { get; private set; }

	LocalDataHolder m_LocalDataHolder;
	private Dictionary<MasterDataType, object> MasterRecords { get; set; }

	override protected void Initialize()
	{
		m_LocalDataHolder = new LocalDataHolder();
	}
	
	override public void Release()
	{
		if (m_LocalDataHolder != null) m_LocalDataHolder.Clear();
		m_LocalDataHolder = null;

		if (MasterRecords != null) MasterRecords.Clear();
		MasterRecords = null;
		
		base.Release();
	}

	/// <summary>
	/// シーン開始時に最低限の必要なマスター読み込みを行う.
	/// </summary>
	public void PrepareMasterLoad()
	{
		IsPrepared = false;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadPrepareMasterData());
	}

	/// <summary>
	/// シーン開始時に最低限の必要なマスター読み込みを行う.
	/// </summary>
	private IEnumerator LoadPrepareMasterData()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// The holder is set to null after each load, so it is rebuilt here on every call.
		if (m_LocalDataHolder == null) m_LocalDataHolder = new LocalDataHolder();

		var prepareDataList = new MasterDataType[1]{MasterDataType.SystemTextMasterData};

		m_LocalDataHolder.PrepareLoad(prepareDataList);

		while (!m_LocalDataHolder.IsPrepareLoaded)
		{
			yield return wait;
		}

		if (MasterRecords == null) MasterRecords = new Dictionary<MasterDataType, object>();
		// Both loads clear MasterRecords here, so entries present before this load are dropped.
		MasterRecords.Clear();

		for (int i = 0, iLen = prepareDataList.Length; i < iLen; i++)
		{
			LoadMaster(prepareDataList[i]);
			yield return wait;
			yield return wait;
		}
		
		if (m_LocalDataHolder != null)
			m_LocalDataHolder.Clear();
		m_LocalDataHolder = null;
		
		IsPrepared = true;
	}

	public void MasterLoad()
	{
		IsReady = false;
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(LoadAllMasterData());
	}

	private IEnumerator LoadAllMasterData()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		if (m_LocalDataHolder == null) m_LocalDataHolder = new LocalDataHolder();

		m_LocalDataHolder.Load();
		// 終了待ち
		while (!m_LocalDataHolder.IsLoaded)
		{
			yield return wait;
		}

		if (MasterRecords == null) MasterRecords = new Dictionary<MasterDataType, object>();
		MasterRecords.Clear();

		// クラス一覧を回して格納
		foreach (MasterDataType masterType in Enum.GetValues(typeof(MasterDataType)))
		{
			// Max sizes the arrays rather than naming a table, and SystemTextMasterData belongs to
			// the prepare load, so both are skipped.
			if (masterType == MasterDataType.Max || masterType == MasterDataType.SystemTextMasterData) continue;

			LoadMaster(masterType);
			yield return wait;
			yield return wait;
		}
		
		if (m_LocalDataHolder != null)
			m_LocalDataHolder.Clear();
		m_LocalDataHolder = null;
		
		IsReady = true;
	}
	
	/// <summary>
	/// マスターデータのロード
	/// </summary>
	/// <param name="masterType"></param>
	private void LoadMaster(MasterDataType masterType)
	{
		// Needs m_LocalDataHolder to be set and loaded; empty or missing text is logged and the
		// table is skipped.
		string masterDataText = m_LocalDataHolder.GetRawMaster(masterType);

		if (string.IsNullOrEmpty(masterDataText))
		{
			Log.e(" Error LoadMaster DataNull!!:" + masterType);
			return;
		}

		MasterDataHelper.LoadMasterRecords(masterDataText, masterType);
	}
	
	/// <summary>
	/// 指定したマスターデータのアンロード
	/// </summary>
	public void UnLoadMaster(MasterDataType masterType)
	{
		if (MasterRecords == null) return;
		if (!MasterRecords.ContainsKey(masterType)) return;

		// The key is kept with a null value, so GetMasterRecord returns null for it afterwards.
		MasterRecords[masterType] = null;
	}
	
	/// <summary>
	/// 指定したマスターデータの取得
	/// </summary>
	public object GetMasterRecord(MasterDataType masterType)
	{
		if (MasterRecords == null) return null;
		if (!MasterRecords.ContainsKey(masterType)) return null;

		return MasterRecords[masterType];
	}
}
