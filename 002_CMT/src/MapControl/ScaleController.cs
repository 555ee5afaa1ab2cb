/*
 * Zooms the orthographic camera by the change in distance between two points: two touches on
 * mobile, or on PC a fixed anchor and the mouse while Left Ctrl is held. Each frame, the change
 * from the previous frame's distance times Scale_Mul is added to the orthographic size, which is
 * then clamped to the min and max. The camera position is re-clamped after each change. IsCanEnd
 * stays false until the gesture ends, which stops MapCameraController from starting another
 * controller mid-pinch.
 */
using UnityEngine;

namespace MapControl
{
    public class ScaleController : BaseController
    {
        /// <summary>
        /// Screen positions. On PC, firstFingerPos is the Ctrl-click point and never moves, and a
        /// zero secondFingerPos means no drag point has been set yet.
        /// </summary>
        private Vector3 firstFingerPos;
        private Vector3 secondFingerPos = Vector2.zero;
        private float fingerStartDis;
        private float lastFingerDis;

        Plane plane = new Plane(new Vector3(0, 0, -1), Vector3.zero);

        /// <summary>
        /// On mobile this reads touches 0 and 1, so two touches must exist, which
        /// MapCameraController checks before building it. lastFingerDis starts at the opening pinch
        /// width, so the first frame adds no zoom.
        /// </summary>
        public ScaleController(Camera _camera, MapCameraController mapController) : base(_camera, mapController)
        {
            if (Application.isMobilePlatform == true)
            {
                firstFingerPos = Input.GetTouch(0).position;
                lastFingerDis = Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }
            else
            {
                firstFingerPos = Input.mousePosition;
            }

            if (mc.touchMark1 != null)
            {
                mc.touchMark1.SetActive(true);
                mc.touchMark1.transform.position = GetWorldPos(Input.mousePosition);
            }

            if (mc.touchMark2 != null)
            {
                mc.touchMark2.SetActive(true);
                mc.touchMark2.transform.position = mc.touchMark1.transform.position;
            }

            if (mc.symmetryTouchMark != null && mc.IsEnableSymmetryMark )
            {
                mc.symmetryTouchMark.SetActive(true);
                mc.symmetryTouchMark.transform.position = GetSymmetryWorldPos(Input.mousePosition);
            }
            mc.SetLocalPositionZZero();

            this.IsCanEnd = false;
        }

        public override void Update()
        {
            if (Application.isMobilePlatform == true)
            {
                MobileInputUpdate();
            }
            else
            {
                PCInputUpdate();
            }
        }

        /// <summary>
        /// Releasing Ctrl or pointing at UI ends the gesture. The Ctrl-click that created this
        /// controller still counts as a button-down in the same MCCUpdate call, so the first Update
        /// places the second point at the anchor with a distance of 0.
        /// </summary>
        private void PCInputUpdate()
        {
            if (Input.GetKey(KeyCode.LeftControl) == false || 
                IsTouchUI() == true)
            {
                OnMouseUp();
            }
            else
            {
                if (Input.GetMouseButtonDown(0) == true)
                {
                    secondFingerPos = Input.mousePosition;
                    fingerStartDis = Vector3.Distance(firstFingerPos, secondFingerPos);
                    lastFingerDis = fingerStartDis;
                    if (mc.touchMark2 != null)
                    {
                        mc.touchMark2.transform.position = GetWorldPos(secondFingerPos);
                    }
                }
                else if (Input.GetMouseButton(0) == true && secondFingerPos != Vector3.zero)
                {
                    secondFingerPos = Input.mousePosition;
                    float fingerDis = Vector3.Distance(firstFingerPos, secondFingerPos);
                    // Moving away from the anchor grows the size: going from 20 px to 50 px apart
                    // adds 30 * Scale_Mul, clamped to [Scale_MinSize, Scale_MaxSize].
                    float size = fingerDis - lastFingerDis;
                    lastFingerDis = fingerDis;

                    camera.orthographicSize = Mathf.Clamp(camera.orthographicSize + size * mc.Scale_Mul, mc.Scale_MinSize, mc.Scale_MaxSize);

                    if (mc.touchMark2 != null)
                    {
                        mc.touchMark2.transform.position = GetWorldPos(secondFingerPos);
                    }

                    var campos = camera.transform.position;
                    camera.transform.position = mc.CameraViewSize.Clamp(mc, campos);
                }
            }
        }

        private void MobileInputUpdate()
        {
            if (Input.touchCount < 2 ||
                IsTouchUI() == true)
            {
                OnMouseUp();
            }
            else
            {
                Touch firstFinger = Input.GetTouch(0);
                Touch secondFinger = Input.GetTouch(1);

                firstFingerPos = firstFinger.position;
                secondFingerPos = secondFinger.position;

                if ( mc.touchMark1 != null )
                {
                    mc.touchMark1.transform.position = GetWorldPos(firstFingerPos);
                }

                if (mc.touchMark2 != null)
                {
                    mc.touchMark2.transform.position = GetWorldPos(secondFingerPos);
                }

                if (mc.symmetryTouchMark != null)
                {
                    mc.symmetryTouchMark.transform.position = GetSymmetryWorldPos(firstFingerPos);
                }
                mc.SetLocalPositionZZero();

                float fingerDis = Vector3.Distance(firstFingerPos, secondFingerPos);
                // The sign is the reverse of the PC path: fingers moving from 200 px to 180 px
                // apart add 20 * Scale_Mul to the size, and spreading them apart reduces it.
                float size = lastFingerDis - fingerDis;
                lastFingerDis = fingerDis;

                camera.orthographicSize = Mathf.Clamp(camera.orthographicSize + size * mc.Scale_Mul, mc.Scale_MinSize, mc.Scale_MaxSize);

                var campos = camera.transform.position;
                camera.transform.position = mc.CameraViewSize.Clamp(mc, campos);
                
            }
        }

        /// <summary>
        /// Sets both IsCanEnd and IsEnd, so the controller stops being updated and can be replaced;
        /// in debug mode the marks stay visible.
        /// </summary>
        private void OnMouseUp()
        {
            if (mc.IsMarkDebugMode == false)
            {
                if (mc.touchMark1 != null)
                {
                    mc.touchMark1.SetActive(false);
                }

                if (mc.touchMark2 != null)
                {
                    mc.touchMark2.SetActive(false);
                }

                if (mc.symmetryTouchMark != null)
                {
                    mc.symmetryTouchMark.SetActive(false);
                }
            }
            this.IsCanEnd = true;
            this.IsEnd = true;
        }
    }
}
