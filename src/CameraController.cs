/*
 * Switches the player's view between camera positions stored as children of a campos object on the
 * current vehicle. SetDefaultCam must run first, since the other methods index into the campos
 * children it finds. CamBtnClick cycles through them, SetDoorCam jumps to the door view at child
 * 3, and ResetCamPosition restores the cycled view afterwards. ChaseCam follows a position child,
 * while children 1 and 3 are cameras shown or hidden directly.
 */
using UnityEngine;
using System.Collections;
using SWS;
using FluffyUnderware.Curvy.Examples;
public class CameraController : MonoBehaviour {
	public ChaseCam smooth;
	public GameObject My_camera;
	public GameObject button;
	int camnum;
	GameObject campositions;
	int camAngle;

	void Start () {
	}

	public void SetDefaultCam(GameObject obj){
		// camAngle becomes the number of positions, which bounds the cycle in CamBtnClick; the
		// chase cam looks at the container and starts at child 0.
		campositions=obj.transform.GetChild(0).GetChild(0).FindChild("campos").gameObject;
		camAngle = campositions.transform.childCount;
		smooth.LookAt = campositions.transform;
		smooth.MoveTo = campositions.transform.GetChild (0);
		smooth.RollTo = campositions.transform.GetChild (0);
	}

	bool rotatecam;
	/// <summary>
	/// Loops with no exit, advancing the orbit once per frame, and scaling by deltaTime keeps the
	/// rate independent of frame rate.
	/// </summary>
	IEnumerator RotateCamAround(){
		while (true) {
			// Orbits the child around campositions, at 35 degrees per second.
			campositions.transform.GetChild (0).RotateAround (campositions.transform.position, Vector3.up, 35f * Time.deltaTime);
			yield return null;
		}
	}
	public void CamPosForPassengers(GameObject obj){
	}

	public void RotateCam(GameObject obj){
		
		smooth.gameObject.SetActive (true);
		campositions.transform.GetChild (1).gameObject.SetActive (false);
		campositions = obj.transform.FindChild ("campos").gameObject;
		rotatecam = true;
		StartCoroutine ("RotateCamAround");
	}

	public void ResetCamPosition(){
		// Restores the view chosen by camnum after SetDoorCam: 1 and 3 show their own camera
		// objects, and any other value returns the chase cam to that position child.
		if (camnum == 1) {
			smooth.gameObject.SetActive (false);
			campositions.transform.GetChild (3).gameObject.SetActive (false);
			campositions.transform.GetChild (camnum).gameObject.SetActive (true);
		} else if(camnum==3){
			smooth.gameObject.SetActive (false);
			campositions.transform.GetChild (3).gameObject.SetActive (true);
			campositions.transform.GetChild (camnum).gameObject.SetActive (false);
		}else {
			smooth.gameObject.SetActive (true);
			campositions.transform.GetChild (1).gameObject.SetActive (false);
			campositions.transform.GetChild (3).gameObject.SetActive (false);
			smooth.MoveTo = campositions.transform.GetChild (camnum);
			smooth.RollTo = campositions.transform.GetChild (camnum);
		}
	}
	public void SetDoorCam(){
		smooth.gameObject.SetActive (false);
		campositions.transform.GetChild (1).gameObject.SetActive (false);
		campositions.transform.GetChild (3).gameObject.SetActive (true);
	}
	public void CamBtnClick(){
		// Wraps to zero after the last position, so with four positions camnum steps 0, 1, 2, 3,
		// 0.
		if (camnum < camAngle-1) {
			camnum = camnum + 1;
		} else {
			camnum = 0;
		}
		if (camnum == 1) {
			button.SetActive (false);
			My_camera.GetComponent<CamaraJugador> ().enabled = false;
			My_camera.GetComponent<ChaseCam> ().enabled = true;
			smooth.gameObject.SetActive (false);
			campositions.transform.GetChild (camnum).gameObject.SetActive (true);
		} 
		else if (camnum == 2) {
			button.SetActive (false);
			My_camera.GetComponent<CamaraJugador> ().enabled = false;
			My_camera.GetComponent<ChaseCam> ().enabled = true;
			smooth.gameObject.SetActive (true);
			campositions.transform.GetChild (1).gameObject.SetActive (false);
			campositions.transform.GetChild (3).gameObject.SetActive (false);
			smooth.MoveTo = campositions.transform.GetChild (camnum);
			smooth.RollTo = campositions.transform.GetChild (camnum);
		}else if(camnum==3){
			// Position 3 swaps the camera's ChaseCam for CamaraJugador and shows the button, while
			// the other positions turn ChaseCam back on and hide it.
			button.SetActive (true);
			My_camera.GetComponent<ChaseCam> ().enabled = false;
			My_camera.GetComponent<CamaraJugador> ().enabled = true;
			Debug.LogError ("camnum" + camnum);
		}
		else {
			button.SetActive (false);
			My_camera.GetComponent<CamaraJugador> ().enabled = false;
			My_camera.GetComponent<ChaseCam> ().enabled = true;
			smooth.gameObject.SetActive (true);
			campositions.transform.GetChild (1).gameObject.SetActive (false);
			campositions.transform.GetChild (3).gameObject.SetActive (false);
			smooth.MoveTo = campositions.transform.GetChild (camnum);
			smooth.RollTo = campositions.transform.GetChild (camnum);
		}
	}
}
