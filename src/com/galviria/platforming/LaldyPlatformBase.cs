/*
 * Base for 2D bodies that move the transform directly by Velocity and find contacts with raycasts.
 * Each FixedUpdate clamps the velocity, moves, then tests for walls, ground and ceiling using the
 * BaseCollider's current rect. Subclasses respond through the abstract hooks, and a ground hit and
 * a ceiling hit in the same step count as crushed. Ray origins are spread across the box by the
 * test factors and cached until BaseCollider broadcasts CollidersDirty.
 */
using UnityEngine;
namespace com.galviria.platforming {
	[RequireComponent(typeof(BaseCollider))]
	public abstract class LaldyPlatformBase : MonoBehaviour {

		public Vector2 Velocity;
		public Vector2 MaximumVelocity;
		BaseCollider _baseCollider;
		/// <summary>
		/// Looks up BaseCollider once and caches it.
		/// </summary>
		protected Vector2 ColliderSize {
			get {
				if(_baseCollider == null) {
					_baseCollider = GetComponent<BaseCollider>();
				}
				return _baseCollider.HitBounds.size;
			}
		}
		protected Vector2 ColliderOffset {
			get {
				if(_baseCollider == null) {
					_baseCollider = GetComponent<BaseCollider>();
				}
				return _baseCollider.HitBounds.position;
			}
		}
		Vector3[] _downTestOffsets;
		Vector3[] _forwardTestOffsets;
		/// <summary>
		/// Example: factor 0.75 and collider width 0.5 give x offsets 0, +0.375 and -0.375. A
		/// factor of 0 or less uses the centre only. The offsets use the size at first read until
		/// they are cleared.
		/// </summary>
		Vector3[] DownTestOffsets {
			get {
				if(_downTestOffsets == null) {
					if(DownTestFactor > 0) {
					_downTestOffsets = new Vector3[] {
							Vector3.zero,
							new Vector3(DownTestFactor*ColliderSize.x,0,0),
							new Vector3(-DownTestFactor*ColliderSize.x,0,0),
						};
					} else {
						_downTestOffsets = originOffsets;
					}
				}
				return _downTestOffsets;
			}
		}
		Vector3[] ForwardTestOffsets {
			get {
				if(_forwardTestOffsets == null) {
					if(ForwardTestFactor > 0) {
						_forwardTestOffsets = new Vector3[] {
							Vector3.zero,
							new Vector3(0,ForwardTestFactor*ColliderSize.y,0),
							new Vector3(0,-ForwardTestFactor*ColliderSize.y,0),
						};
					} else {
						_forwardTestOffsets = originOffsets;
					}
				}
				return _forwardTestOffsets;
			}
		}
		/// <summary>
		/// Clears the cached offsets so they are rebuilt from the new rect. It then runs a ground
		/// test with rays 1.5 times the height, which calls OnGroundHit or OnTransitionToAir.
		/// </summary>
		public void CollidersDirty() {
			_downTestOffsets = null;
			_forwardTestOffsets = null;
			DownTest(1.5f);
		}
		public void FixedUpdate() {
			// The velocity is clamped before moving and again after the tests, since the hooks can
			// change it.
			Velocity.x = Mathf.Clamp(Velocity.x,-MaximumVelocity.x,MaximumVelocity.x);
			Velocity.y = Mathf.Clamp(Velocity.y,-MaximumVelocity.y,MaximumVelocity.y);
			transform.position += (Vector3)Velocity * Time.fixedDeltaTime;
			
			ForwardTest();
			// Both vertical tests always run, so a simultaneous floor and ceiling contact can be
			// seen.
			bool down =DownTest();
			bool up = UpTest();
			if(down && up) {
				OnCrushed();
			}
			Velocity.x = Mathf.Clamp(Velocity.x,-MaximumVelocity.x,MaximumVelocity.x);
			Velocity.y = Mathf.Clamp(Velocity.y,-MaximumVelocity.y,MaximumVelocity.y);
		}
		public LayerMask Solid;
		public LayerMask OneWayPlatforms;
		RaycastHit2D lastHitResult = new RaycastHit2D();
		public float DownTestFactor = 0.75f;
		public float ForwardTestFactor = 0.75f;
		
