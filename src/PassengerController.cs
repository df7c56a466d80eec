using UnityEngine;
/// <summary>
/// A passenger walks while called (ActiveNow); once in the train it takes a seat, counted once in
/// BusWorking.passengerSittingCount.
/// </summary>
public class PassengerController : MonoBehaviour {
	public bool ActiveNow;
	public bool isInBus;
	bool seated;
	void Update () {
		if (isInBus && !seated) {
			seated=true;
			ActiveNow=false;
			BusWorking.passengerSittingCount++;
		}
		GetComponent<Animator>().SetBool("walk",ActiveNow);
		GetComponent<Animator>().SetBool("sit",seated && !ActiveNow);
	}
}
