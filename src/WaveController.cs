/*
 * Fires OnWaveComplete once, on the first frame when every Items entry is null or destroyed. An
 * empty array completes on the first Update.
 */
using UnityEngine;
using UnityEngine.Events;

public class WaveController : MonoBehaviour {

	public GameObject[] Items;
	public UnityEvent OnWaveComplete;
	public bool WaveIsComplete;


	// Update is called once per frame
	void Update () {
		if(WaveIsComplete) return;
		for(int i= 0; i < Items.Length;i++)  {
			if(Items[i] != null) return;
		}
		OnWaveComplete.Invoke();
		WaveIsComplete = true;
	}
}
