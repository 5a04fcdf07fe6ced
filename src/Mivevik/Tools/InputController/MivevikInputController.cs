using UnityEngine;
using Object = UnityEngine.Object;
using Mivevik.Tools.InputController;

namespace Mivevik.Tools.InputController
{
    /// <summary>
    /// Input debug objects for testing the input system
    /// </summary>
    public class InputDebugObject : MonoBehaviour
    {
        /// <summary>
        /// If this is set the 2D collider is registered; otherwise the 3D one is, even when it is
        /// null.
        /// </summary>
        public Collider2D collider2DObj;
        public Collider collider3DObj;
        public TextMesh textMesh;
		public SpriteRenderer spriteRend;
		public bool isModal = false;
		
		void Start()
		{
			if (collider2DObj != null)
				InputController.registerInputListener(this, collider2DObj, null, isModal);
			else
				InputController.registerInputListener(this, collider3DObj, null, isModal);
		}
		
		/// <summary>
		/// Called through SendMessage by InputListeners.changeInputState, so the name and single
		/// parameter must stay as they are.
		/// </summary>
		public void inputActionUpdate(InputAction inAction)
		{
			// Throws if no textMesh is assigned, before the sprite null check.
			textMesh.text = inAction.inputState.ToString();
            
            
            if (spriteRend == null)
                return;

            if (inAction.inputState == InputListeners.inputStates.DragEntered)
                spriteRend.color = Color.green;
            if (inAction.inputState == InputListeners.inputStates.DragExited)
                spriteRend.color = Color.white;
            
            
            if (inAction.inputState == InputListeners.inputStates.MoveEntered)
                spriteRend.color = Color.blue;
            if (inAction.inputState == InputListeners.inputStates.MoveExited)
                spriteRend.color = Color.white;
            
            
            if (inAction.inputState == InputListeners.inputStates.DownOver)
                spriteRend.color = Color.red;
            if (inAction.inputState == InputListeners.inputStates.UpOver)
                spriteRend.color = Color.blue;
            
            
            if (inAction.inputState == InputListeners.inputStates.DragMovedOutside)
                spriteRend.color = Color.white;
            if (inAction.inputState == InputListeners.inputStates.DragMovedOver)
                spriteRend.color = Color.blue;
                
            if (inAction.inputState == InputListeners.inputStates.UpOutside)
                spriteRend.color = Color.white;
		}
    }
    
    /// <summary>
    /// Input positions
    /// </summary>
    public class InputPositionData
    {
        /// <summary>
        /// Reverse deltas are the negated forward deltas: adding one to the current position gives
        /// the previous position.
        /// </summary>
        public Vector3 mouseMoveDelta;//The change in the mouse position from last mouse move
        //use this to derive the old screen position
        public Vector3 reverseMouseMoveDelta;

        public Vector3 mouseScreenPosition;//The last cached mouse position in screen coordinates
        public Vector3 touchWorldPosition;//The last known touch position in world coordinates (z is the z of this objects camera)
        //NOTE: to derive last screen position from world position
        //Use the z distance of the camera and call camera.WorldToScreenPoint(myInputObj.positionData.touchWorldPosition)
        //Will yield last known screen position in the same pixel coordinate system the mouse is in

        public Vector3 touchWorldDelta;//The change in the position in world coordinates from the last touch move

        public Vector3 touchWorldReverseDelta;//reverse of above for old position
    }
    
    public class InputListeners
    {
        public bool listenerIsModal = false;
        public bool touchIsOver = false;
        public MonoBehaviour listenerScript;
        
        public Collider listenerCollider3D;
        public Collider2D listenerCollider2D;
        /// <summary>
        /// Stored for use by other code; GetDistance computes its value fresh and does not write
        /// this field.
        /// </summary>
        public float distance = 0;
        
        public Camera myCamera;
        
        public InputListeners.ColliderTypes MyColliderType;
        
        //The last know state of this component
        private InputAction myInputAction = new InputAction();    

        /// <summary>
        /// Measures from the collider's transform position, not its bounds; the field for the other
        /// collider type is null and would throw.
        /// </summary>
        public float GetDistance(Vector3 targetPosition)
        {
			if(MyColliderType == InputListeners.ColliderTypes.Collider2D)
				return Vector3.Distance(listenerCollider2D.transform.position, targetPosition);
			else
				return Vector3.Distance(listenerCollider3D.transform.position, targetPosition);
        }
        
        public enum ColliderTypes
		{
		    Collider2D,
			Collider3D
		}

        /// <summary>
        /// Entered and Exited mark crossing the collider edge; Over and Outside report where the
        /// pointer is while staying on the same side.
        /// </summary>
        public enum inputStates
        {
            Nothing,

            MoveEntered,
            MoveExited,
            MovedOver,
            MovedOutside,

