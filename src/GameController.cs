/*
 * Holds the score and pushes it as text through UpdateScore. It also reports HP as a 0–1 fraction
 * of MaxHP.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using com.galviria;

public class GameController : MonoBehaviour {
	public StringEvent UpdateScore;
	public FloatEvent UpdateHP;
	public float MaxHP = 1;

	public int Score {
		get { return _score; }
		set {
			_score = value;
			UpdateScore.Invoke(String.Format("{0:0}", _score));
		}
	}

	public void AddScore(int s) {
		Score += s;
	}

	public void SetHP(int hp)
	{
		// The division is in floats, so with MaxHP 5, hp 3 gives 0.6, and hp 7 is clamped to 1.
		UpdateHP.Invoke(Mathf.Clamp01((hp/MaxHP)));
	}

	public int _score {
		get;
		set;
	}
}
