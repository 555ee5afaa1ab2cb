/*
 * Tracks one download request: where it is saved and its final outcome. FileDownloader fills it in
 * as the queue is processed. Callers poll IsDownloaded, then read IsSuccess and Error.
 */
namespace FileDownloader
{
	/// <summary>
	/// FileDownloader.Download が返すダウンロード1件の状態。保存先は persistentDataPath/FileDownloader/フォルダ/ファイル名
	/// </summary>
	public class FileDownloadData
	{
		public string Folder { get; private set; }
		public string FileName { get; private set; }
		public string Url { get; private set; }

		/// <summary>保存先のフルパス</summary>
		public string Path { get; private set; }

		/// <summary>成否を問わず処理が終わったか</summary>
		public bool IsDownloaded { get; private set; }

		/// <summary>ファイルが保存先にそろったか</summary>
		public bool IsSuccess { get; private set; }

		public string Error { get; private set; }

		public FileDownloadData(string folder, string fileName, string url, string path)
		{
			Folder = folder;
			FileName = fileName;
			Url = url;
			Path = path;
		}

		/// <summary>
		/// Sets all three result fields at once. After this, IsDownloaded is true whether or not
		/// the download worked, and Error is null on success.
		/// </summary>
		internal void SetResult(bool isSuccess, string error)
		{
			IsSuccess = isSuccess;
			Error = error;
			IsDownloaded = true;
		}
	}
}
