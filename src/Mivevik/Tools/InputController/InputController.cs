/*
 * Routes mouse and touch input to registered listener scripts by hit-testing the input point
 * through each source camera. Update first applies queued removals and additions to
 * activeInputListeners, then runs a mouse pass when a mouse is present and a touch pass for up to
 * five touches. For each camera, highest depth first, a pass turns the screen point into a world
 * point and gathers 2D and 3D physics hits sorted by distance. It then walks that camera's
 * listeners nearest first, telling each through changeInputState whether the input hovers, moves,
 * enters or exits it. A hit modal listener makes the listeners after it count as outside, and
 * presses and releases are reported per camera behind per-camera down flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mivevik.Tools.InputController
{
    /// <summary>
    /// The InputController class determines what actions are performed
    /// on each registered listener object by the raycasts made from the input position
    /// through each source camera.
    /// </summary>
    /// <remarks>
    /// The InputController is a singleton, reachable through InputController.singleton.
    /// </remarks>
    public class InputController : MonoBehaviour
    {
        /// <summary>
        /// Number of touch slots; the per-touch arrays and each camera's touch dictionary are sized
        /// to this.
        /// </summary>
        const int INPUT_MAX_TOUCHES = 5;
        /// <summary>
        /// Mouse buttons 0 and 1; the mouse pass reports both for every listener, so a listener
        /// gets two state changes per camera per pass.
        /// </summary>
        const int INPUT_MAX_BUTTONS = 2;

        /// <summary>
        /// Set in Awake; the static register calls go through it, and registerInputListener logs a
        /// warning and returns null until it exists.
        /// </summary>
        public static InputController singleton;
        public bool DebugInputController = false;

        /// <summary>
        /// Must hold every camera before Awake runs: Awake creates the per-camera button, touch and
        /// position entries only for the cameras present then, and indexing mouseButtonDown or
        /// touchesDownForCam for a camera added later throws KeyNotFoundException.
        /// </summary>
        public List<Camera> sourceInputCameras = new List<Camera>();

        /// <summary>
        /// Compared against a listener's distance from its camera, not against the hit distance; a
        /// hit listener farther than this gets the outside handlers.
        /// </summary>
        public float maxInputDistance = 100.0f;

        /// <summary>
        /// Changed only at the start of Update, before the input passes, so the passes can iterate
        /// it without it changing under them.
        /// </summary>
        public List<InputListeners> activeInputListeners = new List<InputListeners>();
        /// <summary>
        /// Registrations wait here until the next Update moves them into activeInputListeners.
        /// </summary>
        List<InputListeners> listenersToAdd = new List<InputListeners>();
        List<MonoBehaviour> listenersToRemove = new List<MonoBehaviour>(); // cant just remove from the list on demand as the list is being iterated over every frame.

        private InputControllerVirtualCursor _VirtualCursor;
        /// <summary>
        /// The virtual cursor. Setting it marks the virtual cursor as active.
        /// </summary>
        public InputControllerVirtualCursor VirtualCursor
        {
            get { return _VirtualCursor; }
            // Assigning any value, null included, sets VirtualCursorActive to true; nothing here
            // sets it back to false.
            set
            {
                _VirtualCursor = value;
                VirtualCursorActive = true;
            }
        }
        bool VirtualCursorActive;


        /// <summary>
        /// If an instance already exists, that earlier instance's game object is destroyed at once
        /// and this instance becomes the singleton. Per-camera state is seeded before the depth
        /// sort; the dictionaries are keyed by camera, so the list order does not matter to them.
        /// </summary>
        void Awake()
        {
            if (singleton != null)
            {
                if (singleton.DebugInputController)
                {
                    Debug.LogWarning("InputController: Singleton exists. Destroying other instance.");
                }
                DestroyImmediate(singleton.gameObject);
            }

            // Two button flags per camera, both starting released.
            sourceInputCameras.ForEach(s => { mouseButtonDown.Add(s, new bool[INPUT_MAX_BUTTONS]); });
            sourceInputCameras.ForEach(s => { lastCamWorldTouchPositionDict.Add(s, Vector3.zero); });
            // Touch slots 0 to 4 per camera, all starting released.
            sourceInputCameras.ForEach(cam => {
                touchesDownForCam.Add(cam, new Dictionary<int, bool>());
                for (int i = 0; i < INPUT_MAX_TOUCHES; ++i)
                    touchesDownForCam[cam].Add(i, false);
            });

            // Highest depth first, so cameras drawn on top are hit-tested first and a modal
            // listener on them can block listeners on cameras below; it also makes index 0 the
            // default camera for registrations.
            sourceInputCameras = sourceInputCameras.OrderByDescending(s => s.depth).ToList();
            // Logs the order every time, whatever DebugInputController is set to.
            sourceInputCameras.ForEach(s => { Debug.Log("CAM ORDER: " + s.name); });

            singleton = this;
        }

        void Update()
        {

            // A destroyed MonoBehaviour compares equal to null in Unity, so entries whose script
            // has been destroyed are dropped here without a deregister call.
            activeInputListeners.RemoveAll(s => s == null || s.listenerScript == null);
            while (listenersToRemove.Count > 0)
            {
                var removeListner = listenersToRemove[0];
                listenersToRemove.RemoveAt(0);
                // Find returns the first entry for that script or null; Remove(null) finds nothing
                // and leaves the list unchanged, for example when RemoveAll above already dropped
                // the entry.
                activeInputListeners.Remove(activeInputListeners.Find(s => s.listenerScript == removeListner));
            }

            while (listenersToAdd.Count > 0)
            {
                var newListener = listenersToAdd[0];
                listenersToAdd.RemoveAt(0);
                activeInputListeners.Add(newListener);
                if (DebugInputController)
                {
                    Debug.Log("--- InputController: Adding new listener - " + newListener.listenerScript.name + " to camera " + newListener.myCamera);
                }
            }
            // With a mouse (desktop or editor) the mouse pass runs too.
            if (Input.mousePresent)
                updateInput_Mouse();
            // With no touches the loop inside runs zero times.
            updateInput_Touch();
        }


        /// <summary>
        /// Returns the queued entry, or null when verification fails; the listener gets input from
        /// the next Update on. A null camera means sourceInputCameras[0], the highest-depth camera
        /// after Awake. isModal lets the listener, when hit, block the listeners after it.
        /// </summary>
        public static InputListeners registerInputListener(MonoBehaviour inListener, Collider2D inCollider, Camera inCamera = null, bool isModal = false)
        {
            if (!VerifyNewListenerData(inListener, inCamera))
            {
                return null;
            }

            // Indexing sourceInputCameras[0] needs at least one camera; with an empty list it
            // throws ArgumentOutOfRangeException.
            var newListener = new InputListeners(inListener, inCollider, inCamera ?? singleton.sourceInputCameras[0], isModal);
            singleton.listenersToAdd.Add(newListener);
            return newListener;
        }

        /// <summary>
        /// Same as the Collider2D overload, but the listener is matched against 3D physics hits.
        /// </summary>
        public static InputListeners registerInputListener(MonoBehaviour inListener, Collider inCollider, Camera inCamera = null, bool isModal = false)
        {
            if (!VerifyNewListenerData(inListener, inCamera))
            {
                return null;
            }

            var newListener = new InputListeners(inListener, inCollider, inCamera ?? singleton.sourceInputCameras[0], isModal);
            singleton.listenersToAdd.Add(newListener);
            return newListener;
        }


        /// <summary>
        /// Rejects, in this order: no singleton yet, a script already active, a script queued for
        /// removal, and a camera outside sourceInputCameras. The first and last checks log
        /// regardless of DebugInputController.
        /// </summary>
        static bool VerifyNewListenerData(MonoBehaviour inListener, Camera inCamera)
        {
            if (singleton == null)
            {
                Debug.LogWarning("InputController::registerInputListener - Singleton does not yet exist!");
                return false;
            }

            // Matched by script reference, so one script can have only one active entry, whatever
            // its camera or collider.
            if (singleton.activeInputListeners.Find(s => s.listenerScript == inListener) != null)
            {
                if (singleton.DebugInputController)
                {
                    Debug.LogWarning("InputController::registerInputListener - InputController already has the listener " + inListener.name);
                }
                return false;
            }

            if (singleton.listenersToRemove.Contains(inListener))
            {
                if (singleton.DebugInputController)
                {
                    Debug.LogWarning("InputController::registerInputListener - InputController cannot add the listener " + inListener.name + " as it is about to be removed.");
                }
                return false;
            }

            if (inCamera != null && !singleton.sourceInputCameras.Contains(inCamera))
            {
                Debug.LogError("--- Listener registered with a camera that is not part of the system. Camera was: " + inCamera.gameObject.name + " and listener object was " + inListener.name);
                return false;
            }

            return true;
        }


        /// <summary>
        /// The removal is queued and applied at the start of the next Update, before that Update's
        /// input passes.
        /// </summary>
        public static void deRegisterInputListener(MonoBehaviour inListener, Camera inCamera)
        {
            if (singleton.activeInputListeners.Find(s => s.listenerScript == inListener) == null)
            {
                if (singleton.DebugInputController)
                {
                    Debug.LogWarning("InputController::deRegisterInputListener - InputController cannot remove the listener " + inListener.name + " as it has not been registred.");
                }
                return;
            }
            singleton.listenersToRemove.Add(inListener);
        }
        /// <summary>
        /// Static so other code can read it without the singleton; only the mouse pass updates it.
        /// </summary>
        public static Vector3 currentInputPosition;
        Vector3 lastInputPosition;

        /// <summary>
        /// Set at the start of each mouse pass to Input.mousePosition minus lastInputPosition as it
        /// stood before that pass shifted it.
        /// </summary>
        public Vector3 lastMoveDelta;
        /// <summary>
        /// Set once a hit modal listener has been handled; reset at the start of each mouse pass
        /// and each touch but not between cameras, so a block from a higher-depth camera carries to
        /// lower ones.
        /// </summary>
        bool updateInput_modalListenerReached;
        /// <summary>
        /// Hits for the current camera only, cleared, rebuilt and sorted for each camera.
        /// </summary>
        List<InputRaycast> updateInput_raycasts = new List<InputRaycast>();
        InputRaycast updateInput_inputRaycast;

        /// <summary>
        /// Last world-space input point per camera from whichever pass ran last; drawn by
        /// OnDrawGizmos.
        /// </summary>
        public Dictionary<Camera, Vector3> lastCamWorldTouchPositionDict = new Dictionary<Camera, Vector3>();
        List<InputListeners> listenersForCamera = new List<InputListeners>();
        Vector3 debugPosition = Vector3.zero;

        List<RaycastHit> updateInput_3DhitList = new List<RaycastHit>();
        List<RaycastHit2D> updateInput_2DhitList = new List<RaycastHit2D>();

        /// <summary>
        /// Let other code inject a press or release as if Input reported it. Both arrays are
        /// cleared after the camera loop, so a forced event reaches every camera in that mouse pass
        /// and then lapses; they are read only in the mouse pass, which needs Input.mousePresent.
        /// </summary>
        public bool[] forceMouseButtonDown = new bool[INPUT_MAX_BUTTONS];
        public bool[] forceMouseButtonUp = new bool[INPUT_MAX_BUTTONS];
        /// <summary>
        /// Per camera, whether each button is held as that camera's listeners see it; stops a press
        /// or release being reported twice and decides whether movement counts as a move or a drag.
        /// </summary>
        Dictionary<Camera, bool[]> mouseButtonDown = new Dictionary<Camera, bool[]>();
        void updateInput_Mouse()
        {
            lastMoveDelta = Input.mousePosition - lastInputPosition;
            // After this shift, Approximately(current, last) below is true when the mouse has not
            // moved since the previous pass, which selects the hover handlers.
            lastInputPosition = currentInputPosition;
            currentInputPosition = Input.mousePosition;

            // The modal flag is cleared once per input; the hits are cleared for each camera, so a
            // listener only counts hits from its own camera's ray.
            updateInput_modalListenerReached = false;

            foreach (Camera thisCamera in sourceInputCameras)
            {
                updateInput_raycasts.Clear();
                // Stored even when the camera has no listeners, so the gizmo still follows the
                // input.
                var touchWorldPosition = thisCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, thisCamera.transform.position.z));
                lastCamWorldTouchPositionDict[thisCamera] = touchWorldPosition;

                listenersForCamera = activeInputListeners.FindAll(s => s.myCamera == thisCamera);
                // Cameras without listeners also skip the button handling below, so their down
                // flags stay as they were.
                if (listenersForCamera.Count == 0) continue;

                // Nearest to the camera first; the modal block relies on this order, since only
                // listeners after a hit modal one are blocked.
                listenersForCamera.ForEach(s => { s.distance = s.GetDistance(s.myCamera.transform.position); });
                listenersForCamera = listenersForCamera.OrderBy(s => s.distance).ToList();

                // Puts the world point in the camera's z plane; the 3D ray then starts there and
                // the 2D test uses only x and y.
                touchWorldPosition.z = thisCamera.transform.position.z;
                debugPosition = touchWorldPosition;

                Vector2 touchPoint2D = new Vector2(touchWorldPosition.x, touchWorldPosition.y);

                // A zero direction makes this a point query: every 2D collider overlapping the
                // point, at any depth.
                updateInput_2DhitList = Physics2D.RaycastAll(touchPoint2D, Vector2.zero).ToList();

                foreach (RaycastHit2D hit2D in updateInput_2DhitList)
                {
                    InputRaycast newHit = new InputRaycast();
                    newHit.rayHit2D = hit2D;
                    // hit2D.point becomes a Vector3 with z 0, so the distance includes the gap to
                    // the camera's z; with the camera at z -10, a 2D hit directly under the point
                    // measures 10.
                    newHit.distance = Vector3.Distance(hit2D.point, touchWorldPosition);
                    newHit.hitPoint = hit2D.point;
                    updateInput_raycasts.Add(newHit);
                }

                // A ray from the input point along the camera's forward axis, with no length or
                // layer limit.
                updateInput_3DhitList = Physics.RaycastAll(touchWorldPosition, thisCamera.transform.forward).ToList();

                foreach (RaycastHit hit3D in updateInput_3DhitList)
                {
                    InputRaycast newHit = new InputRaycast();
                    newHit.rayHit3D = hit3D;
                    newHit.distance = Vector3.Distance(hit3D.point, touchWorldPosition);
                    newHit.hitPoint = hit3D.point;
                    updateInput_raycasts.Add(newHit);
                }
                
                
				// Ascending order, so the Find below gives each listener its nearest hit.
				updateInput_raycasts= updateInput_raycasts.OrderBy(h => h.distance).ToList();

                // iterate through listener list
                //### update listeners folowing the input
                listenersForCamera.ForEach((inputListener) =>
                {
                    // this listener gets the first raycast that hits it.
                    updateInput_inputRaycast = updateInput_raycasts.Find(inputRaycast => (inputListener.MyColliderType == InputListeners.ColliderTypes.Collider2D && inputRaycast.HasCollider(inputListener.listenerCollider2D) || inputListener.MyColliderType == InputListeners.ColliderTypes.Collider3D && inputRaycast.HasCollider(inputListener.listenerCollider3D)));
                    // Outside when the listener has no hit, a modal listener was already reached,
                    // or it is farther than maxInputDistance; with maxInputDistance 100, a hit
                    // listener at distance 120 still gets the outside handlers.
                    if (updateInput_inputRaycast == null || updateInput_modalListenerReached || inputListener.distance > maxInputDistance)
                    {
                        // Unchanged position means hover; otherwise a move, which can also produce
                        // an exit.
                        if (ExtensionMethods.Approximately(currentInputPosition, lastInputPosition))
                        {
                            updateInput_Mouse_MouseHoveredWhileOutside(inputListener, 0, currentInputPosition, touchWorldPosition);
                            updateInput_Mouse_MouseHoveredWhileOutside(inputListener, 1, currentInputPosition, touchWorldPosition);
                        }
                        else
                        {
                            updateInput_Mouse_MouseMovedWhileOutside(inputListener, 0, thisCamera, currentInputPosition, touchWorldPosition);
                            updateInput_Mouse_MouseMovedWhileOutside(inputListener, 1, thisCamera, currentInputPosition, touchWorldPosition);
                        }
                    }
                    else
                    {
                        if (ExtensionMethods.Approximately(currentInputPosition, lastInputPosition))
                        {
                            updateInput_Mouse_MouseHoveredWhileOver(inputListener, 0, currentInputPosition, updateInput_inputRaycast.hitPoint);
                            updateInput_Mouse_MouseHoveredWhileOver(inputListener, 1, currentInputPosition, updateInput_inputRaycast.hitPoint);
                        }
                        else
                        {
                            updateInput_Mouse_MouseMovedWhileOver(inputListener, 0, currentInputPosition, updateInput_inputRaycast.hitPoint, thisCamera);
                            updateInput_Mouse_MouseMovedWhileOver(inputListener, 1, currentInputPosition, updateInput_inputRaycast.hitPoint, thisCamera);
                        }
                        // Only a modal listener that was actually hit sets the block; a modal
                        // listener the input missed blocks nothing.
                        if (!updateInput_modalListenerReached && inputListener.listenerIsModal)
                        {
                            updateInput_modalListenerReached = true;
                        }
                    }
                }); // end: iterate through listener list

                // Releases are handled before presses, so a release and a press in the same pass
                // leave the button held.
                if (Input.GetMouseButtonUp(0) || forceMouseButtonUp[0])
                {
                    // Only a button this camera saw go down is released here; the flag then allows
                    // the next press.
                    if (mouseButtonDown[thisCamera][0])
                    {
                        updateInput_Mouse_buttonUp(0, listenersForCamera);
                        mouseButtonDown[thisCamera][0] = false;
                    }
                }
                if (Input.GetMouseButtonUp(1) || forceMouseButtonUp[1])
                {
                    if (mouseButtonDown[thisCamera][1])
                    {
                        updateInput_Mouse_buttonUp(1, listenersForCamera);
                        mouseButtonDown[thisCamera][1] = false;
                    }
                }

                if (Input.GetMouseButtonDown(0) || forceMouseButtonDown[0])
                {
                    if (mouseButtonDown[thisCamera][0] == false)
                    {
                        updateInput_Mouse_buttonDown(0, listenersForCamera);
                        mouseButtonDown[thisCamera][0] = true;
                    }
                }

                if (Input.GetMouseButtonDown(1) || forceMouseButtonDown[1])
                {
                    if (mouseButtonDown[thisCamera][1] == false)
                    {
                        updateInput_Mouse_buttonDown(1, listenersForCamera);
                        mouseButtonDown[thisCamera][1] = true;
                    }
                }
            }

            // Cleared after the camera loop so that every camera saw the forced events.
            forceMouseButtonUp[0] = forceMouseButtonUp[1] = false;
            forceMouseButtonDown[0] = forceMouseButtonDown[1] = false;

        }// end: void updateInput_Mouse


        /// <summary>
        /// Draws a radius-1 sphere at each camera's last world input point in the Scene view.
        /// </summary>
        public void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            foreach (var pair in lastCamWorldTouchPositionDict)
            {
                Gizmos.DrawSphere(pair.Value, 1);
            }

            Gizmos.color = Color.white;
        }

        /// <summary>
        /// Mouse hover handlers leave touchIsOver as it is; only mouse movement changes it.
        /// </summary>
        void updateInput_Mouse_MouseHoveredWhileOutside(InputListeners listener, int buttonIdx, Vector3 inMousePos, Vector3 inWorldPos)
        {
            listener.changeInputState(InputListeners.inputStates.HoveringOutside, buttonIdx, inMousePos, inWorldPos);
        }

        void updateInput_Mouse_MouseHoveredWhileOver(InputListeners listener, int buttonIdx, Vector3 inPoint, Vector3 inWorldPos)
        {
            listener.changeInputState(InputListeners.inputStates.HoveringOver, buttonIdx, inPoint, inWorldPos);
        }

        /// <summary>
        /// touchIsOver holds whether the listener was over at its last move; going from true to
        /// false produces an exit, otherwise a moved-outside state, each split into drag or move by
        /// whether this camera has the button down.
        /// </summary>
        void updateInput_Mouse_MouseMovedWhileOutside(InputListeners listener, int buttonIdx, Camera inCamera, Vector3 inMousePos, Vector3 inWorldPos)
        {
            if (listener.touchIsOver)
            {
                listener.touchIsOver = false;
                if (mouseButtonDown[inCamera][buttonIdx])
                {
                    listener.changeInputState(InputListeners.inputStates.DragExited, buttonIdx, inMousePos, inWorldPos);
                }
                else
                {
                    listener.changeInputState(InputListeners.inputStates.MoveExited, buttonIdx, inMousePos, inWorldPos);
                }
            }
            else
            {
                if (mouseButtonDown[inCamera][buttonIdx])
                {
                    listener.changeInputState(InputListeners.inputStates.DragMovedOutside, buttonIdx, inMousePos, inWorldPos);
                }
                else
                {
                    listener.changeInputState(InputListeners.inputStates.MovedOutside, buttonIdx, inMousePos, inWorldPos);
                }
            }
        }

        /// <summary>
        /// Mirror of the outside case: a change of touchIsOver from false to true produces an
        /// enter, otherwise a moved-over state.
        /// </summary>
        void updateInput_Mouse_MouseMovedWhileOver(InputListeners listener, int buttonIdx, Vector3 inMousePos, Vector3 inWorldPos, Camera inCamera)
        {
            if (!listener.touchIsOver)
            {
                listener.touchIsOver = true;
                if (mouseButtonDown[inCamera][buttonIdx])
                {
                    listener.changeInputState(InputListeners.inputStates.DragEntered, buttonIdx, inMousePos, inWorldPos);
                }
                else
                {
                    listener.changeInputState(InputListeners.inputStates.MoveEntered, buttonIdx, inMousePos, inWorldPos);
                }
            }
            else
            {
                if (mouseButtonDown[inCamera][buttonIdx])
                {
                    listener.changeInputState(InputListeners.inputStates.DragMovedOver, buttonIdx, inMousePos, inWorldPos);
                }
                else
                {
                    listener.changeInputState(InputListeners.inputStates.MovedOver, buttonIdx, inMousePos, inWorldPos);
                }
            }
        }

        /// <summary>
        /// Every listener of the camera gets the release, as UpOver or UpOutside by its
        /// touchIsOver, whether or not the input hit it.
        /// </summary>
        void updateInput_Mouse_buttonUp(int buttonIdx, List<InputListeners> inListeners)
        {
            inListeners.ForEach(s =>
            {
                if (s.touchIsOver)
                {
                    s.changeInputState(InputListeners.inputStates.UpOver, buttonIdx);
                }
                else
                {
                    s.changeInputState(InputListeners.inputStates.UpOutside, buttonIdx);
                }
            });
        }

        /// <summary>
        /// touchIsOver here comes from this pass's move handlers, or from the last move when the
        /// mouse only hovered.
        /// </summary>
        void updateInput_Mouse_buttonDown(int buttonIdx, List<InputListeners> inListeners)
        {
            inListeners.ForEach(s =>
            {
                if (s.touchIsOver)
                {
                    s.changeInputState(InputListeners.inputStates.DownOver, buttonIdx);
                }
                else
                {
                    s.changeInputState(InputListeners.inputStates.DownOutside, buttonIdx);
                }
            });
        }

        //// Touch related methods ////

        Touch currentTouch;
        /// <summary>
        /// Indexed by the touch's position in Input.touches, not by fingerId.
        /// </summary>
        Vector2[] lastTouchInputPosition = new Vector2[INPUT_MAX_TOUCHES];
        public Vector2[] lastTouchMoveDelta = new Vector2[INPUT_MAX_TOUCHES];
        Vector3[] currentTouchInputPosition = new Vector3[INPUT_MAX_TOUCHES];
        /// <summary>
        /// Per camera and touch slot, whether a Began has been reported and no Ended or Canceled
        /// yet.
        /// </summary>
        Dictionary<Camera, Dictionary<int, bool>> touchesDownForCam = new Dictionary<Camera, Dictionary<int, bool>>();

        /// <summary>
        /// The touch index is the position in Input.touches, which is also the slot used in the
        /// per-touch arrays; touches past the last slot are not tracked.
        /// </summary>
        void updateInput_Touch()
        {
            for (int i = 0; i < Input.touchCount && i < INPUT_MAX_TOUCHES; ++i)
            {
                currentTouch = Input.touches[i];
                updateInput_UpdateFromTouch(currentTouch, i);
            }
        }
        /// <summary>
        /// Same structure as the mouse pass for one touch: shift its slot's positions, hit-test per
        /// camera, update listeners, then report the release before the press.
        /// </summary>
        void updateInput_UpdateFromTouch(Touch inTouch, int inTouchNum)
        {
            lastTouchMoveDelta[inTouchNum] = inTouch.position - lastTouchInputPosition[inTouchNum];

            lastTouchInputPosition[inTouchNum] = currentTouchInputPosition[inTouchNum];
            // inTouch.position is a Vector2, so the stored Vector3 has z 0.
            currentTouchInputPosition[inTouchNum] = inTouch.position;
            // Cleared once per touch, so each touch starts with no modal block; the hits are cleared
            // for each camera.
            updateInput_modalListenerReached = false;

            foreach (Camera thisCamera in sourceInputCameras)
            {
                updateInput_raycasts.Clear();
                var touchWorldPosition = thisCamera.ScreenToWorldPoint(new Vector3(inTouch.position.x, inTouch.position.y, thisCamera.transform.position.z));
                lastCamWorldTouchPositionDict[thisCamera] = touchWorldPosition;

                listenersForCamera = activeInputListeners.FindAll(s => s.myCamera == thisCamera);
                if (listenersForCamera.Count == 0) continue;

                listenersForCamera.ForEach(s => { s.distance = s.GetDistance(s.myCamera.transform.position); });
                listenersForCamera = listenersForCamera.OrderBy(s => s.distance).ToList();

                touchWorldPosition.z = thisCamera.transform.position.z;
                debugPosition = touchWorldPosition;

                Vector2 touchPoint2D = new Vector2(touchWorldPosition.x, touchWorldPosition.y);

                updateInput_2DhitList = Physics2D.RaycastAll(touchPoint2D, Vector2.zero).ToList();

                foreach (RaycastHit2D hit2D in updateInput_2DhitList)
                {
                    InputRaycast newHit = new InputRaycast();
                    newHit.rayHit2D = hit2D;
                    newHit.distance = Vector3.Distance(hit2D.point, touchWorldPosition);
                    newHit.hitPoint = hit2D.point;
                    updateInput_raycasts.Add(newHit);
                }

                updateInput_3DhitList = Physics.RaycastAll(touchWorldPosition, thisCamera.transform.forward).ToList();

                foreach (RaycastHit hit3D in updateInput_3DhitList)
                {
                    InputRaycast newHit = new InputRaycast();
                    newHit.rayHit3D = hit3D;
                    newHit.distance = Vector3.Distance(hit3D.point, touchWorldPosition);
                    newHit.hitPoint = hit3D.point;
                    updateInput_raycasts.Add(newHit);
                }
				updateInput_raycasts= updateInput_raycasts.OrderBy(h => h.distance).ToList();

                // iterate through listener list
                //### update listeners folowing the input
                listenersForCamera.ForEach((inputListener) =>
                {
                    // this listener gets the first raycast that hits it.
                    updateInput_inputRaycast = updateInput_raycasts.Find(inputRaycast => (inputListener.MyColliderType == InputListeners.ColliderTypes.Collider2D && inputRaycast.HasCollider(inputListener.listenerCollider2D) || inputListener.MyColliderType == InputListeners.ColliderTypes.Collider3D && inputRaycast.HasCollider(inputListener.listenerCollider3D)));
                    if (updateInput_inputRaycast == null || updateInput_modalListenerReached || inputListener.distance > maxInputDistance)
                    {
                        // A stationary touch selects hover; a moving touch selects drag, because a
                        // touch that is present counts as held.
                        if (ExtensionMethods.Approximately(currentTouchInputPosition[inTouchNum], lastTouchInputPosition[inTouchNum]))
                        {
                            updateInput_Touch_TouchHoveredWhileOutside(inputListener, inTouchNum, thisCamera, currentTouchInputPosition[inTouchNum], touchWorldPosition);
                        }
                        else
                        {
                            updateInput_Touch_TouchDraggedWhileOutside(inputListener, inTouchNum, thisCamera, currentTouchInputPosition[inTouchNum], touchWorldPosition);
                        }
                    }
                    else
                    {
                        if (ExtensionMethods.Approximately(currentTouchInputPosition[inTouchNum], lastTouchInputPosition[inTouchNum]))
                        {
                            updateInput_Touch_TouchHoveredWhileOver(inputListener, inTouchNum, thisCamera, currentTouchInputPosition[inTouchNum], touchWorldPosition);
                        }
                        else
                        {
                            updateInput_Touch_TouchDraggedWhileOver(inputListener, inTouchNum, currentTouchInputPosition[inTouchNum], touchWorldPosition, thisCamera);
                        }
                        if (!updateInput_modalListenerReached && inputListener.listenerIsModal)
                        {
                            updateInput_modalListenerReached = true;
                        }
                    }
                });// end: iterate through listener list

                // The Ended and Canceled phases release a touch; the per-camera flag keeps a touch
                // from releasing twice.
                if (inTouch.phase == TouchPhase.Ended || inTouch.phase == TouchPhase.Canceled) // Touch Up
                {
                    if (touchesDownForCam[thisCamera][inTouchNum])
                    {
                        updateInput_Touch_TouchUp(inTouchNum, listenersForCamera);
                        touchesDownForCam[thisCamera][inTouchNum] = false;
                    }
                }

                if (inTouch.phase == TouchPhase.Began) // Touch Down
                {
                    if (!touchesDownForCam[thisCamera][inTouchNum])
                    {
                        updateInput_Touch_TouchDown(inTouchNum, listenersForCamera);
                        touchesDownForCam[thisCamera][inTouchNum] = true;
                    }
                }
            }
        }// end: void updateInput_UpdateFromTouch

        /// <summary>
        /// Touch handlers pass button index 0 to changeInputState; touchIdx is not forwarded.
        /// </summary>
        void updateInput_Touch_TouchDraggedWhileOutside(InputListeners listener, int touchIdx, Camera inCamera, Vector3 inMousePos, Vector3 inWorldPos)
        {
            if (listener.touchIsOver)
            {
                listener.touchIsOver = false;
                listener.changeInputState(InputListeners.inputStates.DragExited, 0, inMousePos, inWorldPos);
            }
            else
            {
                listener.changeInputState(InputListeners.inputStates.DragMovedOutside, 0, inMousePos, inWorldPos);
            }
        }

        /// <summary>
        /// Unlike mouse hover, touch hover sets touchIsOver, so a stationary touch over a listener
        /// is later released as UpOver.
        /// </summary>
        void updateInput_Touch_TouchHoveredWhileOutside(InputListeners listener, int touchIdx, Camera inCamera, Vector3 inTouchPos, Vector3 inWorldPos)
        {
            listener.touchIsOver = false;
            listener.changeInputState(InputListeners.inputStates.HoveringOutside, 0, inTouchPos, inWorldPos);
        }

        void updateInput_Touch_TouchHoveredWhileOver(InputListeners listener, int touchIdx, Camera inCamera, Vector3 inTouchPos, Vector3 inWorldPos)
        {
            listener.touchIsOver = true;
            listener.changeInputState(InputListeners.inputStates.HoveringOver, 0, inTouchPos, inWorldPos);
        }

        /// <summary>
        /// A touch that moves onto the listener gives DragEntered, never MoveEntered.
        /// </summary>
        void updateInput_Touch_TouchDraggedWhileOver(InputListeners listener, int touchIdx, Vector3 inMousePos, Vector3 inWorldPos, Camera inCamera)
        {
            if (listener.touchIsOver == false)
            {
                listener.touchIsOver = true;
                listener.changeInputState(InputListeners.inputStates.DragEntered, 0, inMousePos, inWorldPos);
            }
            else
            {
                listener.changeInputState(InputListeners.inputStates.DragMovedOver, 0, inMousePos, inWorldPos);
            }
        }

        /// <summary>
        /// Reported as button 0 for every touch slot.
        /// </summary>
        void updateInput_Touch_TouchUp(int touchIdx, List<InputListeners> inListeners)
        {
            inListeners.ForEach(s =>
            {
                if (s.touchIsOver)
                {
                    s.changeInputState(InputListeners.inputStates.UpOver, 0);
                }
                else
                {
                    s.changeInputState(InputListeners.inputStates.UpOutside, 0);
                }
            });
        }

        void updateInput_Touch_TouchDown(int touchIdx, List<InputListeners> inListeners)
        {
            inListeners.ForEach(s =>
            {
                if (s.touchIsOver)
                {
                    s.changeInputState(InputListeners.inputStates.DownOver, 0);
                }
                else
                {
                    s.changeInputState(InputListeners.inputStates.DownOutside, 0);
                }
            });
        }

    }
}
