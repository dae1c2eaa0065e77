/*
 * Holds named hit rectangles and uses the one named by CurrentBoundsState, or the first entry if
 * no name matches. Changing the state recomputes the cached corner points and broadcasts
 * CollidersDirty to this object and its children, so components such as LaldyPlatformBase rebuild
 * their ray offsets. HasHit casts four edge rays from those corners against a layer mask and keeps
 * the first hit in hit.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
namespace com.galviria.platforming {
	public class BaseCollider : MonoBehaviour {
		
		

		private Vector2 tl;
		private Vector2 tr;
		private Vector2 bl;
		private Vector2 br;

		[Serializable]
		public class BoundsState {
			public string Name;
			public Rect HitBounds;
			public Color debugColor;
		}
		public List<BoundsState> Bounds;
		
		private string _currentBoundsState = string.Empty;
		public RaycastHit2D hit{get;protected set;}
		BoundsState _currentState;
		public string CurrentBoundsState {
			get {
				return _currentBoundsState;
			}
			set {
				if(value != _currentBoundsState) {
				_currentBoundsState = value;
				_currentState = null;
				SetCorners();
				BroadcastMessage("CollidersDirty",SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		public Rect HitBounds {
			get {
				if(_currentState == null) {
					// Cached until the state name changes. If Bounds is empty, _currentState stays
					// null and reading HitBounds raises a NullReferenceException.
					_currentState = Bounds.FirstOrDefault(x=> x.Name == this.CurrentBoundsState);
					if(_currentState == null) {
						_currentState = Bounds.FirstOrDefault();
					}
				}
				return _currentState.HitBounds;
			}
		}

		void OnDrawGizmos() {
			Gizmos.color = Color.white;
			foreach(var b in Bounds) {
				Gizmos.color = (b.Name == this.CurrentBoundsState) ? Color.white : b.debugColor;
				// Size is doubled, treating the rect's size as half extents around its position.
				Gizmos.DrawWireCube(transform.position+(Vector3)(b.HitBounds.position),b.HitBounds.size*2f);
			}
		}	
		/// <summary>
		/// Casts rays right along the top and bottom edges, then down the right and left edges.
		/// Each ray is twice the half extent, so it spans the whole box. Returns on the first hit;
		/// if nothing is hit, hit keeps the last empty result.
		/// </summary>
		public bool HasHit(LayerMask mask) {
			Vector2 pos = transform.position;
			
			hit = Physics2D.Raycast(pos + tl,Vector2.right,HitBounds.size.x*2,mask);
			if(hit.collider != null) {
				Debug.Log("HIT 1");
				Debug.DrawLine(pos+tl,hit.point,Color.red,2);
				return true;
			}
			  
			hit = Physics2D.Raycast(pos + bl,Vector2.right,HitBounds.size.x*2,mask);
			if(hit.collider != null) {
				Debug.DrawLine(pos+bl,hit.point,Color.red,2);
				return true;
			}
			hit = Physics2D.Raycast(pos + tr,-Vector2.up,HitBounds.size.y*2,mask);
			if(hit.collider != null) {
				Debug.DrawLine(pos+tr,hit.point,Color.red,2);
				return true;
			}
			hit = Physics2D.Raycast(pos + tl,-Vector2.up,HitBounds.size.y*2,mask);
			if(hit.collider != null) {
				Debug.DrawLine(pos+tl,hit.point,Color.red,2);
				return true;
			}
			return false;
		}
		/// <summary>
		/// The corners must be filled before the first HasHit.
		/// </summary>
		void Awake() {
			SetCorners();
		}

		void SetCorners() {
			// Corners lie one half extent either side of the rect's offset, on the box the gizmo
			// draws. Example: position (0.5,0) with size (1,1) gives corners at x -0.5 and 1.5.
			tl = new Vector2(HitBounds.x-HitBounds.width,HitBounds.yMax);
			tr = new Vector2(HitBounds.xMax,HitBounds.yMax);
			bl = new Vector2(HitBounds.x-HitBounds.width,HitBounds.y-HitBounds.height);
			br = new Vector2(HitBounds.xMax,HitBounds.y-HitBounds.height);
		}
		
	}
}
