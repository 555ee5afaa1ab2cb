/*
 * Download tests that run ImageDownloader against a local HTTP server and then check the
 * ImageHandler it returns and the files it leaves in the local cache. The cases are a first fetch
 * that is cached and then served again with the server gone, a failed URL that must not block the
 * next queued download, and a 1×1 image that is neither kept nor trusted. Each test runs engine
 * frames until the handlers report that they have finished.
 */
using System.IO;
using ImageDownloader;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ImageDownloaderTests : EngineTest
	{
		private static byte[] Png(int w, int h)
		{
			Texture2D t = new Texture2D(w, h);
			// Red and green grow with x and y, so the pixels differ from one another; the tests
			// later check only the width, the height and one pixel's alpha.
			for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) t.SetPixel(x, y, new Color(x / (float)w, y / (float)h, 0.5f, 1f));
			return t.EncodeToPNG();
		}

		/// <summary>
		/// The expected cache path is the data directory, then the downloader's cache folder, then
		/// the folder name passed to Download, then the file name.
		/// </summary>
		private string CachedFile(string dir, string file) { return Path.Combine(DataDir, ImageLocalCache.IMAGE_DOWN_LOADER_FOLDER_NAME, dir, file); }

		[Fact]
		public void DownloadFetchesCachesAndServesTheCacheWithTheServerStopped()
		{
			ImageHandler first;
			using (LocalHttpServer server = new LocalHttpServer())
			{
				server.Serve("/icon.png", Png(40, 30));
				first = Manager.Download("icon.png", "player", server.BaseUrl + "icon.png");
				Assert.True(Engine.RunUntil(() => first.IsFinish));
				// The server counts requests, and a count of one shows the image was fetched once
				// and not retried.
				Assert.Equal(1, server.Hits);
			}
			Assert.True(first.IsSucceed);
			Assert.Equal(40, first.ImageTexture.width);
			Assert.Equal(30, first.ImageTexture.height);
			Assert.NotNull(first.SpriteData);
			Assert.True(File.Exists(CachedFile("player", "icon.png")));

			// Nothing answers at this address once the server is closed, so success here means the
			// copy cached under the same name and folder was used even though the URL differs.
			ImageHandler again = Manager.Download("icon.png", "player", "http://127.0.0.1:1/gone.png");
			Assert.True(Engine.RunUntil(() => again.IsFinish));
			Assert.True(again.IsSucceed);
			Assert.Equal(40, again.ImageTexture.width);

			ImageLocalCache.DeleteDataFolder("player");
			// Deleting the folder by name removes the whole directory that held the cached file,
			// not only the file itself.
			Assert.False(Directory.Exists(Path.GetDirectoryName(CachedFile("player", "icon.png"))));
		}

		[Fact]
		public void AFailedUrlFinishesUnsucceededAndTheNextQueuedDownloadStillRuns()
		{
			using (LocalHttpServer server = new LocalHttpServer())
			{
				server.Serve("/ok.png", Png(16, 16));
				ImageHandler missing = Manager.Download("missing.png", "banner", server.BaseUrl + "missing.png");
				ImageHandler ok = Manager.Download("ok.png", "banner", server.BaseUrl + "ok.png");
				// Both downloads are queued before any frame runs, so the ok image finishing shows
				// that the 404 for the first one did not stall the queue.
				Assert.True(Engine.RunUntil(() => missing.IsFinish && ok.IsFinish));
				Assert.False(missing.IsSucceed);
				Assert.Null(missing.ImageTexture);
				Assert.True(ok.IsSucceed);
				Assert.False(File.Exists(CachedFile("banner", "missing.png")));
			}
		}

		[Fact]
		public void APngTooSmallToTrustIsNotCachedAndComesBackAsOneClearPixel()
		{
			using (LocalHttpServer server = new LocalHttpServer())
			{
				server.Serve("/dot.png", Png(1, 1));
				ImageHandler h = Manager.Download("dot.png", "tiny", server.BaseUrl + "dot.png");
				Assert.True(Engine.RunUntil(() => h.IsFinish));
				Assert.True(h.IsSucceed);
				// The download still reports success, but the texture comes back as a single pixel
				// with zero alpha, and the served 1×1 bytes are not written to the cache.
				Assert.Equal(0f, h.ImageTexture.GetPixel(0, 0).a);
				Assert.False(File.Exists(CachedFile("tiny", "dot.png")));
			}
		}
	}
}
