/*
 * Plays Music on a loop with a seamless seam by switching between two AudioSources: the one on
 * this object and a child source created on first play. When the playing source nears the clip
 * end, the other one starts at LoopBackTo, and the two references swap. Volume comes from
 * PlayerPrefs. Awake keeps one controller per scene and, with KeepAlive, carries it across scene
 * loads.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BGMController : MonoBehaviour {

	public AudioClip Music;
	public float WaitBeforePlaying;
	public float LoopBackTo;
	public float LoopFromEnd;

	public string[] AudioLevels = new []{ "BGMVolume", "MasterVolume" };

	public bool firstPlay = false;
	public AudioSource CurrentlyPlaying;
	public AudioSource NextPlaying;
	public bool KeepAlive = true;

	void Start() {
		if (WaitBeforePlaying > 0) {
			// Even with no wait, playback is invoked after a short delay rather than called
			// directly from Start.
			Invoke("PlayBGM", WaitBeforePlaying);
		} else {
			Invoke("PlayBGM", 0.01f);
		}
	}

	public void Restart()
	{
		Debug.Log("RESTARTING");
		// After a loop switch, CurrentlyPlaying may be the child source. That child is destroyed
		// and rebuilt by PlayBGM, while this object's own source is only stopped.
		if (CurrentlyPlaying != null) {
			if (CurrentlyPlaying.gameObject != gameObject) {
				Debug.Log("RESTART, DESTROYING CURRENTLY PLAYING");
				Destroy(CurrentlyPlaying.gameObject);
				CurrentlyPlaying = null;
				NextPlaying = null;
			} else {
				GetComponent<AudioSource>().Stop();
			}
		}

		if (NextPlaying != null) {
			Destroy(NextPlaying.gameObject);
			NextPlaying = null;
		}

		PlayBGM();
	}

	void PlayBGM()
	{
		if (CurrentlyPlaying == null) {
			CurrentlyPlaying = GetComponent<AudioSource>();
			CurrentlyPlaying.Stop();
		}

		if (NextPlaying == null) {
			// The second source is created once and parented here, so it follows this object and
			// survives scene loads with it.
			var g = new GameObject("AudioSource");
			NextPlaying = g.AddComponent<AudioSource>();
			NextPlaying.playOnAwake = false;
			NextPlaying.time = LoopBackTo;
			g.transform.parent = transform;
			g.transform.localPosition = Vector3.zero;
		}

		UpdateVolume();

		CurrentlyPlaying.enabled = true;
		CurrentlyPlaying.clip = Music;
		CurrentlyPlaying.Play();
		CurrentlyPlaying.loop = false;

		NextPlaying.clip = Music;
		NextPlaying.Stop();
		NextPlaying.loop = false;

		firstPlay = true;
	}

	public void UpdateVolume() {
		float volume = 1f;
		// The volume is the product of every listed preference, each defaulting to 0.5. With none
		// saved, 0.5 × 0.5 gives 0.25.
		foreach (var s in AudioLevels) {
			volume *= PlayerPrefs.GetFloat(s, 0.5f);
		}

		if (CurrentlyPlaying != null) {
			CurrentlyPlaying.volume = volume;
		}

		if (NextPlaying != null) {
			NextPlaying.volume = volume;
		}
	}

	void Awake() {
		// If another controller is found first, this duplicate removes its own object.
		if (FindObjectOfType(typeof(BGMController)) != this) {
			Destroy(gameObject);
		}
		if (KeepAlive)
			DontDestroyOnLoad(gameObject);
	}

	void LateUpdate () {
		if (CurrentlyPlaying != null) {
			if (firstPlay && CurrentlyPlaying.time > LoopBackTo) {
				firstPlay = false;
			}
			// For example, with a 120 s clip and LoopFromEnd 2, playback past 118 s hands over to
			// the other source, which plays from LoopBackTo.
			if (CurrentlyPlaying.time > Music.length - LoopFromEnd) {
				NextPlaying.Play();
				CurrentlyPlaying.Stop();

				var temp = CurrentlyPlaying;
				CurrentlyPlaying = NextPlaying;
				NextPlaying = temp;
				// The source that is now playing is put back to LoopBackTo.
				CurrentlyPlaying.time = LoopBackTo;
				Debug.Log("SWITCH!");
			}
		}
	}

	internal void Play()
	{
		CurrentlyPlaying.Play();
	}

	internal void Stop()
	{
		CurrentlyPlaying.Stop();
	}
}
