using UnityEngine;
using System.Collections.Generic;
using Mivevik.Tools.StateFlagSystem; // Access to StateValueEntry, State

namespace Mivevik.Tools.StateFlagSystem {
[System.Serializable]
public class MultiStateValueCheck {
	//As another layer of abstraction, game logic checking specific State flags
	//can create (potentially multiple) entries into MultiStateValueChecks
	//This is more user-friendly for a game developer than having to lookup the state index and
	//track their value manually within their logic code.
	[SerializeField]
	public string valueCheckName; // make-work variable for the editor.
	[SerializeField]
	public List<StateValueEntry> valueEntryList = new List<StateValueEntry>();

	/// <summary>
	/// An empty list counts as active. Entries with no state attached are skipped rather than
	/// failing the check.
	/// </summary>
	public bool IsActive {
		get {
			bool valueIsActive = true;
			valueEntryList.ForEach (delegate(StateValueEntry s) {
				if (s.stateToCheck != null) {
					if (s.IsEntryActive () == false) {
						valueIsActive = false;
					}
				}
			});
			return valueIsActive;
		}
	}
	public bool UsesState(int inStateId) {
		// Matches on the stored id, even for entries whose state has not been resolved.
		return (valueEntryList.Find (s => s.stateIdToCheck == inStateId) != null);
	}
	public StateValueEntry AddStateCheck() {
		StateValueEntry o = new StateValueEntry ();
		valueEntryList.Add (o);
		return o;
	}
	public void RemoveStateCheck(StateValueEntry inValueCheck) {
		valueEntryList.Remove (inValueCheck);
	}
}
}
