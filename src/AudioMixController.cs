/*
 * Cross-fades the mixer to one snapshot by giving it weight 1 and every other listed snapshot
 * weight 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixController : MonoBehaviour {

	public AudioMixer mixer;
	public List<AudioMixerSnapshot> Snapshots;
	public float TransitionTime = 0.4f;

	public void SetSnapshot(AudioMixerSnapshot snapshot)
	{
		Debug.Log("TRANSITION TO SNAPSHOT: " + snapshot.name);
		// The weights line up with the Snapshots order. With three snapshots and the second one
		// passed, the weights are [0, 1, 0]. A snapshot not in the list leaves every weight at 0.
		mixer.TransitionToSnapshots(Snapshots.ToArray(), Snapshots.Select(x=>x==snapshot?1f:0f).ToArray(), TransitionTime);
	}

}
