/*
 * Runs a boss that walks along Speed for MoveFor seconds, sets the Animator's "Stopped" trigger,
 * then loops randomly chosen attack patterns forever. DoAI starts from OnEnable. Trigger contacts
 * tagged "playerAttack" call Kill(false), which spends one HP and flashes the sprite, or, once HP
 * reaches 0, starts the Death sequence exactly once and destroys the object when it finishes.
 */
using System;
using System.Collections;
using com.galviria.platforming;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class BossAI : MonoBehaviour {
	public float HP = 1f;
	public DeathAndRespawnEvents Death; 
	public Vector2 Speed = -Vector2.right;
	public float MoveFor = 5f;

	public Vector3 ProjectileAngle;
	public Vector3 RocketAngle;
	public Transform Phase1Source;
	public Transform Phase2Source;
	public Transform Phase3Source;
	public GameObject Phase1Projectile;
	public GameObject Phase2Projectile;
	public GameObject Phase3Projectile;
	public GameObject Phase4Projectile;

	public bool isDying = false;

	public UnityEvent OnHitStart;
	public UnityEvent OnHitEnd;

	/// <summary>
	/// Draws editor-only lines showing the projectile direction from the boss and the rocket
	/// direction from Phase2Source. Phase2Source must be assigned.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(ProjectileAngle) * Vector3.forward);
		Gizmos.DrawLine(Phase2Source.position, Phase2Source.position + Quaternion.Euler(RocketAngle) * Vector3.forward);
	}

	public void Kill(bool Instant)
	{
		// Instant kills skip the HP count. Otherwise, with HP 3, the first two hits only flash and
		// the third starts death.
		if (!Instant)
		{
			HP -= 1;
			if (HP > 0)
			{
				StartCoroutine(OneFrameFlash());
				return;
			}
		}
		// Guards against a second death sequence when further hits arrive while dying.
		if (isDying)
			return;
		isDying = true;
		// Stops DoAI and any flash so the boss neither fires nor recolours during its death.
		StopAllCoroutines();
		StartCoroutine(Death.Kill(gameObject, () =>
		{
			Destroy(gameObject);
		}));
	}

	private SpriteRenderer _spriter;
	/// <summary>
	/// Looks up the SpriteRenderer on first use and caches it.
	/// </summary>
	private SpriteRenderer spriter {
		get {
			if (_spriter == null) {
				_spriter = GetComponent<SpriteRenderer>();
			}
			return _spriter;
		}
	}
	public Color FlashHitColour;
	/// <summary>
	/// Alternates the sprite tint and the hit events twice, 0.1 s apart, and ends on white.
	/// </summary>
	public IEnumerator OneFrameFlash () {
		spriter.color = FlashHitColour;
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		spriter.color = Color.white;
		OnHitEnd.Invoke();
		yield return new WaitForSeconds(0.1f);
		spriter.color = FlashHitColour;
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		spriter.color = Color.white;
		OnHitEnd.Invoke();
	}

	public void OnTriggerEnter2D(Collider2D c)
	{
		if (c.tag == "playerAttack")
		{
			Kill(false);
		}
	}

	public IEnumerator DoAI()
	{
		var t = 0f;
		// The elapsed time is added after the frame yield, so the walk lasts about MoveFor seconds
		// of frame time.
		while (t < MoveFor) {
			
			transform.Translate(Speed* Time.deltaTime);
			yield return null;
			t += Time.deltaTime;
		}
		var animator = GetComponent<Animator>();
		animator.SetTrigger("Stopped");
		yield return new WaitForSeconds(Random.Range(0.2f, 1f));
		while (true) {
			// Produces 0 to 16: 6 of 17 rolls fire one Phase1 shot, 3 fire three Phase2 shots 0.6
			// s apart, 3 fire three Phase4 shots 0.2 s apart, and 5 crouch and fire from
			// Phase3Source.
			var phase = Random.Range(0, 17);
			switch (phase) {
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
				Instantiate(Phase1Projectile, Phase1Source.position, Quaternion.Euler(ProjectileAngle));
				animator.SetBool("Crouched", false);
				break;
			case 6:
			case 7:
			case 8:
				animator.SetBool("Crouched", false);
				Instantiate(Phase2Projectile, Phase2Source.position, Quaternion.Euler(ProjectileAngle));
				yield return new WaitForSeconds(0.6f);
				Instantiate(Phase2Projectile, Phase2Source.position, Quaternion.Euler(ProjectileAngle));
				yield return new WaitForSeconds(0.6f);
				Instantiate(Phase2Projectile, Phase2Source.position, Quaternion.Euler(ProjectileAngle));
				yield return new WaitForSeconds(1f);
				break;
			case 9:
			case 10:
			case 11:
				animator.SetBool("Crouched", false);
				Instantiate(Phase4Projectile, Phase2Source.position, Quaternion.Euler(ProjectileAngle));
				yield return new WaitForSeconds(0.2f);
				Instantiate(Phase4Projectile, Phase2Source.position, Quaternion.Euler(ProjectileAngle));
				yield return new WaitForSeconds(0.2f);
				Instantiate(Phase4Projectile, Phase2Source.position, Quaternion.Euler(ProjectileAngle));
				yield return new WaitForSeconds(1f);
				break;
			case 12:
			case 13:
			case 14:
			case 15:
			case 16:
			case 17:
				Instantiate(Phase3Projectile, Phase3Source.position, Quaternion.Euler(ProjectileAngle));
				animator.SetBool("Crouched", true);
				yield return new WaitForSeconds(0.3f);
				animator.SetBool("Crouched", false);
				break;
			}
			// The integer overload waits 1 or 2 whole seconds between patterns.
			yield return new WaitForSeconds(Random.Range(1, 3));
		}
	}

	public void OnEnable()
	{
		StartCoroutine(DoAI());
	}
}
