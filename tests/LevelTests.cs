/*
 * Drives a level through typed commands and checks the trace it prints, often by the simulated
 * time stamp on each line. Every test gets its own instance, whose level writes into that
 * instance's StringWriter; Run hands back only what its commands added, and Play does the same on
 * a separate level. Parallel runs are switched off because the engine keeps its scene, timers and
 * clock in static fields that every level shares.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each job run from the start: a fresh level, typed commands, and its trace.</summary>
public class LevelTests {
	/// <summary>
	/// Collects every trace line of this level, including those from the setup frames.
	/// </summary>
	StringWriter trace = new StringWriter ();
	Level level;

	public LevelTests () {
		// xUnit makes a new instance for each test, so each test starts from a freshly loaded
		// scene.
		level = new Level (trace);
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	string Run (params string[] commands) {
		// Marks where this call's output begins, so earlier lines are not returned.
		int from = trace.ToString ().Length;
		foreach (var command in commands)
			level.Do (command);
		return trace.ToString ().Substring (from);
	}

	/// <summary>
	/// Its constructor reloads the engine's shared scene, so each call starts from scratch.
	/// </summary>
	static string Play (params string[] commands) {
		return new LevelTests ().Run (commands);
	}

	/// <summary>The angle in degrees between the two, seen from above.</summary>
	static double Angle (Vector3 a, Vector3 b) {
		// a and b are copies, so flattening them leaves the caller's vectors alone. The acos of
		// the normalized dot product is then turned into degrees.
		a.y = b.y = 0;
		return Math.Acos (Vector3.Dot (a, b) / (a.magnitude * b.magnitude)) * 180 / Math.PI;
	}

	// Stations and boarding.

	[Fact]
	public void TheThrottleDrivesAndTheBrakeHoldsTheTrain () {
		Assert.Contains ("car speed 10", Run ("throttle 10"));
		Run ("brake", "throttle 3");
		// The brake zeroed the speed, and the throttle is ignored while the brake is held.
		Assert.Equal (0, level.controls.train.Speed);
		Assert.Contains ("car speed 5", Run ("release", "throttle 5"));
	}

	[Fact]
	public void StoppingAtAStationCallsItsPassengers () {
		// While the train moves, staying in a station prints only speed or log lines, and the
		// pattern strips those.
		Assert.Equal ("", Regex.Replace (Run ("throttle 1", "stay parking"), ".*(speed|log).*\n", ""));
		var stop = Run ("brake", "stay parking", "wait 0.2");
		foreach (var shown in new [] { "controls hidden", "cam3 shown", "doorbutton shown", "passengers sound plays" })
			Assert.Contains (shown, stop);
		Assert.InRange (Regex.Matches (stop, "walk = True").Count, 3, 4);
		Assert.DoesNotContain ("failed", Run ("exit parking"));
	}

	[Fact]
	public void CrossingAStationWithoutStoppingFailsTheLevel () {
		var run = Run ("throttle 5", "stay parking", "exit parking");
		Assert.Contains ("failedreason: You Crossed the station without Stoping the train", run);
		Assert.Contains ("failedpanel shown", run);
	}

	[Fact]
	public void BoardedPassengersSitThenTheDoorsCloseAndControlsReturn () {
		Assert.Contains ("doors dooropen = True", Run ("brake", "stay parking", "door"));
		var run = Run ("board", "wait 7");
		Assert.Equal (3, Regex.Matches (run, "sit = True").Count);
		// Stamps start at 0.125 s, the two setup frames, printed as 0.12. Here the door closes 4 s
		// later, and the controls return 2 s after that.
		Assert.Contains ("[4.12] doorclose sound plays", run);
		Assert.Contains ("[6.12] controls shown", run);
		Assert.Contains ("[6.12] maincamera shown", run);
		Assert.Equal (0, level.controls.train.Speed);
		Assert.Contains ("car speed 2", Run ("throttle 2"));
	}

	[Fact]
	public void PassengersLeavingAtTheNextStationCompleteTheLevel () {
		Run ("brake", "stay parking", "door", "board", "wait 7", "exit parking");
		Assert.Equal (3, Regex.Matches (Run ("stay parking", "door", "wait 0.1"), "walk = True").Count);
		// Nothing in the whole trace mentions completion before the passengers alight.
		Assert.DoesNotContain ("complete", trace.ToString ());
		var run = Run ("alight");
		Assert.Contains ("error: Game is complete", run);
		Assert.Contains ("completepanel shown", run);
	}

	// Fuel pumps, track zones and hazards.

	[Fact]
	public void APumpRefillsTheFuelClockThatFailsTheLevelWhenEmpty () {
		var run = Run ("throttle 10", "wait 3", "enter pumpparking", "wait 2.5");
		foreach (var shown in new [] { "car speed 0", "pumpparking hidden", "fuelpanel open = True", "[5.19] fuel: 60" })
			Assert.Contains (shown, run);
		Assert.Contains ("[65.12] failedpanel shown", Run ("wait 60"));
	}

	[Fact]
	public void AMarkerFacingAgainstTheTrainAsksToTurnAround () {
		Run ("stay checkdirection");
		var marker = level.zones ["checkdirection"].transform;
		// The marker's facing is set by hand, so both cases are checked against the same zone.
		marker.forward = Vector3.forward;
		Assert.DoesNotContain ("turnaround", Run ("enter checkdirection"));
		marker.forward = new Vector3 (0, 0, -1);
		Assert.Contains ("turnaround shown", Run ("enter checkdirection"));
	}

	[Fact]
	public void RainDimsTheLightUntilTheTrainLeavesIt () {
		// [^$]* also matches newlines, so the order is checked across separate trace lines.
		Assert.Matches ("light isdim = True[^$]*rain shown", Run ("enter rain"));
		Assert.Matches ("light isdim = False[^$]*light islight = True[^$]*rain hidden", Run ("exit rain"));
	}

	[Fact]
	public void CheckpostsOpenTheBarrierAndSaluteForTheirClipsLength () {
		Assert.Contains ("barrier isopen = True", Run ("enter checkpost"));
		Assert.Contains ("barrier isclose = True", Run ("exit checkpost"));
		var run = Run ("enter checkpostarmy", "wait 4");
		// The salute starts at entry and ends 3 s later, matching the 3-second salute state that
		// Zone gives this zone.
		Assert.Contains ("[0.12] checkpostarmy salute = True", run);
		Assert.Contains ("[0.12] checkpost sound plays", run);
		Assert.Contains ("[3.12] checkpostarmy salute = False", run);
		Assert.Contains ("checkpost sound stops", Run ("exit checkpostarmy"));
	}

	[Fact]
	public void WarningsAndSignalsShowOncePerZone () {
		var run = Run ("enter speedwarning", "wait 3", "enter speedwarning");
		Assert.Contains ("[2.12] warning hidden", run);
		Assert.Single (Regex.Matches (run, "warning shown"));
		Assert.Contains ("warning: Stop At Green Area", Run ("enter stopwarning", "wait 2"));
		run = Run ("enter signal", "wait 3");
		Assert.Contains ("warning: Cross Ahead Follow Signals", run);
		Assert.Matches ("7.12. signallight0 hidden\n.*7.12. signallight1 shown\n.*7.62. signallight1 hidden\n.*7.62. signallight2 shown", run);
	}

	[Fact]
	public void HazardsFailTheLevel () {
		Assert.Contains ("failedpanel shown", Play ("enter water"));
		Assert.Matches ("You Hit the train.[^$]*failedpanel shown", Play ("enter over"));
		var run = Play ("hit", "wait 5");
		foreach (var shown in new [] { "[0.12] armedperson splineMove off", "[0.12] armedperson isdead = True", "[0.12] warning shown", "[2.12] warning hidden", "[4.12] failedpanel shown" })
			Assert.Contains (shown, run);
	}

	[Fact]
	public void TheOncomingTrainStartsAtItsSpeed () {
		var run = Run ("enter activetrain", "wait 1");
		Assert.Contains ("oncomingtrain TrainManager on", run);
		Assert.Contains ("oncomingtrain at (0.0, 0.0, 25.0)", run);
	}

	// Cameras.

	[Fact]
	public void TheCameraButtonGoesThroughTheFourViews () {
		var campos = level.car.transform.FindChild ("campos");
		// Equal checks that each press prints exactly these lines and nothing else.
		Assert.Equal ("[0.12] maincamera hidden\n[0.12] cam1 shown\n", Run ("cam"));
		Assert.Equal ("[0.12] maincamera shown\n[0.12] cam1 hidden\n", Run ("cam"));
		// After two presses the chase camera follows anchor 2.
		Assert.Same (campos.GetChild (2), level.cams.smooth.MoveTo);
		Assert.Matches ("extrabutton shown\n.*ChaseCam off\n.*CamaraJugador on", Run ("cam"));
		Assert.Matches ("extrabutton hidden\n.*CamaraJugador off\n.*ChaseCam on", Run ("cam"));
		Assert.Same (campos.GetChild (0), level.cams.smooth.MoveTo);
	}

	[Fact]
	public void TheDoorCameraGivesWayToTheChosenView () {
		Run ("cam");
		// Stopping at a station swaps the chosen cam1 for the door view, cam3.
		var run = Run ("brake", "stay parking");
		Assert.Contains ("cam3 shown", run);
		Assert.Contains ("cam1 hidden", run);
		run = Run ("door", "board", "wait 7");
		// When the controls return, the chosen cam1 comes back rather than the default view.
		Assert.Matches ("6.12. cam3 hidden\n.*6.12. cam1 shown", run);
	}

	[Fact]
	public void RotatingTheViewCirclesTheCameraAroundTheTrain () {
		var campos = level.car.transform.FindChild ("campos");
		// Anchor 0 starts at (0, 3, -8) from campos, so flattened, before is (0, 0, -8).
		var anchor = campos.GetChild (0);
		var before = anchor.position - campos.position;
		Run ("rotate", "wait 2");
		var after = anchor.position - campos.position;
		Assert.Equal (before.magnitude, after.magnitude, 3);
		Assert.InRange (Angle (before, after), 68, 74);
		// Compared as printed, to one decimal, because ChaseCam's LateUpdate copies MoveTo's
		// position onto the camera.
		Assert.Equal (anchor.position.ToString (), level.cams.smooth.transform.position.ToString ());
	}
}
