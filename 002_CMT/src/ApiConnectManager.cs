/*
 * Runs one preparation at a time on a persistent singleton: it waits for the asset bundle
 * processor, saves the asset version, waits for master data, then releases every queued callback
 * together. Calls made while a run is in progress only queue their callback, and two stage flags
 * keep IsPrepared false from the start of a run until master data is ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 不足していた定義: 通信の状態と、アセットバンドル → マスターデータの準備をまとめる。
/// PrepareAssetBundles はアセットバンドルを準備し、保存バージョンを更新し、マスターデータを読んでからコールバックを呼ぶ。
/// </summary>
public class ApiConnectManager : SingletonDontDestroyMonoBehaviour<ApiConnectManager>
{
	// 準備中に重ねて頼まれた分のコールバック
	private readonly List<Action> m_PrepareCallbacks = new List<Action>();
	/// <summary>
	/// Stops a second coroutine from starting; it is cleared only when OnPrepare reaches its end.
	/// </summary>
	private bool m_IsPreparing = false;
	private bool m_IsAssetBundlePrepared = false;
	private bool m_IsMasterPrepared = false;

	/// <summary>コールバック付きの API 通信が終わっていなければ true</summary>
	public static bool IsBusy
	{
		// False when no ApiDataManager instance exists, so callers don't have to check for one.
		get { return SingletonMonoBehaviour<ApiDataManager>.IsExist && SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy; }
	}

	/// <summary>アセットバンドルとマスターデータの両方が使えるか</summary>
	public static bool IsPrepared
	{
		get { return IsExist && instance.m_IsAssetBundlePrepared && instance.m_IsMasterPrepared; }
	}

	/// <summary>アセットバンドルが使えるか (マスターデータはまだのことがある)</summary>
	public bool IsAssetBundlePrepared
	{
		get { return m_IsAssetBundlePrepared; }
	}

	/// <summary>
	/// シーン切替ごとに呼ばれる: 送信済みパケットの控えを捨てる (走っている通信はそのまま終わる)。
	/// </summary>
	public static void AllClear()
	{
		HTTP.AllClear();
	}

	/// <summary>
	/// アセットバンドル (PlayerPrefs ASSET_PACK の範囲) を準備し、マスターデータを読み終えたら callback を呼ぶ。
	/// 準備中にもう一度呼ばれたら、今の準備の終わりに合わせて呼ぶ。
	/// </summary>
	public void PrepareAssetBundles(Action callback)
	{
		if (callback != null) m_PrepareCallbacks.Add(callback);
		if (m_IsPreparing) return;

		m_IsPreparing = true;
		// Both flags drop together, so a rerun makes IsPrepared false until master data has loaded
		// again.
		m_IsAssetBundlePrepared = false;
		m_IsMasterPrepared = false;
		StartCoroutine(OnPrepare());
	}

	private IEnumerator OnPrepare()
	{
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, true);

		// アセットバンドル
		AssetBundleProcessor processor = SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance();
		AssetBundleFetchRequest request = processor.PrepareAssetBundles();
		while (!processor.IsPrepared)
		{
			// The bundle stage fills only the first half of the gauge; e.g. progress 0.6 shows
			// 0.3.
			LoadingCanvas.UpdateGauge(LoadingCanvas.ViewType.Loading, request.progress * 0.5f);
			yield return null;
		}
		AssetBundleProcessor.SaveAssetVersion();
		m_IsAssetBundlePrepared = true;

		// マスターデータ (バンドル data/masterdata/server、無ければ Resources)
		MasterDataManager master = SingletonBase<MasterDataManager>.GetInstance();
		master.MasterLoad();
		while (!master.IsReady)
		{
			yield return null;
		}
		m_IsMasterPrepared = true;

		LoadingCanvas.UpdateGauge(LoadingCanvas.ViewType.Loading, 1f);
		LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Loading, false);
		m_IsPreparing = false;

		// コールバック中に次の準備が頼まれてもよいように、写してから呼ぶ
		Action[] callbacks = m_PrepareCallbacks.ToArray();
		m_PrepareCallbacks.Clear();
		foreach (Action cb in callbacks)
		{
			cb();
		}
	}
}
