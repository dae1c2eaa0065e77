/*
 * Tests player health, pickups and attacks against objects on their own layers. Health and Enemy
 * build a damageable player and a stompable enemy, and Attacker builds an attacking player with
 * two hitbox children. Each test then drives the controls and records HPChanged values, hit events
 * and Probe shots.
 */
using System.Collections.Generic;
using com.galviria.platforming;
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest {
	/// <summary>
	/// Adds PlayerHealth with the given HP, Enemies as the damaging layer, 1 s of mercy and a
	/// knockback speed of 3, and appends every HP change to changes.
	/// </summary>
	static PlayerHealth Health(PlayerPlatformController pc, int hp, List<int> changes) {
		var health = pc.gameObject.AddComponent<PlayerHealth>();
		health.HP = hp;
		health.EnemyLayers = 1 << Enemies;
		health.MercyInvulnerabilityTime = 1;
		health.Reaction.Velocity = new Vector2(3, 0);
		health.HPChanged.AddListener(changes.Add);
		return health;
	}

	static StompableEnemy Enemy(float x, int damage = 1) {
		var g = Make("Enemy", x, 0.5f, Enemies, 1, 1);
		var enemy = g.AddComponent<StompableEnemy>();
		enemy.DealDamage = damage;
		g.SetActive(true);
		return enemy;
	}

	[Fact]
	public void TouchingAnEnemyHurtsKnocksBackAndFlashesMercyThatBlocksHitsUntilItEnds() {
		Ground();
		var pc = Player(0, 1);
		// With enemies solid, the held Horizontal axis keeps the player pressed against the enemy.
		pc.Solid |= 1 << Enemies;
		var hp = new List<int>();
		var health = Health(pc, 3, hp);
		var flash = Make("Sprite", 0, 1);
		flash.SetActive(true);
		health.Reaction.GameObjectToFlash = flash;
		int stomps = 0;
		Enemy(2).OnHit.AddListener(() => stomps++);
		pc.gameObject.SetActive(true);
		Input.SetAxis("Horizontal", 1);
		for (float t = 0; hp.Count == 0 && t < 2; t += 1f / 60) Host.Step(1f / 60);
		// The first hit takes HP from 3 to 2 and sets the velocity to (-3, 0), away from the enemy
		// on the right.
		Assert.Equal(new[] { 2 }, hp);
		Assert.Equal(new Vector2(-3, 0), pc.Velocity);

		bool flashedOff = false;
		// Within the 1 s mercy, the flash object turns off at least once and no damage lands. At
		// 1.4 s a second hit takes HP to 1, and contact from the side never counts as a stomp.
		for (float t = 0; t < 0.9f; t += 1f / 60) {
			Host.Step(1f / 60);
			flashedOff |= !flash.activeSelf;
		}
		Assert.True(flashedOff);
		Assert.Equal(new[] { 2 }, hp);
		Host.Run(0.5f);
		Assert.Equal(new[] { 2, 1 }, hp);
		Assert.Equal(0, stomps);
	}

	[Fact]
	public void FallingOntoAStompableEnemyStompsItAndBouncesWithoutDamage() {
		Ground();
		var pc = Player(0, 4);
		var hp = new List<int>();
		Health(pc, 3, hp);
		var enemy = Enemy(0);
		int stomps = 0;
		enemy.OnHit.AddListener(() => {
			stomps++;
			// Disabling the enemy's box on the stomp keeps it from being hit again.
			enemy.GetComponent<BoxCollider2D>().enabled = false;
		});
		pc.gameObject.SetActive(true);
		for (float t = 0; stomps == 0 && t < 2; t += 1f / 60) Host.Step(1f / 60);
		Assert.Equal(1, stomps);
		// Landing on top bounces the player upward faster than 3 and costs no HP.
		Assert.True(pc.Velocity.y > 3);
		Host.Run(1);
		Assert.Empty(hp);
	}

	[Fact]
	public void AtZeroHpThePlayerRespawnsWithHpRestoredAndHealForCapsAtTheStart() {
		Ground();
		var pc = Player(0, 1);
		pc.Solid |= 1 << Enemies;
		var hp = new List<int>();
		var health = Health(pc, 2, hp);
		health.Death.DeathAnimationTime = 0.5f;
		health.Death.RespawnAnimationTime = 0.5f;
		Enemy(3, 2);
		pc.gameObject.SetActive(true);
		Input.SetAxis("Horizontal", 1);
		// Two damage from 2 HP kills the player near the enemy at x 3. After the 0.5 s death and
		// the 0.5 s respawn, HP is back to 2 at x 0.
		Host.Run(1);
		Input.SetAxis("Horizontal", 0);
		Assert.Equal(new[] { 0 }, hp);
		Assert.True(pc.transform.position.x > 1.9f);
		Host.Run(1.5f);
		Assert.Equal(new[] { 0, 2 }, hp);
		Assert.Equal(0f, pc.transform.position.x, 1);

		health.HP = 1;
		// From 1 HP, HealFor(0) reports nothing, and HealFor(5) stops at the starting 2 and
		// reports once.
		health.HealFor(0);
		health.HealFor(5);
		Assert.Equal(new[] { 0, 2, 2 }, hp);
		Assert.Equal(2, health.HP);
	}

	[Fact]
	public void TouchingPickupsRunsTheirDeathOrDeathThenRespawnAndPlaysTheirSound() {
		Ground();
		var pc = Player(0, 1);
		pc.gameObject.AddComponent<PlayerPickup>().PickupLayers = 1 << Pickups;
		var events = new List<string>();
		BasicPickup Pickup(string name, float x, bool respawn) {
			var g = Make(name, x, 1, Pickups, 0.5f, 0.5f);
			var pickup = g.AddComponent<BasicPickup>();
			pickup.RespawnEnabled = respawn;
			pickup.OnPickup.RespawnAnimationTime = 0.2f;
			pickup.OnPickup.OnBeginDeath.AddListener(() => {
				events.Add(name + " dies");
				// Turning off the collider on death keeps a pickup from being collected twice.
				g.GetComponent<BoxCollider2D>().enabled = false;
			});
			pickup.OnPickup.OnEndRespawn.AddListener(() => events.Add(name + " is back"));
			g.SetActive(true);
			return pickup;
		}
		var coin = Pickup("coin", 2, false);
		coin.PlayOnPickup = AudioClip.Create("ding", 44100 * 5, 1, 44100, false);
		var heart = Pickup("heart", 4, true);
		pc.gameObject.SetActive(true);
		Input.SetAxis("Horizontal", 1);
		// Walking right collects the coin and then the heart, which returns 0.2 s after its death
		// at its original spot. Only the coin has a sound, found playing in an AudioSource.
		Host.Run(1.5f);
		Assert.Equal(new[] { "coin dies", "heart dies", "heart is back" }, events);
		Assert.Equal(new Vector3(4, 1, 0), heart.transform.position);
		var sound = (AudioSource)Object.FindObjectOfType(typeof(AudioSource));
		Assert.Same(coin.PlayOnPickup, sound.clip);
		Assert.True(sound.isPlaying);
	}

	PlayerAttack Attacker(out Animator animator) {
		Ground();
		var pc = Player(0, 1);
		animator = pc.gameObject.AddComponent<Animator>();
		pc.gameObject.AddComponent<PlatformerMecanimAnimator>().Animator = animator;
		var attack = pc.gameObject.AddComponent<PlayerAttack>();
		attack.StandingAttack = Make("Standing", 1, 1);
		attack.DuckingAttack = Make("Ducking", 1, 0.5f);
		// Both hitboxes are children of the player, so they move with it.
		attack.StandingAttack.transform.parent = attack.DuckingAttack.transform.parent = pc.transform;
		attack.ProjectilePrefab = ProbePrefab();
		pc.gameObject.SetActive(true);
		Host.Run(0.1f);
		return attack;
	}

	[Fact]
	public void FireShowsTheStandingHitboxForAttackForAndSpawnsOneProjectilePerCooldown() {
		var attack = Attacker(out var animator);
		Tap("Fire1");
		Assert.True(attack.StandingAttack.activeSelf);
		Assert.False(attack.DuckingAttack.activeSelf);
		Assert.True(animator.GetBool("IsAttacking"));
		Assert.Single(Probe.All);
		Assert.Equal(attack.StandingAttack.transform.position, Probe.All[0].transform.position);
		Host.Run(0.3f);
		Assert.False(attack.StandingAttack.activeSelf);
		Assert.False(animator.GetBool("IsAttacking"));
		// A tap about 0.3 s after the first spawns no shot; one about 0.8 s after it does.
		Tap("Fire1");
		Assert.Single(Probe.All);
		Host.Run(0.5f);
		Tap("Fire1");
		Assert.Equal(2, Probe.All.Count);
	}

	[Fact]
	public void CrouchedFireUsesTheDuckingHitboxAndFacingLeftTurnsTheProjectile() {
		var attack = Attacker(out _);
		Input.SetAxis("Horizontal", -1);
		Host.Run(0.1f);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", -1);
		Host.Run(0.1f);
		Tap("Fire1");
		Assert.True(attack.DuckingAttack.activeSelf);
		Assert.False(attack.StandingAttack.activeSelf);
		// Facing left before crouching turns the shot to a y angle of 180°.
		Assert.Equal(180f, Probe.All[0].transform.eulerAngles.y, 2);
	}
}
