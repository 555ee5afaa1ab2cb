using UnityEngine;

/// <summary>
/// 各ゲーム情報の基本クラス
/// </summary>
public abstract class GameInfoBase
{
	#region 抽象メソッド
	/// <summary>
	/// ゲームデータの初期化状況をチェック
	/// </summary>
	protected abstract void CheckInitializeData();
	/// <summary>
	/// セーブキーを取得する
	/// </summary>
	/// <returns>セーブキー</returns>
	protected abstract string GetSaveDataKey();
	#endregion

	#region メンバ変数
	/// <summary>格納情報</summary>
	protected DataList		m_DataList = new DataList();
	/// <summary>セーブ要求を出したかどうか</summary>
	protected bool			isSave		= false;
	/// <summary>分割保存のブロックサイズ</summary>
	protected const int		BLOCK_SIZE	= 100;
	#endregion

	#region 基本メソッド
	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Initialize()
	{
		// INFOデータのロード
		LocalLoad();

		// 初期化データのチェック
		CheckInitializeData();

		// ローカル保存
		LocalSave();
		// Reset after the initial save so defaults written during load are not saved again.
		isSave = false;
	}

	/// <summary>
	/// 初期化設定 : string
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	protected void CheckInitializeData(int index, string value)
	{
		if (m_DataList.IsExistStringValue(index)) return;
		SetStringData(index, value);
	}

	/// <summary>
	/// 初期化設定 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	protected void CheckInitializeData(int index, int value)
	{
		if (m_DataList.IsExistIntValue(index)) return;
		SetIntData(index, value);
	}

	/// <summary>
	/// 初期化設定 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	/// <param name="min">最小値</param>
	/// <param name="max">最大値</param>
	protected void CheckInitializeData(int index, int value, int min, int max)
	{
		if (m_DataList.IsExistIntValue(index)) return;
		SetIntData(index, value, min, max);
	}

	/// <summary>
	/// 初期化設定 : bool
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	protected void CheckInitializeData(int index, bool value)
	{
		if (m_DataList.IsExistBoolValue(index)) return;
		SetBoolData(index, value);
	}

	/// <summary>
	/// セーブ対象データ設定 : string
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	public void SetStringData(int index, string value)
	{
		// Null or empty strings are ignored, so a string value can never be cleared through this
		// setter.
		if (string.IsNullOrEmpty(value)) return;
		m_DataList.SetValue(index, value);
		isSave = true;
	}
	/// <summary>
	/// セーブ対象データ取得 : string
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <returns>情報</returns>
	public string GetStringData(int index)
	{
		return m_DataList.GetStringValue(index);
	}

	/// <summary>
	/// セーブ対象データ設定 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	public void SetIntData(int index, int value)
	{
		m_DataList.SetValue(index, value);
		isSave = true;
	}
	/// <summary>
	/// セーブ対象データ設定 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	public void SetIntData(int index, int value, int min, int max)
	{
		value = AppUtils.CheckValueLimit(value, min, max);
		m_DataList.SetValue(index, value);
		isSave = true;
	}
	/// <summary>
	/// セーブ対象データ加算 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	public void AddIntData(int index, int value, int max)
	{
		value = GetIntData(index) + value;
		// Only the upper bound is enforced; a negative value may drop below any minimum.
		if (value >= max) value = max;
		m_DataList.SetValue(index, value);
		isSave = true;
	}

	/// <summary>
	/// セーブ対象データ減算 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	public bool SubIntData(int index, int value, int min)
	{
		value = GetIntData(index) - value;
		// The value is left unchanged when the result would go below min, and false is returned.
		if (value < min)
		{
			// マイナスの場合は引かない
			return false;
		}
		m_DataList.SetValue(index, value);
		isSave = true;
		return true;
	}

	/// <summary>
	/// セーブ対象データ取得 : int
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <returns>情報</returns>
	public int GetIntData(int index)
	{
		return m_DataList.GetIntValue(index);
	}

	/// <summary>
	/// セーブ対象データ設定 : bool
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <param name="value">情報</param>
	public void SetBoolData(int index, bool value)
	{
		m_DataList.SetValue(index, value);
		isSave = true;
	}

	/// <summary>
	/// セーブ対象データ取得 : bool
	/// </summary>
	/// <param name="index">データインデックス</param>
	/// <returns>情報</returns>
	public bool GetBoolData(int index)
	{
		return m_DataList.GetBoolValue(index);
	}
	#endregion

	#region 便利メソッド
	/// <summary>
	/// ローカルから読み込み
	/// </summary>
	public virtual void LocalLoad()
	{
		m_DataList.Clear();
		string jsonString = string.Empty;
		// Chunks are read from key+0 upward and stop at the first gap, so a missing chunk
		// truncates the JSON.
		for (int i = 0; PlayerPrefs.HasKey(GetSaveDataKey() + i); i++)
		{
			jsonString += PlayerPrefs.GetString(GetSaveDataKey() + i, string.Empty);
		}

		if (!string.IsNullOrEmpty(jsonString))
		{
	 		m_DataList.Set(jsonString);
		}
	}

	/// <summary>
	/// ローカルへ保存
	/// </summary>
	public virtual void LocalSave(bool withSave = false)
	{
		if (!isSave) return;

		string jsonString = m_DataList.ToJson();
		if (jsonString == null) jsonString = string.Empty;
		// Example: 250 characters give 2 full blocks plus a remainder, so 3 chunks of 100, 100 and
		// 50.
		int blockNum = jsonString.Length / BLOCK_SIZE;

		// 余りがある場合は、次を用意する
		if (blockNum * BLOCK_SIZE < jsonString.Length) blockNum++;

		for (int i = 0; i < blockNum; i++)
		{
			// 切り取りパラメータ
			int start	= i * BLOCK_SIZE;
			int length	= BLOCK_SIZE;

			// サイズオーバーチェック
			if (start + length >= jsonString.Length)
			{
				length = jsonString.Length - start;
			}
			PlayerPrefs.SetString(GetSaveDataKey() + i, jsonString.Substring(start, length));
		}

		// 先に保存しているデータが残りが出てくる可能性があるので消去
		while (PlayerPrefs.HasKey(GetSaveDataKey() + blockNum))
		{
			// Chunks left from a longer earlier save would be read back by LocalLoad; they are
			// removed from blockNum on. Only that one key is deleted, so later stale chunks beyond
			// a gap stay.
			PlayerPrefs.DeleteKey(GetSaveDataKey() + blockNum);
		}

		isSave = false;

		if (withSave)
		{
			// PlayerPrefs is written to disk only when asked; otherwise that is left to the caller
			// or Unity.
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// ローカルから削除
	/// </summary>
	public virtual void Delete()
	{
		m_DataList.Clear();
		for (int i = 0; PlayerPrefs.HasKey(GetSaveDataKey() + i); i++)
		{
			// Deletes chunks until the first missing index, the same rule LocalLoad uses.
			PlayerPrefs.DeleteKey(GetSaveDataKey() + i);
		}
	}
	#endregion
}
