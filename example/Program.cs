// The host's part for one short level: builds it in code as a scene would hold it (each object
// inactive while it is set up, the inspector's wiring done with AddListener), then plays it with
// scripted input through the engine stand-in and prints what happens.
using System;
using com.galviria.platforming;
using UnityEngine;

static class Program {
	/// <summary>
	/// A layer goes into a mask as the bit 1 &lt;&lt; layer: layer 8 gives 256, layer 11 gives
	/// 2048.
	/// </summary>
	const int Solid = 8, Moving = 9, Enemies = 10, Pickups = 11, Attacks = 12;

	/// <summary>
	/// The object is made inactive first, so AddComponent only creates and fills its components,
	/// and their Awake and OnEnable wait for activation. The parent is set before the position, so
	/// x and y stay world coordinates. A zero width adds no collider.
	/// </summary>
	static GameObject Make(string name, float x, float y, int layer = 0, float width = 0, float height = 0, bool trigger = false, Transform parent = null) {
		var g = new GameObject(name) { layer = layer };
		g.SetActive(false);
		g.transform.parent = parent;
		g.transform.position = new Vector3(x, y, 0);
		if (width > 0) {
			var box = g.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.isTrigger = trigger;
		}
		return g;
	}

	static void Main() {
		var ground = Make("Ground", 10, -0.5f, Solid, 40, 1);
		var wall = Make("Wall", 20, 2, Solid, 1, 4);
		var platform = Make("Platform", 0, 2.25f, Moving, 2, 0.5f);
		var path = platform.AddComponent<PathMovement>();
		path.Path.AddRange(new[] { Vector2.zero, new Vector2(2, 0) });
		path.Speed = 0.5f;
		path.Repeat = PathMovement.RepeatType.Reverse;

		// The HUD and level flow.
		var game = Make("GameController", 0, 0).AddComponent<GameController>();
		game.MaxHP = 3;
		game.UpdateScore.AddListener(s => Console.WriteLine($"[HUD] score {s}"));
		game.UpdateHP.AddListener(f => Console.WriteLine($"[HUD] HP bar {f:0.00}"));
		var levels = game.gameObject.AddComponent<LevelManager>();
		var music = Make("Music", 0, 0).AddComponent<BGMController>();
		// 6 * 44100 samples of one channel at 44100 samples a second make a six-second clip.
		music.Music = AudioClip.Create("theme", 44100 * 6, 1, 44100, false);
		music.LoopFromEnd = 1;
		music.LoopBackTo = 2;

		// The player.
		var player = Make("Player", 0, 5);
		player.tag = "Player";
		player.AddComponent<BaseCollider>().Bounds.Add(new BaseCollider.BoundsState { HitBounds = new Rect(0, 0, 0.5f, 1) });
		var controller = player.AddComponent<PlayerPlatformController>();
		// << binds tighter than |, so this is (1 << 8) | (1 << 9) = 256 | 512 = 768.
		controller.Solid = 1 << Solid | 1 << Moving;
		controller.MoveableGroundLayers = 1 << Moving;
		controller.MaximumVelocity = new Vector2(5, 20);
		var input = player.AddComponent<PlayerInput>();
		input.HorizontalAcceleration = 10;
		input.JumpSpeedAfterRelease = 4;
		// Children made by Make start inactive, and activating a parent wakes only children whose
		// own flag is set, so the sprite is switched on here. It stays inactive in the hierarchy
		// until the player is activated.
		var sprite = Make("Sprite", 0, 5, parent: player.transform);
		sprite.SetActive(true);
		var health = player.AddComponent<PlayerHealth>();
		health.EnemyLayers = 1 << Enemies;
		health.HP = 3;
		health.MercyInvulnerabilityTime = 1.5f;
		health.Reaction.Velocity = new Vector2(0, 3);
		health.Reaction.GameObjectToFlash = sprite;
		health.HPChanged.AddListener(game.SetHP);
		// Outside the scene, this CannonballEnemy is never woken or run; only the copies that
		// Instantiate makes take part.
		var bullet = Host.Prefab("Bullet");
		bullet.tag = "playerAttack";
		bullet.layer = Attacks;
		bullet.AddComponent<BoxCollider2D>().isTrigger = true;
		var shot = bullet.AddComponent<CannonballEnemy>();
		shot.Speed = 8;
		shot.Life = 1;
		var attack = player.AddComponent<PlayerAttack>();
		attack.ProjectilePrefab = bullet;
		// World (1, 5) beside the player at (0, 5) becomes local (1, 0), and the low hitbox
		// becomes local (1, -0.5). Both stay inactive unless a script activates them.
		attack.StandingAttack = Make("Hitbox", 1, 5, Attacks, 1, 1, true, player.transform);
		attack.DuckingAttack = Make("LowHitbox", 1, 4.5f, Attacks, 1, 0.5f, true, player.transform);
		foreach (var hitbox in new[] { attack.StandingAttack, attack.DuckingAttack }) {
			hitbox.tag = "playerAttack";
			// Turning 90 degrees about y moves forward from (0, 0, 1) to (1, 0, 0).
			hitbox.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		}
		player.AddComponent<PlayerPickup>().PickupLayers = 1 << Pickups;
		player.AddComponent<PlatformerMecanimAnimator>().Animator = player.AddComponent<Animator>();

		// A coin, a stompable walker and a tank that fires cannonballs.
		var coin = Make("Coin", 6.2f, 0.75f, Pickups, 0.5f, 0.5f);
		var pickup = coin.AddComponent<BasicPickup>();
		// A disabled box leaves the trigger checks, so no further trigger message reaches the
		// coin.
		pickup.OnPickup.OnBeginDeath.AddListener(() => coin.GetComponent<BoxCollider2D>().enabled = false);
		pickup.OnPickup.OnEndDeath.AddListener(() => Console.WriteLine("[scene] coin collected"));
		var walker = Make("Walker", 9, 0.5f, Enemies, 1, 1);
		var wanderer = walker.AddComponent<WanderingAI>();
		wanderer.HP = 1;
		wanderer.MinX = -1;
		wanderer.MaxX = 1;
		var stompable = walker.AddComponent<StompableEnemy>();
		stompable.OnHit.AddListener(() => Console.WriteLine("[scene] walker stomped"));
		stompable.OnHit.AddListener(wanderer.Kill);
		wanderer.Death.OnBeginDeath.AddListener(() => walker.GetComponent<BoxCollider2D>().enabled = false);
		wanderer.Death.OnEndDeath.AddListener(() => game.AddScore(100));
		var cannonball = Host.Prefab("Cannonball");
		cannonball.layer = Enemies;
		cannonball.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
		var ball = cannonball.AddComponent<CannonballEnemy>();
		ball.Damage = 1;
		ball.Speed = 4;
		var tank = Make("Tank", 17, 0.5f, Enemies, 1.5f, 1);
		var tankAI = tank.AddComponent<TankAI>();
		tankAI.MoveFor = 2;
		tankAI.ReloadTime = 2;
		tankAI.ProjectilePrefab = cannonball;
		tankAI.ProjectileAngle = new Vector3(0, -90, 0);
		tankAI.Death.OnBeginDeath.AddListener(() => Console.WriteLine("[scene] tank destroyed"));
		tankAI.Death.OnEndDeath.AddListener(() => game.AddScore(500));
		var wave = Make("Wave", 0, 0).AddComponent<WaveController>();
		wave.Items = new[] { walker, tank };
		wave.OnWaveComplete.AddListener(levels.GameComplete);

		// Object by object in this order, each component gets Awake and then OnEnable; Start waits
		// for the first frame run by Play.
		foreach (var g in new[] { ground, wall, platform, game.gameObject, music.gameObject, player, coin, walker, tank, wave.gameObject })
			g.SetActive(true);

		bool wasGrounded = false;
		// Registered before any frame runs, so it gets the events raised from Start on.
		// wasGrounded keeps the last value, so only a change from false to true prints.
		controller.Events.OnGroundedChanged.AddListener(grounded => {
			if (grounded && !wasGrounded) Console.WriteLine($"[scene] player lands at {player.transform.position}");
			wasGrounded = grounded;
		});
		Play("falls onto the moving platform and rides it", 2);
		Input.SetAxis("Horizontal", 1);
		Play("runs right, off the platform and over the coin", 1.5f);
		// Held for 0.05 s, which is three frames of 1/60 s. The press counts from the next frame,
		// so GetButtonDown is true only in the first of them.
		Input.SetButton("Jump", true);
		Play("jumps", 0.05f);
		Input.SetButton("Jump", false);
		Play("comes down", 1);
		Input.SetAxis("Horizontal", 0);
		Play("stops", 1);
		Input.SetButton("Fire1", true);
		Play("fires", 0.5f);
		Input.SetButton("Fire1", false);
		Console.WriteLine($"[scene] loaded level {Application.loadedLevel}; music kept playing: {music.CurrentlyPlaying.isPlaying}");

		// Runs the time in slices of at most 0.5 s and prints after each one: 1.5 s makes three
		// slices and 0.05 s makes one. The 1e-4 margin keeps a remainder under 0.0001 s from
		// becoming a slice of its own.
		void Play(string what, float seconds) {
			Console.WriteLine($"-- {what} ({seconds} s)");
			for (float t = 0; t < seconds - 1e-4f; t += 0.5f) {
				Host.Run(Math.Min(0.5f, seconds - t));
				Console.WriteLine($"   t={Time.time:0.00} player at {player.transform.position}{(player.transform.parent != null ? " on the " + player.transform.parent.name : "")}, velocity {controller.Velocity}");
			}
		}
	}
}
