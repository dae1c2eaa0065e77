/*
 * An enemy that drives at Speed for MoveFor seconds after being enabled, waits a random short
 * pause, then fires ProjectilePrefab every ReloadTime seconds with no end. Each trigger contact
 * with a "playerAttack" collider costs one HP and plays a hit flash. At zero HP, or on an instant
 * kill, the death sequence runs once and the object is destroyed when it ends.
 */
using UnityEngine;
using System.Collections;
using com.galviria.platforming;

public class TankAI : MonoBehaviour {
	public float HP = 1;
	public float ReloadTime = 3f;
	public DeathAndRespawnEvents Death;
	public GameObject ProjectilePrefab;
	public Vector2 Speed = Vector2.left;
	public float MoveFor = 5;
	public Vector3 ProjectileAngle;

	public bool isDying;
	/// <summary>
	/// Instant skips the HP check. isDying blocks repeat deaths, and StopAllCoroutines ends the AI
	/// and flash before the death coroutine starts.
	/// </summary>
	public void Kill(bool Instant) {
		if(!Instant) {
			HP--;
			if(HP > 0) {
				StartCoroutine(OneFrameFlash());
				return;
			}
		}
		
		if(isDying) return;
		isDying = true;
		StopAllCoroutines();
		StartCoroutine(Death.Kill(gameObject,
				()=> {
					Destroy(gameObject);
				}
			)
		);
	}
	/// <summary>
	/// Toggles the hit events twice, 0.1 s apart, taking 0.3 s in all.
	/// </summary>
	public IEnumerator OneFrameFlash() {
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitEnd.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitEnd.Invoke();
	}
	public UnityEngine.Events.UnityEvent OnHitStart;
	public UnityEngine.Events.UnityEvent OnHitEnd;
	public void OnTriggerEnter2D(Collider2D c) {
		Debug.Log("START COLLISION"+c.name);
		if(c.tag == "playerAttack") {
			Kill(false);
		}
	}
	public IEnumerator DoAI() {
		var t = 0f;
		while(t < MoveFor) {
			transform.Translate(Speed*Time.deltaTime);
			yield return null;
			t+= Time.deltaTime;
		}
		// Pauses 0.2 to 1 seconds before the first shot.
		yield return new WaitForSeconds(Random.Range(0.2f,1));
		while(true) {
			Instantiate(ProjectilePrefab,transform.position,Quaternion.Euler(ProjectileAngle));
			yield return new WaitForSeconds(ReloadTime);
		}
	}
	/// <summary>
	/// Every enable starts a fresh AI run from the movement phase.
	/// </summary>
	public void OnEnable() {
		StartCoroutine(DoAI());
	}
	void OnDrawGizmos() {

		Gizmos.DrawLine(transform.position,transform.position+ Quaternion.Euler(ProjectileAngle)*Vector3.forward);
	}
}
