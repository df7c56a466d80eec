// Stand-ins for the asset-store packages the scripts import and no registry serves (DOTween,
// Simple Waypoint System, Curvy) and for the player camera script: only the members the game
// calls. What moves does it the plain way, forward at its speed.
using UnityEngine;

namespace DG.Tweening {
}

namespace SWS {
	/// <summary>Walks a person along its path; Stop halts it.</summary>
	public class splineMove : MonoBehaviour {
		public float speed = 1;

		void Update () {
			transform.position = transform.position + transform.forward * (speed * Time.deltaTime);
		}

		public void Stop () {
			enabled = false;
		}
	}
}

namespace FluffyUnderware.Curvy.Controllers {
	/// <summary>Drives the train's car along its track.</summary>
	public class SplineController : MonoBehaviour {
		float speed;

		public float Speed {
			get { return speed; }
			set {
				if (value != speed)
					Engine.Print (gameObject.name + " speed " + value);
				speed = value;
			}
		}

		void Update () {
			transform.position = transform.position + transform.forward * (speed * Time.deltaTime);
		}
	}
}

namespace FluffyUnderware.Curvy.Examples {
	/// <summary>Drives the oncoming train.</summary>
	public class TrainManager : MonoBehaviour {
		public float Speed;

		void Update () {
			transform.position = transform.position + transform.forward * (Speed * Time.deltaTime);
		}
	}

	/// <summary>Keeps its camera at MoveTo, looking at LookAt.</summary>
	public class ChaseCam : MonoBehaviour {
		public Transform LookAt, MoveTo, RollTo;

		void LateUpdate () {
			transform.position = MoveTo.position;
			transform.forward = (LookAt.position - MoveTo.position).normalized;
		}
	}
}

/// <summary>The player-controlled camera script; the game only enables and disables it.</summary>
public class CamaraJugador : MonoBehaviour {
}
