/*
 * Pans the camera while one finger or the left mouse button drags, then lets the camera coast.
 * Each frame it eases a screen-space anchor toward the pointer, turns that eased step into a world
 * offset and moves the camera the opposite way, clamped by CameraViewSize. On release it switches
 * to inertia that decays until it sets IsEnd. IsCanEnd is true from the start, so
 * MapCameraController may replace this controller with a new gesture at any time.
 */
using UnityEngine;

namespace MapControl
{
    public class MoveController : BaseController
    {
        /// <summary>
        /// lastFingerPos is a screen position that trails the pointer; lastMoveDirAndSpeed is the
        /// last world step, later reused as the inertia direction.
        /// </summary>
        private Vector3 lastFingerPos;
        private Vector3 lastMoveDirAndSpeed;

        private float inertiaSpeed;
        private bool IsInInertiaMoving = false;
        /// <summary>
        /// Desired camera position, accumulated across frames separately from the clamped transform
        /// position.
        /// </summary>
        private Vector3 target = Vector3.zero;
        private float lerp = 0.4f;

        /// <summary>
        /// On mobile this reads touch 0, so it must only be built while a touch exists.
        /// </summary>
        public MoveController(Camera _camera, MapCameraController mapController) : base(_camera, mapController)
        {
            if (Application.isMobilePlatform == true)
            {
                lastFingerPos = Input.GetTouch(0).position;
            }
            else
            {
                lastFingerPos = Input.mousePosition;
            }
            target = _camera.transform.position;

            if (mc.touchMark1 != null)
            {
                mc.touchMark1.SetActive(true);
                mc.touchMark1.transform.position = GetWorldPos(lastFingerPos);
            }

            if (mc.touchMark2 != null)
            {
                mc.touchMark2.SetActive(false);
            }

            if (mc.symmetryTouchMark != null && mc.IsEnableSymmetryMark )
            {
                mc.symmetryTouchMark.SetActive(true);
                mc.symmetryTouchMark.transform.position = GetSymmetryWorldPos(lastFingerPos);
            }
            mc.SetLocalPositionZZero();

            this.IsCanEnd = true;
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
        /// Keeps moving the camera the same way the drag last moved it, scaled by the remaining
        /// speed. With a speed of 30 and a deceleration of 5, it coasts for 6 seconds before
        /// setting IsEnd.
        /// </summary>
        private void InertiaMovingUpdate()
        {
            if (inertiaSpeed > 0)
            {
                Vector3 result = camera.transform.position - lastMoveDirAndSpeed * (inertiaSpeed * Time.deltaTime);
                inertiaSpeed -= this.mc.Move_Deceleration * Time.deltaTime;
                camera.transform.position = mc.CameraViewSize.Clamp(mc, result);
            }
            else
            {
                IsEnd = true;
            }
        }

        private void PCInputUpdate()
        {
            if (IsInInertiaMoving == true)
            {
                InertiaMovingUpdate();
            }
            else
            {
                if (Input.GetMouseButtonUp(0) == true || IsTouchUI() == true)
                {
                    OnMouseUp();
                }
                else
                {
                    var mousePos = Input.mousePosition;
                    var nowFingerPos = GetWorldPos(mousePos);
                    if (mc.touchMark1 != null)
                    {
                        mc.touchMark1.transform.position = nowFingerPos;
                    }

                    var nowSymmetryFingerPos = GetSymmetryWorldPos(mousePos);
                    if (mc.symmetryTouchMark != null)
                    {
                        mc.symmetryTouchMark.transform.position = nowSymmetryFingerPos;
                    }
                    mc.SetLocalPositionZZero();

                    var lastFingerDir = GetWorldPos(lastFingerPos);
                    // Example: with the pointer 100 px from the anchor and lerp 0.4, the anchor
                    // moves 40 px. The camera then moves by the world length of those 40 px,
                    // against the direction from anchor to pointer, so the map follows the finger.
                    var dir = (nowFingerPos - lastFingerDir).normalized;

                    lastFingerPos = Vector3.Lerp(lastFingerPos, Input.mousePosition, this.lerp);
                    var lerpFingerDir = GetWorldPos(lastFingerPos);
                    float Distance = Vector3.Distance(lastFingerDir, lerpFingerDir);

                    this.lastMoveDirAndSpeed = dir * Distance;

                    target -= this.lastMoveDirAndSpeed;
                    // If Clamp invokes the callback, target takes the position Clamp supplies
                    // instead of keeping its unclamped value.
                    camera.transform.position = mc.CameraViewSize.Clamp(mc, target, (newPos) =>
                    {
                        target = newPos;
                    });
                }
            }
        }

        private void MobileInputUpdate()
        {
            if (IsInInertiaMoving == true)
            {
                InertiaMovingUpdate();
            }
            else
            {
                // Lifting every finger, or touching UI, ends the drag in the same way as releasing
                // the mouse button.
                if (Input.touchCount == 0 || IsTouchUI() == true)
                {
                    OnMouseUp();
                }
                else
                {
                    var firstFinger = Input.GetTouch(0);
                    var nowFingerPos = GetWorldPos(firstFinger.position);
                    if (mc.touchMark1 != null)
                    {
                        mc.touchMark1.transform.position = nowFingerPos;
                    }

                    var nowSymmetryFingerPos = GetSymmetryWorldPos(firstFinger.position);
                    if (mc.symmetryTouchMark != null)
                    {
                        mc.symmetryTouchMark.transform.position = nowSymmetryFingerPos;
                    }
                    mc.SetLocalPositionZZero();

                    var lastFingerDir = GetWorldPos(lastFingerPos);
                    var dir = (nowFingerPos - lastFingerDir).normalized;

                    lastFingerPos = Vector3.Lerp(lastFingerPos, firstFinger.position, this.lerp);
                    var lerpFingerDir = GetWorldPos(lastFingerPos);
                    float Distance = Vector3.Distance(lastFingerDir, lerpFingerDir);

                    this.lastMoveDirAndSpeed = dir * Distance;

                    target -= this.lastMoveDirAndSpeed;
                    camera.transform.position = mc.CameraViewSize.Clamp(mc, target, (newPos) => 
                    {
                        target = newPos;
                    });
                }
            }
        }

        /// <summary>
        /// Inertia speed grows with the square of the last step: with Move_InertiaForce 30, a step
        /// of length 0.5 gives 7.5, and a step of 1.2 gives 43.2, which is capped to 30. In debug
        /// mode the marks stay visible.
        /// </summary>
        private void OnMouseUp()
        {
            IsInInertiaMoving = true;
            inertiaSpeed = mc.Move_InertiaForce * this.lastMoveDirAndSpeed.sqrMagnitude;
            if (inertiaSpeed > mc.Move_MaxInertiaSpeed)
            {
                inertiaSpeed = mc.Move_MaxInertiaSpeed;
            }

            if (mc.IsMarkDebugMode == false)
            {
                if (mc.touchMark1 != null)
                {
                    mc.touchMark1.SetActive(false);
                }

                if (mc.symmetryTouchMark != null)
                {
                    mc.symmetryTouchMark.SetActive(false);
                }
            }
        }
    }
}
