using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.Curvy.Controllers;
/// <summary>
/// The train's controls: the throttle slider, the brake and the door button. The speed reaches
/// the train through speedChangeEvent, which this class listens to itself.
/// </summary>
public class GameControl : MonoBehaviour {
	public static System.Action<bool> BusDoorEvent;
	public static System.Action<float> speedChangeEvent;
	public Slider trainSlider;
	public SplineController train;
	public float currentSpeed;
	bool breakPressed;
	void OnEnable(){
		speedChangeEvent+=SetSpeed;
	}
	void OnDisable(){
		speedChangeEvent-=SetSpeed;
	}
	void SetSpeed(float speed){
		train.Speed=speed;
	}
	/// <summary>
	/// The throttle slider's handler; the throttle does nothing while the brake is held.
	/// </summary>
	public void SliderChanged(){
		if (!breakPressed) {
			currentSpeed=trainSlider.value;
			speedChangeEvent.Invoke(currentSpeed);
		}
	}
	public void BreakButtonPressed(){
		breakPressed=true;
		currentSpeed=0;
		trainSlider.value=0;
		speedChangeEvent.Invoke(0);
	}
	public void BreakButtonReleased(){
		breakPressed=false;
	}
	public void DoorButtonClick(){
		BusDoorEvent.Invoke(true);
	}
}
