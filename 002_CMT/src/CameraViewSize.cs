/*
 * Tracks the world rectangle seen by the map camera and keeps the camera inside the map. The
 * constructor records the starting orthographic size and the screen aspect. Update must run before
 * any clamp, because it rebuilds Rect from the current zoom and the clamp methods read their half
 * extents from Rect. Clamp uses ClampByAllArea, which pulls corners that fall off the map back
 * into rectangles they were last inside and fires the custom-area enter and leave callbacks. Once
 * SaveByCustomArea is set, Clamp uses ClampByCustomArea instead, which pulls corners into the
 * custom area's rectangle.
 */
using UnityEngine;
using System;
using MapControl;

public class CameraViewSize
{
	private Camera main_camera;	// 地形描画用の基準カメラ

	private float viewWidth;
	private float viewHeight;
	public float cameraOrtSizePrec { get; private set; }
	private float def_orthographicSize;			// 初期化時のズーム値
	public Rect BigRect;
	public Rect Rect;

	private class CornerInfo
	{
		public MapRect[] LastMapRects;
	}

	/// <summary>
	/// Holds one entry per corner, indexed by CornerType. Each entry keeps the rectangles its
	/// corner was last found inside and stays null until that corner first lands in one.
	/// </summary>
	private CornerInfo[]	_cornerInfo = new CornerInfo[(int)CornerType.CornerNum];

	private enum CornerType
	{
		UpperLeft,
		UpperRight,
		LowerLeft,
		LowerRight,
		CornerNum,
	}

	private bool _isInCustomArea;
	private Action _onCustomAreaIn;
	private Action _onCustomAreaOut;

	/// <summary>
	/// When true, Clamp confines the camera to the custom area instead of the whole map.
	/// </summary>
	private bool _savedByCustomArea;

	public CameraViewSize(Camera main_camera, Action onCustomAreaIn = null, Action onCustomAreaOut = null)
	{
		this.main_camera = main_camera;
		cameraOrtSizePrec = 1.0f;						// カメラのズーム率

		def_orthographicSize = this.main_camera.orthographicSize;

		// The view size is fixed here and never recomputed. For example, orthographicSize 5 on a
		// 1920x1080 screen gives viewHeight 10 and viewWidth about 17.78.
		float aspect = (float)Screen.width / (float)Screen.height;
		float viewHeight = main_camera.orthographicSize * 2;
		this.viewWidth = viewHeight * aspect;
		this.viewHeight = viewHeight;

		for(int i = 0; i < _cornerInfo.Length; ++i)
		{
			_cornerInfo[i] = new CornerInfo();
		}
		_isInCustomArea = false;

		_onCustomAreaIn = onCustomAreaIn;
		_onCustomAreaOut = onCustomAreaOut;

		_savedByCustomArea = false;
	}

	public Camera Camera
	{
		get
		{
			return main_camera;
		}
	}

	public float orthographicSize
	{
		get
		{
			return main_camera.orthographicSize;
		}
	}

	public RenderTexture RenderTexture
	{
		set
		{
			main_camera.targetTexture = value;
		}
	}

	public float DefaultOrthographicSize
	{
		get
		{
			return def_orthographicSize;
		}
	}

	public bool SaveByCustomArea
	{
		set
		{
			_savedByCustomArea = value;
		}
	}

	public void Update()
	{
		// Gives the zoom ratio: orthographicSize 10 against a starting 5 gives 2, which doubles
		// both view dimensions.
		cameraOrtSizePrec = main_camera.orthographicSize / def_orthographicSize;

		// BigRect is the view grown by 11 world units in each dimension.
		var bigWidth = viewWidth * cameraOrtSizePrec + 11f;
		var bigHeight = viewHeight * cameraOrtSizePrec + 11f;
		BigRect = new Rect(main_camera.transform.position.x, main_camera.transform.position.y, bigWidth, bigHeight);

		var width = viewWidth * cameraOrtSizePrec;
		var height = viewHeight * cameraOrtSizePrec;
		Rect = new Rect(main_camera.transform.position.x, main_camera.transform.position.y, width, height);

		// Outlines both rectangles for debugging when the tester flag is on.
		if(MapTester.Instance.IsShowCameraRect)
		{
			VisualTest.AddRectXY(BigRect, 0.001f, 0.1f, Color.yellow);
			VisualTest.AddRectXY(Rect, 0.001f, 0.1f, Color.yellow * 0.9f);
		}
	}

