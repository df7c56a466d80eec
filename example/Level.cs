// The start, doing the host's part that Unity does: it holds the level's scene as Unity would load
// it, then turns typed commands into the player's touches and the physics' contacts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SWS;
using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.Curvy.Examples;

/// <summary>
/// Keeps the handles that commands need: the train's scripts, the on-screen controls, zones made on
/// demand, and the lists that "board", "alight" and "wait" walk.
/// </summary>
public class Level {
	public BusWorking bus;
	public CameraController cams;
	public GameControl controls;
	public GameObject car, throttle, brake, camButton, rotateButton;
	/// <summary>
	/// Zones by tag. Zone fills this lazily, and an "exit" command drops the entry, so the next
	/// command naming that tag builds a new object.
	/// </summary>
	public Dictionary<string, GameObject> zones = new Dictionary<string, GameObject> ();
	/// <summary>
	/// Every passenger made by any parking zone, so the numbering carries on: a second parking zone
	/// makes passenger4 to passenger7.
	/// </summary>
	List<PassengerController> people = new List<PassengerController> ();
	/// <summary>
	/// Transforms whose world positions "wait" prints, in this order: the car, the main camera,
	/// then any oncoming trains.
	/// </summary>
	List<Transform> movers = new List<Transform> ();

	/// <summary>
	/// Runs each line of standard input as a command until the input ends.
	/// </summary>
	public static void Main () {
		var level = new Level (Console.Out);
		for (string line; (line = Console.ReadLine ()) != null;)
			level.Do (line);
	}

	/// <summary>Loads a fresh scene, wires it as the inspector would, and runs its first frames.</summary>
	public Level (TextWriter output) {
		// Load drops any earlier scene and resets the clock to zero. The trace is silenced until
		// the wiring is done, so the first traced lines come from the first frames.
		Engine.Load ();
		Engine.Out = TextWriter.Null;
		var train = Make ("train", null, false);
		bus = train.AddComponent<BusWorking> ();
		train.AddComponent<Rigidbody> ();
		car = Make ("car", Make ("body", train));
		var campos = Make ("campos", car);
		// Four camera anchors sit at local (i, 3, -8). cam0 and cam2 start shown and cam1 and cam3
		// hidden; cam1, for example, sits at (1, 3, -8) from campos.
		for (int i = 0; i < 4; i++)
			Make ("cam" + i, campos, i % 2 == 0).transform.localPosition = new Vector3 (i, 3, -8);
		Make ("passengers", Make ("seats", Make ("interior", train)));
		bus.doors = Make ("doors", train);
		bus.doors.AddComponent<Animator> ();
		var camera = Make ("maincamera");
		var manager = Make ("managers");
		cams = bus.camcontrol = manager.AddComponent<CameraController> ();
		cams.My_camera = camera;
		cams.smooth = camera.AddComponent<ChaseCam> ();
		camera.AddComponent<CamaraJugador> ().enabled = false;
		cams.button = Make ("extrabutton", null, false);
		bus.vehicleControls = Make ("controls");
		controls = bus.controller = manager.AddComponent<GameControl> ();
		// The throttle, the brake and both camera buttons hang under the controls object, so
		// hiding that object makes all four unusable.
		throttle = Make ("throttle", bus.vehicleControls);
		controls.trainSlider = throttle.AddComponent<Slider> ();
		controls.train = car.AddComponent<SplineController> ();
		brake = Make ("brake", bus.vehicleControls);
		camButton = Make ("cambutton", bus.vehicleControls);
		rotateButton = Make ("rotatebutton", bus.vehicleControls);
		bus.busdoorbtn = Make ("doorbutton", null, false);
		bus.warningText = Make ("warning", null, false);
		bus.warningText.AddComponent<Text> ();
		bus.TurnArround = Make ("turnaround", null, false);
		bus.rainEffect = Make ("rain", null, false);
		bus.directionalLight = Make ("light");
		bus.directionalLight.AddComponent<Animator> ();
		bus.fuelBars = Make ("fuelpanel");
		bus.fuelBars.AddComponent<Animator> ().states ["open"] = 2;
		bus.failedReason = Make ("failedreason").AddComponent<Text> ();
		bus.parkingbar = Make ("parkingbar", null, false);
		bus.parkingbar.AddComponent<Image> ();
		bus.SpeedUppassengers = Make ("speeduppassengers", null, false);
		bus.MiniMap = Make ("minimap");
		bus.gamecond = manager.AddComponent<GameCompleteScript> ();
		bus.gamecond.completePanel = Make ("completepanel", null, false);
		bus.gamecond.failedPanel = Make ("failedpanel", null, false);
		bus.time = manager.AddComponent<TimeerScript> ();
		bus.time.timeText = Make ("fuel").AddComponent<Text> ();
		bus.time.gamecond = bus.gamecond;
		bus.sound = manager.AddComponent<SoundManager> ();
		bus.sound.doorOpen = Make ("dooropen").AddComponent<AudioSource> ();
		bus.sound.doorClose = Make ("doorclose").AddComponent<AudioSource> ();
		bus.sound.passengers = Make ("passengers").AddComponent<AudioSource> ();
		bus.sound.checkPost = Make ("checkpost").AddComponent<AudioSource> ();
		var vehicles = manager.AddComponent<VehicleManager> ();
		// This array has only index 0.
		vehicles.vehicles = new [] { train };
		vehicles.camcontrol = cams;
		vehicles.controller = controls;
		movers.Add (car.transform);
		movers.Add (camera.transform);
		Engine.Out = output;
		// Two frames are run. In the first, the manager's scripts start and VehicleManager shows
		// the hidden train; the train's scripts come earlier in the list and were already skipped
		// in that frame, so they start in the second.
		Engine.Run (2 * Engine.Frame);
	}

