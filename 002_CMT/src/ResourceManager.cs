/*
 * Loads assets bundled in Resources. Prefabs come back as fresh instances, sprites are looked up
 * by name inside a loaded sheet, and text, audio and materials are returned as loaded. Sprite
 * sheets are cached per path in m_SpriteSheets until Refresh clears the cache and asks Unity to
 * unload assets that nothing references.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アプリに入っている資産 (Resources) の読み込み。LoadPrefab は複製したオブジェクトを返す。
/// </summary>
public class ResourceManager : SingletonBase<ResourceManager>
{
	/// <summary>一枚絵から切り出したスプライトの表 (Refresh で手放す)</summary>
	private readonly Dictionary<string, Sprite[]> m_SpriteSheets = new Dictionary<string, Sprite[]>();

	/// <summary>path のプレハブを複製して返す。無ければ null</summary>
	public GameObject LoadPrefab(string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab == null)
		{
			Log.e("ResourceManager.LoadPrefab: not found " + path);
			return null;
		}
		GameObject obj = Object.Instantiate(prefab);
		// Instantiate adds "(Clone)" to the name, so the prefab name is restored to let callers
		// find the object by its asset name.
		obj.name = prefab.name;
		return obj;
	}

	/// <summary>path の中の spriteName のスプライト。一枚だけの絵ならその絵</summary>
	public Sprite LoadSprite(string path, string spriteName)
	{
		Sprite[] sheet;
		// The first request for a path loads every sprite under it and caches the array, even an
		// empty one, so later lookups on that path skip LoadAll.
		if (!m_SpriteSheets.TryGetValue(path, out sheet))
		{
			sheet = Resources.LoadAll<Sprite>(path);
			m_SpriteSheets[path] = sheet;
		}
		foreach (Sprite sprite in sheet)
		{
			if (sprite != null && sprite.name == spriteName) return sprite;
		}
		// When no sprite in the sheet has the name, this falls back to loading path as a single
		// sprite, which can also be null.
		return Resources.Load<Sprite>(path);
	}

	public TextAsset LoadTextAsset(string path)
	{
		return Resources.Load<TextAsset>(path);
	}

	public AudioClip LoadAudioClip(string path)
	{
		return Resources.Load<AudioClip>(path);
	}

	public Material LoadMaterial(string path)
	{
		return Resources.Load<Material>(path);
	}

	/// <summary>覚えている資産を手放し、使われていない資産を解放する</summary>
	public void Refresh()
	{
		// The cache is cleared first so the cached sprites are no longer referenced here and can
		// count as unused.
		m_SpriteSheets.Clear();
		Resources.UnloadUnusedAssets();
	}
}
