/*
 * Shows one character and glides it toward a target set by LetterPan. It forwards press, drag and
 * release input to the level director to build a line of letters.
 */
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.InputController;
using UnityEngine;

namespace SelmeRel.WordsWithFam.Level {
	public class LetterPanLetter : MonoBehaviour {
		public SuperTextMesh letterMesh;
		public BoxCollider2D myBoxCollider;
		public string CharacterString;

		public bool isPositioning;
		public Vector3 targetPosition;

		void FixedUpdate() {
			if (isPositioning) {
				// Moves at 10 units per second; MoveTowards lands exactly on the target, so the
				// equality check below ends the glide.
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, Time.fixedDeltaTime * 10f);
				if (transform.localPosition == targetPosition) {
					isPositioning = false;
				}
			}
		}

		public void AssignChar(char inChar) {
			letterMesh.Text = inChar.ToString();
			CharacterString = inChar.ToString();
		}

		public void inputActionUpdate(InputAction inAction) {
			// Input is ignored unless the level director is the active one and the input cooldown
			// is off.
			if (GameDirectorManager.ActiveGameDirector.DirectorID != FamLevelDirector.singleton.DirectorID || WordWithFamSettings.RUNTIME_InputIsCooling) {
				return;
			}

			// Pressing or dragging onto a letter adds it to the line; releasing anywhere finishes
			// it.
			switch (inAction.inputState) {
				case InputListeners.inputStates.DragEntered:
				case InputListeners.inputStates.DownOver:
					FamLevelDirector.singleton.BuildLine_AddLetter(this);
					break;
				case InputListeners.inputStates.UpOutside:
				case InputListeners.inputStates.UpOver:
					FamLevelDirector.singleton.BuildLine_FinishLine();
					break;
			}
		}
	}
}
