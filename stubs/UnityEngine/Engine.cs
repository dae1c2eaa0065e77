// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, Invoke timers,
// triggers, deferred Destroy), Instantiate's copying, and Host, the host's side that Unity lacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
	/// <summary>What the host does: runs frames, makes prefabs and empties the scene.</summary>
	public static class Host {
		/// <summary>Runs one frame of the given length.</summary>
		public static void Step(float seconds) => Engine.Step(seconds);
		/// <summary>Runs frames of 1/60 s until that much game time has passed.</summary>
		public static void Run(float seconds) {
			for (double end = Engine.time + seconds; Engine.time < end - 1e-6;) Step(1f / 60);
		}
		/// <summary>An object outside the scene, never updated, hit or found, for Instantiate to copy.</summary>
		public static GameObject Prefab(string name) => new GameObject(name) { inScene = false };
		public static void Reset() {
			Engine.objects.Clear(); Engine.doomed.Clear(); Engine.routines.Clear(); Engine.invokes.Clear(); Engine.touching.Clear();
			Engine.time = Engine.fixedTime = 0; Engine.delta = 0; Engine.frame = 0;
			Input.axes.Clear(); Input.held.Clear(); PlayerPrefs.values.Clear();
			Application.loadedLevel = 0;
			Random.source = new System.Random(0);
		}
	}

	internal class Routine {
		public MonoBehaviour owner;
		public IEnumerator body;
		public string name;
		public int frame;
		public double until;
		public bool done;
	}

	internal static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> doomed = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		internal static double time, fixedTime;
		internal static float delta;
		internal static bool inFixed;
		internal static int frame;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static IEnumerable<GameObject> Scene() => objects.Where(o => o.inScene && !o.dead).ToArray();
		internal static T[] Live<T>() => Scene().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

		internal static void Step(float seconds) {
			frame++;
			time += seconds;
			delta = seconds;
			foreach (var s in Live<AudioSource>()) s.Advance(seconds);
			while (fixedTime + Time.fixedDeltaTime <= time + 1e-6) {
				fixedTime += Time.fixedDeltaTime;
				inFixed = true;
				Call("FixedUpdate");
				inFixed = false;
				Triggers();
			}
			Call("Update");
			foreach (var r in routines.ToArray())
				if (!r.done && r.frame != frame && time + 1e-6 >= r.until) Advance(r);
			routines.RemoveAll(r => r.done);
			foreach (var i in invokes.Where(i => time + 1e-6 >= i.at).ToArray()) {
				invokes.Remove(i);
				if (!i.owner.gameObject.dead) Send(i.owner, i.method);
			}
			Call("LateUpdate");
			foreach (var g in doomed.ToArray()) Kill(g);
			doomed.Clear();
			objects.RemoveAll(o => o.dead);
		}

		static void Kill(GameObject g) {
			g.dead = true;
			g.transform.parent?.children.Remove(g.transform);
			foreach (var child in g.transform.children.ToArray()) Kill(child.gameObject);
			StopRoutines(r => r.owner.gameObject == g);
		}

		static bool Runs(MonoBehaviour mb) => mb.enabled && !mb.gameObject.dead && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;

		static void Call(string message) {
			foreach (var mb in Live<MonoBehaviour>())
				if (!mb.started && Runs(mb)) { mb.started = true; Send(mb, "Start"); }
			foreach (var mb in Live<MonoBehaviour>())
				if (mb.started && Runs(mb)) Send(mb, message);
		}

		internal static object Send(Component c, string message, params object[] args) {
			var type = c.GetType();
			if (!methods.TryGetValue((type, message), out var m)) {
				for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[(type, message)] = m;
			}
			// DoNotWrapExceptions lets a script's exception leave Step unwrapped and stop the
			// frame, whereas Unity logs the exception and goes on with the other scripts.
			return m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
		}

		// Awake once, then OnEnable, for a component whose object is active in the scene.
		internal static void Wake(Component c) {
			if (c is AudioSource a && a.playOnAwake && a.clip != null) a.Play();
			if (!(c is MonoBehaviour mb)) return;
			if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
			if (mb.enabled) Send(mb, "OnEnable");
		}

		internal static void Activate(GameObject g) {
			foreach (var c in g.components.ToArray()) Wake(c);
			foreach (var child in g.transform.children.ToArray())
				if (child.gameObject.active) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject g) {
			StopRoutines(r => r.owner.gameObject == g);
			foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
				if (mb.enabled) Send(mb, "OnDisable");
			foreach (var child in g.transform.children.ToArray())
				if (child.gameObject.active) Deactivate(child.gameObject);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string name = null) {
			var r = new Routine { owner = owner, body = body, name = name };
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		// Runs the routine to its next yield: null waits a frame, WaitForSeconds its game time.
		static void Advance(Routine r) {
			r.frame = frame;
			// Any yielded value except WaitForSeconds resumes on the next frame, whereas in Unity,
			// yielding a Coroutine waits until that coroutine ends.
			if (!r.body.MoveNext()) r.done = true;
			else r.until = r.body.Current is WaitForSeconds w ? time + w.seconds : 0;
		}

		internal static void StopRoutines(Func<Routine, bool> which) {
			foreach (var r in routines.Where(which)) r.done = true;
		}

		static void Triggers() {
			var boxes = Live<BoxCollider2D>().Where(b => b.enabled).ToArray();
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < boxes.Length; i++)
				for (int j = i + 1; j < boxes.Length; j++) {
					Bounds a = boxes[i].bounds, b = boxes[j].bounds;
					// Unity also needs a Rigidbody2D on one of the two colliders, and it sends
					// OnTriggerStay2D and OnTriggerExit2D, which this stub never sends.
					if ((boxes[i].isTrigger || boxes[j].isTrigger) && a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y)
						now.Add((boxes[i], boxes[j]));
				}
			var entered = now.Except(touching).ToArray();
			touching = now;
			foreach (var (a, b) in entered) {
				foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(mb, "OnTriggerEnter2D", b);
				foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(mb, "OnTriggerEnter2D", a);
			}
		}

		// As Unity's loader: null public fields of serializable kinds are filled with empty ones.
		internal static void Fill(object o) {
			foreach (var f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (f.GetValue(o) != null || f.IsInitOnly) continue;
				var t = f.FieldType;
				object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Serializable(t) ? Activator.CreateInstance(t) : null;
				if (v == null) continue;
				if (!t.IsArray) Fill(v);
				f.SetValue(o, v);
			}
		}

		static bool Serializable(Type t) =>
			t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ||
			t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object {
			var source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = Build(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.position = position ?? source.transform.position;
			root.transform.rotation = rotation ?? source.transform.rotation;
			foreach (var (o, c) in map.Select(p => (p.Key as Component, p.Value as Component)).Where(p => p.Item1 != null && !(p.Item1 is Transform))) {
				foreach (var f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					if (!f.IsInitOnly) f.SetValue(c, Copy(f.GetValue(o), map));
				if (o is Behaviour b) ((Behaviour)c).enabled = b.enabled;
			}
			root.SetActive(source.activeSelf);
			return (T)map[original];
		}

		static GameObject Build(GameObject source, Transform parent, Dictionary<object, object> map) {
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			g.transform.parent = parent;
			g.active = parent != null && source.active;
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.rotation = source.transform.rotation;
			g.transform.localScale = source.transform.localScale;
			foreach (var c in source.components.Where(c => !(c is Transform))) {
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (var child in source.transform.children) Build(child.gameObject, g.transform, map);
			return g;
		}

		// A copy of serialized data of its own; references into the copied objects point at the copies.
		static object Copy(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			if (map.TryGetValue(v, out var mapped)) return mapped;
			var t = v.GetType();
			// The copy keeps listeners added with AddListener, whereas Unity's Instantiate copies
			// only the listeners set in the inspector.
			if (v is UnityEventBase e) return e.Copy();
			if (v is Array a) {
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList list && t.IsGenericType) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in list) n.Add(Copy(x, map));
				return n;
			}
			// Other reference types are shared between the original and the copy, whereas Unity,
			// which does not serialize them, leaves the copy's field at its initial value.
			if (!Serializable(t)) return v;
			var copy = Activator.CreateInstance(t, true);
			foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(copy, Copy(f.GetValue(v), map));
			return copy;
		}
	}

	public sealed class Coroutine { }

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time {
		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : Engine.delta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time => (float)Engine.time;
	}

	/// <summary>Input reads what the host sets with SetAxis and SetButton.</summary>
	public static class Input {
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Dictionary<string, int> held = new Dictionary<string, int>();
		// The input axes of a new project; reading any other name throws, as the engine does.
		static readonly HashSet<string> defined = new HashSet<string> { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel" };
		static string Defined(string name) => defined.Contains(name) ? name : throw new ArgumentException("Input Axis " + name + " is not setup.");
		/// <summary>
		/// The value set is returned as it is, whereas Unity's GetAxis smooths keyboard axes toward
		/// their target over several frames, and only GetAxisRaw gives the value at once.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(Defined(axisName), out var v) ? v : 0;
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		public static bool GetButton(string buttonName) => held.ContainsKey(Defined(buttonName));
		public static bool GetButtonDown(string buttonName) => held.TryGetValue(Defined(buttonName), out var f) && f == Engine.frame;
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;
		public static void SetButton(string buttonName, bool down) {
			if (!down) held.Remove(buttonName);
			else if (!held.ContainsKey(buttonName)) held[buttonName] = Engine.frame + 1;
		}
	}

	public static class PlayerPrefs {
		/// <summary>
		/// The values are kept in memory only, whereas Unity saves them between runs.
		/// </summary>
		internal static Dictionary<string, float> values = new Dictionary<string, float>();
		public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetFloat(string key, float value) => values[key] = value;
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }
		/// <summary>Scenes are not written: a load leaves only what DontDestroyOnLoad keeps.</summary>
		public static void LoadLevel(int index) {
			loadedLevel = index;
			foreach (var g in Engine.Scene().Where(o => o.transform.parent == null && !o.kept)) Object.Destroy(g);
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		// The editor's drawing: nothing to do here.
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
