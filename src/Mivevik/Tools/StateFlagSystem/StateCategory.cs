/*
 * Pairs a category name with an index, serializable so it can be stored with the other flag data.
 */
using System;
using UnityEngine;

namespace Mivevik.Tools.StateFlagSystem {
	[System.Serializable]
	public class StateCategory {
		[SerializeField]
		public string CategoryName;
		[SerializeField]
		public int CategoryIdx;
	}
}
