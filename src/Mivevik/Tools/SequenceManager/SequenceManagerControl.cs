/*
 * Runs a static list of steps one at a time. Starting a step sets a busy flag and calls its begin
 * callback, which must call ActiveSequenceBeginCompleted before actions count. A matching action
 * calls the step's handler, and EndActiveSequence runs the end callback, which must call
 * ActiveSequenceEndCompleted to advance and begin the next step. Saved state is only the current
 * index.
 */
using System;
using System.Collections.Generic;

namespace Mivevik.Tools.SequenceManager {
public class SequenceManagerControl {

	public static int CurrentSequenceIdx;
	static public bool AllSequencesCompleted {
		get { return (OrderedSequenceList.Count==0 || CurrentSequenceIdx >= OrderedSequenceList.Count); }
	}
	static public string GetSequenceManagerSaveData() {
		return CurrentSequenceIdx.ToString ();
	}
	public void LoadSequenceManagerFromSavedata (string inData) {
		string[] data = inData.Split('_');
		// Only the first underscore-separated field is read, so "7_x" gives 7; a non-numeric field
		// makes Convert.ToInt32 throw.
		CurrentSequenceIdx = Convert.ToInt32 (data [0]);
	}
	static public List<SequenceAction> OrderedSequenceList = new List<SequenceAction>();
	static bool SequenceChangeOccuring;

	static public void SequenceActionOccured (SequenceManagerActions.Actions inAction, object inObj=null) {
		// Actions that arrive during a begin or end transition, after the last step, or that don't
		// match the current step are ignored.
		if (SequenceChangeOccuring || AllSequencesCompleted) {
			return;
		}
		if (OrderedSequenceList [CurrentSequenceIdx].ReactsToAction == inAction) {
			OrderedSequenceList [CurrentSequenceIdx].actionOccuredDelegate.Invoke (inObj);
		}
	}
	static public void ActiveSequenceBeginCompleted () {
		SequenceChangeOccuring = false;
	}
	static public void EndActiveSequence () {
		SequenceChangeOccuring = true;
		OrderedSequenceList [CurrentSequenceIdx].endActionDelegate.Invoke ();
	}
	static public void ActiveSequenceEndCompleted() {
		CurrentSequenceIdx++;
		if (CurrentSequenceIdx < OrderedSequenceList.Count) {
			SequenceChangeOccuring = true;
			OrderedSequenceList [CurrentSequenceIdx].beginActionDelegate.Invoke ();
		} else {
			SequenceChangeOccuring = false;
		}
	}
	static public void BeginSequenceAtStart() {
		BeginSequencesAtIndex (0);
	}
	static public void BeginSequencesAtIndex(int inIdx) {
		// inIdx must be a valid index into OrderedSequenceList.
		CurrentSequenceIdx = inIdx;
		SequenceChangeOccuring = true;
		OrderedSequenceList [CurrentSequenceIdx].beginActionDelegate.Invoke ();
	}
}
}
