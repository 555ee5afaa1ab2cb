/*
 * Base for the map camera input controllers. It holds the camera and the map controller and
 * converts screen positions to points on the map plane.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MapControl
{
	/// <summary>
	/// マップカメラの入力コントローラーの基底（MoveController / ScaleController）。
	/// そのまま使うと何もしない待機用で、最初の Update で終了する。
	/// </summary>
	public class BaseController
	{
		protected Camera camera;
		protected MapCameraController mc;

		/// <summary>操作が終わったか（終わると MapCameraController は Update を呼ばなくなる）</summary>
		public bool IsEnd { get; protected set; }

		/// <summary>新しい操作に切り替えてよいか</summary>
		public bool IsCanEnd { get; protected set; }

		public BaseController(Camera _camera, MapCameraController mapController)
		{
			camera = _camera;
			mc = mapController;
			IsEnd = false;
			IsCanEnd = true;
		}

		public virtual void Update()
		{
			// The base handles no input, so it ends on its first Update.
			IsEnd = true;
		}

		/// <summary>スクリーン座標をマップ平面（z=0）のワールド座標にする</summary>
		protected Vector3 GetWorldPos(Vector3 screenPos)
		{
			// Using the camera's distance to z=0 as the depth puts the converted point on the map
			// plane, and z is then forced to 0.
			screenPos.z = Mathf.Abs(camera.transform.position.z);
			Vector3 world = camera.ScreenToWorldPoint(screenPos);
			world.z = 0f;
			return world;
		}

		/// <summary>画面中央の縦線で左右反転した位置のワールド座標（対称表示用）</summary>
		protected Vector3 GetSymmetryWorldPos(Vector3 screenPos)
		{
			// For example, on a 1080-wide screen x 100 becomes 980.
			screenPos.x = Screen.width - screenPos.x;
			return GetWorldPos(screenPos);
		}

		/// <summary>ポップアップ表示中か、ポインタ（マウスと3本目までの指）がUIの上にあるか</summary>
		protected bool IsTouchUI()
		{
			// Any open popup counts as touching UI, whatever the pointer is doing.
			if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
			{
				return true;
			}
			EventSystem es = EventSystem.current;
			if (es == null)
			{
				return false;
			}
			for (int pointerId = -1; pointerId <= 2; ++pointerId)
			{
				if (es.IsPointerOverGameObject(pointerId))
				{
					return true;
				}
			}
			return false;
		}
	}
}
