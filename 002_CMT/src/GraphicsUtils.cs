/*
 * Static helpers that measure a sprite's pixel size, fit a sprite into an area while keeping its
 * aspect ratio, capture the screen into a Texture2D with a coroutine, and apply a separable
 * Gaussian blur. They also write and delete PNG files in Application.temporaryCachePath, where
 * writing replaces any existing file with the same name.
 */
using UnityEngine;
using System.Collections;

using System.IO;
/**
 *  ビジュアル管理
 */
public class GraphicsUtils
{
	// キャプチャ画像　保存ファイル名
	public const string SCREEN_SHOT_FILE_NAME = "ScreenShot";
	
	// Sprite ピクセル計算
	public static Vector2 GetDefaultPixelSize( Sprite sprite )
	{
		if( sprite == null ) return Vector2.zero;

		// サイズを持っていない場合を考えてboundsを使う
		Vector3 size = sprite.bounds.size * sprite.pixelsPerUnit;

		// Example: bounds of 2.56 units at 100 pixels per unit gives 256 pixels.
		return new Vector2( size.x, size.y );
	}
	
	// スプライトのアスペクト比を維持した最大サイズを取得
	public static Vector2 GetSizeInAreaKeepAspect( Sprite sprite, Vector2 rectSize )
	{
		// A null sprite returns the area unchanged, and a zero-size sprite returns zero.
		if( sprite == null ) return rectSize;

		// スプライトのサイズ
		Vector2 defaultSize = GraphicsUtils.GetDefaultPixelSize( sprite );
		
		// スプライトのサイズを割ってしまう。
		if( defaultSize.x <= 0 || defaultSize.y <= 0 )
		{
			return Vector2.zero;
		}

		// 表示エリアのアスペクト比計算
		float widthRate = rectSize.x / defaultSize.x;
		float heightRate = rectSize.y / defaultSize.y;

		// 縦横比維持
		if( widthRate < heightRate )
		{
			rectSize.y = defaultSize.y * widthRate;
		}
		else
		{
			// Example: a 200x100 sprite in a 300x300 area has a width rate of 1.5 and a height
			// rate of 3, so it becomes 300x150.
			rectSize.x = defaultSize.x * heightRate;
		}

		return rectSize;
	}
	
	// スプライトのアスペクト比を維持した最大サイズを取得
	public static Vector3 GetScaleInAreaKeepAspect( Sprite sprite, Vector2 rectSize )
	{
		// This repeats the size calculation, and the Vector2 result becomes a Vector3 with z set
		// to 0.
		if( sprite == null ) return (Vector3)rectSize;

		// スプライトのサイズサイズ
		Vector2 defaultSize = GraphicsUtils.GetDefaultPixelSize( sprite );
		
		// スプライトのサイズを割ってしまう。
		if( defaultSize.x <= 0 || defaultSize.y <= 0 )
		{
			return Vector2.zero;
		}

		// 表示エリアのアスペクト比計算
		float widthRate = rectSize.x / defaultSize.x;
		float heightRate = rectSize.y / defaultSize.y;

		// 縦横比維持
		if( widthRate < heightRate )
		{
			rectSize.y = defaultSize.y * widthRate;
		}
		else
		{
			rectSize.x = defaultSize.x * heightRate;
		}

		return rectSize;
	}
	
	// スクリーンショットの取得
	public static void ScreenToTexture2D(System.Action<Texture2D> callback)
	{
		// The coroutine runs on the AppSystemManager singleton, so this method returns before the
		// capture happens.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnScreenToTexture2D(callback));
	}

	static IEnumerator OnScreenToTexture2D(System.Action<Texture2D> callback)
	{
		// ReadPixels needs the finished frame, so the capture waits until rendering is done.
		yield return new WaitForEndOfFrame();
		// The texture has RGB24 format with no mipmaps and matches the full screen size; the
		// callback receives it and owns it from then on.
		Texture2D texture = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
		texture.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
		texture.Apply();
		
		if(callback != null)
			callback(texture);
	}

	// ガウスブラー
	// Texture2D はreadable のみ受け付ける
	public static void BlurTexture( float sig, ref Texture2D tex )
	{
		// チェック
		if( tex == null ) return;
		if( sig <= 0 ) return;

		// テクスチャサイズ
		int wh = tex.width;
		int ht = tex.height;
		
		// フィルタサイズ
		int filterSize = (int)( Mathf.Ceil( 3 * sig ) * 2 + 1 );
		// The kernel covers three sigma on each side: a sigma of 1 gives ceil(3) * 2 + 1 = 7 taps
		// centred on index 3.
		if( filterSize <= 0 ) return;

		// 計算用
		int center = ( filterSize - 1 ) / 2;
		if( center <= 0 ) return;
		
		float[] filter = new float[filterSize];

		// 計算の平滑化係数
		float u = 2 * sig * sig;
		float m = Mathf.Sqrt( u * Mathf.PI );

		// 重み作成
		for( int i = 0; i < filterSize; i++ )
		{
			int d = ( i - center ) * ( i - center );
			// Each weight is exp(-d / 2σ²) / sqrt(2πσ²), where d is the squared distance from the
			// centre tap.
			filter[i] = ( Mathf.Exp( - d / u ) / m );
		}

		// ピクセル情報取得
		Color[] src = tex.GetPixels(0);
		Color[] dst0 = new Color[src.Length];
		Color[] dst1 = new Color[src.Length];

		Log.i("@@ src :" + src.Length + "(" + wh + "," + ht + ") wm=" + filterSize );
		// 縦方向
		for ( int x = 0; x < wh; x++ )
		{
			for ( int y = 0; y < ht; y++ )
			{
				Color pixel = new Color( 0, 0, 0, 0 );
				// それぞれのピクセルに重みを設定
				for ( int i = 0; i < filterSize; i++ )
				{
					int tmpY = y + i - center;
					// Taps that fall outside the texture are skipped.
					if( tmpY < 0 || tmpY >= ht ) continue;

					float weight = filter[i];
					pixel += weight * src[x + tmpY * wh];
				}

				dst0[x + y * wh] = pixel; 
			}
		}

		// 縦に変換した画像を横方向
		for ( int x = 0; x < wh; x++ )
		{
			for ( int y = 0; y < ht; y++ )
			{
				Color pixel = new Color( 0, 0, 0, 0 );

				for ( int i = 0; i < filterSize; i++ )
				{
					int tmpX = x + i - center;
					if( tmpX < 0 || tmpX >= wh ) continue;

					float weight = filter[i];
					// The horizontal pass reads from the vertically blurred buffer, so the two 1D
					// passes together form the 2D blur.
					pixel += weight * dst0[tmpX  + y * wh];
				}

				dst1[x + y * wh] = pixel; 
			}
		}

		// ピクセル情報出力
		tex.SetPixels( dst1 );
		tex.Apply();
	}

	// テクスチャファイル保存
	public static void SaveTextureToTemporaryFolder( Texture2D tex, string fileName )
	{
		// 保存先のパス
		string path = Application.temporaryCachePath + "/" + fileName + ".png";

		// PNGファイルに変換
		byte[] png = tex.EncodeToPNG();

		// png ファイルを保存する
		File.WriteAllBytes( path, png );
	}

	// テクスチャファイル削除
	public static void DeleteTextureFromTemporaryFolder( string fileName )
	{
		// 保存先のパス
		string path = Application.temporaryCachePath + "/" + fileName + ".png";

		// 存在していたら消す
		if( File.Exists(path) == true )
		{
			File.Delete( path );
		}
	}
}
