/*
 * Handles player damage and death. Each Update checks the BaseCollider's edge rays against enemy
 * layers. A hit enemy may be stomped; otherwise its damage lowers HP unless mercy invulnerability
 * is active. At zero HP, the death-and-respawn sequence runs to RespawnPoint and restores HP;
 * surviving damage starts timed invulnerability with flashing, a controls lockout and optional
 * knockback. HPChanged reports each HP change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
namespace com.galviria.platforming {
	[RequireComponent(typeof(BaseCollider))]
	public class PlayerHealth : MonoBehaviour {
		BaseCollider _bc;
		BaseCollider baseCollider {
			get {
				if(_bc == null) {
					_bc = GetComponent<BaseCollider>();
				}
				return _bc;
			}
		}
		
		int initialHP;
		[Tooltip("The layers that contain enemies")]
		public LayerMask EnemyLayers;
		[Tooltip("How much health the character has")]
		public int HP = 1;
		[Tooltip("How long to remain invulnerable after being hit (seconds)")]
		public float MercyInvulnerabilityTime = 5f;
		
		[System.Serializable]
		public class CollisionReaction {
			[Tooltip("Set the player velocity to this when hit")]
			public Vector2 Velocity;
			[Tooltip("GameObject to turn on and off when Mercy Invulnerability is active")]
			public GameObject GameObjectToFlash;
			[Tooltip("Flash the Sprite Renderer every (seconds)")]
			public float FlashTime = 0.2f;
			[Tooltip("Disable player input to the Platform controller (seconds)")]
			public float DisableControlsFor = 0.5f;

			internal void Flash(bool isOn)
			{
				if(GameObjectToFlash != null) {
					GameObjectToFlash.SetActive(isOn);
				}
			}
		}
		[Tooltip("What the character does after being hit")]
		public CollisionReaction Reaction;

		[Tooltip("What the character does when dying")]
		public DeathAndRespawnEvents Death;
		public bool MercyInvulnerabilityOnDeath = true;
		public bool SetRespawnPointToInitialPosition = true;
		private bool isInvulnerable; 
		private PlayerInput _playerInput;
		private PlayerInput playerInput {
			get {
				if(_playerInput == null) {
					_playerInput = GetComponent<PlayerInput>();
				}
				return _playerInput;
			}
		}
		private PlayerPlatformController _platformController;
		private PlayerPlatformController platformController {
			get {
				if(_platformController == null) {
					_platformController = GetComponent<PlayerPlatformController>();
				}
				return _platformController;
			}
		}
		public Vector2 RespawnPoint;
		
		public IntEvent HPChanged;
		public void Start() {
			// The starting HP is both the healing cap and the value restored on respawn.
			initialHP = HP;
			if(SetRespawnPointToInitialPosition) {
				RespawnPoint = transform.position;
			}
		}
		public void HealFor(int n) {
			// Example: HP 2 with initial 3, healed by 5, ends at 3. Zero or negative amounts are
			// ignored.
			if(n <= 0) return;
			HP+=n;
			if(HP > initialHP) {
				HP = initialHP;
			}
			HPChanged.Invoke(HP);
		}
		private bool isDying;
		public void Kill() {
			// Set before the coroutine so Update and damage stop during the sequence; the callback
			// clears them and restores HP.
			isInvulnerable = true;
			isDying = true;
			StartCoroutine(
			Death.Respawn(platformController.gameObject,RespawnPoint,()=> {
				isDying = false;
				isInvulnerable = false;
				HP = initialHP;
				HPChanged.Invoke(HP);
				if(MercyInvulnerabilityOnDeath) {
					StartCoroutine(MercyInvulnerability(true));
				}
			}));
		}
		public void Update() {
			
			if(isDying) return;
			if(baseCollider.HasHit(EnemyLayers)) {
				var enemy = baseCollider.hit.collider.gameObject.GetComponentInParent<IEnemy>();
				if(enemy != null) {
					// A successful stomp reverses vertical velocity and skips damage this frame.
					if(enemy.AttackFrom(transform.position,platformController.Velocity,DamageType.Stomp)) {
						platformController.Velocity.y = -platformController.Velocity.y;
						return;
					}
				}
				// A collider with no IEnemy parent deals no damage.
				var n = enemy != null ? enemy.DamageDealt() : 0;
				if(!isInvulnerable && n > 0) {
					HP-=n;
					HPChanged.Invoke(HP);
				}
				// Checked even when no damage was taken this frame.
				if(HP <= 0) {
					Kill();					
				} else {
					if(!isInvulnerable && n > 0) {
						StartCoroutine(MercyInvulnerability(true));
						// Knockback pushes away from the facing Direction. Example: Direction 1
						// and Reaction.Velocity (3,5) give (-3,5).
						if(Reaction.Velocity.magnitude > 0)
						platformController.Velocity = new Vector2(-platformController.Direction*Reaction.Velocity.x,Reaction.Velocity.y);
					}
				}
			}
		}
		bool isFlashing;
		IEnumerator MercyInvulnFlash() {
			
			isFlashing = true;
			
			// Starts off and toggles every FlashTime until invulnerability or flashing stops. A
			// FlashTime of 0 or less skips the loop.
			for(bool isOn = false;isInvulnerable && isFlashing && Reaction.FlashTime > 0;isOn = !isOn) {
					
				Reaction.Flash(isOn);
				
				var t = 0f;
				while(t < Reaction.FlashTime) {
					if(!isInvulnerable || !isFlashing) break;
					yield return null;
					t+=Time.deltaTime;			
				}
				if(!isInvulnerable || !isFlashing) break;
				
			}
			// Every exit leaves the object shown.
			Reaction.Flash(true);
			
		}
				
		/// <summary>
		/// Input is re-enabled after the delay whatever its state was before.
		/// </summary>
		IEnumerator DisableControls() {
			if(Reaction.DisableControlsFor > 0) {
				playerInput.enabled = false;
			
				yield return new WaitForSeconds(Reaction.DisableControlsFor);
				playerInput.enabled = true;
			}
		}
		/// <summary>
		/// Clears isFlashing to end the flash loop and waits one frame before invulnerability ends.
		/// A time of 0 or less leaves isInvulnerable unchanged.
		/// </summary>
		IEnumerator MercyInvulnerability(bool disableControls = true) {
			
			Debug.Log("MERCY INVULN START");
			if(MercyInvulnerabilityTime > 0) {
		
				isInvulnerable = true;
				StartCoroutine(MercyInvulnFlash());
				if(disableControls)
					StartCoroutine(DisableControls());
				yield return new WaitForSeconds(MercyInvulnerabilityTime);
				Reaction.Flash(true);
				isFlashing = false;
				yield return null; //show for a frame maybe
				isInvulnerable = false;
				Debug.Log("MERCY INVULN END");
			}
		}
	}
}