		Vector3[] originOffsets = new Vector3[] {
			Vector3.zero
		};

		/// <summary>
		/// Runs only when not rising; the ray length is the height times Scale. Every non-hit path,
		/// including rising, calls OnTransitionToAir.
		/// </summary>
		bool DownTest(float Scale = 1.1f) {
			if(Velocity.y <= 0) {
				LayerMask mask = this.Solid | this.OneWayPlatforms;

				if(this.MultiRaycast(-Vector2.up,mask,ColliderSize.y,Scale,DownTestOffsets,Color.yellow)) {
					OnGroundHit(lastHitResult);
					return true;
				}
				
			}
			OnTransitionToAir();
			return false;
		}
		
		/// <summary>
		/// Runs only when not falling and reuses the down offsets. It checks Solid layers only, so
		/// one-way platform layers are not tested upward.
		/// </summary>
		bool UpTest() {
			
			if(Velocity.y < 0) {
				return false;
			}
			var offsets = DownTestOffsets;
			if(this.MultiRaycast(Vector2.up,Solid,ColliderSize.y,1f,offsets,Color.cyan)) {
				OnCeilingHit(lastHitResult);
				return true;
			}

			return false;
		}
		
		
		/// <summary>
		/// The direction given to OnWallHit is opposite the motion: 1 when moving left, -1 when
		/// moving right. A zero x velocity tests nothing.
		/// </summary>
		bool ForwardTest() {
			
			if(Velocity.x < 0) {
				var offsets = ForwardTestOffsets;
				if(this.MultiRaycast(-transform.right,Solid,ColliderSize.x,1f,offsets,Color.red)) {
					OnWallHit(lastHitResult,1);
					return true;
				}
			}
			if(Velocity.x > 0) {
				var offsets = ForwardTestOffsets;
				if(this.MultiRaycast(transform.right,Solid,ColliderSize.x,1f,offsets,Color.magenta)) {
					OnWallHit(lastHitResult,-1);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Casts from transform position plus offset plus collider offset and stops at the first
		/// hit, leaving it in lastHitResult for the hook. Null offsets mean the centre only.
		/// </summary>
		bool MultiRaycast(Vector2 Direction, LayerMask mask,float ColliderSizeF,float Scale = 1,Vector3[] Offsets = null,Color? c = null) {
			if(Offsets == null) {
				Offsets = originOffsets;
			}
			foreach(Vector3 offset in Offsets) {
				
				lastHitResult = Physics2D.Raycast(this.transform.position+offset+(Vector3)ColliderOffset,Direction,ColliderSizeF*Scale,mask);
				
				if(lastHitResult.collider != null) {
					return true;
				
				}

			}
			return false;
		}
		protected abstract void OnTransitionToAir();
		protected abstract void OnGroundHit(RaycastHit2D hit);
		protected abstract void OnCeilingHit(RaycastHit2D hit);
		protected abstract void OnWallHit(RaycastHit2D hit,int Direction);
		protected abstract void OnCrushed();
		
		/// <summary>
		/// Draws the forward and down rays; these gizmo colours differ from the debug colours
		/// passed to the tests.
		/// </summary>
		void OnDrawGizmos() {
			
			
			Gizmos.color = Color.cyan;
			gizmoDrawOffsets(transform.right,ColliderSize.x,ForwardTestOffsets);
			

			Gizmos.color = Color.magenta;
			
			gizmoDrawOffsets(-Vector2.up,ColliderSize.y,DownTestOffsets);
		}	
		void gizmoDrawOffsets(Vector3 Direction,float ColliderSizeF, Vector3[] Offsets) {

			var center = transform.position+(Vector3)ColliderOffset;
			foreach(var o in Offsets) {
		
				Gizmos.DrawLine(center+o,center+o+Direction*ColliderSizeF);
			}
		}
	}
}
