/*
 * Moves a projectile enemy in a fixed direction, or turns it toward the Player-tagged object,
 * until its Life runs out. It then plays the Death sequence or is destroyed at once. Any attack on
 * it through AttackFrom also starts its death.
 */
using com.galviria.platforming;
using UnityEngine;

public class CannonballEnemy : MonoBehaviour, IEnemy
{

	public int Damage;

	public Vector3 dir;
	public float Speed = 1f;
	public float Life = 2f;
	public bool Homing = false;
	public Transform HomingTarget;
	public DeathAndRespawnEvents Death;
	public bool UseDeathOnTimeout = true;

	public float rotSpeed = 1f;

	void Start()
	{
		// A zero dir falls back to the object's facing, taken before the rotation is reset below.
		if (dir.magnitude == 0)
			dir = transform.forward;
		// With identity rotation, the local-space Translate of dir moves along world axes.
		transform.rotation = Quaternion.identity;

		if (Homing)
		{
			HomingTarget = GameObject.FindGameObjectWithTag("Player").transform;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Stops movement, and stops Kill from being started again, once the lifetime is spent.
		if (Life <= 0)
			return;

		if (Homing) {
			var v = transform.rotation;
			transform.LookAt(HomingTarget);
			// Turns at most rotSpeed degrees per second toward the target rather than snapping to
			// it.
			transform.rotation = Quaternion.RotateTowards(v, transform.rotation, Time.deltaTime * rotSpeed);
			transform.Translate(Vector3.forward * Speed * Time.deltaTime, Space.Self);
		} else {
			transform.Translate(dir * Speed * Time.deltaTime);
		}

		Life -= Time.deltaTime;
		if (Life < 0) {
			if (UseDeathOnTimeout) {
				Kill ();
			}
			else {
				Destroy(gameObject);
			}
		}
	}

	void Kill()
	{
		StartCoroutine(Death.Kill(gameObject, () =>
		{
			Destroy(gameObject);
		}));			
	}

	public bool AttackFrom(Vector2 position, Vector2 velocity, DamageType damageType)
	{
		Kill();
		return false;
	}

	public int DamageDealt() {
		return Damage;
	}
}
