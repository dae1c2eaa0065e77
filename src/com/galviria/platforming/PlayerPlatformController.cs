/*
 * Moves the player through LaldyPlatformBase: Update applies friction and gravity to Velocity,
 * which PlayerInput also writes, and the overridden hit callbacks snap the position to the touched
 * surface and zero the blocked velocity component. Landing on MoveableGroundLayers parents the
 * player to that ground's transform; other ground restores the parent captured in Start. Events
 * report velocity every frame, grounded changes, crushing, and skids raised by PlayerInput.
 */
using UnityEngine;
using UnityEngine.Events;

namespace com.galviria.platforming {
    [System.Serializable]
    public class PlayerPlatformerEvents {
        public Vector2Event OnVelocityChanged;
        public BooleanEvent OnGroundedChanged;
        public BooleanEvent OnSkid;
        public UnityEvent OnCrushed;
    }

    public class PlayerPlatformController : LaldyPlatformBase {
        public LayerMask MoveableGroundLayers;
        public float Gravity = 9.81f;
        public float Friction = 10.0f;
        public bool UseFriction = true;
        public PlayerPlatformerEvents Events;

        /// <summary>
        /// Set by PlayerInput each frame: true when there is no horizontal input.
        /// </summary>
        public bool applyFriction;
        /// <summary>
        /// Sign of the last nonzero Velocity.x; it keeps its value while the player stands still.
        /// </summary>
        public int Direction { get; protected set; }
        public bool isGrounded { get; protected set; }
        Transform DefaultParent;

        public void SetFriction(float n) {
            Friction = n;
        }
        
        public void Start() {
            DefaultParent = transform.parent;
        }

        /// <summary>
        /// Clears leftover momentum whenever the component is re-enabled.
        /// </summary>
        public void OnEnable() {
            Velocity = Vector2.zero;
        }

        // Update is called once per frame
        public void Update() {
            if (Velocity.x < 0.0f) { Direction = -1; }
            if (Velocity.x > 0.0f) { Direction = 1; }
            if (applyFriction && Velocity.x != 0.0f) {
                if (UseFriction) {
                    Velocity.x -= Direction * Friction * Time.deltaTime;
                    // Stops at zero instead of reversing; for example, 0.1 minus 10 × 0.02 gives
                    // -0.1, which becomes 0.
                    if (Direction > 0 && Velocity.x < 0.0f || Direction < 0 && Velocity.x > 0.0f) {
                        Velocity.x = 0.0f;
                    }
                }
                else {
                    // Without friction the player stops at once.
                    Velocity.x = 0.0f;
                }
            }

            // Gravity acts only while airborne; OnGroundHit has already set y to zero on landing.
            if (!isGrounded) {
                Velocity.y -= Gravity * Time.deltaTime;
            }
            Events.OnVelocityChanged.Invoke(Velocity);
        }

        protected override void OnGroundHit(RaycastHit2D hit) {
            // if hit.collider's layer contains LayerMask
            // set parent to the hit's transform
            if (Utilities.Contains(MoveableGroundLayers, hit.collider.gameObject.layer)) {
                transform.parent = hit.collider.transform;
            }
            else {
                transform.parent = DefaultParent;
            }
            Velocity.y = 0.0f;
            isGrounded = true;
            Events.OnGroundedChanged.Invoke(true);
            // Only y moves to the contact height, adjusted by ColliderSize and ColliderOffset; x
            // and z are kept.
            transform.position = new Vector3(transform.position.x, hit.point.y + ColliderSize.y - ColliderOffset.y, transform.position.z);
        }

        protected override void OnCeilingHit(RaycastHit2D hit) {
            Velocity.y = 0.0f;
            transform.position = new Vector3(transform.position.x, hit.point.y - ColliderSize.y - ColliderOffset.y, transform.position.z);
        }

        protected override void OnWallHit(RaycastHit2D hit, int CollisionDirection) {
            // CollisionDirection multiplies ColliderSize.x, so its sign picks which side of the
            // hit point the body is placed on.
            transform.position = new Vector3(hit.point.x + CollisionDirection * ColliderSize.x - ColliderOffset.x, transform.position.y, transform.position.z);
            Velocity.x = 0.0f;
        }

        protected override void OnTransitionToAir() {
            // The event fires before isGrounded is cleared, so listeners still read it as true.
            Events.OnGroundedChanged.Invoke(false);
            isGrounded = false;
        }

        protected override void OnCrushed() {
            Events.OnCrushed.Invoke();
        }
    }
}
