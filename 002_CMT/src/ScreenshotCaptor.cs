/*
 * Saves a screenshot under the app's persistent data folder and loads it back as a texture.
 * Capture starts a coroutine on AppSystemManager that deletes any old file, requests the capture,
 * and polls until the file appears or about two seconds pass. It then reports the outcome to the
 * callback. LoadScreenShot reads the file in blocks and decodes it.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// スクリーンショットを行う
/// 削除されない様にアセットをPersistent以下に配置する
/// </summary>
public class ScreenshotCaptor {

  /// <summary>
  /// <param name="imageName">保存するファイル名(img.png)</param>
  /// <param name="callback">成否を返す</param>
  /// </summary>
  public static void Capture(string imageName = "image.png", BoolParameterDel callback = null)
  {
    SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnCapture(imageName, callback));
  }

  static string ConvertPath(string imageName)
  {
    // A null or empty name gives null, which both callers treat as failure.
    if (string.IsNullOrEmpty(imageName))
    {
      return null;
    }
    string result = imageName;
    result = Path.Combine(Application.persistentDataPath, imageName);
    return result;
  }

  /// <summary>
  /// スクリーンショットを取る
  /// </summary>
  /// <param name="imageName"> 保存するファイル名(img.png) </param>
  /// <param name="callback"> 成否を返す </param>
  static IEnumerator OnCapture(string imageName = "image.png", BoolParameterDel callback = null)
  {
    WaitForEndOfFrame wait = new WaitForEndOfFrame();

    string imagePath = ConvertPath(imageName); 
    bool isSuccess = false;

    Log.i("@@ OnCapture(" + imagePath + ")");

    yield return wait;

    if (!string.IsNullOrEmpty(imagePath))
    {
      // Removing any old file first means the polling below can only find the new one.
      if (File.Exists(imagePath))
      {
        File.Delete(imagePath); //既にファイルが有るなら削除
      }

      // The bare name is passed here while polling checks the persistent-data path, so success
      // depends on the file appearing there.
      ScreenCapture.CaptureScreenshot(imageName); //Persistentへ作成

      yield return wait; 

      float latency = 0;
      float latencyLimit = 2.0f;
      // Latency sums the frame times and is checked once per end of frame. A file found before 2 s
      // breaks out while latency is still under the limit, so only a time-out logs the error.
      while (latency < latencyLimit)
      {
        if (File.Exists(imagePath))
        {
          isSuccess = true;
          break;
        }

        latency += Time.deltaTime;
        yield return wait;
      }
      if (latency >= latencyLimit)
      {
        Log.e("待機時間が上限に達しました！正常にスクリーンショットが保存できていません！");
      }
    }

    // The callback runs in every case, with false for an empty name or a time-out.
    if (callback != null)
    {
      callback(isSuccess);
    }
  }


  public static Texture2D LoadScreenShot(string imageName = "image.png")
  {
    string imagePath = ConvertPath(imageName);
    if (string.IsNullOrEmpty(imagePath))
    {
      return null;
    }
    if(!File.Exists(imagePath))
    {
      return null;
    }

    Log.i("@@ LoadScreenShot(" + imagePath + ")");

    // ファイルを FileStream で開く (バイナリ)
    byte[] data = null;
    using (FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
    {
      int size = (int)fs.Length;
      if (size > 0)
      {
        data = new byte[size];
        int p = 0;
        // Reads up to 1024 bytes at a time until the recorded length is used up or a read returns
        // 0; a 2500-byte file takes 1024, 1024 and 452.
        while (size > 0)
        {
          int block = 1024;
          if (block > size) { block = size; }

          block = fs.Read(data, p, block);

          if (block <= 0)
          {
            break;//終端に達している
          }
          p += block;
          size -= block;
        }
      }
    }

    if (data == null || data.Length <= 0)
    {
      return null;
    }

    Log.i("=> img data =" + data.Length);

    // LoadImage resizes the 0x0 texture to the decoded image; its return value is not checked.
    Texture2D texture = new Texture2D(0, 0);
    texture.LoadImage(data);

    return texture;
  }
}
