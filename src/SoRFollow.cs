/*
 * Moves this object along x through a sequence of screen transforms. In follow mode it tracks the
 * player, held between the previous screen's x and the current screen's x. When it reaches the
 * current screen it turns that screen on, stops following and moves the player's respawn x there.
 * ScreenComplete advances to the next screen and resumes following. Going past the last screen
 * starts the end event after a four-second delay.
 */
using UnityEngine;
using com.galviria.platforming;
using UnityEngine.Events;

public class SoRFollow : MonoBehaviour {
	public Transform[] Screens;
	public Transform Player;
	public GameObject GO;
	public PlayerHealth PlayerHealth;
			
					
		
	public int ScreenID;
	public bool FollowMode;

	private bool isEnding;

	public UnityEvent OnEnd;
	public UnityEvent OnSecondLastScreenStart;
	public UnityEvent OnLastScreenStart;

	public UnityEvent OnStart;
	void Start () {
		
		foreach(var s in Screens) {
			s.gameObject.SetActive(false);
		}
		FollowMode = true;
		
		OnStart.Invoke();
	}
	public float ScreenX {
		get {
			if(FollowMode) {
				// Clamps the player's x between the previous and current screen. Example: previous
				// 10, current 20 gives 15 for player 15, 20 for player 25 and 10 for player 5. For
				// ScreenID 0 both bounds are screen 0.
				return Mathf.Min(Screens[ScreenID].position.x,Mathf.Max(Screens[(ScreenID > 0 ? ScreenID-1 : 0)].position.x,Player.transform.position.x));
			}
			return Screens[ScreenID].position.x;
		}
	}
	public void ScreenComplete() {
		ScreenID++;
		FollowMode = true;
		GO.SetActive(true);
	}
	private bool onSecondLastScreen;
	private bool onLastScreen;
	private void End() {
		OnEnd.Invoke();
	}
	void Update () {

		// if onsecond last screen
		if(!onSecondLastScreen && ScreenID == Screens.Length-2 && !FollowMode) {
			Debug.LogWarning("2nd LAST SCREEN!");
			onSecondLastScreen = true;
			OnSecondLastScreenStart.Invoke();
		}

		if(!onLastScreen && ScreenID == Screens.Length-1) {
			Debug.LogWarning("LAST SCREEN!");
			onLastScreen = true;
			OnLastScreenStart.Invoke();
		}

		
		// Past the last screen, isEnding makes the shutdown and the delayed End run once rather
		// than every frame.
		if(ScreenID >= Screens.Length) {
			if(!isEnding) {
				this.FollowMode = false;
				GO.SetActive(false);
				Invoke("End",4f);
				isEnding = true;
			}
			return;
		}
		
		
		// This gets clamped so we don't go past the current screen, but this way we can then tell if we need to switch screens again
		var target = new Vector3(ScreenX,transform.position.y,transform.position.z);

		// Once ScreenX reaches the current screen's x, the clamp holds it there, so the screen is
		// locked at that point.
		if(ScreenX >= Screens[ScreenID].position.x && FollowMode) {
			Screens[ScreenID].gameObject.SetActive(true);
			GO.SetActive(false);
			FollowMode = false;
			PlayerHealth.RespawnPoint.x = ScreenX;
		}
		// Covers 10% of the remaining gap each frame, so the easing speed depends on frame rate.
		transform.position = Vector3.Lerp(transform.position,target,0.1f) ;
	}
}
