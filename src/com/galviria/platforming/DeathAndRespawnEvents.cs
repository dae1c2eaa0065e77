/*
 * A serializable set of effects, delays and events that actors run as coroutines. Kill fires the
 * begin-death event, spawns the optional effect at the actor, waits DeathAnimationTime and fires
 * the end-death event. Respawn does the same, then moves the actor to the given point, spawns the
 * respawn effect and waits RespawnAnimationTime around the respawn events. Both call the optional
 * callback last and must be started with a MonoBehaviour's StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;


namespace com.galviria.platforming {

	[System.Serializable]
	public class DeathAndRespawnEvents {
		public GameObject CreateOnDeath;
		public float DeathAnimationTime;
		public GameObject CreateOnRespawn;
		public float RespawnAnimationTime;

		public UnityEvent OnBeginDeath;
		public UnityEvent OnEndDeath;
		public UnityEvent OnBeginRespawn;
		public UnityEvent OnEndRespawn;
		public IEnumerator Respawn(GameObject actor,Vector2 RespawnPoint,System.Action OnComplete) {
			OnBeginDeath.Invoke();
			if(CreateOnDeath != null) {
				Object.Instantiate(CreateOnDeath,actor.transform.position,Quaternion.identity);				
			}
					
			yield return new WaitForSeconds(DeathAnimationTime);
			OnEndDeath.Invoke();
			// Assigning a Vector2 sets z to 0.
			actor.transform.position = RespawnPoint;

			if(CreateOnRespawn != null) {
				Object.Instantiate(CreateOnRespawn,actor.transform.position,Quaternion.identity);				
			}
					
			OnBeginRespawn.Invoke();
			yield return new WaitForSeconds(RespawnAnimationTime);
			OnEndRespawn.Invoke();
			if(OnComplete != null) OnComplete();
		}
		public IEnumerator Kill(GameObject actor,System.Action OnComplete)  {
			
			OnBeginDeath.Invoke();
			if(CreateOnDeath != null) {
				Object.Instantiate(CreateOnDeath,actor.transform.position,Quaternion.identity);				
			}
					
			yield return new WaitForSeconds(DeathAnimationTime);
			OnEndDeath.Invoke();
			if(OnComplete != null) OnComplete();
		}
		
	}
}
