/*
 * Works out, once and on demand, a virtual screen size by scaling the device resolution against a
 * 640x1136 reference, plus any top and bottom letterbox. It also maps canvas layer ids to the
 * sorting layer names set on the singleton's inspector array. Every static screen property calls
 * CheckScreenSize, and the m_IsInitialize flag makes the calculation run only until Release clears
 * that flag. Start forces the calculation as soon as the object starts. The results are static, so
 * they are shared regardless of which instance is alive.
 */
using UnityEngine;

public class DisplaySetting : SingletonMonoBehaviour<DisplaySetting>
{
	// 表示レイヤーID
	public enum CanvasLayerId
	{
		Layer_3D			//	3Dセーフティーエリア枠との重複禁止レイヤー
	,	Layer_3DParticle	//	3Dセーフティーエリア枠との重複禁止だがビューポート上に置かれるパーティクル用レイヤー
	,	Layer_UI			//	セーフティーエリア枠内UIレイヤー
	,	Layer_UIParticle	//	セーフティーエリア枠内ユーザーエフェクト
	,	Layer_System		//	セーフティーエリア枠外UI
	}

	[System.Serializable]
	public class LayerIdToSortingLayerName
	{
		public CanvasLayerId LayerId;
		[Header("実際に定義しているSortingLayer名を入力して下さい")]
		public string SortingLayerName;
	}

	protected const float BASE_SCREEN_WIDTH = 640f;
	protected const float BASE_SCREEN_HEIGHT = 1136f;
	private const string DEFAULT_SORTING_LAYER_NAME = "Default";

	[SerializeField] private LayerIdToSortingLayerName[] m_LayerIdToSortingLayerNames = null;

	// 過チェック防止用
	private static bool m_IsInitialize = false;
	/// <summary>
	/// This starts at the reference size and is overwritten on the first check.
	/// </summary>
	private static Vector2 m_ScreenSize = new Vector2( BASE_SCREEN_WIDTH, BASE_SCREEN_HEIGHT );
	private static Vector2 m_ScreenLetterBoxSize = Vector2.zero;
	private static float m_ScreenAspect = 1f;
	private static bool m_IsScreenAspectHeight = true;

	public static int ScreenWidth 
	{
		get
		{
			CheckScreenSize();
			return (int)m_ScreenSize.x;
		}
	}
	public static int ScreenHeight 
	{
		get
		{
			CheckScreenSize();
			return (int)m_ScreenSize.y;
		}
	}
	public static int LetterBoxWidth 
	{
		get
		{
			CheckScreenSize();
			// Only the y component of the letterbox is ever set here, so this stays 0.
			return (int)m_ScreenLetterBoxSize.x;
		}
	}
	public static int LetterBoxHeight 
	{
		get
		{
			CheckScreenSize();
			return (int)m_ScreenLetterBoxSize.y;
		}
	}
	public static int TotalScreenWidth
	{
		get
		{
			return ( ScreenWidth + LetterBoxWidth );
		}
	}
	public static int TotalScreenHeight
	{
		get
		{
			// The shift doubles the band so that both the top and bottom bands are counted; in the
			// 1280x2400 example, this gives 1136 + 64 = 1200.
			return ( ScreenHeight + ( LetterBoxHeight << 1 ) );
		}
	}
	public static float ScreenAspect
	{
		get
		{
			CheckScreenSize();
			return m_ScreenAspect;
		}
	}
	public static bool IsScreenAspectHeight
	{
		get
		{
			CheckScreenSize();
			return m_IsScreenAspectHeight;
		}
	}

