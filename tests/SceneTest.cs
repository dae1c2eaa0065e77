using System.Collections.Generic;
using com.galviria.platforming;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and builds its objects inactive, as a scene holds them,
/// then activates them.
/// </summary>
public abstract class SceneTest {
	protected const int Solid = 8, Moving = 9, Enemies = 10, Pickups = 11;

	protected SceneTest() {
		Host.Reset();
		Probe.All.Clear();
	}

	protected static GameObject Make(string name, float x, float y, int layer = 0, float width = 0, float height = 0, bool trigger = false) {
		var g = new GameObject(name) { layer = layer };
		g.SetActive(false);
		g.transform.position = new Vector3(x, y, 0);
		if (width > 0) {
			var box = g.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.isTrigger = trigger;
		}
		return g;
	}

	/// <summary>A prefab whose copies Probe counts.</summary>
	protected static GameObject ProbePrefab() {
		var prefab = Host.Prefab("Shot");
		prefab.AddComponent<Probe>();
		return prefab;
	}

	/// <summary>Holds the button down for one frame.</summary>
	protected static void Tap(string button) {
		Input.SetButton(button, true);
		Host.Step(1f / 60);
		Input.SetButton(button, false);
	}

	/// <summary>The player: half extents 0.5 x 1 about its position, standing on Solid.</summary>
	protected static PlayerPlatformController Player(float x, float y) {
		var g = Make("Player", x, y);
		g.tag = "Player";
		g.AddComponent<BaseCollider>().Bounds.Add(new BaseCollider.BoundsState { HitBounds = new Rect(0, 0, 0.5f, 1) });
		var pc = g.AddComponent<PlayerPlatformController>();
		pc.Solid = 1 << Solid | 1 << Moving;
		pc.MoveableGroundLayers = 1 << Moving;
		pc.MaximumVelocity = new Vector2(5, 20);
		var input = g.AddComponent<PlayerInput>();
		input.HorizontalAcceleration = 10;
		input.HorizontalSkidDeceleration = 20;
		return pc;
	}

	protected static void Ground() => Make("Ground", 0, -0.5f, Solid, 40, 1).SetActive(true);
}

/// <summary>Counts the copies that Instantiate makes of a prefab that carries it.</summary>
public class Probe : MonoBehaviour {
	public static List<Probe> All = new List<Probe>();
	void Awake() => All.Add(this);
}