	/**
	 *  カメラの位置制御
	 *  @param mcc マップコントローラー
	 */
	public void Clamp(MapCameraController mcc)
	{
		main_camera.transform.position = Clamp(mcc, main_camera.transform.position);
	}

	/**
	 * カメラの位置制御
	 * @param mcc マップコントローラー
	 * @param newPos 移動先
	 * @return クランプ後の移動先
	 */
	public Vector3 Clamp(MapCameraController mcc, Vector3 newPos, Action<Vector3> onClampedCallback = null)
	{
		if(!_savedByCustomArea)
		{
			return ClampByAllArea(mcc, newPos, onClampedCallback);
		}
		else
		{
			return ClampByCustomArea(mcc, newPos, onClampedCallback);
		}
	}

	/**
	 * カメラの位置制御
	 * @param mcc マップコントローラー
	 * @param newPos 移動先
	 * @return クランプ後の移動先
	 */
	public Vector3 ClampByAllArea(MapCameraController mcc, Vector3 newPos, Action<Vector3> onClampedCallback = null)
	{
		// クランプ対象の座標リスト
		var halfWidth = Rect.width * 0.5f;
		var halfHeight = Rect.height * 0.5f;

		// The corners come from newPos plus or minus the half extents of Rect as last set by
		// Update.
		Vector2[] targetTable = new Vector2[(int)CornerType.CornerNum];
		targetTable[(int)CornerType.UpperLeft] = new Vector2 (newPos.x - halfWidth, newPos.y + halfHeight);
		targetTable[(int)CornerType.UpperRight] = new Vector2 (newPos.x + halfWidth, newPos.y + halfHeight);
		targetTable [(int)CornerType.LowerLeft] = new Vector2 (newPos.x - halfWidth, newPos.y - halfHeight);
		targetTable[(int)CornerType.LowerRight] = new Vector2 (newPos.x + halfWidth, newPos.y - halfHeight);

		var customAreaInCount = 0;
		for (int i = 0; i < (int)CornerType.CornerNum; i++) 
		{
			// 四隅が属する矩形を取得
			MapRect[] rects = mcc.IsInRect(targetTable[i]);	// 座標の属する矩形のリストを取得
			// A corner inside at least one rectangle just refreshes its memory. A corner that has
			// never been inside one is left unclamped.
			if (rects != null && rects.Length > 0) 
			{
				// 属する矩形がある場合のみステータス更新
				_cornerInfo[i].LastMapRects = rects;
			}
			else if(_cornerInfo[i].LastMapRects != null && _cornerInfo[i].LastMapRects.Length > 0) 
			{
				// 属する矩形が無い場合はストックしてある／前回属していた矩形の最も近い点に補正
				var nearPoint = _cornerInfo[i].LastMapRects[0].Clamp(targetTable[i]);	// 指定矩形の最近傍点
				var nearLength = Vector2.Distance(targetTable[i],nearPoint);// 距離
				// The corner snaps to the nearest clamped point among all remembered rectangles. A
				// corner at (12,0) with rectangles spanning x 0..10 and 0..11 moves to (11,0), a
				// distance of 1 rather than 2.
				for(int j = 1; j < _cornerInfo[i].LastMapRects.Length; ++j) 
				{
					var clampPoint = _cornerInfo[i].LastMapRects[j].Clamp (targetTable[i]);
					var length = Vector2.Distance (targetTable[i], clampPoint);
					// 矩形リスト内から視線中心から最も近い座標を特定
					if (length < nearLength) 
					{
						nearPoint = clampPoint;
						nearLength = length;
					}
				}
				// 現在の視線位置の中心から特定した座標までの誤差(ズレ)を求め、その値で視線位置を補正
				var hosei = nearPoint - targetTable[i];
				// The whole view shifts by this corner's correction and all four corners are
				// rebuilt, so later corners are tested at the corrected position. Corners already
				// handled are not checked again after this shift.
				newPos = newPos + new Vector3(hosei.x, hosei.y);	// 視線位置を補正
				// 再計算
				targetTable[0] = new Vector2 (newPos.x - halfWidth, newPos.y + halfHeight);
				targetTable[1] = new Vector2 (newPos.x + halfWidth, newPos.y + halfHeight);
				targetTable[2] = new Vector2 (newPos.x - halfWidth, newPos.y - halfHeight);
				targetTable[3] = new Vector2 (newPos.x + halfWidth, newPos.y - halfHeight);

				// The callback can run once per corrected corner, each time with the position so
				// far.
				if(onClampedCallback != null)
				{
					onClampedCallback(newPos);
				}
			}

			// Counted after any correction for this corner.
			if(mcc.IsInCustomArea(targetTable[i]))
			{
				customAreaInCount++;
			}
		}

		// The view counts as inside the custom area when at least three of the four corners are.
		// The in and out callbacks fire only when that state changes.
		if(customAreaInCount >= 3)
		{
			if(!_isInCustomArea)
			{
				OnCustomAreaIn();
			}
			_isInCustomArea = true;
		}
		else
		{
			if(_isInCustomArea)
			{
				OnCustomAreaOut();
			}
			_isInCustomArea = false;
		}
		return newPos;
	}

