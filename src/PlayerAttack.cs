/*
 * Turns the fire button into timed melee attacks. Update picks the ducking or standing hitbox from
 * PlayerInput.isCrouched and starts DoAttack. DoAttack shows that hitbox, spawns ProjectilePrefab
 * at it, sets the Animator attack flag, hides the hitbox after AttackFor, then waits Cooldown
 * before allowing another attack.
 */
using UnityEngine;
using System.Collections;
using com.galviria.platforming;

[RequireComponent(typeof(PlayerPlatformController))]
public class PlayerAttack : MonoBehaviour
{
	public GameObject StandingAttack;
	public GameObject DuckingAttack;
	public GameObject ProjectilePrefab;

	public float AttackFor = 0.25f;
	public float Cooldown = 0.5f;
	public string AnimatorAttacking = "IsAttacking";
	public string FireButton = "Fire1";

	private PlatformerMecanimAnimator _animator;
	private PlayerInput _input;
	private PlayerPlatformController _platformController;
	private bool isAttacking;

	/// <summary>
	/// The animator, input and platform controller components are looked up on first use and
	/// cached.
	/// </summary>
	private PlatformerMecanimAnimator anim
	{
		get {
			if (_animator == null)
				_animator = GetComponent<PlatformerMecanimAnimator>();
			return _animator;
		}
	}
	private PlayerInput input
	{
		get {
			if (_input == null)
				_input = GetComponent<PlayerInput>();
			return _input;
		}
	}
	private PlayerPlatformController platformController
	{
		get {
			if (_platformController == null)
				_platformController = GetComponent<PlayerPlatformController>();
			return _platformController;
		}
	}

	// Use this for initialization
	void Start () {
		// Both hitboxes start hidden, so damage is only possible during DoAttack.
		StandingAttack.SetActive(false);
		DuckingAttack.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// isAttacking blocks new presses from the start of an attack until its cooldown ends. With
		// the defaults, that is 0.25 + 0.5 = 0.75 s.
		if (!isAttacking && Input.GetButtonDown (FireButton)) {
			if (input.isCrouched) {
				StartCoroutine (DoAttack (DuckingAttack, AttackFor));
			} else {
				StartCoroutine (DoAttack (StandingAttack, AttackFor));
			}
		}	
	}

	public IEnumerator DoAttack(GameObject item, float time)
	{
		// Repeats the guard for callers that start DoAttack directly.
		if (!isAttacking)
		{
			item.SetActive(true);

			var attack = Instantiate(ProjectilePrefab, item.transform.position, item.transform.rotation);

		    // Facing left, the spawned projectile is turned 180° about Y so it travels the same
		    // way as the player.
		    if (platformController.Direction == -1)
		    {
		        attack.transform.eulerAngles = new Vector3(attack.transform.eulerAngles.x, attack.transform.eulerAngles.y + 180, attack.transform.eulerAngles.z);
		    }
            
			// This is set before the first yield, so a press in the same frame cannot start a
			// second attack.
			isAttacking = true;
			anim.Animator.SetBool(AnimatorAttacking, true);
			yield return new WaitForSeconds (time);
			item.SetActive(false);
			anim.Animator.SetBool(AnimatorAttacking, false);
			yield return new WaitForSeconds(Cooldown);
			isAttacking = false;
		}
	}
}
