// Stand-in for the Unity engine, which is not rebuilt: only the members the game's scripts call,
// a plain player loop in simulated seconds, and a trace of what a player would see and hear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The host's side of the player loop: one scene at a time, its behaviours, coroutines and
	/// invokes, and the trace, each line stamped with the simulated time.
	/// </summary>
	public static class Engine {
		public const float Frame = 1 / 16f;
		public static TextWriter Out = Console.Out;
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Timer> timers = new List<Timer> ();
		internal static List<Animator> animators = new List<Animator> ();

		public static void Print (string line) {
			Out.WriteLine ("[" + Time.time.ToString ("F2") + "] " + line);
		}

		/// <summary>Leaves the scene that is loaded, calling OnDisable, and starts an empty one.</summary>
		public static void Load () {
			foreach (var b in behaviours.Where (b => b.started))
				Call (b, "OnDisable");
			behaviours.Clear ();
			timers.Clear ();
			animators.Clear ();
			Time.time = 0;
			Time.timeScale = 1;
		}

		/// <summary>Runs whole frames for the given seconds.</summary>
		public static void Run (float seconds) {
			for (int n = (int)Math.Round (seconds / Frame); n > 0; n--) {
				Time.deltaTime = Frame * Time.timeScale;
				Time.time += Time.deltaTime;
				foreach (var b in behaviours.ToArray ().Where (b => b.isActiveAndEnabled)) {
					if (!b.started) {
						b.started = true;
						Call (b, "OnEnable");
						Call (b, "Start");
					}
					Call (b, "Update");
				}
				foreach (var t in timers.ToArray ().Where (t => t.due <= Time.time))
					t.Fire ();
				foreach (var a in animators.Where (a => a.isActiveAndEnabled))
					a.Update (Time.deltaTime);
				foreach (var b in behaviours.ToArray ().Where (b => b.started && b.isActiveAndEnabled))
					Call (b, "LateUpdate");
			}
		}

		internal static object Call (object target, string method, params object[] args) {
			var m = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke (target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	/// <summary>A coroutine waiting to resume, or a method invoked by name once or repeatedly.</summary>
	class Timer {
		public MonoBehaviour owner;
		public IEnumerator routine;
		public string method;
		public float due, repeat;

		public void Fire () {
			if (routine == null) {
				Engine.Call (owner, method);
				if (repeat > 0)
					due += repeat;
				else
					Engine.timers.Remove (this);
			} else if (routine.MoveNext ()) {
				var wait = routine.Current as WaitForSeconds;
				due = Time.time + (wait == null ? 0 : wait.seconds);
			} else
				Engine.timers.Remove (this);
		}
	}

	public static class Time {
		public static float time, deltaTime, timeScale = 1;
	}

	public static class Debug {
		public static void Log (object message) {
			Engine.Print ("log: " + message);
		}

		public static void LogError (object message) {
			Engine.Print ("error: " + message);
		}
	}

	public static class Random {
		static System.Random random = new System.Random ();

		/// <summary>min to max - 1, or min where max is not above it.</summary>
		public static int Range (int min, int max) {
			return max <= min ? min : random.Next (min, max);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (Dot (this, this)); } }
		public Vector3 normalized { get { return this * (1 / magnitude); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return a + b * -1;
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static float Dot (Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public override string ToString () {
			return "(" + x.ToString ("F1") + ", " + y.ToString ("F1") + ", " + z.ToString ("F1") + ")";
		}
	}

	public class Object {
		public string name;

		/// <summary>Takes a game object out of the scene.</summary>
		public static void Destroy (Object obj) {
			var go = (GameObject)obj;
			go.transform.parent = null;
			go.activeSelf = false;
			Engine.Print (go.name + " destroyed");
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf = true;
		List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (value != activeSelf)
				Engine.Print (name + (value ? " shown" : " hidden"));
			activeSelf = value;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T AddComponent<T> () where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add (c);
			if (c is MonoBehaviour)
				Engine.behaviours.Add (c as MonoBehaviour);
			if (c is Animator)
				Engine.animators.Add (c as Animator);
			return c;
		}

		/// <summary>Calls the method, private or not, on every script of this object.</summary>
		public void SendMessage (string method, object value) {
			foreach (var b in components.OfType<MonoBehaviour> ().ToArray ())
				Engine.Call (b, method, value);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}
	}

	/// <summary>
	/// Positions are kept relative to the parent; rotation is only a forward direction, and it is
	/// not inherited.
	/// </summary>
	public class Transform : Component {
		Transform up;
		List<Transform> children = new List<Transform> ();
		public Vector3 localPosition, forward = Vector3.forward;

		public Transform parent {
			get { return up; }
			set {
				var world = position;
				if (up != null)
					up.children.Remove (this);
				up = value;
				if (up != null)
					up.children.Add (this);
				position = world;
			}
		}

		public Vector3 position {
			get { return up == null ? localPosition : up.position + localPosition; }
			set { localPosition = up == null ? value : value - up.position; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) {
			return children [index];
		}

		public Transform FindChild (string name) {
			return children.Find (c => c.gameObject.name == name);
		}

		public void RotateAround (Vector3 point, Vector3 axis, float angle) {
			position = point + Turn (position - point, axis, angle);
			forward = Turn (forward, axis, angle);
		}

		static Vector3 Turn (Vector3 v, Vector3 axis, float degrees) {
			float a = degrees * (float)Math.PI / 180, cos = (float)Math.Cos (a);
			return v * cos + Vector3.Cross (axis, v) * (float)Math.Sin (a) + axis * (Vector3.Dot (axis, v) * (1 - cos));
		}
	}

	public class Behaviour : Component {
		bool on = true;

		public bool enabled {
			get { return on; }
			set {
				if (value != on)
					Engine.Print (gameObject.name + " " + GetType ().Name + (value ? " on" : " off"));
				on = value;
			}
		}

		public bool isActiveAndEnabled { get { return on && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		/// <summary>Runs the routine to its first yield now, the rest from the player loop.</summary>
		public void StartCoroutine (IEnumerator routine) {
			var t = new Timer { owner = this, routine = routine };
			Engine.timers.Add (t);
			t.Fire ();
		}

		public void StartCoroutine (string method) {
			StartCoroutine ((IEnumerator)Engine.Call (this, method));
		}

		public void Invoke (string method, float time) {
			InvokeRepeating (method, time, 0);
		}

		public void InvokeRepeating (string method, float time, float repeatRate) {
			Engine.timers.Add (new Timer { owner = this, method = method, due = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke (string method) {
			Engine.timers.RemoveAll (t => t.owner == this && t.method == method);
		}
	}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public struct AnimatorStateInfo {
		public float length;
	}

	/// <summary>
	/// Each bool parameter set true can lead to a state of its own; the engine evaluates the
	/// animator after each frame's scripts, which starts the transition, and the next state is the
	/// current one fade seconds later.
	/// </summary>
	public class Animator : Behaviour {
		/// <summary>The length in seconds of the current state's clip, and of a transition.</summary>
		public float length = 1, fade = 0.25f;
		/// <summary>The clip length of the state that each parameter leads to.</summary>
		public Dictionary<string, float> states = new Dictionary<string, float> ();
		Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		float next, left;
		bool asked;

		public void SetBool (string name, bool value) {
			bool old;
			bools.TryGetValue (name, out old);
			if (old != value)
				Engine.Print (gameObject.name + " " + name + " = " + value);
			bools [name] = value;
			if (value && !old && states.ContainsKey (name)) {
				next = states [name];
				asked = true;
			}
		}

		public void Update (float deltaTime) {
			left = asked ? fade : left - deltaTime;
			asked = false;
			if (left <= 0 && next > 0) {
				length = next;
				next = 0;
			}
		}

		public bool IsInTransition (int layer) {
			return left > 0;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layer) {
			return new AnimatorStateInfo { length = length };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo (int layer) {
			return new AnimatorStateInfo { length = IsInTransition (layer) ? next : 0 };
		}
	}

	public enum RigidbodyConstraints { None }

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints;
	}

	public class Collider : Component {
	}

	public class Collision {
		public GameObject gameObject;
	}

	public class AudioSource : Behaviour {
		public void Play () {
			Engine.Print (gameObject.name + " sound plays");
		}

		public void Stop () {
			Engine.Print (gameObject.name + " sound stops");
		}
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public float fillAmount;
	}

	public class Slider : Behaviour {
		public float value;
	}

	public class Text : Behaviour {
		string shown = "";

		public string text {
			get { return shown; }
			set {
				if (value != shown)
					Engine.Print (gameObject.name + ": " + value);
				shown = value;
			}
		}
	}
}
