/*
 * Holds one image request: a file name, an optional directory, the source URL and a texture
 * format, plus the result state that is filled in after loading. Reset puts the request back into
 * an unfinished state with no texture. SetDownloadData records the outcome, marks the request
 * finished and, on success, adopts the loaded texture's format. FilePath joins the directory and
 * file name into the relative path used for the local cache. SpriteData wraps the texture in a new
 * sprite. The Reset overloads without a format fall back to RGBA32.
 */
using System;
using System.IO;
using UnityEngine;

namespace ImageDownloader
{
    public class ImageHandler
    {
        /// <summary>
        /// Format used when creating textures for this request; after a successful SetDownloadData
        /// it is replaced by the loaded texture's own format.
        /// </summary>
        TextureFormat textureFormat;

        public String FileName
        {
            get;
            private set;
        }

        public String DirectoryName
        {
            get;
            private set;
        }

        public String Url
        {
            get;
            private set;
        }

        public Boolean IsFinish
        {
            get;
            private set;
        }

        public Boolean IsSucceed
        {
            get;
            private set;
        }

        public String FilePath
        {
            get
            {
                // A null or empty directory yields the bare file name. For example, directory ""
                // with "a.png" gives "a.png", while "icons" with "a.png" gives "icons/a.png" using
                // the platform separator.
                if (String.IsNullOrEmpty(DirectoryName))
                {
                    return FileName;
                }
                else
                {
                    return Path.Combine(DirectoryName, FileName);
                }
            }
        }

        public DateTime LastUpdateTime
        {
            get;
            private set;
        }

        public Texture2D ImageTexture
        {
            get;
            private set;
        }

        public TextureFormat Format()
        {
            return textureFormat;
        }

        public ImageHandler(string fileName, string directoryName, string url)
        {
            Reset(fileName, directoryName, url);
        }

        public ImageHandler(string fileName, string directoryName, string url, TextureFormat format)
        {
            Reset(fileName, directoryName, url, format);
        }

        public void Reset()
        {
            // Keeps the stored name, directory and URL, but the format goes back to RGBA32 rather
            // than keeping the current one.
            Reset(FileName, DirectoryName, Url);
        }

        public void Reset(String fileName, String directoryName, String url)
        {
            Reset(fileName, directoryName, url, TextureFormat.RGBA32);
        }

        public void Reset(String fileName, String directoryName, String url, TextureFormat format)
        {
            FileName = fileName;
            DirectoryName = directoryName;
            Url = url;
            // IsSucceed and LastUpdateTime keep their previous values, so callers should check
            // IsFinish before trusting them.
            ImageTexture = null;
            IsFinish = false;
            textureFormat = format;
        }

        public void SetDownloadData(Texture2D tex, DateTime time)
        {
            ImageTexture = tex;
            IsFinish = true;
            LastUpdateTime = time;
            // A null texture marks the request as finished but failed.
            IsSucceed = tex != null;

            if (IsSucceed)
            {
                textureFormat = tex.format;
            }
        }

        public Sprite SpriteData
        {
            get
            {
                if (ImageTexture != null)
                {
                    // Each read creates a new Sprite covering the whole texture, with its pivot at
                    // the bottom-left corner (Vector2.zero).
                    return Sprite.Create(ImageTexture, new Rect(0, 0, ImageTexture.width, ImageTexture.height), Vector2.zero);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
