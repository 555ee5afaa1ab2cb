/*
 * Drives a cache-clear button. Awake removes the whole object when assets come from local bundles.
 * OnCacheClear empties the bundle, Unity and downloader caches and shows a popup without a title,
 * while OnCacheClearImageDonloder empties only the image and file caches and shows an OK popup.
 */
using UnityEngine;

//キャッシュクリアボタン用の排他ボタン.
public class ExclusionButtonCacheClear : ExclusionButton
{
    protected override void Awake()
    {
        base.Awake();

        //ローカルのアセットを使っている状態の場合はキャッシュクリアボタンは無効化する.
        if (SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().PackState == AssetBundleProcessor.ePackState.LocalAssetBundle)
        {
            Destroy(gameObject);
        }
    }

    public void OnCacheClear()
    {
        SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().UnloadAll();

        //アセットキャッシュのクリア.
        bool isSuccess = Caching.ClearCache();
        string message = null;
		if (!isSuccess)
		{
			message = "キャッシュを削除出来ませんでした";
		}
		else
		{
            // Runs only when Unity's cache was cleared; a failure keeps the stored version.
            AssetBundleProcessor.OverrideAssetVersion("0.0.0");
            message = "キャッシュを削除しました";
		}
        // Image and file caches are removed whatever Caching.ClearCache returned.
        CacheClearImageDonloder();
        FileDownloader.FileDownloader.DeleteFolderAll();

        // タイトルへ戻るボタンだけのポップアップ表示
        PopupWindowManager.TempInitParam.Clear();
        // Parameter key 1 carries the message text; the shared parameter table is cleared first,
        // so stale entries do not reach the popup.
        PopupWindowManager.TempInitParam.Add(1, message); // 第1引数メッセージ
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PopupNonTitleWindow, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    public void OnCacheClearImageDonloder()
    {
        CacheClearImageDonloder();
        FileDownloader.FileDownloader.DeleteFolderAll();
        // Ok ポップアップ表示
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(1, "キャッシュを削除しました"); // 第1引数メッセージ
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    private void CacheClearImageDonloder()
    {
        ImageDownloader.ImageLocalCache.OldDeleteDataFolder("img");
        ImageDownloader.ImageLocalCache.DeleteDataFolder(string.Empty);
    }
}
