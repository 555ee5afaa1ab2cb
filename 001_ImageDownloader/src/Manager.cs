/*
 * Runs a queue of image requests one at a time on a self-managed singleton MonoBehaviour. The
 * static Download methods create the "ImageDownLoader" GameObject on first use and append handlers
 * to the queue. Each frame, Update starts the OnDownLoad coroutine for the head of the queue only
 * when no download is running. OnDownLoad tries the local cache first, then fetches the URL with
 * WWW, saves the result through ImageLocalCache and reports it to the handler. Once the queue is
 * empty the object destroys itself and clears the statics, so the next Download creates a fresh
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ImageDownloader
{
    public class Manager : MonoBehaviour
    {
        /// <summary>
        /// Together with instance, identifies the single live manager; both are null when none
        /// exists.
        /// </summary>
        private static GameObject thisObject = null;
        private static Manager instance = null;

        List<ImageHandler> m_LoadList = null;
        /// <summary>
        /// True while an OnDownLoad coroutine is running; it keeps Update from starting a second
        /// one until the coroutine reports a result and clears it.
        /// </summary>
        private bool m_Downloading = false;

        /// <summary>
        /// 下載到指定目錄(也可以只設定檔案名稱,沒有目錄)
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dirName"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static ImageHandler Download(string fileName, string dirName, string url)
        {
            // Always requests RGBA32; use the ImageHandler overload to pass a different format.
            ImageHandler data = new ImageHandler(fileName, dirName, url, TextureFormat.RGBA32);
            Download(data);

            return data;
        }

        public static void Download(ImageHandler handler)
        {
            // AddComponent runs Awake immediately, and because thisObject is already set to the
            // new object, Awake registers the component instead of destroying it.
            if (thisObject == null)
            {
                thisObject = new GameObject("ImageDownLoader");
                instance = thisObject.AddComponent<Manager>();
            }

            instance.AddDownloadData(handler);
        }

        void Awake()
        {
            if (thisObject == null)
            {
                thisObject = this.gameObject;
                instance = this;
            }
            // Any additional Manager on another object destroys that object, keeping a single
            // queue.
            if (thisObject != this.gameObject)
            {
                Destroy(this.gameObject);
                return;
            }

            m_LoadList = null;
            m_Downloading = false;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                thisObject = null;
            }

            // Stopping by name matches the string-based StartCoroutine call in Update.
            StopCoroutine("OnDownLoad");
            m_Downloading = false;

            if (m_LoadList != null)
            {
                // Only handlers still waiting are reset with empty strings; the one being
                // downloaded was already removed from the list and stays unfinished.
                for (int i = m_LoadList.Count - 1; i >= 0; i--)
                {
                    m_LoadList[i].Reset("", "", "");
                }
                m_LoadList.Clear();
                m_LoadList = null;
            }
        }

        void Update()
        {
            if (instance != this)
            {
                return;
            }

            if (m_Downloading)
            {
                return;
            }

            if (m_LoadList == null)
            {
                return;
            }

            // An empty list means every queued request has been started and has finished, so the
            // manager tears itself down. A null list means nothing was queued yet.
            if (m_LoadList.Count <= 0)
            {
                Destroy(thisObject);
                instance = null;
                thisObject = null;
                return;
            }

            m_Downloading = true;
            // Dequeues the head: with [A, B] queued, A starts now and B waits until A's coroutine
            // clears m_Downloading.
            instance.StartCoroutine("OnDownLoad", m_LoadList[0]);
            m_LoadList.RemoveAt(0);
        }

        private void AddDownloadData(ImageHandler data)
        {
            if (data == null)
            {
                return;
            }

            if (m_LoadList == null)
            {
                m_LoadList = new List<ImageHandler>();
            }

            m_LoadList.Add(data);

            // A handler that already finished is reset so IsFinish goes false again; this also
            // sets its format back to RGBA32.
            if (data.IsFinish)
            {
                data.Reset();
            }
        }

        IEnumerator OnDownLoad(ImageHandler data)
        {
            if (data == null)
            {
                yield break;
            }
            Debug.Log(" >>>> ImageDownLoader : OnDownLoad(" + data.FilePath + ")");
            // A cache hit skips the network entirely.
            Texture2D tex = ImageLocalCache.LoadImage(data);

            if (null == tex)
            {

                using (WWW www = new WWW(data.Url))
                {
                    // Polls every 0.1 seconds until the request completes.
                    while (!www.isDone)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError("Download Error:" + www.error);

                        // The failure is reported with a null texture, which marks the handler
                        // finished with IsSucceed false.
                        data.SetDownloadData(null, DateTime.Now);
                        tex = null;
                        m_Downloading = false;
                        yield break;
                    }
                    
                    tex = new Texture2D(1, 1, data.Format(), false);
                    // If the bytes fail to decode, the 1x1 texture is still handed to the handler
                    // without being cached. On success, SaveImage may swap it for a transparent
                    // placeholder.
                    if (tex.LoadImage(www.bytes))
                    {
                        tex = ImageLocalCache.SaveImage(tex, data.FilePath);
                    }
                }
            }
            data.SetDownloadData(tex, DateTime.Now);
            tex = null;
            m_Downloading = false;
        }
    }
}
