/*
 * Reads axis and jump input each frame and turns it into velocity changes on the required
 * PlayerPlatformController, which applies gravity, friction and collision response itself. Update
 * runs in a fixed order: crouch is decided first and zeroes horizontal input, then skidding is
 * detected from input against current velocity, then a jump may start, and finally the player
 * either accelerates or hands braking to the controller through applyFriction. Crouch and skid
 * events fire only when those states change, not every frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace com.galviria.platforming {
    [RequireComponent(typeof(PlayerPlatformController))]
    public class PlayerInput : MonoBehaviour {
        public float HorizontalAcceleration = 1.0f;
        public float HorizontalAirAcceleration = 1.0f;
        public float HorizontalSkidDeceleration = 1.0f;
        public float JumpStrength = 10.0f;
        public float JumpSpeedAfterRelease = 10.0f;
        public float JumpLongPressTime = 0.2f;
        public string HorizontalAxis = "Horizontal";
        public string VerticalAxis = "Vertical";
        public string JumpButton = "Jump";
        public bool useDigitalControls;
        public UnityEvent OnCrouchBegin;
        public UnityEvent OnCrouchEnd;
        public bool isCrouched = false;

        PlayerPlatformController _platformController;
        public float horizontal;
        public float vertical;
        bool isSkidding = false;
        bool isJumping = false;

        /// <summary>
        /// Fetches the component once and caches it; RequireComponent keeps it present on the same
        /// object.
        /// </summary>
        PlayerPlatformController platformController {
            get {
                if (_platformController == null) {
                    _platformController = GetComponent<PlayerPlatformController>();
                }
                return _platformController;
            }
        }

        // Update is called once per frame
        void Update() {
            // Digital controls read the raw axis, which jumps straight to -1, 0 or 1, while analog
            // controls use Unity's smoothed value.
            horizontal = useDigitalControls ? Input.GetAxisRaw(HorizontalAxis) : Input.GetAxis(HorizontalAxis);
            vertical = useDigitalControls ? Input.GetAxisRaw(VerticalAxis) : Input.GetAxis(VerticalAxis);
            // Crouching needs both ground contact and downward input, so leaving the ground also
            // ends a crouch and fires OnCrouchEnd.
            bool wantsToCrouch = platformController.isGrounded && vertical < 0.0f;
            if (wantsToCrouch && !isCrouched) {
                isCrouched = true;
                OnCrouchBegin.Invoke();
            }
            else if (!wantsToCrouch && isCrouched) {
                isCrouched = false;
                OnCrouchEnd.Invoke();
            }

            // Zeroing input here means a crouched player gets no acceleration and falls through to
            // the friction branch below.
            if (isCrouched) {
                horizontal = 0.0f;
            }

            // Unity's Mathf.Sign returns 1 for zero, so pressing left from a standstill
            // (horizontal -1, Velocity.x 0) also counts as skidding and uses
            // HorizontalSkidDeceleration.
            if (horizontal != 0.0f && Mathf.Sign(horizontal) != Mathf.Sign(platformController.Velocity.x)) {
                if (!isSkidding) {
                    isSkidding = true;
                    platformController.Events.OnSkid.Invoke(true);
                }
            }
            else if (isSkidding) {
                isSkidding = false;
                platformController.Events.OnSkid.Invoke(false);
            }

            if (!isJumping && platformController.isGrounded && Input.GetButton(JumpButton)) {
                // Started by name, so stopping by name halts the boost of an earlier frame and only
                // one runs.
                StopCoroutine("JumpLongPress");
                StartCoroutine("JumpLongPress");
            }

            if (horizontal != 0.0f) {
                platformController.applyFriction = false;
                // Rate priority is skid, then ground, then air, scaled by input and frame time;
                // for example, rate 1, horizontal 1 and deltaTime 0.02 add 0.02 to Velocity.x.
                platformController.Velocity.x += Time.deltaTime * (isSkidding ? HorizontalSkidDeceleration : platformController.isGrounded ? HorizontalAcceleration : HorizontalAirAcceleration) * horizontal;
            }
            else {
                // With no input the controller's Update removes speed using its Friction value.
                platformController.applyFriction = true;
            }
        }

        /// <summary>
        /// Holds upward speed at JumpStrength for up to JumpLongPressTime seconds while the button
        /// stays held, then sets JumpSpeedAfterRelease while still rising, which makes jump height
        /// depend on press length.
        /// </summary>
        System.Collections.IEnumerator JumpLongPress() {
            var t = 0.0f;
            while (t < JumpLongPressTime) {
                platformController.Velocity.y = JumpStrength;
                yield return null;
                // The check comes after the yield, so the first frame always sets JumpStrength;
                // the boost ends early on falling, landing or releasing the button.
                if (platformController.Velocity.y <= 0.0f || platformController.isGrounded || !Input.GetButton(JumpButton)) {
                    break;
                }
                t += Time.deltaTime;
            }
            // Applied only while still rising, so a fall or a landing that set y to zero is not
            // overwritten.
            if (platformController.Velocity.y > 0.0f)
                platformController.Velocity.y = JumpSpeedAfterRelease;
        }
    }
}