	/**
	 * カメラの位置制御
	 * @param mcc マップコントローラー
	 * @param newPos 移動先
	 * @return クランプ後の移動先
	 */
	public Vector3 ClampByCustomArea(MapCameraController mcc, Vector3 newPos, Action<Vector3> onClampedCallback = null)
	{
		// クランプ対象の座標リスト
		var halfWidth = Rect.width * 0.5f;
		var halfHeight = Rect.height * 0.5f;

		Vector2[] targetTable = new Vector2[(int)CornerType.CornerNum];
		targetTable[(int)CornerType.UpperLeft] = new Vector2 (newPos.x - halfWidth, newPos.y + halfHeight);
		targetTable[(int)CornerType.UpperRight] = new Vector2 (newPos.x + halfWidth, newPos.y + halfHeight);
		targetTable [(int)CornerType.LowerLeft] = new Vector2 (newPos.x - halfWidth, newPos.y - halfHeight);
		targetTable[(int)CornerType.LowerRight] = new Vector2 (newPos.x + halfWidth, newPos.y - halfHeight);

		for(int i = 0; i < targetTable.Length; ++i)
		{
			// 四隅が属する矩形を取得
			MapRect[] rects = mcc.IsInRect(targetTable[i]);	// 座標の属する矩形のリストを取得
			// Corner memory is still refreshed here, so ClampByAllArea has current fallbacks after
			// the mode switches back.
			if (rects != null && rects.Length > 0) 
			{
				// 属する矩形がある場合のみステータス更新
				_cornerInfo[i].LastMapRects = rects;
			}
			if(!mcc.IsInCustomArea(targetTable[i])) 
			{
				// Each corner outside the custom area pulls the view by its offset to the nearest
				// point of CustomAreaRect, and the corners are then rebuilt. This mode never fires
				// the in or out callbacks and never changes _isInCustomArea.
				var clampedPoint = mcc.CustomAreaRect.Clamp (targetTable[i]);
				var hosei = clampedPoint - targetTable[i];
				newPos = newPos + new Vector3(hosei.x, hosei.y);	// 視線位置を補正
				targetTable[0] = new Vector2 (newPos.x - halfWidth, newPos.y + halfHeight);
				targetTable[1] = new Vector2 (newPos.x + halfWidth, newPos.y + halfHeight);
				targetTable[2] = new Vector2 (newPos.x - halfWidth, newPos.y - halfHeight);
				targetTable[3] = new Vector2 (newPos.x + halfWidth, newPos.y - halfHeight);

				if(onClampedCallback != null)
				{
					onClampedCallback(newPos);
				}
			}
		}

		return newPos;
	}

	private void OnCustomAreaIn()
	{
		if(_onCustomAreaIn != null)
		{
			_onCustomAreaIn();
		}
	}

	private void OnCustomAreaOut()
	{
		if(_onCustomAreaOut != null)
		{
			_onCustomAreaOut();
		}
	}
}
