/*
 * Drives the bus's gameplay reactions to the world through Unity physics callbacks. Trigger enters
 * and exits dispatch on the other collider's tag. Stopping inside a parking zone hands control to
 * the door camera and picks station or on-board passengers to move. Boarding passengers are
 * reparented under the bus and counted, and passengers seen leaving the bus are counted until the
 * level completes. A repeating poll compares boarded and seated counts, then closes the doors and
 * returns driving controls on timers, while door state follows GameControl.BusDoorEvent, which
 * this component handles only while enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using SWS;
using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.Curvy.Examples;
public class BusWorking : MonoBehaviour {
	public CameraController camcontrol;
	public GameObject doors,passengers;
	/// <summary>
	/// Four parking flags that CheckComplete needs all set before it starts the parking bar; it
	/// clears them again once it does.
	/// </summary>
	bool park1=false;
	bool park2=false;
	bool park3=false;
	bool park4=false;
	int parkcount=0;
	float traficspeed;
	GameObject parkingobj;
	GameObject stationPassengers;
	public GameObject parkingbar;
	bool parkingcomplete=false;
	/// <summary>
	/// Static, so the count is shared by every BusWorking instance; checkpassengerSitting compares
	/// it with passengersTotalCount and resets it to zero once they match.
	/// </summary>
	public static int passengerSittingCount = 0;
	bool parkingCompletedCheck=false;
	public GameObject vehicleControls,busdoorbtn;
	/// <summary>
	/// passengersTotalCount counts passengers that boarded through OnTriggerEnter, and
	/// inBusPassengersTotalCount counts those later seen leaving through OnTriggerExit; the level
	/// completes when the two are equal.
	/// </summary>
	public int passengersTotalCount=0,inBusPassengersTotalCount;
	public static int passengerStandingCount=0;
	int rand;
	int taskTotal;
	public GameCompleteScript gamecond;
	bool checkDirection;
	public GameObject TurnArround;
	public GameControl controller;
	public GameObject fuelBars;
	public TimeerScript time;
	public GameObject SpeedUppassengers;
	public GameObject MiniMap;
	public SoundManager sound;
	public GameObject rainEffect,directionalLight;
	public GameObject warningText;
	SplineController splineSpeed;
	public Text failedReason;
	bool checkPassengers;
	bool passengerLoaded;
	void Start () {
		passengersTotalCount=0;
		passengerSittingCount=0;
		// Both lookups depend on the bus's child layout: the spline controller whose speed gates
		// parking sits at child 0/0, and the passenger container is the child named passengers
		// under child 1/0.
		splineSpeed=transform.GetChild(0).GetChild(0).GetComponent<SplineController>();
		passengers=transform.GetChild(1).GetChild(0).FindChild("passengers").gameObject;
	}
	
	void OnEnable(){
		// Subscribed on enable and removed in OnDisable, so a disabled bus ignores door events.
		GameControl.BusDoorEvent+=OpenDoor;
	}
	void OnDisable(){
		GameControl.BusDoorEvent-=OpenDoor;
	}
	void LateUpdate () {
	}
	int passengerInCount;
	void OpenDoor(bool open){
		if (open) {
			doors.GetComponent<Animator> ().SetBool ("doorclose", false);
			doors.GetComponent<Animator> ().SetBool ("dooropen", true);
			Debug.Log("child count : "+passengers.transform.childCount);
			// Unparents every passenger on board as the doors open. Child 0 is detached on each
			// pass because removing it shifts the rest down, so the count has to be taken before
			// the loop.
			if (passengers.transform.childCount>0) {
				passengerInCount= passengers.transform.childCount;
				for (int a=0;a<passengerInCount;a++) {
					passengers.transform.GetChild(0).parent=null;
				}
			}
		} else {
			sound.BusDoorOpenSound(false);
			doors.GetComponent<Animator> ().SetBool ("dooropen", false);
			doors.GetComponent<Animator> ().SetBool ("doorclose", true);
		}
	}
	void GameComplete(){
		gamecond.LevelComplete ();
		Debug.LogError ("LevelComplete");
	}
	IEnumerator ParkingBarFillUp(){
		Debug.Log ("ParkingBarFillUp");
		parkingbar.SetActive (true);
		// A zero wait resumes on the next frame, so the fill grows by 0.05 roughly once per frame
		// until it reaches at least 0.90, and then the passenger stage begins.
		while(true){
			yield return new WaitForSeconds(0f);
					if(parkingbar.GetComponent<Image>().fillAmount<0.90f){
						parkingbar.GetComponent<Image>().fillAmount=parkingbar.GetComponent<Image>().fillAmount+0.05f;
					}else{
						break;
					}
		}
		CheckParkingCompletion ();
	}
	void CheckParkingCompletion(){
		parkingcomplete = false;
		vehicleControls.SetActive (false);
		// parkingobj must already be set, which OnTriggerStay does before calling here.
		stationPassengers=parkingobj.transform.FindChild ("passengers").gameObject;
		camcontrol.SetDoorCam ();
		selectPassengers ();
	}
	void miniMapDelay_Off(){
		MiniMap.SetActive (false);
	}
	void BackToControls(){
		vehicleControls.SetActive (true);
		// Clears the rigidbody constraints and presses then releases the brake before the camera
		// and time scale go back to normal driving.
		GetComponent<Rigidbody>().constraints=RigidbodyConstraints.None;
		controller.BreakButtonPressed();
		controller.BreakButtonReleased();
		camcontrol.ResetCamPosition();
		SpeedUppassengers.SetActive(false);
		Time.timeScale=1f;
	}
	void selectPassengers(){
		Debug.Log ("vehicle no : "+VehicleManager.vNo);
		// Passengers already on board take priority, and only an empty bus pulls from the station
		// group at index VehicleManager.vNo. Random.Range with ints excludes the upper bound, so
		// with 10 candidates between 3 and 9 are activated, always starting from the first child.
		if (passengers.transform.childCount>0) {
			rand = Random.Range (3, passengers.transform.childCount);
			for (int a = 0; a < rand; a++) {
				passengers.transform.GetChild (a).GetComponent<PassengerController> ().ActiveNow = true;
			}
			busdoorbtn.SetActive(true);
		} else {
			rand = Random.Range (3, stationPassengers.transform.GetChild(VehicleManager.vNo).childCount);
			for (int a = 0; a < rand; a++) {
				stationPassengers.transform.GetChild(VehicleManager.vNo).GetChild (a).GetComponent<PassengerController> ().ActiveNow = true;
			}
			busdoorbtn.SetActive(true);
		}
	}
	void SetFuelBar(){
		time.ResetTime();

	}

	void checkpassengerSitting(){
		
		// Polled once a second, and it acts only after at least one boarding and once every
		// boarded passenger is seated. The doors close after 3 seconds and controls return after
		// 5. Clearing checkPassengers lets the next boarding start the polling again.
		if (passengersTotalCount==passengerSittingCount && passengersTotalCount>0) {
			passengerSittingCount=0;
			Invoke("BackToControls",5f);
			checkPassengers=false;
			passengerLoaded=true;
			Invoke("DoorClose",3f);
			CancelInvoke("checkpassengerSitting");
		}
	}

	void DoorClose(){
		GameControl.BusDoorEvent.Invoke(false);
	}

	void OnCollisionEnter(Collision coll){
		if (coll.gameObject.tag == "armedperson") {
			coll.gameObject.tag = "Untagged";
			coll.gameObject.GetComponent<splineMove> ().Stop ();
			coll.gameObject.GetComponent<Animator> ().SetBool ("isdead",true);
			warningText.SetActive (true);
			StartCoroutine(delayFail(coll.gameObject.GetComponent<Animator>()));
		}
	}
	/// <summary>
	/// The clip length of the state that a parameter set this frame asks for: Update(0) starts the
	/// transition, so it is the next state, or already the current one where the transition takes
	/// no time.
	/// </summary>
	float NewStateLength(Animator anim){
		anim.Update (0);
		return (anim.IsInTransition (0) ? anim.GetNextAnimatorStateInfo (0) : anim.GetCurrentAnimatorStateInfo (0)).length;
	}
	IEnumerator delayFail(Animator anim){
		// Waits for the length of the death clip before failing the level, so the animation can
		// play out first.
		yield return new WaitForSeconds (NewStateLength (anim));
		warningText.SetActive (false);
		StartCoroutine (gamecond.gameFail ());
	}
	IEnumerator InBusPassengersTag(GameObject obj){
		yield return new WaitForSeconds(1f);
		obj.tag="inbuspassenger";
	}
	
	void OnTriggerEnter(Collider coll){
		Debug.Log("Trigger Enter in========= : "+coll.gameObject.name);
		Debug.Log("in Bus Passengers TotalCount"+inBusPassengersTotalCount);
		// A boarding passenger is untagged at once so repeated trigger contacts do not count it
		// twice. It is retagged inbuspassenger a second later so OnTriggerExit can count it when
		// it leaves.
		if (coll.gameObject.tag == "passenger") {
			
			coll.gameObject.GetComponent<PassengerController>().isInBus=true;
			coll.gameObject.transform.parent=passengers.transform;
			coll.gameObject.tag="Untagged";
			StartCoroutine(InBusPassengersTag(coll.gameObject));
			passengersTotalCount++;
			Debug.LogError("passengersTotalCount : "+passengersTotalCount);
			Debug.LogError("passengerSittingCount : "+passengerSittingCount);
		if (!checkPassengers) {
			checkPassengers = true;
			InvokeRepeating ("checkpassengerSitting", 1f, 1f);
		}
		}
		if (coll.gameObject.tag == "pumpparking") {
			// Hiding the pump trigger makes this fire once, and the fuel reset waits for the
			// length of the clip that the open parameter starts.
			VehicleManager.vehicleManager.StopVehicle (true);
			coll.gameObject.SetActive (false);
			fuelBars.GetComponent<Animator> ().SetBool ("open", true);
			Invoke ("SetFuelBar", NewStateLength (fuelBars.GetComponent<Animator> ()));
		}
		if (coll.gameObject.tag == "checkdirection") {
			// A positive dot product means the bus faces within 90 degrees of the marker's forward
			// direction; otherwise the turn-around prompt is shown.
			if (Vector3.Dot (transform.forward, coll.gameObject.transform.forward) > 0) {
				checkDirection = true;
			} else {
				TurnArround.SetActive (true);
			}
		}


		if (coll.gameObject.tag == "water") {
			gamecond.LevelFail ();
		}
		if (coll.gameObject.tag == "rain") {
			directionalLight.GetComponent<Animator> ().SetBool ("islight", false);
			directionalLight.GetComponent<Animator> ().SetBool ("isdim", true);
			rainEffect.SetActive (true);
		}
		if(coll.gameObject.tag=="checkpost"){
			coll.gameObject.transform.GetChild(0).GetComponent<Animator>().SetBool("isclose",false);
			coll.gameObject.transform.GetChild(0).GetComponent<Animator>().SetBool("isopen",true);
		}
		if(coll.gameObject.tag=="checkpostarmy"){
			coll.gameObject.GetComponent<Animator>().SetBool("salute",true);
			StartCoroutine(disableAnim(coll.gameObject.GetComponent<Animator>()));
			sound.CheckPostSound(true);
		}

		if (coll.gameObject.tag == "speedwarning") {
			coll.gameObject.tag="Untagged";
			warningText.SetActive(true);
			Invoke("WarningDisable",2f);
		}
		if (coll.gameObject.tag == "stopwarning") {
			coll.gameObject.tag="Untagged";
			warningText.GetComponent<Text>().text="Stop At Green Area";
			warningText.SetActive(true);
			Invoke("WarningDisable",2f);
		}
		if (coll.gameObject.tag == "over") {
			coll.gameObject.tag="Untagged";
			failedReason.text="You Hit the train.";
			gamecond.LevelFail();
		}
		if (coll.gameObject.tag == "activetrain") {
			coll.gameObject.tag="Untagged";
			// The TrainManager sits three parents above the trigger collider, and enabling it sets
			// the train moving at speed 25.
			coll.transform.parent.parent.parent.GetComponent<TrainManager>().enabled=true;
			coll.transform.parent.parent.parent.GetComponent<TrainManager>().Speed=25f;
		}
		if (coll.gameObject.tag == "signal") {
			coll.gameObject.tag="Untagged";
			warningText.GetComponent<Text>().text="Cross Ahead Follow Signals";
			warningText.SetActive(true);
			Invoke("WarningDisable",2f);
			StartCoroutine(SignalActive(coll.gameObject));
		}

	}
	/// <summary>
	/// Steps the signal through its three child lights: child 0 gives way to 1 after 2 seconds,
	/// then 1 gives way to 2 half a second later.
	/// </summary>
	IEnumerator SignalActive(GameObject obj){
		yield return new WaitForSeconds(2f);
		obj.transform.GetChild(0).gameObject.SetActive(false);
		obj.transform.GetChild(1).gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		obj.transform.GetChild(1).gameObject.SetActive(false);
		obj.transform.GetChild(2).gameObject.SetActive(true);
	}
	void WarningDisable(){
		warningText.SetActive(false);
	}
	IEnumerator disableAnim(Animator anim){
		// Waits for the length of the salute clip before ending the salute.
		yield return new WaitForSeconds (NewStateLength (anim));
		anim.SetBool ("salute",false);
	}


	void OnTriggerStay(Collider coll){
		// The speed is cast to int, so any speed between -1 and 1 counts as stopped. Untagging the
		// zone makes the stop fire once and keeps OnTriggerExit from failing the level for it.
		if (coll.gameObject.tag == "parking" && ((int)splineSpeed.Speed==0)) {
			coll.gameObject.tag="Untagged";
			Destroy (coll.transform.GetChild (0).gameObject);
			parkingobj = coll.gameObject;
			CheckParkingCompletion ();
			// Zeroes the speed on the controller, on its slider and for every speed listener, so
			// the bus stays put during boarding.
			controller.currentSpeed = 0;
			controller.trainSlider.value = 0;
			GameControl.speedChangeEvent.Invoke(0);
			sound.passengerSounds ();

		}
	}
	void CheckComplete(){
		// Runs once per set of four flags, because parkingcomplete blocks a second start until
		// CheckParkingCompletion clears it.
		if (park1 && park2 && park3 && park4 && parkingcomplete==false) {
			parkingCompletedCheck = true;
			parkingcomplete = true;
			park1 = false;
			park2 = false;
			park3 = false;
			park4 = false;
			Debug.Log ("completeeeee");
			StartCoroutine (ParkingBarFillUp ());
			parkcount = 0;
		}
	}
	void OnTriggerExit(Collider coll){
		Debug.Log("Trigger exit in : "+coll.gameObject.name);
		// Only a parking zone that is still tagged reaches this, which means the bus left it
		// without stopping.
		if (coll.gameObject.tag == "parking") {
			failedReason.text="You Crossed the station without Stoping the train";
			gamecond.LevelFail ();
		}
		if (coll.gameObject.tag == "rain") {
			directionalLight.GetComponent<Animator> ().SetBool ("isdim", false);
			directionalLight.GetComponent<Animator> ().SetBool ("islight", true);
			rainEffect.SetActive (false);
		}
		if(coll.gameObject.tag=="checkpost"){
			coll.gameObject.transform.GetChild(0).GetComponent<Animator>().SetBool("isopen",false);
			coll.gameObject.transform.GetChild(0).GetComponent<Animator>().SetBool("isclose",true);
		}
		if(coll.gameObject.tag=="checkpostarmy"){
			sound.CheckPostSound(false);
		}
		// Counts each passenger once as it leaves the bus after the doors open; when every boarded
		// passenger has left, the level completes.
		if (coll.gameObject.tag == "inbuspassenger") {
			coll.gameObject.tag="Untagged";
			inBusPassengersTotalCount++;
			Debug.Log("in Bus Passengers TotalCount"+inBusPassengersTotalCount);
		if (inBusPassengersTotalCount == passengersTotalCount) {
				Debug.LogError("Game is complete");
				gamecond.LevelComplete();
			}
			Debug.LogError("passengersTotalCount : "+passengersTotalCount);
			Debug.LogError("inBusPassengersTotalCount : "+inBusPassengersTotalCount); 
		}
	}
}