	// 解像度のチェック
	private static void CheckScreenSize()
	{
		if( m_IsInitialize == true ) return;
		m_IsInitialize = true;

		float heightRate = Screen.height / BASE_SCREEN_HEIGHT; 
		// Whichever axis has the smaller growth over the reference picks the scale, so that axis
		// maps exactly onto the reference.
		float widthRate = Screen.width / BASE_SCREEN_WIDTH; 

		// 基準になる倍率の計算
		if( heightRate <= widthRate )
		{
			m_ScreenAspect = BASE_SCREEN_HEIGHT / Screen.height;
		}
		else
		{
			// Example: for a 1280x2400 screen, widthRate is 2 and heightRate is about 2.11, so the
			// aspect is 640/1280 = 0.5, which gives 640x1200.
			m_ScreenAspect = BASE_SCREEN_WIDTH / Screen.width;
		}

		// 画面サイズからスケール倍率を計算
		int tmpScreenWidth = Mathf.CeilToInt( Screen.width * m_ScreenAspect );
		// Adding the low bit rounds odd sizes up: 641 becomes 642 and 640 stays 640.
		tmpScreenWidth += tmpScreenWidth & 0x01; // 奇数の場合は偶数にして入る
		int tmpScreenHeight = Mathf.CeilToInt( Screen.height * m_ScreenAspect );
		tmpScreenHeight += tmpScreenHeight & 0x01; // 奇数の場合は偶数にして入る

		// サイズ設定
		m_ScreenSize.x = tmpScreenWidth;
		m_ScreenSize.y = tmpScreenHeight;

		m_ScreenLetterBoxSize = Vector2.zero;

		// 端末が対応比率より画面比が大きければそのまま
		// 狭ければ差分の黒帯を入れる
		m_IsScreenAspectHeight = true;

		// A 1536x2048 screen scales by 1136/2048 to 852x1136 and gets no band, while 1200 gives
		// (1200 - 1136) * 0.5 = 32 per side and a height of 1136.
		if( m_ScreenSize.y > BASE_SCREEN_HEIGHT )
		{
			int tmpLetterBoxSize = (int)( ( m_ScreenSize.y - BASE_SCREEN_HEIGHT ) * 0.5f );
			if( tmpLetterBoxSize > 0 )
			{
				m_ScreenLetterBoxSize.y = tmpLetterBoxSize;
				m_ScreenSize.y -= ( tmpLetterBoxSize << 1 );

				m_IsScreenAspectHeight = false;
			}
		}

		Log.i("DisplaySetting:CheckScreenSize(" + m_ScreenSize.x + "-" + m_ScreenSize.y + " x " + m_ScreenAspect + ", " + m_IsScreenAspectHeight + ")");
	}

	// レイヤーIDからレイヤー名を取得
	public static string GetSortingLayerName( CanvasLayerId layerId )
	{
		// The name "Default" is the fallback for a missing instance, a null array, no match or an
		// empty name.
		if( SingletonMonoBehaviour<DisplaySetting>.GetInstance() == null ) return DEFAULT_SORTING_LAYER_NAME;

		LayerIdToSortingLayerName[] datas = SingletonMonoBehaviour<DisplaySetting>.GetInstance().m_LayerIdToSortingLayerNames;
		if( datas == null ) return DEFAULT_SORTING_LAYER_NAME;

		for( int i = 0, max = datas.Length; i < max; ++i )
		{
			// Null entries are skipped, and the first entry with a matching id wins if ids repeat.
			if( datas[i] == null ) continue;

			// 同じだったら
			if( datas[i].LayerId == layerId )
			{
			    if( string.IsNullOrEmpty(datas[i].SortingLayerName) ) return DEFAULT_SORTING_LAYER_NAME;
                return datas[i].SortingLayerName;
			}
		}

		return DEFAULT_SORTING_LAYER_NAME;
	}
	
	// レイヤ名からレイヤIDを取得
	public static CanvasLayerId GetCanvasLayerId( string layerName )
	{
		LayerIdToSortingLayerName[] datas = SingletonMonoBehaviour<DisplaySetting>.GetInstance().m_LayerIdToSortingLayerNames;
		if( datas == null ) return CanvasLayerId.Layer_3D;

		// Layer_3D is the fallback for every miss, and the match uses an ordinal, case-sensitive
		// string comparison, with the first hit winning.
		if( string.IsNullOrEmpty( layerName ) == true ) return CanvasLayerId.Layer_3D;

		for( int i = 0, max = datas.Length; i < max; ++i )
		{
			if( datas[i] == null ) continue;
			
			if( string.IsNullOrEmpty( datas[i].SortingLayerName ) == true ) continue;

			// 同じだったら
			if( datas[i].SortingLayerName.Equals( layerName ) == true )
			{
				return datas[i].LayerId;
			}
		}
		
		return CanvasLayerId.Layer_3D;
	}

	protected override void Initialize()
	{
	}

	protected override void Release()
	{
		// Clearing the flag makes the next property access recompute the screen values.
		m_IsInitialize = false;
	}

	private void Start()
	{
		CheckScreenSize();
	}
}
