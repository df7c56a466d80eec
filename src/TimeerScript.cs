using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The level's fuel clock: counts down, shows the seconds left, and fails the level when it runs
/// out. ResetTime fills it again.
/// </summary>
public class TimeerScript : MonoBehaviour {
	public float totalTime=60f;
	public Text timeText;
	public GameCompleteScript gamecond;
	float timeLeft;
	void Start () {
		ResetTime();
	}
	void Update () {
		if (timeLeft>0) {
			timeLeft-=Time.deltaTime;
			if (timeLeft<=0) {
				gamecond.LevelFail();
			}
		}
		timeText.text=((int)System.Math.Ceiling(timeLeft)).ToString();
	}
	public void ResetTime(){
		timeLeft=totalTime;
	}
}
