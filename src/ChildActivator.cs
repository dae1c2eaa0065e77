/*
 * Hides the listed objects on enable and shows them again EnableAfter seconds later. With an empty
 * or null list, it uses all direct children.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChildActivator : MonoBehaviour
{
	public float EnableAfter = 1;
	public List<GameObject> Items;

	private void OnEnable()
	{
		Invoke("Activate", EnableAfter);

		if (Items == null || Items.Count == 0) {
			Items = new List<GameObject>();
			for (var i = 0; i < transform.childCount; i++) {
				Items.Add(transform.GetChild(i).gameObject);
			}
		}

		Items.ForEach(x => x.SetActive(false));
	}

	void Activate()
	{
		// Skips activation if this object was deactivated before the delay ran out.
		if (!gameObject.activeInHierarchy)
			return;
		Items.ForEach(x => x.SetActive(true));
	}

	void Update() {

	}
}
