using UnityEngine;
/// <summary>
/// Shows the selected vehicle at the level's start and halts it or lets it go through the controls.
/// </summary>
public class VehicleManager : MonoBehaviour {
	public static int vNo=0;
	public static VehicleManager vehicleManager;
	public GameObject[] vehicles;
	public CameraController camcontrol;
	public GameControl controller;
	void Start () {
		vehicleManager=this;
		vehicles[vNo].SetActive(true);
		camcontrol.SetDefaultCam(vehicles[vNo]);
	}
	public void StopVehicle(bool stop){
		if (stop) {
			controller.BreakButtonPressed();
		} else {
			controller.BreakButtonReleased();
		}
	}
}
