/*
 * Records which news and user-news IDs have been seen, in two static in-memory lists and in a JSON
 * file NewsSetting.obj kept in a NewsData folder under the persistent data path. The file stores a
 * day key, which is the value DateUtils.GetUnixTime returns for the current UTC server date at
 * 23:59:59. IsKeyExists compares the stored key with a fresh one and deletes the file when they
 * differ. That deletion also clears both in-memory lists, so seen state lasts only until the
 * server day changes. The Save methods always update memory but write the file only when
 * isMarkSeen is true, and the seen checks read the file only while its key is valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewsUtil
{
	/// <summary>
	/// IDs seen in this session, kept whether or not they were also written to the file;
	/// DeleteDataFile empties this list and the user-news list whenever it removes a file.
	/// </summary>
	static System.Collections.Generic.List<int> m_VisitedNewsIds = new System.Collections.Generic.List<int>();
	static System.Collections.Generic.List<int> m_VisitedUserNewsIds = new System.Collections.Generic.List<int>();

	private const int TUTORIAL_CLEAR_REWARD = 60;

	/// <summary>
	/// JSON entry holding the day key, which the Save methods store as a string so that it compares
	/// directly with MakeKey().ToString().
	/// </summary>
	private const string KEY = "reset_key";
	private const string ID_LIST = "news_id";
	private const string USER_ID_LIST = "user_news_id";

	private const string DIRECTORY = "/NewsData";

	private const string NEWS_SETTING_FILE = "NewsSetting.obj";

	/// <summary>
	/// Returns true only when the file exists, parses to a JSON object and carries a key equal to
	/// today's. A different key deletes the file, and with it the in-memory lists, before returning
	/// false. A missing file, empty text or missing key entry return false without deleting
	/// anything.
	/// </summary>
	public static bool IsKeyExists()
	{
		if (!IsDataExists(NEWS_SETTING_FILE))
			return false;
		string jsonstring = ReadDataFile(NEWS_SETTING_FILE);

		if (string.IsNullOrEmpty(jsonstring)) return false;

		Dictionary<string, object> saveData = ((Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonstring));

		if (saveData == null) return false;

		string key = MakeKey().ToString();

		if (saveData.ContainsKey(KEY) == false)
			return false;

		string keystr = (string)saveData[KEY];

		bool res = keystr.Equals(key);

		if (res == false)
		{
			DeleteDataFile(NEWS_SETTING_FILE);
		}
		return res;
	}
	
	/**
	 * 本日の終わりの時刻(UTC)を取得
	 */
	public static long MakeKey()
	{
		DateTime time = AppServerTimer.Instance.GetServerDate().ToUniversalTime();
		// Any moment of a UTC day maps to that day's 23:59:59, so every call during one day yields
		// the same key and the first call on the next day yields a different one.
		time = new DateTime(time.Year, time.Month, time.Day, 23, 59, 59);

		return DateUtils.GetUnixTime(time, false);
	}
    public static bool IsTutorialClearReward(int id)
    {
        return  id== TUTORIAL_CLEAR_REWARD;
    }

	/**
	 * 既に見たIDかどうか
	 */
	public static bool IsNewsIdInKey(int id)
	{
		// With no valid file, whether it was never written or was just deleted as stale, only this
		// session's list decides.
		if (!IsKeyExists())
		{
			return m_VisitedNewsIds.Contains(id);
		}

		if (m_VisitedNewsIds.Contains(id))
		{
			return true;
		}

		// The key check above has already confirmed that the file exists and parses.
		string jsonstring = ReadDataFile(NEWS_SETTING_FILE);

		Dictionary<string, object> saveData = ((Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonstring));

		if (saveData.ContainsKey(ID_LIST) == false)
			return false;

		List<object> list = ((List<object>)saveData[ID_LIST]);
		if (list == null || list.Count == 0) return false;

		// Cast<long> expects the list elements read back from the JSON text to be boxed longs; the
		// int id widens for the comparison.
		return list.Cast<long>().ToList().Contains(id);
	}

	/**
	 * 既に見たIDかどうか
	 */
	public static bool IsUserNewsIdInKey(int id)
	{
		// Same flow as IsNewsIdInKey, using the user-news list and the USER_ID_LIST entry.
		if (!IsKeyExists())
		{
			return m_VisitedUserNewsIds.Contains(id);
		}

		if (m_VisitedUserNewsIds.Contains(id))
		{
			return true;
		}

		string jsonstring = ReadDataFile(NEWS_SETTING_FILE);

		Dictionary<string, object> saveData = ((Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonstring));

		if (saveData.ContainsKey(USER_ID_LIST) == false)
			return false;

		List<object> list = ((List<object>)saveData[USER_ID_LIST]);
		if (list == null || list.Count == 0) return false;

		return list.Cast<long>().ToList().Contains(id);
	}
    
    /// <summary>
    /// Checks the NewsData folder first and then the file, logging which one is missing;
    /// ReadDataFile and DeleteDataFile both depend on this check.
    /// </summary>
    public static bool IsDataExists(string fileName)
    {
        string savePath = UnityEngine.Application.persistentDataPath + DIRECTORY;

        if (System.IO.Directory.Exists(savePath) == false)
        {
            Debug.Log("!!!!! no Directory !!!!!");
            return false;
        }

        if (System.IO.File.Exists(savePath + "/" + fileName) == false)
        {
            Debug.Log("!!!!! no file !!!!!");
            return false;
        }

        return true;
    }
	/**
	 * 新しく見たニュースIDを保存
	 * @param id
	 */
	public static void SaveNewsId(int id, bool isMarkSeen)
	{
		// Memory is updated even when isMarkSeen is false, so the id counts as seen for the rest
		// of the session without the file being touched.
		if (!m_VisitedNewsIds.Contains(id))
		{
			m_VisitedNewsIds.Add(id);
		}

        if (!isMarkSeen)
        {
            return;
        }

		Dictionary<string, object> saveData = null;

		// An existing file keeps the key it already holds; only a newly created file is stamped
		// with today's key.
		if (IsDataExists(NEWS_SETTING_FILE))
		{
			string jsonstring = ReadDataFile(NEWS_SETTING_FILE);

			saveData = ((Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonstring));

			
			if (saveData.ContainsKey(ID_LIST) == false)
			{
				saveData[ID_LIST] = new List<object>();
			}
		}
		else
		{
			saveData = new Dictionary<string, object>();
			saveData[KEY] = MakeKey().ToString();
			saveData[ID_LIST] = new List<object>();
		}

		// Adding only absent ids keeps the stored list free of duplicates: saving id 5 twice
		// leaves a single 5.
		if (!((List<object>)saveData[ID_LIST]).Cast<long>().ToList().Contains(id))
		{
			((List<object>)saveData[ID_LIST]).Add(id);
		}

		string sendStr = MiniJSON.Json.Serialize(saveData);

		if (!string.IsNullOrEmpty(sendStr))
			WriteDataFile(sendStr, NEWS_SETTING_FILE);
	}

	/**
	 * 新しく見たユーザーニュースIDを保存
	 * @param id
	 */
	public static void SaveUserNewsId(int id, bool isMarkSeen)
	{
		// Mirrors SaveNewsId for user news. Both lists share one file, so each write carries the
		// other list's entry through unchanged from what was read.
		if (!m_VisitedUserNewsIds.Contains(id))
		{
			m_VisitedUserNewsIds.Add(id);
		}

        if (!isMarkSeen)
        {
            return;
        }
		Dictionary<string, object> saveData = null;

		if (IsDataExists(NEWS_SETTING_FILE))
		{
			string jsonstring = ReadDataFile(NEWS_SETTING_FILE);

			saveData = ((Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonstring));


			if (saveData.ContainsKey(USER_ID_LIST) == false)
			{
				saveData[USER_ID_LIST] = new List<object>();
			}
		}
		else
		{
			saveData = new Dictionary<string, object>();
			saveData[KEY] = MakeKey().ToString();
			saveData[USER_ID_LIST] = new List<object>();
		}

		if (!((List<object>)saveData[USER_ID_LIST]).Cast<long>().ToList().Contains(id))
		{
			((List<object>)saveData[USER_ID_LIST]).Add(id);
		}

		string sendStr = MiniJSON.Json.Serialize(saveData);

		if (!string.IsNullOrEmpty(sendStr))
			WriteDataFile(sendStr, NEWS_SETTING_FILE);
	}
    
    /// <summary>
    /// Creates the NewsData folder on the first write and replaces the whole file with the given
    /// text.
    /// </summary>
    public static void WriteDataFile(string data, string fileName)
    {
        string savePath = UnityEngine.Application.persistentDataPath + DIRECTORY;

        if (System.IO.Directory.Exists(savePath) == false)
        {
            System.IO.Directory.CreateDirectory(savePath);
        }

        System.IO.File.WriteAllText(savePath + "/" + fileName, data);
    }

    public static string ReadDataFile(string fileName)
    {
        string savePath = UnityEngine.Application.persistentDataPath + DIRECTORY;

        // A missing folder or file gives null instead of an exception.
        if (IsDataExists(fileName) == false)
        {
            return null;
        }

        return System.IO.File.ReadAllText(savePath + "/" + fileName);
    }

    public static void DeleteDataFile(string fileName)
    {
        string savePath = UnityEngine.Application.persistentDataPath + DIRECTORY;

        if (IsDataExists(fileName) == false)
        {
            return;
        }

        System.IO.File.Delete(savePath + "/" + fileName);

		// These lists are cleared only when a file was actually deleted, so after a stale-key
		// deletion or DeleteSavedData nothing counts as seen.
		m_VisitedUserNewsIds.Clear();
		m_VisitedNewsIds.Clear();
    }

	public static void DeleteSavedData()
	{
		DeleteDataFile(NEWS_SETTING_FILE);
	}
}
