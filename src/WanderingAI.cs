/*
 * Walks an enemy back and forth along X between MinX and MaxX, measured from where it started.
 * Each Kill call removes one HP and raises the hit events. At 0 HP, the death sequence runs once
 * and destroys the object.
 */
using System.Collections;
using com.galviria.platforming;
using UnityEngine;
using UnityEngine.Events;

public class WanderingAI : MonoBehaviour {
	public float Speed = 2;
	public float HP = 2;
	public DeathAndRespawnEvents Death;

	public void Kill()
	{
		HP -= 1;
		StartCoroutine(OneFrameFlash());
		if (HP > 0)
			return;
		if (isDead)
			return;
		isDead = true;
		// Stopping coroutines ends the Walk loop before the death sequence plays.
		StopAllCoroutines();
		StartCoroutine(Death.Kill(gameObject, () =>
		{
			Destroy(gameObject);
		}));
			
	}

	public bool isDead = false;

	public IEnumerator OneFrameFlash () {
		OnHitStart.Invoke();
		yield return new WaitForSeconds(0.1f);
		OnHitEnd.Invoke();
	}

	public float MinX;
	public float MaxX;
	public UnityEvent OnHitStart;
	public UnityEvent OnHitEnd;

	public void Start()
	{
		StartCoroutine(Walk());
	}

	public IEnumerator Walk()
	{
		int direction = 1;
		float x = 0;
		Vector3 initialPosition = transform.position;

		while (true) {
			yield return null;
			// With Speed 2 and MaxX 3, the offset goes from 0 to the bound in 1.5 s, then
			// reverses.
			x += Speed * Time.deltaTime * direction;
			if (x > MaxX) {
				direction = -1;
				// Clamping to the bound stops a large frame step from carrying the enemy past its
				// range.
				x = MaxX;
			}
			if (x < MinX) {
				direction = 1;
				x = MinX;
			}
			transform.position = initialPosition + new Vector3 (x, 0, 0);
		}
	}
}
