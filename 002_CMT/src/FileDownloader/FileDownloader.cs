/*
 * A hidden singleton GameObject downloads queued URLs one at a time into persistent storage.
 * Download creates the host on first use and adds a FileDownloadData to the queue. Update takes
 * one entry whenever no download is running, and the OnDownload coroutine fills in the result.
 * When the queue is empty the host destroys itself and clears the statics, so the next Download
 * starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FileDownloader
{
	/// <summary>
	/// ファイルを1件ずつ順にダウンロードして persistentDataPath/FileDownloader 以下に保存する。
	/// 処理用の GameObject は最初の Download で作られ、キューが空になると消える。
	/// 保存済みのファイルがあればダウンロードせずにそれを使う。
	/// </summary>
	public class FileDownloader : MonoBehaviour
	{
		private static GameObject s_Object = null;
		private static FileDownloader s_Instance = null;

		/// <summary>
		/// The queue is owned by the live instance; Download always adds to s_Instance's list.
		/// </summary>
		private List<FileDownloadData> m_Queue = new List<FileDownloadData>();
		private bool m_IsDownloading = false;

		// 保存先のルート(persistentDataPath の下)
		private static string RootPath { get { return System.IO.Path.Combine(Application.persistentDataPath, "FileDownloader"); } }

		/// <summary>
		/// url を RootPath/folder/fileName に保存する。戻り値で進み具合と保存先がわかる
		/// </summary>
		public static FileDownloadData Download(string folder, string fileName, string url)
		{
			// An empty folder saves straight under the root.
			string dir = string.IsNullOrEmpty(folder) ? RootPath : System.IO.Path.Combine(RootPath, folder);
			FileDownloadData data = new FileDownloadData(folder, fileName, url, System.IO.Path.Combine(dir, fileName));

			if (s_Object == null)
			{
				// s_Object is assigned before AddComponent runs Awake, so Awake sees its own
				// object as the registered one and keeps it.
				s_Object = new GameObject("FileDownloader");
				s_Instance = s_Object.AddComponent<FileDownloader>();
				// The host survives scene loads, so queued downloads are not lost when the scene
				// changes.
				DontDestroyOnLoad(s_Object);
			}
			s_Instance.m_Queue.Add(data);
			return data;
		}

		/// <summary>
		/// 保存したファイルをフォルダごと全部消す(次の Download でまた取りに行く)
		/// </summary>
		public static void DeleteFolderAll()
		{
			try
			{
				if (Directory.Exists(RootPath))
				{
					// Recursive delete removes every cached file. A later Download finds nothing
					// on disk and fetches again.
					Directory.Delete(RootPath, true);
				}
			}
			catch (IOException e)
			{
				Debug.LogError("FileDownloader: " + e.Message);
			}
			catch (System.UnauthorizedAccessException e)
			{
				Debug.LogError("FileDownloader: " + e.Message);
			}
		}

		void Awake()
		{
			if (s_Object == null)
			{
				s_Object = gameObject;
				s_Instance = this;
			}
			// 2つ目以降は消して、キューを処理するのは常に1つだけにする
			if (s_Object != gameObject)
			{
				Destroy(gameObject);
			}
		}

		void OnDestroy()
		{
			// Duplicates destroyed in Awake, and a host that cleared the statics in Update, skip
			// the cancel pass.
			if (s_Instance != this)
			{
				return;
			}
			s_Instance = null;
			s_Object = null;
			// 残っている分は失敗として終わらせ、待っている側が止まらないようにする
			foreach (FileDownloadData data in m_Queue)
			{
				data.SetResult(false, "canceled");
			}
			m_Queue.Clear();
		}

		void Update()
		{
			// Only one entry is started per idle frame. The m_IsDownloading flag holds the queue
			// until the coroutine resets it on every exit path.
			if (s_Instance != this || m_IsDownloading)
			{
				return;
			}
			if (m_Queue.Count <= 0)
			{
				Destroy(gameObject);
				// The statics are cleared right away instead of waiting for OnDestroy, so a
				// Download in the same frame builds a new host rather than adding to this one.
				s_Instance = null;
				s_Object = null;
				return;
			}
			FileDownloadData data = m_Queue[0];
			m_Queue.RemoveAt(0);
			m_IsDownloading = true;
			StartCoroutine(OnDownload(data));
		}

		private IEnumerator OnDownload(FileDownloadData data)
		{
			FileInfo saved = new FileInfo(data.Path);
			// An existing non-empty file counts as done with no network access. A zero-length file
			// is treated as absent and downloaded again.
			if (saved.Exists && saved.Length > 0)
			{
				data.SetResult(true, null);
				m_IsDownloading = false;
				yield break;
			}

			Debug.Log(" >>>> FileDownloader : " + data.Url + " -> " + data.Path);
			using (WWW www = new WWW(data.Url))
			{
				while (!www.isDone)
				{
					yield return null;
				}

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("FileDownloader: " + www.error);
					data.SetResult(false, www.error);
					m_IsDownloading = false;
					yield break;
				}

				// 一時ファイルに書いてから置き換え、途中までのファイルを使わないようにする
				string error = null;
				try
				{
					// Creates the target folder tree if it is missing, since WriteAllBytes does
					// not.
					Directory.CreateDirectory(System.IO.Path.GetDirectoryName(data.Path));
					string temp = data.Path + ".download";
					File.WriteAllBytes(temp, www.bytes);
					if (File.Exists(data.Path))
					{
						// File.Move does not overwrite, so an older file is removed before the
						// rename.
						File.Delete(data.Path);
					}
					File.Move(temp, data.Path);
				}
				catch (IOException e)
				{
					error = e.Message;
				}
				catch (System.UnauthorizedAccessException e)
				{
					error = e.Message;
				}

				if (error != null)
				{
					Debug.LogError("FileDownloader: " + error);
				}
				// On success the error is null, so IsSuccess is true only when no file step threw.
				data.SetResult(error == null, error);
			}
			m_IsDownloading = false;
		}
	}
}
