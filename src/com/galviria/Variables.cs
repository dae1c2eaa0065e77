/*
 * Concrete serializable UnityEvent subclasses with one typed argument, so Unity can serialize them
 * and show them in the inspector, as PlayerHealth's HPChanged does.
 */
using UnityEngine;
using UnityEngine.Events;
namespace com.galviria {
	[System.Serializable]
	public class Vector2Event : UnityEvent<Vector2>{}
	[System.Serializable]
	public class StringEvent : UnityEvent<string>{}
	
	[System.Serializable]
	public class IntEvent : UnityEvent<int>{}
	
	[System.Serializable]
	public class FloatEvent : UnityEvent<float>{}

	[System.Serializable]
	public class BooleanEvent : UnityEvent<bool>{}
}
