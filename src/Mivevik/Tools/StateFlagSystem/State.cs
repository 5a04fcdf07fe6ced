/*
 * Holds one named, typed state flag, with a current and a default value for each of int, bool,
 * float, string and long; myFlagType says which pair is meaningful. The properties store a value
 * and then notify StateManager's watchers, while the public fields can be written directly with no
 * notice. Each ValueCompare overload answers only for its own type.
 */
using System;
using UnityEngine;

namespace Mivevik.Tools.StateFlagSystem {
[System.Serializable]
public class State {

	[System.Serializable]
	public enum flagTypes {
		intType,
		boolType,
		floatType,
		stringType,
		longType,
	}
	[SerializeField]
	public int myStateCategoryIdx;
	[SerializeField]
	public flagTypes myFlagType;
	[SerializeField]
	public int innerStateId;
	[SerializeField]
	public string stateName;
	[SerializeField]
	public int defaultIntValue;
	[SerializeField]
	public int intValue;
	[SerializeField]
	public bool defaultBoolValue;
	[SerializeField]
	public bool boolValue;
	[SerializeField]
	public float defaultFloatValue;
	[SerializeField]
	public float floatValue;
	[SerializeField]
	public string defaultStringValue;
	[SerializeField]
	public string stringValue;
	[SerializeField]
	public long defaultlongValue;
	[SerializeField]
	public long longValue;

	/// <summary>
	/// Writes the fields directly, so no watchers hear of the reset.
	/// </summary>
	public void ResetToDefaultValue () {
		intValue = defaultIntValue;
		boolValue = defaultBoolValue;
		floatValue = defaultFloatValue;
		stringValue = defaultStringValue;
		longValue = defaultlongValue;
	}


	public int IntValue {
		get { 
			return intValue;
		}
		// Every set notifies watchers, even when the new value equals the old one.
		set { 
			intValue = value;
			StateManager.NotifyWatchersOfChange (this);
		}
	}
	/// <summary>
	/// C# picks the overload from the argument's type. ValueCompare(5) on a long state lands here
	/// and returns false with a warning, while ValueCompare(5L) reaches the long overload.
	/// </summary>
	public bool ValueCompare (int inInt) { //this is for switches
		if (myFlagType != flagTypes.intType) {
			Debug.LogWarning ("--- State is not Int! ValueCompare invalid.");
			return false;
		}
		return (IntValue == inInt);
	}

	public bool BoolValue {
		get { 
			return boolValue;
		}
		set { 
			boolValue = value;
			StateManager.NotifyWatchersOfChange (this);
		}
	}
	public bool ValueCompare (bool inBool) {
		if (myFlagType != flagTypes.boolType) {
			Debug.LogWarning ("--- State is not Bool! ValueCompare invalid.");
			return false;
		}
		return (BoolValue == inBool);
	}
	public float FloatValue {
		get { 
			return floatValue;
		}
		set { 
			floatValue = value;
			StateManager.NotifyWatchersOfChange (this);
		}
	}
	public bool ValueCompare (float inFloat) {
		if (myFlagType != flagTypes.floatType) {
			Debug.LogWarning ("--- State is not Float! ValueCompare invalid.");
			return false;
		}
		// Exact equality, so values computed along different paths may fail to match by a last-bit
		// difference.
		return (FloatValue == inFloat);
	}
	public string StringValue {
		get { 
			return stringValue;
		}
		set { 
			stringValue = value;
			StateManager.NotifyWatchersOfChange (this);
		}
	}
	public bool ValueCompare (string inString) {
		if (myFlagType != flagTypes.stringType) {
			Debug.LogWarning ("--- State is not String! ValueCompare invalid.");
			return false;
		}
		return (StringValue == inString);
	}
	public long LongValue {
		get { 
			return longValue;
		}
		set { 
			if (value > long.MaxValue) {
				value = long.MaxValue;
			} else if (value < long.MinValue) {
				value = long.MinValue;
			}
			longValue = value;
			StateManager.NotifyWatchersOfChange (this);
		}
	}
	public bool ValueCompare (long inlong) {
		if (myFlagType != flagTypes.longType) {
			Debug.LogWarning ("--- State is not long! ValueCompare invalid.");
			return false;
		}
		return (longValue == inlong);
	}
}
}
