/*
 * Test harness that registers two steps with SequenceManagerControl on Start, begins at the first,
 * and then draws two buttons that send actions. Each callback calls back into the manager to
 * finish its transition, so a whole step change happens synchronously within one button press.
 */
using UnityEngine;
using Mivevik.Tools.SequenceManager;

public class SequenceManagerDebug : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SequenceAction tutAction1 = new SequenceAction();
		tutAction1.ReactsToAction = SequenceManagerActions.Actions.AcquiredItem;
		tutAction1.beginActionDelegate = delegate() {
			Debug.Log("First Action Begin.");
			SequenceManagerControl.ActiveSequenceBeginCompleted();
		};
		// inObj is whatever was passed to SequenceActionOccured, and these buttons pass nothing,
		// so it is null. Ending here chains through the end callback into the next step's begin.
		tutAction1.actionOccuredDelegate = delegate(object inObj) {
			Debug.Log("The First object pressed was ");
			SequenceManagerControl.EndActiveSequence();
		};
		tutAction1.endActionDelegate = delegate() {
			Debug.Log("First Action Ended.");
			SequenceManagerControl.ActiveSequenceEndCompleted();
		};
		SequenceManagerControl.OrderedSequenceList.Add (tutAction1);

		SequenceAction tutAction2 = new SequenceAction();
		tutAction2.ReactsToAction = SequenceManagerActions.Actions.CYOAEventCompleted;
		tutAction2.beginActionDelegate = delegate() {
			Debug.Log("Second Action Begin.");
			SequenceManagerControl.ActiveSequenceBeginCompleted();
		};
		tutAction2.actionOccuredDelegate = delegate(object inObj) {
			Debug.Log("The Second object pressed was ");
			SequenceManagerControl.EndActiveSequence();
		};
		tutAction2.endActionDelegate = delegate() {
			Debug.Log("Second Action Ended.");
			SequenceManagerControl.ActiveSequenceEndCompleted();
		};
		SequenceManagerControl.OrderedSequenceList.Add (tutAction2);

		// Begins step 0, whose begin callback at once lets actions through again.
		SequenceManagerControl.BeginSequenceAtStart ();
	}
	/// <summary>
	/// Pressing "CYOA Event" first is ignored, because step 0 waits for AcquiredItem. "Acquire
	/// Item" then ends step 0 and begins step 1, and "CYOA Event" ends step 1. The index reaches 2,
	/// and later presses are ignored.
	/// </summary>
	void OnGUI() {
		if (GUILayout.Button("Acquire Item")) {
			SequenceManagerControl.SequenceActionOccured(SequenceManagerActions.Actions.AcquiredItem);
		}
		if (GUILayout.Button("CYOA Event")) {
			SequenceManagerControl.SequenceActionOccured(SequenceManagerActions.Actions.CYOAEventCompleted);
		}
	}

}
