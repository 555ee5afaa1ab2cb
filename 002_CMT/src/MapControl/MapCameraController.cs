/*
 * Drives an orthographic map camera each frame from mouse or touch input, and from scripted pans
 * and zooms. Init stores the view wrapper, sets up the map rectangles and creates the first
 * controller; MCCUpdate must then be called every frame. MCCUpdate runs a pending ForceMoveTo or
 * ForceScaleTo animation instead of input. Otherwise it swaps playerController for a
 * MoveController or ScaleController on a new press and steps it until it reports IsEnd. The
 * controllers read the public tuning fields, touch marks and CameraViewSize back through this
 * object, and a separate double-tap detector animates the zoom back to the default size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MapControl
{
    public class MapCameraController : MonoBehaviour
    {
        /// <summary>
        /// Inertia after a drag starts at Move_InertiaForce times the squared length of the last
        /// per-frame move, capped at Move_MaxInertiaSpeed, and then drops by Move_Deceleration per
        /// second (see MoveController.OnMouseUp).
        /// </summary>
        public float						Move_MaxInertiaSpeed = 30.0f;
        public float						Move_InertiaForce = 30.0f;
        public float						Move_Deceleration = 5.0f;
        /// <summary>
        /// Scale_Mul multiplies the per-frame change in pinch distance, measured in screen pixels,
        /// before it is added to the orthographic size, which ScaleController clamps to
        /// [Scale_MinSize, Scale_MaxSize].
        /// </summary>
        public float						Scale_Mul = 1.0f;
        public float						Scale_MinSize = 3;
        public float						Scale_MaxSize = 12.0f;
        /// <summary>
        /// When false, MCCUpdate ignores all input, but forced moves and scales still run.
        /// </summary>
        public bool                         IsActive = true;

        /// <summary>
        /// Controller for the current gesture; it is null until Init, so MCCUpdate must not run
        /// before Init.
        /// </summary>
        private BaseController              playerController;
        public CameraViewSize               CameraViewSize { get; private set; }

        /// <summary>
        /// Raised once per frame while playerController has not ended, after it has moved or scaled
        /// the camera.
        /// </summary>
        public NoParameterDel               OnMoveEvent;
        /// <summary>
        /// Optional markers placed under the pointer; touchMark2 is used only while scaling, and
        /// symmetryTouchMark is activated by a new gesture only while IsEnableSymmetryMark is set.
        /// </summary>
        public GameObject                   touchMark1 = null;
        public GameObject                   touchMark2 = null;
        public GameObject                   symmetryTouchMark = null;
        public GameObject                   centerLine = null;
        private bool                        isShow = false;

        /// <summary>
        /// A press and release within 0.5 s counts as a tap. Movement beyond 32 screen pixels on
        /// either axis, or more than 0.5 s idle, resets the count. A double tap animates back to
        /// the default size over 0.5 s.
        /// </summary>
        private const float                 TAP_TIME_LIMIT = 0.5f;
        private const float                 TAP_MOVE_LIMIT = 32.0f;
        private const float                 TAP_SCALE_TIME = 0.5f;
        /// <summary>
        /// Tap state shared by the PC and mobile checks and cleared by ResetDoubleTapState; times
        /// come from Time.realtimeSinceStartup, so they are unaffected by Time.timeScale.
        /// </summary>
        private int                         m_TapCount = 0;
        private float                       m_PressedTime = 0.0f;
        private float                       m_ReleasedTime = 0.0f;
        private Vector2                     m_PressedPos = Vector2.zero;
        private string                      android_Memory = string.Empty;

        /// <summary>
        /// Areas tested by IsInRect; CustomAreaRect counts only when the MAP_OPEN_FLAG config value
        /// is positive.
        /// </summary>
        public List<MapRect>                MapRects;
        public MapRect                      CustomAreaRect;

        private bool                        m_IsMarkDebugMode = false;
        /// <summary>
        /// Turning debug mode off hides every mark at once; while it is on, the controllers leave
        /// the marks visible after a gesture ends.
        /// </summary>
        public bool                         IsMarkDebugMode
        {
            get { return m_IsMarkDebugMode; }
            set
            {
                if (value == false)
                {
                    SetActiveMarks(false);
                }
                m_IsMarkDebugMode = value;
            }
        }

        private bool                        m_IsEnableSymmetryMark = false;
        /// <summary>
        /// Setting this also shows or hides centerLine; it only decides whether a newly started
        /// gesture activates symmetryTouchMark.
        /// </summary>
        public bool                         IsEnableSymmetryMark
        {
            get { return m_IsEnableSymmetryMark; }
            set
            {
                if (centerLine != null)
                {
                    centerLine.SetActive(value);
                }
                m_IsEnableSymmetryMark = value;
            }
        }

        /// <summary>
        /// Each of these clears its own field in its completion callback, and while either one is
        /// set MCCUpdate skips all input.
        /// </summary>
        private ForceMoveTo                 forceMoveTo = null;
        private ForceScaleTo                forceScaleTo = null;

        /// <summary>
        /// Must run before MCCUpdate. When the tester flag is on, every rectangle is drawn in
        /// magenta before the rectangles are initialized. It then hides all marks and starts with a
        /// plain BaseController, which stays in place until the first press replaces it.
        /// </summary>
        public void Init(CameraViewSize cameraViewSize, TextMesh copyright = null)
        {
            this.CameraViewSize = cameraViewSize;
            _copyright = copyright;

            if (MapTester.Instance.IsShowCameraRect)
            {
                for (int i = 0; i < MapRects.Count; ++i)
                {
                    VisualTest.AddRectXY(MapRects[i].RectRange, 7777, Color.magenta);
                }
                VisualTest.AddRectXY(CustomAreaRect.RectRange, 7777, Color.magenta);
            }

            for (int i = 0; i < MapRects.Count; ++i)
            {
                MapRects[i].Init();
            }
            CustomAreaRect.Init();

            if (touchMark1 != null) { touchMark1.SetActive(false); }
            if (touchMark2 != null) { touchMark2.SetActive(false); }
            if (symmetryTouchMark != null) { symmetryTouchMark.SetActive(false); }

            playerController = new BaseController(this.CameraViewSize.Camera, this);
            this.IsEnableSymmetryMark = false;
        }

        /// <summary>
        /// Returns every MapRect that contains pos, in list order, followed by CustomAreaRect when
        /// the area is open and contains pos; an empty array means pos lies outside all of them.
        /// </summary>
        public MapRect[] IsInRect(Vector2 pos)
        {
            List<MapRect> list = new List<MapRect>();
            for (int i = 0; i < MapRects.Count; ++i)
            {
                if (MapRects[i].IsInRect(pos))
                {
                    list.Add(MapRects[i]);
                }
            }

            if (ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_OPEN_FLAG) > 0 &&
                CustomAreaRect.IsInRect(pos))
            {
                list.Add(CustomAreaRect);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns false whenever MAP_OPEN_FLAG is zero or less, whatever pos is.
        /// </summary>
        public bool IsInCustomArea(Vector2 pos)
        {
            if (ConfigMasterData.GetConfigValue(ConfigMasterData.ConfigDefine.MAP_OPEN_FLAG) > 0)
            {
                return CustomAreaRect.IsInRect(pos);
            }
            return false;
        }

        /// <summary>
        /// Not a Unity message, so it runs only when something calls it each frame. The order of
        /// priority is forced move, then forced scale, then input, and only one of these runs per
        /// call.
        /// </summary>
        public void MCCUpdate()
        {
            // return to move camera to area now.
            if (forceMoveTo != null)
            {
                forceMoveTo.Update();
                return;
            }

            if( forceScaleTo != null )
            {
                forceScaleTo.Update();
                return;
            }

            // block all input if enable flag is false.
            if (IsActive == false)
            {
                return;
            }

            // The input handlers may swap playerController first, so a controller created this
            // frame gets its first Update in the same call.
            if (Application.isMobilePlatform == true)
            {
                MobileInputUpdate();
            }
            else
            {
                PCInputUpdate();
            }

            // Once a controller sets IsEnd it is no longer updated, but it stays assigned until
            // the next press replaces it.
            if (playerController.IsEnd == false)
            {
                playerController.Update();
                if (OnMoveEvent != null)
                {
                    OnMoveEvent();
                }

                // While a gesture runs, each active mark gets a uniform scale of cameraOrtSizePrec
                // every frame.
                Vector3 scale = Vector3.one * CameraViewSize.cameraOrtSizePrec;
                if (touchMark1 != null && touchMark1.activeSelf == true)
                {
                    touchMark1.transform.localScale = scale;
                }
                if (touchMark2 != null && touchMark2.activeSelf == true)
                {
                    touchMark2.transform.localScale = scale;
                }
                if (symmetryTouchMark != null && symmetryTouchMark.activeSelf == true)
                {
                    symmetryTouchMark.transform.localScale = scale;
                }
            }
        }

        /// <summary>
        /// A null target logs an error and calls onMoveOver at once, so a caller waiting on the
        /// callback still continues. Otherwise the animation's callback clears forceMoveTo first,
        /// so input resumes on the next MCCUpdate, and then fires onMoveOver once.
        /// </summary>
        public void ForceMoveTo(CameraTarget cameraTarget, float delay = 0.5f, float lerp = 0.1f, NoParameterDel onMoveOver = null)
        {
            if (cameraTarget == null)
            {
                Log.e("ForceMoveTo CameraTarget = null Error!");

                if (onMoveOver != null)
                {
                    onMoveOver();
                }
                onMoveOver = null;
                return;
            }

            forceMoveTo = new ForceMoveTo(this.CameraViewSize.Camera, cameraTarget.Size, cameraTarget.Pos, delay, lerp,()=>
            {
                forceMoveTo = null;

                if (onMoveOver != null)
                {
                    onMoveOver();
                    onMoveOver = null;
                }
            });
        }

        /// <summary>
        /// Replaces any running forced scale; the animation's callback clears forceScaleTo, so
        /// input resumes afterwards.
        /// </summary>
        public void ForceScaleTo(float size, float time, NoParameterDel onMoveOver = null)
        {
            forceScaleTo = new ForceScaleTo(this.CameraViewSize.Camera, size, time, () =>
            {
                forceScaleTo = null;
            });
        }

        /// <summary>
        /// Jumps without animation and keeps the camera's current z. A size of zero or below,
        /// including the default -1, leaves the orthographic size unchanged.
        /// </summary>
        public void ForceMoveToImmediate(Vector3 wpos, float size = -1.0f)
        {
            var newPos = new Vector3(wpos.x, wpos.y, this.CameraViewSize.Camera.transform.position.z);
            this.CameraViewSize.Camera.transform.position = newPos;

            if (size > 0.0f)
            {
                this.CameraViewSize.Camera.orthographicSize = size;
            }
        }

        /// <summary>
        /// While the current controller has IsCanEnd false (a ScaleController until its gesture
        /// ends), no new controller starts and the double-tap check is skipped too. Ctrl+left-click
        /// begins a scale gesture and a plain left-click begins a drag; each press discards the
        /// previous controller, including one that is still coasting.
        /// </summary>
        private void PCInputUpdate()
        {
			if( playerController.IsCanEnd == false ) {
				return;
			}

            if (Input.GetKey(KeyCode.LeftControl) &&
                Input.GetMouseButtonDown(0) == true)
            {
                playerController = new ScaleController(this.CameraViewSize.Camera, this);
            }
            else if (Input.GetMouseButtonDown(0) == true)
            {
                playerController = new MoveController(this.CameraViewSize.Camera, this);
            }

            PCDoubleTapCheck();
        }

        /// <summary>
        /// Example: a press at 10.0 s and release at 10.2 s gives one tap; a press at 10.4 s and
        /// release at 10.6 s gives two. If the size is then more than 0.1 away from the default, a
        /// 0.5 s zoom back starts, and the state resets either way.
        /// </summary>
        private void PCDoubleTapCheck()
        {
            if (IsTouchUI() == true) {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                m_PressedTime = Time.realtimeSinceStartup;
                m_PressedPos = Input.mousePosition;

            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_ReleasedTime = Time.realtimeSinceStartup;

                float time = m_ReleasedTime - m_PressedTime;
                if (time <= TAP_TIME_LIMIT)
                {
                    ++m_TapCount;
                }


                if (m_TapCount >= 2)
                {
                    // The 0.1 tolerance means no animation starts when the camera is already at,
                    // or very near, the default size.
                    float size = Mathf.Abs(this.CameraViewSize.DefaultOrthographicSize - this.CameraViewSize.orthographicSize);
                    if (size > 0.1f)
                    {
                        this.ForceScaleTo(this.CameraViewSize.DefaultOrthographicSize, TAP_SCALE_TIME, () =>
                        {
                            forceScaleTo = null;
                        });
                    }
                    ResetDoubleTapState();
                }
            }
            else
            {
                // Only frames with neither a press nor a release reach here, so this measures idle
                // time since the later of the two events.
                float elapsed = Time.realtimeSinceStartup - System.Math.Max(m_PressedTime, m_ReleasedTime);
                if (elapsed > TAP_TIME_LIMIT)
                {
                    ResetDoubleTapState();
                }

                if (Input.GetMouseButton(0))
                {
                    float moveX = Mathf.Abs(Input.mousePosition.x - m_PressedPos.x);
                    float moveY = Mathf.Abs(Input.mousePosition.y - m_PressedPos.y);

                    if (moveX > TAP_MOVE_LIMIT || moveY > TAP_MOVE_LIMIT)
                    {
                        ResetDoubleTapState();
                    }
                }
            }
        }


        /// <summary>
        /// Two touches start a ScaleController unless one is already running. One touch starts a
        /// MoveController only on the frame the touch begins, so a held finger keeps the current
        /// controller.
        /// </summary>
        private void MobileInputUpdate()
        {
			if( playerController.IsCanEnd == false ) {
				return;
			}

			// A finished ScaleController counts as replaceable, so lifting two fingers and putting
			// them down again starts a fresh pinch.
			if( ( ( playerController is ScaleController ) == false || playerController.IsEnd == true ) && Input.touchCount == 2 ) {
                playerController = new ScaleController(this.CameraViewSize.Camera, this);
			}
			else if( Input.touchCount == 1 ) {
				if( Input.GetTouch( 0 ).phase == TouchPhase.Began ) {
					playerController = new MoveController( this.CameraViewSize.Camera, this );
				}
			}

            MobileDoubleTapCheck();
        }


        /// <summary>
        /// Uses the same tap counting as the PC check, except that any second finger cancels it.
        /// The idle and movement resets run only on frames where the single touch neither began nor
        /// ended, or where there is no touch.
        /// </summary>
        private void MobileDoubleTapCheck()
        {
            if (IsTouchUI() == true)
            {
                return;
            }

            if (Input.touchCount >= 2)
            {
                ResetDoubleTapState();
                return;
            }
            else if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    m_PressedTime = Time.realtimeSinceStartup;
                    m_PressedPos = Input.GetTouch(0).position;
                    return;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    m_ReleasedTime = Time.realtimeSinceStartup;

                    float time = m_ReleasedTime - m_PressedTime;
                    if (time <= TAP_TIME_LIMIT)
                    {
                        ++m_TapCount;
                    }

                    if (m_TapCount >= 2)
                    {
                        float size = Mathf.Abs(this.CameraViewSize.DefaultOrthographicSize - this.CameraViewSize.orthographicSize);
                        if (size > 0.1f)
                        {
                            this.ForceScaleTo(this.CameraViewSize.DefaultOrthographicSize, TAP_SCALE_TIME, () =>
                            {
                                forceScaleTo = null;
                            });
                        }
                        ResetDoubleTapState();
                    }
                    return;
                }
            }

            {
                float elapsed = Time.realtimeSinceStartup - System.Math.Max(m_PressedTime, m_ReleasedTime);
                if (elapsed > TAP_TIME_LIMIT)
                {
                    ResetDoubleTapState();
                }

                if (Input.touchCount == 1)
                {
                    float moveX = Mathf.Abs(Input.GetTouch(0).position.x - m_PressedPos.x);
                    float moveY = Mathf.Abs(Input.GetTouch(0).position.y - m_PressedPos.y);

                    if (moveX > TAP_MOVE_LIMIT || moveY > TAP_MOVE_LIMIT)
                    {
                        ResetDoubleTapState();
                    }
                }
            }
        }

        /// <summary>
        /// Zeroed times make the next idle check see a large elapsed time, which only triggers
        /// another harmless reset.
        /// </summary>
        private void ResetDoubleTapState()
        {
            m_TapCount = 0;
            m_PressedTime = 0;
            m_ReleasedTime = 0;

            m_PressedPos = Vector2.zero;
        }

        /// <summary>
        /// Keeps each mark at local z 0 after the controllers set its world position.
        /// </summary>
        public void SetLocalPositionZZero()
        {
            if (touchMark1 != null)
            {
                var newPos = touchMark1.transform.localPosition;
                newPos.z = 0.0f;
                touchMark1.transform.localPosition = newPos;
            }

            if (touchMark2 != null)
            {
                var newPos = touchMark2.transform.localPosition;
                newPos.z = 0.0f;
                touchMark2.transform.localPosition = newPos;
            }

            if (symmetryTouchMark != null)
            {
                var newPos = symmetryTouchMark.transform.localPosition;
                newPos.z = 0.0f;
                symmetryTouchMark.transform.localPosition = newPos;
            }
        }

        public void SetActiveMarks(bool active)
        {
            if (touchMark1 != null)
            {
                touchMark1.SetActive(active);
            }

            if (touchMark2 != null)
            {
                touchMark2.SetActive(active);
            }

            if (symmetryTouchMark != null)
            {
                symmetryTouchMark.SetActive(active);
            }
        }

        void OnGUI()
        {
        }

        /// <summary>
        /// Treats any open popup window as covering the screen. Otherwise it asks the EventSystem
        /// whether the mouse pointer (-1) or touches 0 to 2 are over a UI object; with no
        /// EventSystem, nothing counts as UI.
        /// </summary>
        private bool IsTouchUI()
        {
            if( SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow() ) {
				return true;
			}

            if (EventSystem.current == null)
            {
                return false;
            }
            return  EventSystem.current.IsPointerOverGameObject(-1) ||
                    EventSystem.current.IsPointerOverGameObject(0) ||
                    EventSystem.current.IsPointerOverGameObject(1) ||
                    EventSystem.current.IsPointerOverGameObject(2);
        }

        private TextMesh         _copyright;
        private RenderTexture    _ssTexture;
        public void TakeScreenShot()
        {
            if (_copyright != null)
            {
                Vector3 pos = _copyright.transform.localPosition;
                pos.y = -this.CameraViewSize.orthographicSize + this.CameraViewSize.orthographicSize * 0.025f;
                _copyright.transform.localPosition = pos;
                _copyright.characterSize = this.CameraViewSize.orthographicSize * 0.01f;
                _copyright.gameObject.SetActive(true);
            }

            if (_ssTexture == null)
            {
                _ssTexture = new RenderTexture(Screen.width, Screen.height, 0);
            }

            this.CameraViewSize.RenderTexture = _ssTexture;

            // ReadPixels copies from the active render texture, so the target is made active
            // around Render and ReadPixels, and the previous one is restored afterwards.
            RenderTexture lastActiveRT = RenderTexture.active;
            RenderTexture.active = _ssTexture;
            this.CameraViewSize.Camera.Render();
            
            Texture2D image = new Texture2D(_ssTexture.width, _ssTexture.height, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            // Apply pushes the copied pixels into the texture before it is saved.
            image.Apply();
            
            RenderTexture.active = lastActiveRT;

            this.CameraViewSize.RenderTexture = null;
            if (_copyright != null)
            {
                _copyright.gameObject.SetActive(false);
            }

            GraphicsUtils.SaveTextureToTemporaryFolder(image, "ScreenShot");
        }

        /// <summary>
        /// Removes the file that TakeScreenShot saved under the same name.
        /// </summary>
        public void DeleteScreenShot()
        {
            GraphicsUtils.DeleteTextureFromTemporaryFolder("ScreenShot");
        }
    }
}
