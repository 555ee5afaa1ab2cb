/*
 * Reads and writes downloaded images as files under an "img_down_loader" folder in the app's
 * storage, with the location resolved per platform by GetFullPath. LoadImage turns a cached file
 * back into a texture in the handler's format. SaveImage encodes a texture to PNG and writes it.
 * DeleteDataFolder removes a directory below the cache root. Each public method catches every
 * exception, logs its message and returns a fallback (null, the input texture, or nothing) instead
 * of throwing.
 */
using System;
using System.IO;
using UnityEngine;

namespace ImageDownloader {
    public class ImageLocalCache {
        public static readonly String IMAGE_DOWN_LOADER_FOLDER_NAME = "img_down_loader";

        /// <summary>
        /// PNG encodings of at most this many bytes are not written to disk; SaveImage returns a
        /// transparent placeholder for them instead.
        /// </summary>
        private const int UnityImageMinLength = 122;

        //实现圖片緩存
        public static Texture2D LoadImage(ImageHandler hander) {
            try {
                string file = GetFullPath(hander.FilePath);
                if(!File.Exists(file)) {
                    Log("LoadImage : " + file + " file not exists ...");
                    return null;
                }
                Byte[] Filedata = File.ReadAllBytes(file);
                // The 1x1 size is only a starting point; Texture2D.LoadImage resizes the texture
                // to the decoded image's dimensions.
                Texture2D tex = new Texture2D(1, 1, hander.Format(), false);
                tex.LoadImage(Filedata);
                Log("LoadImage : " + file + " load success !!");
                return tex;
            } catch(Exception e) {
                Debug.LogError(e.Message);
                return null;
            }
        }

        public static Texture2D SaveImage(Texture2D tex, String filePath) {
            try {
                string file = GetFullPath(filePath);
                // The old file is removed before the size check, so a too-small encoding leaves no
                // cached file behind and the next load goes to the network again.
                if(File.Exists(file)) {
                    Log("SaveImage : " + file + " delete old file");
                    File.Delete(file);
                }
                // Creates the parent directory of the target file, because WriteAllBytes throws
                // when that directory is missing.
                CheckFolder(file);
                byte[] imgBytes = tex.EncodeToPNG();
                // For example, a 120-byte encoding takes this branch: the caller gets a new 1x1
                // texture whose single pixel is black with alpha 0, and the original texture is
                // dropped.
                if(imgBytes.Length <= UnityImageMinLength) {
                    tex = null;
                    tex = new Texture2D(1, 1);
                    Color color = Color.black;
                    color.a = 0f;
                    tex.SetPixel(0, 0, color);
                    tex.Apply(false);
                    return tex;
                } else {
                    File.WriteAllBytes(file, imgBytes);
                    Log("SaveImage : " + file + " save success !!");
                    return tex;
                }
            } catch(Exception e) {
                Debug.LogError(e.Message);
                // On failure the input texture is returned unchanged, so the caller still gets the
                // downloaded image, just without a cached copy.
                return tex;
            }
        }

        private static void CheckFolder(string fullpath) {
            string directoryPath = Path.GetDirectoryName(fullpath);
            if(!Directory.Exists(directoryPath)) {
                Log("CheckFolder create folder  : " + directoryPath);
                Directory.CreateDirectory(directoryPath);
            }
        }

        private static string GetFullPath(string filePath) {
            String DIR = "";
            // Android and every other non-iOS platform use persistentDataPath, while iOS uses
            // temporaryCachePath. For example, "a/b.png" becomes <root>/img_down_loader/a/b.png.
            if(Application.platform == RuntimePlatform.Android) {
                DIR = (Application.persistentDataPath + "/" + IMAGE_DOWN_LOADER_FOLDER_NAME + "/");
                return Path.Combine(DIR, filePath);
            } else if(Application.platform == RuntimePlatform.IPhonePlayer) {
                DIR = (Application.temporaryCachePath + "/" + IMAGE_DOWN_LOADER_FOLDER_NAME + "/");
                return Path.Combine(DIR, filePath);
            } else {
                DIR = (Application.persistentDataPath + "/" + IMAGE_DOWN_LOADER_FOLDER_NAME + "/");
                return Path.Combine(DIR, filePath);
            }
        }

        private static void Log(string str) {
            Debug.Log("###>>>ImageLocalCache =>\n" + str);
        }

        /// <summary>
        /// The folder is relative to the cache root: "icons" removes img_down_loader/icons and
        /// everything inside it. A missing folder is ignored.
        /// </summary>
        public static void DeleteDataFolder(string folder) {
            try {
                string fullPath = GetFullPath(folder);
                if(Directory.Exists(fullPath)) {
                    Log("Delete Cache Folder: " + fullPath);
                    Directory.Delete(fullPath, true);
                }
            } catch(Exception e) {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Unlike DeleteDataFolder, this builds the path directly under persistentDataPath, without
        /// the img_down_loader folder, on every platform.
        /// </summary>
        public static void OldDeleteDataFolder(string folder) {
            try {
                string fullPath = Application.persistentDataPath + "/" + folder;
                if(Directory.Exists(fullPath)) {
                    Log("Delete Cache Folder: " + fullPath);
                    Directory.Delete(fullPath, true);
                }
            } catch(Exception e) {
                Debug.LogError(e.Message);
            }
        }
    }
}
