/*
 * Plain record that groups a listening MonoBehaviour, the state id it follows, a method name held
 * as a string and a Hashtable; it has no behaviour of its own.
 */
using UnityEngine;
using System.Collections;
using Mivevik.Tools.StateFlagSystem; // Access to StateValueEntry, State

namespace Mivevik.Tools.StateFlagSystem {
public class StateChangeWatcher {
	public MonoBehaviour listener;
	public int stateId;
	public string stateChangeMethod;
	public Hashtable stateChangeHash;
}
}
