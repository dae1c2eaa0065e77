// Stand-in for the Unity engine: UnityEvent, the inspector's events. Listeners added with AddListener
// play the part of the inspector's wiring, and Instantiate copies them with the event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase {
		internal UnityEventBase Copy() {
			var copy = (UnityEventBase)MemberwiseClone();
			copy.CopyListeners();
			return copy;
		}
		protected abstract void CopyListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
		protected override void CopyListeners() => listeners = new List<UnityAction>(listeners);
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase {
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
		protected override void CopyListeners() => listeners = new List<UnityAction<T0>>(listeners);
	}
}
