/*
 * Defines damage kinds, the IEnemy contract, and an enemy that accepts any non-stomp attack but a
 * stomp only from something moving downward and above its lower edge. AttackFrom invokes OnHit and
 * returns true on success; DamageDealt returns DealDamage.
 */
using UnityEngine;
using UnityEngine.Events;

namespace com.galviria.platforming {
    public enum DamageType {
        Projectile,
        Melee,
        Stomp
    }
    public interface IEnemy {
        bool AttackFrom(Vector2 position, Vector2 velocity, DamageType damageType);
        int DamageDealt();
    }

    public class StompableEnemy : MonoBehaviour, IEnemy {
        public int DealDamage = 1;

        BoxCollider2D _collider;
        public UnityEvent OnHit;

        public void Start() {
            _collider = GetComponent<BoxCollider2D>();
        }
        
        public bool AttackFrom(Vector2 position, Vector2 velocity, DamageType damageType) {
            if (canBeAttackedFrom(position, velocity, damageType)) {
                OnHit.Invoke();
                return true;
            }
            return false;
        }

        bool canBeAttackedFrom(Vector2 position, Vector2 velocity, DamageType damageType) {
            if (damageType != DamageType.Stomp) {
                return true;
            }
            // A stomp needs downward motion; zero vertical speed fails.
            if (velocity.y >= 0.0f) {
                return false;
            }
            // Uses the BoxCollider2D found in Start if there is one; for example, a bottom at 2
            // and an attacker at y 2.5 falling at -3 succeeds. Without one, the transform's y is
            // the threshold.
            if (_collider) {   // is a BoxCollider2D
                return position.y > _collider.bounds.min.y;
            }
            return position.y > this.transform.position.y;
        }

        public int DamageDealt() {
            return DealDamage;
        }
    }
}
