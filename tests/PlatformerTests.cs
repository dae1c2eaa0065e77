/*
 * Tests the player controller against static and moving geometry: falling and running, wall and
 * ceiling contact, variable jump height, riding platforms, crushing, crouching, skidding, animator
 * parameters and the BaseCollider overlap box. Ground, Player and Make build the scene,
 * Input.SetAxis and SetButton drive the controls, and Host advances time.
 */
using System.Collections.Generic;
using com.galviria.platforming;
using UnityEngine;
using Xunit;

public class PlatformerTests : SceneTest {
	[Fact]
	public void FallsOntoSolidGroundStopsAndRunsWhileTheAxisIsHeld() {
		Ground();
		var pc = Player(0, 3);
		bool grounded = false;
		int crushed = 0;
		pc.Events.OnGroundedChanged.AddListener(b => grounded = b);
		pc.Events.OnCrushed.AddListener(() => crushed++);
		pc.gameObject.SetActive(true);
		// Dropped from y 3, the player rests at y 1 within 1.5 s.
		Host.Run(1.5f);
		Assert.True(grounded);
		Assert.Equal(1f, pc.transform.position.y, 3);

		// Holding Horizontal 1 for 0.5 s takes the speed past 4 without leaving the ground.
		Input.SetAxis("Horizontal", 1);
		Host.Run(0.5f);
		Assert.True(pc.Velocity.x > 4);
		Assert.True(pc.transform.position.x > 1);
		Assert.Equal(1f, pc.transform.position.y, 3);

		// On release the speed decays rather than dropping to zero: it is still between 0.01 and 4
		// after 0.2 s, and zero by 0.7 s.
		Input.SetAxis("Horizontal", 0);
		Host.Run(0.2f);
		Assert.InRange(pc.Velocity.x, 0.01f, 4);
		Host.Run(0.5f);
		Assert.Equal(0f, pc.Velocity.x);
		Assert.Equal(0, crushed);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(0.5f)]
	public void StopsAtAWallWithTheColliderFlushToIt(float offset) {
		Ground();
		Make("Wall", 3, 2, Solid, 1, 4).SetActive(true);
		var pc = Player(0, 1);
		pc.GetComponent<BaseCollider>().Bounds[0].HitBounds = new Rect(offset, 0, 0.5f, 1);
		pc.gameObject.SetActive(true);
		Input.SetAxis("Horizontal", 1);
		Host.Run(2);
		// The resting x shifts left by exactly the box offset (2, then 1.5), so the hit box, not
		// the pivot, meets the wall.
		Assert.Equal(2f - offset, pc.transform.position.x, 2);
	}

	// The highest point of a jump with Jump held for the given time, the vertical speed when it was
	// first reached, and when the player is back down. The offset raises the collider.
	(float peak, float speedAtPeak, float landed) Jump(float hold, float ceilingAt = 0, float offset = 0) {
		// The reset makes each call within one test start from an empty scene.
		Host.Reset();
		Ground();
		if (ceilingAt > 0) Make("Ceiling", 0, ceilingAt + 0.5f, Solid, 4, 1).SetActive(true);
		// Lowering the start by the offset keeps the raised box resting on the ground.
		var pc = Player(0, 1 - offset);
		pc.GetComponent<BaseCollider>().Bounds[0].HitBounds = new Rect(0, offset, 0.5f, 1);
		pc.GetComponent<PlayerInput>().JumpSpeedAfterRelease = 2;
		pc.gameObject.SetActive(true);
		Host.Run(0.1f);
		Input.SetButton("Jump", true);
		float peak = 0, speedAtPeak = 0, t = 0;
		// The loop runs at most 3 s and at least 0.1 s, so the take-off frames do not end it, and
		// it stops on landing. Jump is released once t reaches hold.
		for (; t < 3 && (t < 0.1f || !pc.isGrounded); t += 1f / 60) {
			if (t >= hold) Input.SetButton("Jump", false);
			Host.Step(1f / 60);
			// The strict > keeps the speed from the first frame that reached the peak.
			if (pc.transform.position.y > peak) (peak, speedAtPeak) = (pc.transform.position.y, pc.Velocity.y);
		}
		return (peak, speedAtPeak, t);
	}

