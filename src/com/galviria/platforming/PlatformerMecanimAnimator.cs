/*
 * At Start, wires PlayerPlatformController events and optional PlayerInput events to an Animator.
 * Grounded, skid and crouch set booleans. Each velocity change sets horizontal speed to the
 * absolute x, vertical speed to the signed y, and flips the animator's transform by the sign of x.
 * Parameter names are configurable strings, and a PlayerPlatformController must be on the same
 * object.
 */
using UnityEngine;
namespace com.galviria.platforming {
	public class PlatformerMecanimAnimator : MonoBehaviour {

		[System.Serializable]
		public class MecanimAnimatorParameters {
			public string HorizontalSpeed = "Horizontal";
			public string VerticalSpeed = "Vertical";
			public string IsGrounded = "Grounded";
			public string IsSkidding = "Skidding";
			public string IsCrouched = "Crouched";
		}
		
		public MecanimAnimatorParameters AnimatorParameters;
		
		public Animator Animator;

		PlayerPlatformController playerPlatformController;
		void Start() {
			playerPlatformController = GetComponent<PlayerPlatformController>();
			playerPlatformController.Events.OnGroundedChanged.AddListener((b)=> {
				Animator.SetBool(AnimatorParameters.IsGrounded,b);
			});
			playerPlatformController.Events.OnSkid.AddListener((b)=> {
				Animator.SetBool(AnimatorParameters.IsSkidding,b);
			});

			playerPlatformController.Events.OnVelocityChanged.AddListener((v)=> {
				
				// Zero x leaves the facing unchanged.
				if(v.x < 0) {
					Animator.transform.localScale = new Vector3(-1,1,1);
				}
				if(v.x > 0) {
					Animator.transform.localScale = new Vector3(1,1,1);
				}
				Animator.SetFloat(AnimatorParameters.HorizontalSpeed,Mathf.Abs(v.x));
				Animator.SetFloat(AnimatorParameters.VerticalSpeed,v.y);
			});
			// Crouch listeners are added only when a PlayerInput exists.
			var playerInput = GetComponent<PlayerInput>();
			if(playerInput != null) {
				playerInput.OnCrouchBegin.AddListener( ()=> {
						Animator.SetBool(AnimatorParameters.IsCrouched,true);
				});
				playerInput.OnCrouchEnd.AddListener( ()=> {
						Animator.SetBool(AnimatorParameters.IsCrouched,false);
				});
			}
		}
		
	}
}
