/*
 * A pickup that plays an optional clip at its position and then runs either the respawn sequence
 * back to where it stands or the death sequence. RespawnEnabled chooses which. No completion
 * callback is passed, so nothing here removes the object.
 */
using UnityEngine;
namespace com.galviria.platforming {
	public class BasicPickup : MonoBehaviour, IPickup {

		public AudioClip PlayOnPickup;
		
		public DeathAndRespawnEvents OnPickup;

		public bool RespawnEnabled;

		public void PickedUp() {
			if(PlayOnPickup != null)
			AudioSource.PlayClipAtPoint(PlayOnPickup,transform.position);
			if(RespawnEnabled) {
				StartCoroutine(OnPickup.Respawn(gameObject,transform.position,null));
			} else {
				StartCoroutine(OnPickup.Kill(gameObject,null));
			}
		}
	}
}
