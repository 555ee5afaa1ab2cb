/*
 * Serializable list of frames with a time per cycle. GetSprite maps a play position from 0 to 1 to
 * one of the frames.
 */
using System;
using UnityEngine;

/// <summary>
/// スプライトのコマ送りアニメーション1本分のデータ
/// </summary>
[Serializable]
public class SpriteAnimeData
{
	public string	name			= string.Empty;		// 名前
	public int		animeId			= 0;				// アニメーションの番号
	public Sprite[]	sprites			= null;				// コマ
	public float	animationTime	= 1f;				// 1回分の時間(秒)

	public SpriteAnimeData()
	{
	}

	public SpriteAnimeData(string name, int animeId, Sprite[] sprites, float animationTime)
	{
		this.name			= name;
		this.animeId		= animeId;
		this.sprites		= sprites;
		this.animationTime	= animationTime;
	}

	/// <summary>コマ数</summary>
	public int SpriteCount { get { return (sprites != null) ? sprites.Length : 0; } }

	/// <summary>
	/// 再生位置 (0〜1) のコマ
	/// </summary>
	public Sprite GetSprite(float rate)
	{
		int count = SpriteCount;
		// Null or empty sprites give null.
		if (count <= 0)
		{
			return null;
		}

		// Frames split the range evenly. With 4 frames, rate 0.3 gives index 1, and rate 1 would
		// give 4, which the next check clamps to the last frame.
		int index = Mathf.FloorToInt(Mathf.Clamp01(rate) * count);
		if (index >= count)
		{
			index = count - 1;
		}
		return sprites[index];
	}
}
