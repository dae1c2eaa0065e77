using UnityEngine;
namespace com.galviria {
	public static class Utilities {
		/// <summary>
		/// True when the layer's bit is set in the mask.
		/// </summary>
		public static bool Contains(LayerMask mask, int layer) {
			return (mask.value & (1 << layer)) != 0;
		}
	}
}
