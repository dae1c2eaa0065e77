/*
 * Flies a missile along its facing for Life seconds. After HomeAfter seconds, it turns toward the
 * player plus OffsetTarget for HomeFor seconds, then flies straight. On timeout, or on being
 * attacked, it plays the Death sequence or is destroyed.
 */
using com.galviria.platforming;
using UnityEngine;

public class HomingMissileEnemy : MonoBehaviour, IEnemy {
	
	public Vector3 dir;
	public float Speed = 1f;
	public float Life = 10f;
	public float HomeAfter = 3f;
	public float HomeFor = 4f;
	public Transform HomingTarget;
	public int Damage;
	public DeathAndRespawnEvents Death;
	public bool UseDeathOnTimeout = true;
	public Vector3 OffsetTarget;
	public float rotSpeed = 1f;

	void Start()
	{
		// dir holds Euler angles for the starting rotation, not a direction vector.
		transform.rotation = Quaternion.Euler(dir);
		
		// Requires an object tagged "Player" in the scene when the missile starts.
		HomingTarget = GameObject.FindGameObjectWithTag("Player").transform;
		
	}

	// Update is called once per frame
	void Update ()
	{
		if (Life <= 0)
			return;
		
		if (HomeAfter > 0) {
			HomeAfter -= Time.deltaTime;
		}
		
		// With HomeAfter 3 and HomeFor 4, steering runs from about 3 s to 7 s. HomeFor keeps
		// decreasing only during that window.
		if (HomeAfter <= 0 && HomeFor >= 0) {
			var v = transform.rotation;
			transform.LookAt(HomingTarget.position + OffsetTarget);
			// Turning is capped at rotSpeed degrees per second.
			transform.rotation = Quaternion.RotateTowards(v, transform.rotation, Time.deltaTime * rotSpeed);
			HomeFor -= Time.deltaTime;
		}

		transform.Translate(Vector3.forward * Speed * Time.deltaTime, Space.Self);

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