	/// <summary>
	/// Sets activeSelf directly rather than through SetActive, so no shown or hidden line is
	/// printed. Parenting through the transform keeps the new object at the world origin.
	/// </summary>
	static GameObject Make (string name, GameObject parent = null, bool active = true) {
		var obj = new GameObject (name);
		obj.transform.parent = parent == null ? null : parent.transform;
		obj.activeSelf = active;
		return obj;
	}

	/// <summary>Runs one typed command.</summary>
	public void Do (string line) {
		// Words are split on single spaces. A missing argument throws IndexOutOfRangeException and
		// an unreadable number throws FormatException; both are reported below as an unknown
		// command.
		var words = line.Split (' ');
		try {
			switch (words [0]) {
			case "throttle":
				// A control that is hidden, itself or through an ancestor, refuses the command
				// with a message, and nothing reaches GameControl.
				if (Usable (throttle)) {
					// Invariant culture makes "0.5" parse the same under any locale.
					controls.trainSlider.value = float.Parse (words [1], CultureInfo.InvariantCulture);
					controls.SliderChanged ();
				}
				break;
			case "brake":
				if (Usable (brake))
					controls.BreakButtonPressed ();
				break;
			case "release":
				if (Usable (brake))
					controls.BreakButtonReleased ();
				break;
			case "door":
				if (Usable (bus.busdoorbtn))
					controls.DoorButtonClick ();
				break;
			case "cam":
				if (Usable (camButton))
					cams.CamBtnClick ();
				break;
			case "rotate":
				if (Usable (rotateButton))
					cams.RotateCam (car);
				break;
			case "wait":
				// Seconds are rounded to whole 1/16-second frames: "wait 0.2" gives 3.2, so 3
				// frames, or 0.1875 s.
				Engine.Run (float.Parse (words [1], CultureInfo.InvariantCulture));
				Engine.Print (string.Join (", ", movers.Select (m => m.gameObject.name + " at " + m.position)));
				break;
			case "enter":
			case "stay":
			case "exit":
				// Every script on the train receives the zone's collider, as if physics reported
				// the contact.
				bus.gameObject.SendMessage (words [0] == "enter" ? "OnTriggerEnter" : words [0] == "stay" ? "OnTriggerStay" : "OnTriggerExit", Zone (words [1]).GetComponent<Collider> ());
				if (words [0] == "exit")
					zones.Remove (words [1]);
				break;
			case "hit":
				// Each hit makes a new armed person whose "isdead" parameter leads to a 2-second
				// state, then reports its collision to the train's scripts.
				var person = Make ("armedperson");
				person.tag = "armedperson";
				person.AddComponent<splineMove> ();
				person.AddComponent<Animator> ().states ["isdead"] = 2;
				bus.gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = person });
				break;
			case "board":
			case "alight":
				// A called passenger walks into the door trigger; one let out walks out through it.
				foreach (var p in people.ToArray ())
					if (words [0] == "board" ? p.ActiveNow && !p.isInBus : p.gameObject.tag == "inbuspassenger" && p.transform.parent == null)
						bus.gameObject.SendMessage (words [0] == "board" ? "OnTriggerEnter" : "OnTriggerExit", p.GetComponent<Collider> ());
				break;
			default:
				Engine.Print ("unknown command: " + line);
				break;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			Engine.Print ("unknown command: " + line);
		}
	}

	bool Usable (GameObject control) {
		if (!control.activeInHierarchy)
			Engine.Print (control.name + " is hidden and can't be used");
		return control.activeInHierarchy;
	}

	/// <summary>The zone of that tag, made the first time a command names it.</summary>
	GameObject Zone (string tag) {
		GameObject zone;
		if (zones.TryGetValue (tag, out zone))
			return zone;
		var output = Engine.Out;
		Engine.Out = TextWriter.Null;
		zone = zones [tag] = Make (tag);
		zone.tag = tag;
		zone.AddComponent<Collider> ();
		if (tag == "parking") {
			Make ("greenarea", zone);
			// One group of passengers for each vehicle index.
			var group = Make ("group0", Make ("passengers", zone));
			// Each of the four passengers gets a collider, so "board" and "alight" can pass it to
			// the train.
			for (int i = 0; i < 4; i++) {
				var p = Make ("passenger" + people.Count, group);
				p.tag = "passenger";
				p.AddComponent<Animator> ();
				p.AddComponent<Collider> ();
				people.Add (p.AddComponent<PassengerController> ());
			}
		}
		if (tag == "checkpost")
			Make ("barrier", zone).AddComponent<Animator> ();
		if (tag == "checkpostarmy")
			zone.AddComponent<Animator> ().states ["salute"] = 3;
		if (tag == "signal")
			for (int i = 0; i < 3; i++)
				Make ("signallight" + i, zone, i == 0);
		// The zone rides on a bogie of a new oncoming train whose TrainManager starts disabled.
		// The train joins movers so "wait" prints its position.
		if (tag == "activetrain") {
			var train = Make ("oncomingtrain");
			train.AddComponent<TrainManager> ().enabled = false;
			zone.transform.parent = Make ("bogie", Make ("wagon", train)).transform;
			movers.Add (train.transform);
		}
		// Faces -z, against the +z forward that every new transform has.
		if (tag == "checkdirection")
			zone.transform.forward = new Vector3 (0, 0, -1);
		Engine.Out = output;
		return zone;
	}
}