	[Fact]
	public void ALongPressOfJumpRisesHigherThanATapAndACeilingEndsTheJump() {
		var tap = Jump(0.02f);
		var held = Jump(0.3f);
		var capped = Jump(0.3f, 2.5f);
		// Holding for 0.3 s instead of 0.02 s rises more than a unit higher. A ceiling at 2.5
		// stops the rise between 1.4 and 1.51 with no upward speed left, and the player lands
		// sooner. Raising the box by 0.25 lowers that peak by about as much.
		Assert.True(held.peak > tap.peak + 1);
		Assert.InRange(capped.peak, 1.4f, 1.51f);
		Assert.True(capped.speedAtPeak <= 0);
		Assert.True(capped.landed < tap.landed);
		Assert.InRange(Jump(0.3f, 2.5f, 0.25f).peak, 1.15f, 1.26f);
	}

	[Fact]
	public void AJumpHeldThroughAFrameWithoutAPhysicsStepKeepsItsStrength() {
		Ground();
		var pc = Player(0, 1);
		pc.GetComponent<PlayerInput>().JumpSpeedAfterRelease = 2;
		pc.gameObject.SetActive(true);
		Host.Run(0.1f);
		Input.SetButton("Jump", true);
		// Two 1 ms frames with Jump held keep the full take-off speed of 10 rather than dropping
		// to JumpSpeedAfterRelease 2.
		Host.Step(0.001f);
		Host.Step(0.001f);
		Assert.Equal(10f, pc.Velocity.y);
	}

	[Fact]
	public void LandsOnAMovingPlatformAndRidesIt() {
		var platform = Make("Platform", 0, -0.25f, Moving, 4, 0.5f);
		var path = platform.AddComponent<PathMovement>();
		path.Path.AddRange(new[] { Vector2.zero, new Vector2(4, 0) });
		path.Speed = 0.25f;
		platform.SetActive(true);
		var pc = Player(0, 2);
		pc.gameObject.SetActive(true);
		// Landing parents the player to the platform, and the gap between their x positions stays
		// fixed while the platform moves.
		Host.Run(1);
		Assert.Same(platform.transform, pc.transform.parent);
		float offset = pc.transform.position.x - platform.transform.position.x;
		Host.Run(1);
		Assert.True(platform.transform.position.x > 1.5f);
		Assert.Equal(offset, pc.transform.position.x - platform.transform.position.x, 3);
	}

	[Fact]
	public void GroundAndCeilingAtOnceCrushThePlayer() {
		Ground();
		// This ceiling sits so close to the ground that crushing is reported within 0.1 s.
		Make("Ceiling", 0, 2.4f, Solid, 4, 1).SetActive(true);
		var pc = Player(0, 1);
		int crushed = 0;
		pc.Events.OnCrushed.AddListener(() => crushed++);
		pc.gameObject.SetActive(true);
		Host.Run(0.1f);
		Assert.True(crushed > 0);
	}

	[Fact]
	public void DownOnTheGroundCrouchesOnceAndHoldsThePlayerStill() {
		Ground();
		var pc = Player(0, 2);
		var input = pc.GetComponent<PlayerInput>();
		int begun = 0, ended = 0;
		input.OnCrouchBegin.AddListener(() => begun++);
		input.OnCrouchEnd.AddListener(() => ended++);
		pc.gameObject.SetActive(true);
		Input.SetAxis("Vertical", -1);
		// No crouch begins while the player is still falling from y 2. One begins once grounded,
		// and only once, although Down stays held.
		Host.Run(0.1f);
		Assert.Equal(0, begun);
		Host.Run(0.5f);
		Assert.Equal(1, begun);
		// While crouched, Horizontal 1 gives no speed and no movement. Letting go of Down ends the
		// crouch once, and running resumes.
		Input.SetAxis("Horizontal", 1);
		Host.Run(0.5f);
		Assert.Equal(1, begun);
		Assert.True(input.isCrouched);
		Assert.Equal(0f, pc.Velocity.x);
		Assert.Equal(0f, pc.transform.position.x, 3);

		Input.SetAxis("Vertical", 0);
		Host.Run(0.2f);
		Assert.Equal(1, ended);
		Assert.True(pc.Velocity.x > 0);
	}

	[Fact]
	public void PressingAgainstTheMotionSkidsUntilTheMotionTurns() {
		Ground();
		var pc = Player(0, 1);
		var skids = new List<bool>();
		pc.Events.OnSkid.AddListener(skids.Add);
		pc.gameObject.SetActive(true);
		Input.SetAxis("Horizontal", 1);
		Host.Run(0.6f);
		Assert.Empty(skids);
		// Reversing after 0.6 s of running reports a skid start within 0.1 s and its end by 0.6 s,
		// when the velocity has turned negative.
		Input.SetAxis("Horizontal", -1);
		Host.Run(0.1f);
		Assert.Equal(new[] { true }, skids);
		Host.Run(0.5f);
		Assert.Equal(new[] { true, false }, skids);
		Assert.True(pc.Velocity.x < 0);
	}

