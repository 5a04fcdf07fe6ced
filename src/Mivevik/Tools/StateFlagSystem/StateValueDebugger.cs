/*
 * Each frame tints this object's MeshRenderer green while its MultiStateValueCheck is active and
 * red otherwise; an empty check list counts as active. It needs a MeshRenderer on the same
 * GameObject, and reading .material gives the renderer its own material instance.
 */
using UnityEngine;
using Mivevik.Tools.StateFlagSystem;

namespace Mivevik.Tools.StateFlagSystem {
	public class StateValueDebugger : MonoBehaviour {

		public MultiStateValueCheck multiValueCheck = new MultiStateValueCheck ();

		// Update is called once per frame
		void Update () {
			if (multiValueCheck.IsActive) {
				GetComponent<MeshRenderer> ().material.color = Color.green;
			} else {
				GetComponent<MeshRenderer> ().material.color = Color.red;
			}
		}
	}
}
