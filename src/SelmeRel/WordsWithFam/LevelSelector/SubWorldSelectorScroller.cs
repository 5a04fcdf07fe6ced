/*
 * Scrolls the sub-world level list vertically by dragging. InitScroller resets the stage container
 * and registers for input, and DeInitScroller unregisters. inputActionUpdate turns each drag delta
 * into a target Y and FixedUpdate eases the container toward it. A press or drag entry must be
 * held 0.15 s before drags scroll; scrolling disables level and sub-world selection, and release
 * re-enables level selection.
 */
using UnityEngine;
using Mivevik.Tools.InputController;

namespace SelmeRel.WordsWithFam.LevelSelector 
{
	public class SubWorldSelectorScroller : MonoBehaviour 
	{	
		public BoxCollider2D boxCol;
		public Transform TopBorder;
		public Transform BottomBorder;
		
		private bool isScrolling = false;
		private Vector3 TargetPosition;
		private float allowDragAfterTime = 0;
		private float lastDeltaY;
		private float dragTargYPos;
		
		public void InitScroller()
		{
			SubWorldSelectorController.singleton.StageContainer.position = Vector3.zero;
			TargetPosition = Vector3.zero;		
			dragTargYPos = 0f;
			InputController.registerInputListener(this, boxCol, WordsController.GameCamera, false);
		}
		
		public void DeInitScroller()
		{
			InputController.deRegisterInputListener(this, WordsController.GameCamera);
		}
		
		void FixedUpdate ()
		{
			Vector3 pos = SubWorldSelectorController.singleton.StageContainer.position;
			// Only Y changes, moving at most 50 units per second toward the target.
			SubWorldSelectorController.singleton.StageContainer.position = Vector3.MoveTowards(pos, new Vector3(pos.x, dragTargYPos, pos.z), Time.deltaTime * 50);
		}
		
		/********************************************
		 * input call back functions
		 ********************************************/
		public void inputActionUpdate(InputAction inAction)
		{
			switch(inAction.inputState)
			{
				case InputListeners.inputStates.DragEntered:
				case InputListeners.inputStates.DownOver:
					// Drags before this time are ignored, e.g. press at 2.0 s, scrolling starts at
					// 2.15 s.
					allowDragAfterTime = Time.time + 0.15f;
					break;
				
				case InputListeners.inputStates.UpOver:
				case InputListeners.inputStates.UpOutside:
					// Zero blocks drag scrolling until the next press.
					allowDragAfterTime = 0;
					if (!SubWorldSelectorController.singleton.CanSelectLevel)
					{
						WordWithFamSettings.RUNTIME_RecordInputTime();
						SubWorldSelectorController.singleton.CanSelectLevel = true;
					}
					break;
				
				case InputListeners.inputStates.DragMovedOver:
					
					if (allowDragAfterTime > 0 && Time.time >= allowDragAfterTime)
					{
						SubWorldSelectorController.singleton.CanSelectLevel = false;
						float prevTargYPos = dragTargYPos;
						WorldSelectorController.singleton.CanSelectSubworld = false;

						lastDeltaY = InputController.singleton.lastTouchMoveDelta[0].y;

						// Delta is scaled by 0.005, e.g. a 100-unit move shifts the target 0.5 up.
						dragTargYPos = SubWorldSelectorController.singleton.StageContainer.position.y + (lastDeltaY * 0.005f);

						// Past the top or bottom border in the drag's direction, the previous
						// target is kept.
						if ( (lastDeltaY < 0 && SubWorldSelectorController.singleton.LevelEntriesTopPosition < TopBorder.position.y) || 
							(lastDeltaY > 0 && SubWorldSelectorController.singleton.LevelEntriesBottomPosition > BottomBorder.position.y) )
						{
							dragTargYPos = prevTargYPos;
						}
					}
					break;
			}
		}
	}
}