	[Fact]
	public void AnimatorParametersFollowThePlayerAndTheFacingFlips() {
		Ground();
		var pc = Player(0, 1);
		var animator = pc.gameObject.AddComponent<Animator>();
		pc.gameObject.AddComponent<PlatformerMecanimAnimator>().Animator = animator;
		pc.gameObject.SetActive(true);
		Host.Run(0.2f);
		Assert.True(animator.GetBool("Grounded"));

		Input.SetAxis("Horizontal", -1);
		// Running left flips localScale.x to -1, and Horizontal reads a positive 5 even though the
		// motion is leftward.
		Host.Run(0.7f);
		Assert.Equal(-1f, animator.transform.localScale.x);
		Assert.Equal(5f, animator.GetFloat("Horizontal"), 1);
		Input.SetAxis("Horizontal", 1);
		Host.Run(0.1f);
		Assert.True(animator.GetBool("Skidding"));
		Host.Run(1);
		Assert.False(animator.GetBool("Skidding"));
		Assert.Equal(1f, animator.transform.localScale.x);

		Input.SetAxis("Vertical", -1);
		Host.Run(0.1f);
		Assert.True(animator.GetBool("Crouched"));
		// Jumping out of a crouch clears Crouched and Grounded and makes Vertical positive.
		Input.SetAxis("Vertical", 0);
		Input.SetButton("Jump", true);
		Host.Run(0.1f);
		Assert.False(animator.GetBool("Crouched"));
		Assert.False(animator.GetBool("Grounded"));
		Assert.True(animator.GetFloat("Vertical") > 0);
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(0, -1)]
	[InlineData(0.5f, 0)]
	[InlineData(-0.5f, 0)]
	public void HasHitFindsAnObjectOfTheMaskAtEachEdgeAndMissesOneOffIt(float x, float y) {
		var body = Make("Body", 0, 0);
		var bc = body.AddComponent<BaseCollider>();
		bc.Bounds.Add(new BaseCollider.BoundsState { HitBounds = new Rect(0, 0, 0.5f, 1) });
		body.SetActive(true);
		var enemy = Make("Enemy", x, y, Enemies, 0.2f, 0.2f);
		var other = Make("Other", x, y, Pickups, 0.2f, 0.2f);
		other.SetActive(true);
		// The Pickups object at the same spot never counts under the Enemies mask. Once the enemy
		// is active, the 0.5 × 1 box at the origin reaches it at each of (0, ±1) and (±0.5, 0),
		// and hit names it.
		Assert.False(bc.HasHit(1 << Enemies));
		enemy.SetActive(true);
		Assert.True(bc.HasHit(1 << Enemies));
		Assert.Same(enemy, bc.hit.collider.gameObject);
	}

	[Fact]
	public void HasHitTestsTheBoxAtItsOffset() {
		var body = Make("Body", 0, 0);
		var bc = body.AddComponent<BaseCollider>();
		bc.Bounds.Add(new BaseCollider.BoundsState { HitBounds = new Rect(-0.5f, 0, 0.5f, 1) });
		body.SetActive(true);
		Make("Right", 0.5f, 1, Enemies, 0.2f, 0.2f).SetActive(true);
		// A HitBounds x of -0.5 moves the box left. The corner point (0.5, 1) is missed, and (-1,
		// 0), the left edge -0.5 shifted by a further -0.5, is hit.
		Assert.False(bc.HasHit(1 << Enemies));
		Make("Left", -1, 0, Enemies, 0.2f, 0.2f).SetActive(true);
		Assert.True(bc.HasHit(1 << Enemies));
	}

	[Fact]
	public void ANewBoundsStateChangesHitBoundsAndTellsThePlatformer() {
		Ground();
		var pc = Player(0, 1);
		var bc = pc.GetComponent<BaseCollider>();
		bc.Bounds.Add(new BaseCollider.BoundsState { Name = "Duck", HitBounds = new Rect(0, 0, 0.5f, 0.75f) });
		pc.gameObject.SetActive(true);
		Host.Run(0.1f);
		// Switching to Duck shrinks the box to 0.75 and moves the player from y 1 to 0.75.
		// Assigning the current state again leaves a hand-set y of 0.8 alone.
		bc.CurrentBoundsState = "Duck";
		Assert.Equal(0.75f, bc.HitBounds.height);
		Assert.Equal(0.75f, pc.transform.position.y, 3);
		pc.transform.position = new Vector3(0, 0.8f, 0);
		bc.CurrentBoundsState = "Duck";
		Assert.Equal(0.8f, pc.transform.position.y, 3);
	}
}
