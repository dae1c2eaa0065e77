// Stand-in for the Unity engine: 2D physics, audio, animator and sprite components.
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		public Vector2 size = new Vector2(1, 1);
		/// <summary>
		/// Bounds here use only position, offset and size, and ignore the transform's scale and
		/// rotation, which Unity's world-space bounds include.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);
	}

	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public float distance;
	}

	public static class Physics2D {
		/// <summary>The nearest active box on a layer of the mask; a ray that starts inside a box hits it there.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			var d = direction.normalized;
			var best = new RaycastHit2D { distance = float.MaxValue };
			// Only enabled BoxCollider2D boxes are tested, so other Collider2D shapes that Unity
			// would hit are never found.
			foreach (var box in Engine.Live<BoxCollider2D>()) {
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				var b = box.bounds;
				float near = 0, far = distance;
				if (Slab(origin.x, d.x, b.min.x, b.max.x, ref near, ref far) && Slab(origin.y, d.y, b.min.y, b.max.y, ref near, ref far) && near < best.distance)
					best = new RaycastHit2D { collider = box, point = origin + d * near, distance = near };
			}
			return best.collider == null ? new RaycastHit2D() : best;
		}

		static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far) {
			if (Mathf.Abs(dir) < 1e-8f) return origin >= min && origin <= max;
			float a = (min - origin) / dir, b = (max - origin) / dir;
			near = Mathf.Max(near, Mathf.Min(a, b));
			far = Mathf.Min(far, Mathf.Max(a, b));
			return near <= far;
		}
	}

	public sealed class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float time;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		internal bool oneShot;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() { isPlaying = false; time = 0; }

		/// <summary>Plays the clip from a new object that is destroyed when the clip ends.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			var g = new GameObject("One shot audio");
			g.transform.position = position;
			var s = g.AddComponent<AudioSource>();
			s.clip = clip;
			s.oneShot = true;
			s.Play();
		}

		// The time runs on while playing and stops at the clip's end unless it loops.
		internal void Advance(float seconds) {
			if (!enabled || !isPlaying) return;
			time += seconds;
			if (clip == null || time < clip.length) return;
			if (loop) time %= clip.length;
			else {
				Stop();
				if (oneShot) Destroy(gameObject);
			}
		}
	}

	public class Animator : Behaviour {
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
		/// <summary>
		/// A trigger here stays true until SetBool clears it, whereas Unity resets a trigger when a
		/// transition consumes it.
		/// </summary>
		public void SetTrigger(string name) => bools[name] = true;
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
	}

	public class SpriteRenderer : Component {
		public Color color = Color.white;
	}
}

namespace UnityEngine.Audio {
	public class AudioMixerSnapshot : Object { }

	public class AudioMixer : Object {
		// Kept for the mixer to blend toward: the stand-in mixes no sound.
		internal AudioMixerSnapshot[] snapshots;
		internal float[] weights;
		internal float timeToReach;
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) {
			this.snapshots = snapshots;
			this.weights = weights;
			this.timeToReach = timeToReach;
		}
	}
}
