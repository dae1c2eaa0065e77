/*
 * Each frame asks the required BaseCollider whether it touched something on PickupLayers and, if
 * so, calls PickedUp on that object's IPickup component. Objects on those layers without an
 * IPickup are ignored.
 */
using UnityEngine;

namespace com.galviria.platforming {
    [RequireComponent(typeof(BaseCollider))]
    public class PlayerPickup : MonoBehaviour {
        [Tooltip("The layers that contain pickups")]
        public LayerMask PickupLayers;

        BaseCollider _bc;

        BaseCollider baseCollider {
            get {
                if (_bc == null) {
                    _bc = GetComponent<BaseCollider>();
                }
                return _bc;
            }
        }

        // Update is called once per frame
        void Update() {
            if (baseCollider.HasHit(PickupLayers)) {
                // Relies on the hit data that HasHit left in baseCollider.hit for this frame.
                var pickup = baseCollider.hit.collider.GetComponent<IPickup>();
                if (pickup != null) {
                    pickup.PickedUp();
                }
            }
        }
    }
}