            DragMovedOver,
            DragMovedOutside,
            DragEntered,
            DragExited,

            DownOver,
            DownOutside,

            UpOver,
            UpOutside,

            HoveringOver,
            HoveringOutside
        }
        
        // Button index to track state changes on
        public inputStates[] inputStatesForButtonIndexes = new inputStates[2];

		public InputListeners(MonoBehaviour inScript, Collider2D inCollider2D, Camera inCamera, bool inModal)
		{
			this.listenerScript = inScript;
			this.listenerCollider2D = inCollider2D;
			this.listenerIsModal = inModal;
			this.myCamera = inCamera;
			this.MyColliderType = ColliderTypes.Collider2D;
			// Reads myCamera.name, so with debug output on a null camera throws here.
			if(InputController.singleton.DebugInputController)
			    Debug.LogWarning("---- NEW CAM IS: " + myCamera.name + " for script " + inScript.name);
		}
		
		public InputListeners(MonoBehaviour inScript, Collider inCollider3D, Camera inCamera, bool inModal)
		{
			this.listenerScript = inScript;
			this.listenerCollider3D = inCollider3D;
			this.listenerIsModal = inModal;
			this.myCamera = inCamera;
			this.MyColliderType = ColliderTypes.Collider3D;
			if(InputController.singleton.DebugInputController)
                Debug.LogWarning("---- NEW CAM IS: " + myCamera.name + " for script " + inScript.name);
		}
		
        /// <summary>
        /// Changes the input state for an input listeners.  In general, this method should only be called by the input controller.
        /// It saves the index changed so that if the index isn't decertified until that button is released
        /// </summary>
        /// <param name="inState">The new input state </param>
        /// <param name="inputIndex">The index of the mouse click, or if touch [equal to touch.fingerId]</param>
        public void changeInputState(inputStates inState, int inputIndex)
        {
            // Reuses the cached positions, so both deltas come out as zero.
            changeInputState(inState, inputIndex, myInputAction.positionData.mouseScreenPosition, myInputAction.positionData.touchWorldPosition);
        }

        /// <summary>
        /// Changes the input state for an input listeners.  In general, this method should only be called by the input controller.
        /// It saves the index changed so that if the index isn't decertified until that button is released.  This method directly passes in
        /// input positions rather than deriving the current touch position from the last cached position.  This is mostly used by Input controller
        /// for when it receives a touch stationary event - to save work recalculating the world position.
        /// </summary>
        /// <param name="inState">The new input state </param>
        /// <param name="inputIndex">The index of the mouse click, or if touch [equal to touch.fingerId]</param>
        public void changeInputState(inputStates inState, int inputIndex, Vector3 inMousePos, Vector3 inWorldPos)
        {
            // Compared with Unity's overloaded ==, so a destroyed listener counts as null and the
            // call is dropped before any state changes.
            if (listenerScript == null)//Script waiting to listen is unity null
                return;//Don't do anything

            inputStatesForButtonIndexes[inputIndex] = inState;

            // Deltas must be worked out before the cached positions are overwritten below.
            // Example: old 2,0,0, new 5,0,0 gives delta 3,0,0 and reverse -3,0,0.
            myInputAction.positionData.touchWorldDelta = inWorldPos - myInputAction.positionData.touchWorldPosition;
            myInputAction.positionData.touchWorldReverseDelta = myInputAction.positionData.touchWorldPosition - inWorldPos;

            myInputAction.positionData.touchWorldPosition = inWorldPos;

            myInputAction.positionData.mouseMoveDelta = inMousePos - myInputAction.positionData.mouseScreenPosition;
            myInputAction.positionData.reverseMouseMoveDelta = myInputAction.positionData.mouseScreenPosition - inMousePos;

            myInputAction.positionData.mouseScreenPosition = inMousePos;

            myInputAction.buttonIdx = inputIndex;
            myInputAction.inputState = inState;
            // Copies touchIsOver as it stands; it must be set before this call for the action to
            // report it correctly.
            myInputAction.inputIsOver = touchIsOver;

            // The same InputAction instance is sent every time, so receivers that keep it see it
            // change with later calls; they should copy fields they need to keep.
            listenerScript.SendMessage("inputActionUpdate", myInputAction, SendMessageOptions.DontRequireReceiver);
        }
    }		
    /// <summary>
    /// Input action: used when making touch actions, the input controller fires these off to all the
    /// Input listeners that are listening
    /// </summary>
    public class InputAction
    {
        public InputPositionData positionData = new InputPositionData();
        public int buttonIdx;
        public InputListeners.inputStates inputState;
        public bool inputIsOver;
        /// <summary>
        /// Never written by changeInputState; movement is in positionData.
        /// </summary>
        public Vector3 delta = Vector3.zero;
    }
}
