/*
 * Destroys its own object Timer seconds after being enabled.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour {
	[Tooltip("Destroy this object after x Seconds")]
	public float Timer;

	void OnEnable() {
		Invoke("DoDestroy", Timer);
	}

	void DoDestroy() {
		// The object is destroyed only if it is still active in the hierarchy at that moment.
		if (gameObject.activeInHierarchy)
			Destroy(gameObject);
	}
}
