/*
 * Runs a stationary enemy that fires bursts of projectiles forever from OnEnable. Trigger contacts
 * tagged "playerAttack" call Kill(false), which spends one HP and raises the hit events, or, at 0
 * HP, starts the Death sequence once and destroys the object after it.
 */
using System;
using System.Collections;
using com.galviria.platforming;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class PlaneAI : MonoBehaviour {
	public float HP = 1f;

	public GameObject ProjectilePrefab;
	public Vector3 ProjectileAngle;
	public DeathAndRespawnEvents Death; 
	public Vector2 Speed = -Vector2.right;
	public float MoveFor = 5f;
	public float ReloadTime = 3f;
	public float ProjectileNumber = 3;
	public float ProjectileDelay = 0.2f;

	public bool isDying = false;
	
	public UnityEvent OnHitStart;
	public UnityEvent OnHitEnd;
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(ProjectileAngle) * Vector3.forward);
	}

	public void Kill(bool Instant)
	{
		// Instant kills bypass HP. Otherwise a hit that leaves HP above 0 only triggers the flash
		// events.
		if (!Instant)
		{
			HP -= 1;
			if (HP > 0)
			{
				StartCoroutine(OneFrameFlash());
				return;
			}
		}
		// Prevents a second death sequence from repeated hits during the dying animation.
		if (isDying)
			return;
		isDying = true;
		// Stopping coroutines ends the firing loop before the death sequence begins.
		StopAllCoroutines();
		StartCoroutine(Death.Kill(gameObject, () =>
		{
			Destroy(gameObject);
		}));
	}

	/// <summary>
	/// Raises start and end events twice, 0.1 s apart, so listeners can flash the sprite.
	/// </summary>
	public IEnumerator OneFrameFlash () {
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitEnd.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitEnd.Invoke();
	}

	public void OnTriggerEnter2D(Collider2D c)
	{
		Debug.Log("START COLLISION" + c.name);
		if (c.tag == "playerAttack")
		{
			Kill(false);
		}
	}

	public IEnumerator DoAI()
	{
		while (true) {
			// ProjectileNumber is a float, so a fractional value rounds the shot count up. For
			// example, 2.5 fires 3 shots.
			for (int i = 0; i < ProjectileNumber; i++)
			{
				// Each shot waits first. With the defaults, shots land at 0.2, 0.4 and 0.6 s, then
				// a 3 s reload gives a 3.6 s cycle.
				yield return new WaitForSeconds(ProjectileDelay);
				Instantiate(ProjectilePrefab, transform.position, Quaternion.Euler(ProjectileAngle));
			}
			yield return new WaitForSeconds(ReloadTime);
		}
	}

	public void OnEnable()
	{
		StartCoroutine(DoAI());
	}
}
