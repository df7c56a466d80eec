/*
 * Starts or stops one of four audio sources per call, choosing by the bool where one is passed,
 * and keeps no state between calls.
 */
using UnityEngine;
/// <summary>
/// Plays the level's sounds.
/// </summary>
public class SoundManager : MonoBehaviour {
	public AudioSource doorOpen,doorClose,passengers,checkPost;
	public void BusDoorOpenSound(bool open){
		if (open) {
			doorOpen.Play();
		} else {
			doorClose.Play();
		}
	}
	public void passengerSounds(){
		passengers.Play();
	}
	public void CheckPostSound(bool play){
		if (play) {
			checkPost.Play();
		} else {
			checkPost.Stop();
		}
	}
}
