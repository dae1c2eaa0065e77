/*
 * Loads scenes by build index: 0 for the intro, 1 for the game and GameCompleteScreen for the
 * ending.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {

	public int GameCompleteScreen = 2;
	public void ReloadLevel () {
		Application.LoadLevel(Application.loadedLevel);
	}

	public void GameComplete()
	{
		Application.LoadLevel(GameCompleteScreen);
	}

	public void PlayGame()
	{
		Application.LoadLevel(1);
	}

	public void IntroScreen()
	{
		// The intro scene loads 4 seconds later, through DoIntroScreen.
		Invoke("DoIntroScreen", 4f);
	}
	void DoIntroScreen() {
		Application.LoadLevel(0);
	}
}
