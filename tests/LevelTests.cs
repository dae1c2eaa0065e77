/*
 * Tests the level scaffolding: path movers, the screen-by-screen camera, waves, delayed child
 * activation, timed destruction, score and HP reporting, level loading, background music and mixer
 * snapshots. Each test wires UnityEvent listeners into counters or lists and drives time with
 * Host.Run or Host.Step to check when each effect lands.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests : SceneTest {
	[Theory]
	[InlineData(PathMovement.RepeatType.Loop, 2.5f, 1, 1, 1)]
	[InlineData(PathMovement.RepeatType.Reverse, 3.5f, 1, 0, 1)]
	[InlineData(PathMovement.RepeatType.Snap, 2.5f, 0, 0, -1)]
	public void PathMovementFollowsItsPathRepeatsFacesItsMotionAndResets(PathMovement.RepeatType repeat, float time, float x, float y, float facing) {
		var g = Make("Mover", 10, 0);
		// Reparenting keeps the world x at 10, and the checked positions are 10 plus a path point,
		// so the path counts from the mover's start.
		g.transform.parent = Make("Track", 4, 0).transform;
		var path = g.AddComponent<PathMovement>();
		path.Path.AddRange(new[] { Vector2.zero, new Vector2(2, 0), new Vector2(2, 2) });
		path.Repeat = repeat;
		int ends = 0;
		path.EndOfPath.AddListener(() => ends++);
		path.Reset();
		g.transform.parent.gameObject.SetActive(true);
		g.SetActive(true);
		// The first 0.5 s covers 1 unit of the first leg, and moving right gives localScale.x -1.
		Host.Run(0.5f);
		Assert.Equal((11f, -1f, 0), ((float)System.Math.Round(g.transform.position.x, 2), g.transform.localScale.x, ends));
		// At that pace each 2-unit leg takes 1 s. With Reverse, for example, the mover turns back
		// at (2, 2) after 2 s and at 3.5 s is halfway back along the first leg at (1, 0), moving
		// left with scale 1.
		Host.Run(time - 0.5f);
		Assert.Equal(new Vector3(10 + x, y, 0), new Vector3((float)System.Math.Round(g.transform.position.x, 2), (float)System.Math.Round(g.transform.position.y, 2), 0));
		Assert.Equal(facing, g.transform.localScale.x);
		Assert.True(ends > 0);
		// Reset returns the mover to its start, and a single 0.25 s step then moves it 0.5.
		path.Reset();
		Assert.Equal(new Vector3(10, 0, 0), g.transform.position);
		Host.Step(0.25f);
		Assert.Equal(10.5f, g.transform.position.x, 3);
	}

	[Fact]
	public void CameraFollowsClampedLocksOnEachScreenMovesTheRespawnPointAndEnds() {
		var pc = Player(-5, 1);
		var health = pc.gameObject.AddComponent<com.galviria.platforming.PlayerHealth>();
		var screens = new[] { Make("Screen0", 0, 0), Make("Screen1", 10, 0), Make("Screen2", 20, 0) };
		var go = Make("Go", 0, 0);
		var cam = Make("Camera", 0, 0).AddComponent<SoRFollow>();
		cam.Screens = System.Array.ConvertAll(screens, s => s.transform);
		cam.Player = pc.transform;
		cam.GO = go;
		cam.PlayerHealth = health;
		var events = new List<string>();
		cam.OnSecondLastScreenStart.AddListener(() => events.Add("second last"));
		cam.OnLastScreenStart.AddListener(() => events.Add("last"));
		cam.OnEnd.AddListener(() => events.Add("end"));
		foreach (var g in new[] { pc.gameObject, go, cam.gameObject, screens[0], screens[1], screens[2] }) g.SetActive(true);
		// Before any ScreenComplete the camera is locked: only screen 0 is active, GO is hidden,
		// follow mode is off and the respawn point is at screen 0's x.
		Host.Run(0.1f);
		Assert.Equal((true, false, false, false, 0f), (screens[0].activeSelf, screens[1].activeSelf, go.activeSelf, cam.FollowMode, health.RespawnPoint.x));

		// Once the screen is complete, the camera follows the player to x 4 and shows GO while the
		// next screen stays inactive.
		cam.ScreenComplete();
		pc.transform.position = new Vector3(4, 1, 0);
		Host.Run(1);
		Assert.Equal(4f, cam.transform.position.x, 1);
		Assert.Equal((false, true, true), (screens[1].activeSelf, go.activeSelf, cam.FollowMode));
		Assert.Empty(events);
		// With the player at 30, the camera stops at the next screen's x of 10. It activates that
		// screen, hides GO, moves the respawn point there and, since there are three screens,
		// fires the second-last event.
		pc.transform.position = new Vector3(30, 1, 0);
		Host.Run(1);
		Assert.Equal(10f, cam.transform.position.x, 1);
		Assert.Equal((true, false, 10f), (screens[1].activeSelf, go.activeSelf, health.RespawnPoint.x));
		Assert.Equal(new[] { "second last" }, events);

		// Completing the middle screen fires the last event within 0.1 s. Completing the final
		// screen fires the end event 3.9 to 4.1 s later, with GO still hidden.
		cam.ScreenComplete();
		Host.Run(0.1f);
		Assert.Equal(new[] { "second last", "last" }, events);
		cam.ScreenComplete();
		Host.Run(3.9f);
		Assert.False(go.activeSelf);
		Assert.Equal(2, events.Count);
		Host.Run(0.2f);
		Assert.Equal(new[] { "second last", "last", "end" }, events);
	}

	[Fact]
	public void WaveCompletesOnceWhenEveryItemIsDestroyedAndNotBefore() {
		var a = Make("A", 0, 0);
		var b = Make("B", 0, 0);
		var wave = Make("Wave", 0, 0).AddComponent<WaveController>();
		wave.Items = new[] { a, b };
		int done = 0;
		wave.OnWaveComplete.AddListener(() => done++);
		foreach (var g in new[] { a, b, wave.gameObject }) g.SetActive(true);
		Host.Run(0.1f);
		// Destroying one of the two items is not enough; the event fires once the second one is
		// gone.
		Object.Destroy(a);
		Host.Run(0.1f);
		Assert.Equal(0, done);
		Object.Destroy(b);
		Host.Run(0.2f);
		Assert.Equal(1, done);
	}

	[Fact]
	public void ChildActivatorTurnsTheChildrenOnAfterEnableAfterButNotWhenDisabledMeanwhile() {
		var parent = Make("Parent", 0, 0);
		var children = new[] { Make("A", 0, 0), Make("B", 0, 0) };
		foreach (var child in children) {
			child.transform.parent = parent.transform;
			child.SetActive(true);
		}
		parent.AddComponent<ChildActivator>().EnableAfter = 1;
		parent.SetActive(true);
		// Activation turns the already active children off at once, and they come back on after
		// EnableAfter 1.
		Assert.False(children[0].activeSelf || children[1].activeSelf);
		Host.Run(1.1f);
		Assert.True(children[0].activeSelf && children[1].activeSelf);

		parent.SetActive(false);
		parent.SetActive(true);
		Assert.False(children[0].activeSelf);
		Host.Run(0.5f);
		// The parent is disabled 0.5 s into a second wait. Both children are still off 1.2 s after
		// re-enabling, so the pending activation does not run while the parent is disabled.
		parent.SetActive(false);
		Host.Run(0.7f);
		Assert.False(children[0].activeSelf || children[1].activeSelf);
	}

	[Fact]
	public void DestroyAfterDestroysAfterTimerButNotAnInactiveObject() {
		var kept = Make("Kept", 0, 0);
		var gone = Make("Gone", 0, 0);
		foreach (var g in new[] { kept, gone }) {
			g.AddComponent<DestroyAfter>().Timer = 1;
			g.SetActive(true);
		}
		Host.Run(0.5f);
		// Kept is deactivated halfway and outlives the 1 s timer, while gone is destroyed between
		// 0.9 and 1.1 s.
		kept.SetActive(false);
		Host.Run(0.4f);
		Assert.False(gone == null);
		Host.Run(0.2f);
		Assert.True(gone == null);
		Assert.False(kept == null);
	}

	[Fact]
	public void GameControllerPushesTheFormattedScoreAndHpOverMaxHpClamped() {
		var game = Make("Game", 0, 0).AddComponent<GameController>();
		game.MaxHP = 4;
		var scores = new List<string>();
		var bars = new List<float>();
		game.UpdateScore.AddListener(scores.Add);
		game.UpdateHP.AddListener(bars.Add);
		game.gameObject.SetActive(true);
		game.AddScore(5);
		game.AddScore(10);
		game.SetHP(3);
		game.SetHP(9);
		game.SetHP(-1);
		// Scores accumulate (5, then 15) and are sent as text. HP is sent as HP / MaxHP clamped to
		// the range 0 to 1: 3 gives 0.75, 9 gives 1 and -1 gives 0.
		Assert.Equal(new[] { "5", "15" }, scores);
		Assert.Equal(new[] { 0.75f, 1f, 0f }, bars);
	}

	[Fact]
	public void LevelManagerLoadsTheFirstLevelTheCurrentOneTheEndScreenAndTheIntroLater() {
		var levels = Make("Levels", 0, 0).AddComponent<LevelManager>();
		levels.GameCompleteScreen = 3;
		levels.gameObject.SetActive(true);
		// The manager has to outlive its own loads for the delayed IntroScreen load to happen.
		Object.DontDestroyOnLoad(levels.gameObject);
		// PlayGame loads scene 1, GameComplete loads GameCompleteScreen 3, ReloadLevel reloads the
		// current scene 3, and IntroScreen loads scene 0 between 3.9 and 4.1 s later.
		levels.PlayGame();
		Assert.Equal(1, Application.loadedLevel);
		levels.GameComplete();
		Assert.Equal(3, Application.loadedLevel);
		levels.ReloadLevel();
		Assert.Equal(3, Application.loadedLevel);
		levels.IntroScreen();
		Host.Run(3.9f);
		Assert.Equal(3, Application.loadedLevel);
		Host.Run(0.2f);
		Assert.Equal(0, Application.loadedLevel);
	}

	static BGMController Music(string name) {
		var bgm = Make(name, 0, 0).AddComponent<BGMController>();
		// This is a 5 s clip: 44100 × 5 samples at 44100 Hz on one channel.
		bgm.Music = AudioClip.Create("theme", 44100 * 5, 1, 44100, false);
		bgm.LoopFromEnd = 1;
		bgm.LoopBackTo = 2;
		return bgm;
	}

	[Fact]
	public void MusicPlaysAfterItsWaitAtThePrefsVolumeLoopsBackNearTheEndAndRestarts() {
		PlayerPrefs.SetFloat("BGMVolume", 0.5f);
		PlayerPrefs.SetFloat("MasterVolume", 0.8f);
		var bgm = Music("Music");
		bgm.WaitBeforePlaying = 1;
		bgm.gameObject.SetActive(true);
		var own = bgm.GetComponent<AudioSource>();
		// Playback starts between 0.9 and 1.1 s, after WaitBeforePlaying 1, at a volume of 0.5 ×
		// 0.8 = 0.4 taken from the two PlayerPrefs keys.
		Host.Run(0.9f);
		Assert.False(own.isPlaying);
		Host.Run(0.2f);
		Assert.Same(own, bgm.CurrentlyPlaying);
		Assert.Equal((true, bgm.Music, 0.4f), (own.isPlaying, own.clip, (float)System.Math.Round(own.volume, 3)));

		// At 5.1 s the clip has played 4 s, which is LoopFromEnd 1 before its 5 s end. By then
		// another source has taken over, starting at LoopBackTo 2 s.
		Host.Run(4);
		Assert.NotSame(own, bgm.CurrentlyPlaying);
		Assert.False(own.isPlaying);
		Assert.True(bgm.CurrentlyPlaying.isPlaying);
		Assert.InRange(bgm.CurrentlyPlaying.time, 2, 2.2f);

		var swapped = bgm.CurrentlyPlaying;
		// Restart goes back to the original source at the start of the clip and destroys the
		// swapped-in source.
		bgm.Restart();
		Host.Step(0.01f);
		Assert.Same(own, bgm.CurrentlyPlaying);
		Assert.True(own.isPlaying);
		Assert.InRange(own.time, 0, 0.02f);
		Assert.True(swapped == null);
	}

	[Fact]
	public void ASecondMusicControllerDestroysItselfAndTheFirstSurvivesALevelLoad() {
		var first = Music("First");
		first.gameObject.SetActive(true);
		var second = Music("Second");
		second.gameObject.SetActive(true);
		var scenery = Make("Scenery", 0, 0);
		scenery.SetActive(true);
		// The duplicate controller destroys itself within one step. The first controller outlives
		// LoadLevel(1) without any DontDestroyOnLoad call here, while the scenery is unloaded.
		Host.Step(0.02f);
		Assert.True(second == null);
		Application.LoadLevel(1);
		Host.Step(0.02f);
		Assert.True(scenery == null);
		Assert.False(first == null);
	}

	[Fact]
	public void SetSnapshotWeighsTheChosenSnapshotFullyAndTheOthersNotOverTransitionTime() {
		var mix = Make("Mixer", 0, 0).AddComponent<AudioMixController>();
		mix.mixer = new AudioMixer();
		var calm = new AudioMixerSnapshot { name = "Calm" };
		var boss = new AudioMixerSnapshot { name = "Boss" };
		mix.Snapshots.AddRange(new[] { calm, boss });
		mix.gameObject.SetActive(true);
		// SetSnapshot passes every snapshot in list order, with weight 1 for the chosen one and 0
		// for the rest, over a 0.4 s transition.
		mix.SetSnapshot(boss);
		Assert.Equal(new[] { calm, boss }, mix.mixer.snapshots);
		Assert.Equal(new[] { 0f, 1f }, mix.mixer.weights);
		Assert.Equal(0.4f, mix.mixer.timeToReach);
	}
}
