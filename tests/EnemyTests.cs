/*
 * Tests the enemies: the hit and death rules that the tank, plane and boss AIs share, each AI's
 * movement and firing schedule, the wandering walker, and the cannonball and homing missile. Each
 * test configures components before SetActive(true), advances time with Host.Run or Host.Step,
 * then checks positions, event counters and the shots counted in Probe.All.
 */
using System;
using com.galviria.platforming;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : SceneTest {
	[Theory]
	[InlineData(typeof(TankAI))]
	[InlineData(typeof(PlaneAI))]
	[InlineData(typeof(BossAI))]
	public void AnAttackHitboxTakesAnHpAndFlashesAndTheLastHpKillsOnce(Type type) {
		int hits = 0, unhits = 0, deaths = 0;
		dynamic Spawn() {
			var g = Make("Enemy", 0, 0, Enemies, 1, 1);
			g.AddComponent<SpriteRenderer>();
			// The MonoBehaviour cast gives the inner conditional a common type. Holding the result
			// as dynamic lets HP, OnHitStart, Death and Kill bind on whichever class was added.
			dynamic enemy = type == typeof(TankAI) ? g.AddComponent<TankAI>() : type == typeof(PlaneAI) ? (MonoBehaviour)g.AddComponent<PlaneAI>() : g.AddComponent<BossAI>();
			enemy.HP = 2f;
			if (enemy is PlaneAI) enemy.ProjectilePrefab = ProbePrefab();
			((UnityEvent)enemy.OnHitStart).AddListener(() => hits++);
			((UnityEvent)enemy.OnHitEnd).AddListener(() => unhits++);
			var death = (DeathAndRespawnEvents)enemy.Death;
			death.DeathAnimationTime = 1;
			death.OnBeginDeath.AddListener(() => deaths++);
			g.SetActive(true);
			return enemy;
		}
		var first = Spawn();
		// An untagged box overlapping the enemy for 0.1 s leaves HP at 2, so only the playerAttack
		// tag below deals damage.
		var other = Make("Other", 0, 0, 0, 4, 4, true);
		other.SetActive(true);
		Host.Run(0.1f);
		Assert.Equal(2f, (float)first.HP);

		var hitbox = Make("Hitbox", 0, 0, 0, 4, 4, true);
		hitbox.tag = "playerAttack";
		// Each pass shows the hitbox for 0.4 s and hides it for 0.05 s. Pass one takes HP from 2
		// to 1 and fires the start and end events twice each. Pass two takes the last HP, and pass
		// three must not start a second death.
		for (int i = 1; i <= 3; i++) {
			hitbox.SetActive(true);
			Host.Run(0.4f);
			hitbox.SetActive(false);
			Host.Run(0.05f);
			if (i == 1) Assert.Equal((1f, 2, 2, 0), ((float)first.HP, hits, unhits, deaths));
		}
		Assert.Equal(1, deaths);
		// By now the one-second death animation has ended, and the destroyed GameObject compares
		// equal to null.
		Host.Run(0.2f);
		Assert.True(first.gameObject == null);

		var second = Spawn();
		second.HP = 5f;
		// Kill(true) begins a death at once despite 5 HP, which brings the shared count to 2.
		second.Kill(true);
		Assert.Equal(2, deaths);
	}

	[Fact]
	public void TankDrivesAlongSpeedForMoveForThenFiresAtProjectileAngleEveryReloadTime() {
		var g = Make("Tank", 0, 0);
		var tank = g.AddComponent<TankAI>();
		tank.MoveFor = 1;
		tank.ReloadTime = 1;
		tank.ProjectilePrefab = ProbePrefab();
		tank.ProjectileAngle = new Vector3(0, -90, 0);
		g.SetActive(true);
		// MoveFor 1 carries the tank from x 0 to -1 with no shot fired by 1.1 s. By 2.05 s one
		// shot exists, with Euler (0, -90, 0) turning its forward from +z to -x, and each further
		// ReloadTime adds one more.
		Host.Run(1.1f);
		Assert.Equal(-1f, g.transform.position.x, 1);
		Assert.Empty(Probe.All);
		Host.Run(0.95f);
		Assert.Equal(-1f, g.transform.position.x, 1);
		Assert.Single(Probe.All);
		Assert.Equal(-1f, Probe.All[0].transform.forward.x, 3);
		Host.Run(1);
		Assert.Equal(2, Probe.All.Count);
	}

	[Fact]
	public void PlaneFiresProjectileNumberShotsProjectileDelayApartThenWaitsReloadTime() {
		var g = Make("Plane", 0, 0);
		var plane = g.AddComponent<PlaneAI>();
		plane.ReloadTime = 1;
		plane.ProjectilePrefab = ProbePrefab();
		g.SetActive(true);
		// Checkpoints are absolute times, reached by running until - Time.time. The counts 2, 3,
		// 3, 4 mean a burst is done by 0.7 s, nothing fires between 0.7 and 1.7 s, and firing
		// resumes before 1.9 s.
		foreach (var (until, shots) in new[] { (0.5f, 2), (0.7f, 3), (1.7f, 3), (1.9f, 4) }) {
			Host.Run(until - Time.time);
			Assert.Equal(shots, Probe.All.Count);
		}
	}

	[Fact]
	public void BossWalksForMoveForStopsThenFiresAndFlashesItsSpriteWhenHit() {
		var g = Make("Boss", 0, 0);
		var animator = g.AddComponent<Animator>();
		var sprite = g.AddComponent<SpriteRenderer>();
		var boss = g.AddComponent<BossAI>();
		boss.MoveFor = 1;
		boss.HP = 3;
		boss.FlashHitColour = Color.red;
		boss.Phase1Projectile = boss.Phase2Projectile = boss.Phase3Projectile = boss.Phase4Projectile = ProbePrefab();
		boss.Phase1Source = boss.Phase2Source = boss.Phase3Source = g.transform;
		g.SetActive(true);
		// Stopped turns true between 0.9 and 1.1 s, once MoveFor 1 has walked the boss to x -1.
		Host.Run(0.9f);
		Assert.False(animator.GetBool("Stopped"));
		Host.Run(0.2f);
		Assert.True(animator.GetBool("Stopped"));
		Assert.Equal(-1f, g.transform.position.x, 1);
		Host.Run(1);
		Assert.NotEmpty(Probe.All);

		// With 3 HP, Kill(false) only flashes: the sprite shows FlashHitColour at once and is
		// white again within 0.15 s.
		boss.Kill(false);
		Assert.Equal(Color.red, sprite.color);
		Host.Run(0.15f);
		Assert.Equal(Color.white, sprite.color);
	}

	[Fact]
	public void WandererWalksBetweenMinXAndMaxXAndKillTakesAnHpUntilItDies() {
		var g = Make("Walker", 5, 0);
		var walker = g.AddComponent<WanderingAI>();
		walker.MinX = -1;
		walker.MaxX = 1;
		int deaths = 0;
		walker.Death.OnBeginDeath.AddListener(() => deaths++);
		g.SetActive(true);
		float min = 5, max = 5;
		for (int i = 0; i < 180; i++) {
			Host.Step(1f / 60);
			min = Mathf.Min(min, g.transform.position.x);
			max = Mathf.Max(max, g.transform.position.x);
		}
		// Extremes of 4 and 6 show that MinX and MaxX count from the start at x 5. After that, one
		// Kill leaves HP 1 without a death, and the second Kill starts the only death.
		Assert.Equal((4f, 6f), (min, max));

		walker.Kill();
		Assert.Equal((1f, 0), (walker.HP, deaths));
		walker.Kill();
		Assert.Equal(1, deaths);
		Host.Run(0.1f);
		Assert.True(g == null);
	}

	static GameObject Shot<T>(Action<T> setup) where T : MonoBehaviour {
		var prefab = Host.Prefab("Shot");
		setup(prefab.AddComponent<T>());
		return prefab;
	}

	[Fact]
	public void CannonballFliesAlongDirOrItsForwardAndAfterLifeDiesOrIsDestroyed() {
		var forward = Object.Instantiate(Shot<CannonballEnemy>(c => c.Life = 1), Vector3.zero, Quaternion.Euler(new Vector3(0, 90, 0)));
		var up = Object.Instantiate(Shot<CannonballEnemy>(c => {
			c.Life = 1;
			c.dir = new Vector3(0, 1, 0);
			c.UseDeathOnTimeout = false;
		}), Vector3.zero, Quaternion.identity);
		int deaths = 0;
		forward.GetComponent<CannonballEnemy>().Death.OnBeginDeath.AddListener(() => deaths++);
		// Adding 10 instead of 1 tells the two balls apart in one counter. At 1.1 s, past Life 1,
		// only the forward ball has begun dying, the up ball is already gone, and the forward one
		// follows 0.1 s later.
		up.GetComponent<CannonballEnemy>().Death.OnBeginDeath.AddListener(() => deaths += 10);
		Host.Run(0.5f);
		Assert.Equal(0.5f, forward.transform.position.x, 1);
		Assert.Equal(0.5f, up.transform.position.y, 1);
		Host.Run(0.6f);
		Assert.Equal(1, deaths);
		Assert.True(up == null);
		Host.Run(0.1f);
		Assert.True(forward == null);
	}

	[Fact]
	public void HomingCannonballTurnsTowardThePlayerAtRotSpeedAndAttackFromKillsIt() {
		var player = Make("Player", 5, 0);
		player.tag = "Player";
		player.SetActive(true);
		var ball = Object.Instantiate(Shot<CannonballEnemy>(c => {
			c.Homing = true;
			c.rotSpeed = 90;
			c.Life = 10;
		}), Vector3.zero, Quaternion.identity).GetComponent<CannonballEnemy>();
		Host.Run(0.5f);
		// Turning at 90°/s from +z toward the player at x 5 gives 45° by 0.5 s, so forward.x ≈ sin
		// 45° ≈ 0.7.
		Assert.Equal(0.7f, ball.transform.forward.x, 1);
		Host.Run(0.6f);
		Assert.Equal(1f, ball.transform.forward.x, 1);

		int deaths = 0;
		ball.Death.OnBeginDeath.AddListener(() => deaths++);
		Assert.False(ball.AttackFrom(Vector2.zero, Vector2.zero, DamageType.Projectile));
		Assert.Equal(1, deaths);
	}

	[Fact]
	public void MissileFliesStraightUntilHomeAfterSteersForHomeForAtTheOffsetTargetAndDiesAfterLife() {
		var player = Make("Player", 0, -5);
		player.tag = "Player";
		player.SetActive(true);
		var missile = Object.Instantiate(Shot<HomingMissileEnemy>(m => {
			m.dir = new Vector3(0, 90, 0);
			m.HomeAfter = 0.5f;
			m.HomeFor = 0.5f;
			m.rotSpeed = 30;
			m.Life = 2;
			m.OffsetTarget = new Vector3(10, 10, 0);
		}), Vector3.zero, Quaternion.identity).GetComponent<HomingMissileEnemy>();
		int deaths = 0;
		missile.Death.OnBeginDeath.AddListener(() => deaths++);
		Host.Run(0.4f);
		Assert.Equal(1f, missile.transform.forward.x, 3);
		// Homing from 0.5 to 1.0 s at 30°/s turns 15°, so forward.y ≈ sin 15° ≈ 0.26. The turn is
		// upward although the player is at y -5, with OffsetTarget set to (10, 10).
		Host.Run(0.7f);
		var turned = missile.transform.forward;
		Assert.Equal(0.26f, turned.y, 1);
		// After HomeFor the heading holds, and death waits for Life 2: none at 1.6 s, one by 2.1
		// s.
		Host.Run(0.5f);
		Assert.Equal(turned, missile.transform.forward);
		Assert.Equal(0, deaths);
		Host.Run(0.5f);
		Assert.Equal(1, deaths);
	}
}
