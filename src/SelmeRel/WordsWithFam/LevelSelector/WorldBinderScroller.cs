/*
 * Lets the player drag the row of world binders sideways. InitScroller registers this component
 * with the input controller for its box collider and the game camera, and input events then arrive
 * in inputActionUpdate. A press starts a 0.15 second delay before drag moves count, so a short tap
 * can still select a sub-world. Once a drag counts, sub-world selection is blocked and a clamped
 * target x is set. FixedUpdate eases BinderGenPosition toward that target, and the bounds come
 * from WorldSelectorController.PopulateBinders.
 */
using UnityEngine;
using Mivevik.Tools;
using Mivevik.Tools.InputController;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using inputStates = Mivevik.Tools.InputController.InputListeners.inputStates;

namespace SelmeRel.WordsWithFam.LevelSelector
{
    public class WorldBinderScroller : MonoBehaviour
    {
        Vector3 centerPos = new Vector3(1.320660f, 0.65f, 7.412715f);
        public BoxCollider2D boxCol;
        public float minXBinderPos = 0;
        public float maxXBinderPos = 0;

        public void InitScroller()
        {
            InputController.registerInputListener(this, boxCol, WordsController.GameCamera, false);
            return;
        }

        public void DeInitScroller()
        {
            InputController.deRegisterInputListener(this, WordsController.GameCamera);
        }

        bool isShiftingToEndPosition = false;
        WorldSelectorBinder shiftingPositionBinder;
        /// <summary>
        /// Time after which drag moves take effect; zero means no press is in progress, so drag
        /// moves are ignored.
        /// </summary>
        float allowDragAfterTime = 0;

        float dragTargXPos = 0;
        float lastDeltaX = 0;

        void FixedUpdate()
        {
            Vector3 genPosition = WorldSelectorController.singleton.BinderGenPosition.transform.localPosition;
            // In FixedUpdate, Time.deltaTime is the fixed step, so the binders move at most 50
            // units per second, for example 1 unit for a 0.02 second step.
            WorldSelectorController.singleton.BinderGenPosition.transform.localPosition = Vector3.MoveTowards(genPosition, new Vector3(dragTargXPos, genPosition.y, genPosition.z), Time.deltaTime * 50f);
        }

        public void inputActionUpdate(InputAction inAction)
        {
            // Input is ignored while the clout shop director is active.
            if (GameDirectorManager.ActiveGameDirector.GetType() == typeof(CloutShopDirector))
                return;
            switch(inAction.inputState)
            {
                case inputStates.DragEntered:
                case inputStates.DownOver:
                    allowDragAfterTime = Time.time + 0.15f;
                    break;
                case inputStates.UpOver:
                case inputStates.UpOutside:
                    // A release clears the drag delay and lets sub-worlds be selected again,
                    // recording the input time when a drag had blocked selection.
                    allowDragAfterTime = 0;
                    if(!WorldSelectorController.singleton.CanSelectSubworld)
                    {
                        WordWithFamSettings.RUNTIME_RecordInputTime();
                        WorldSelectorController.singleton.CanSelectSubworld = true;
                    }
                    break;
                case inputStates.DragMovedOver:
                    if (allowDragAfterTime > 0 && Time.time >= allowDragAfterTime)
                    {
                        WorldSelectorController.singleton.CanSelectSubworld = false;
                        lastDeltaX = InputController.singleton.lastTouchMoveDelta[0].x;
                        // The target starts from the current position rather than the last target,
                        // and each unit of touch delta moves it 0.005 units, so a 100 unit delta
                        // adds 0.5.
                        dragTargXPos = WorldSelectorController.singleton.BinderGenPosition.transform.localPosition.x + (lastDeltaX * 0.005f);
                        // minXBinderPos is the larger, right-hand bound and maxXBinderPos the
                        // smaller, left-hand bound, so values above min and below max are clamped.
                        if (dragTargXPos > minXBinderPos)
                        {
                            dragTargXPos = minXBinderPos;
                        }
                        else if (dragTargXPos < maxXBinderPos)
                        {
                            dragTargXPos = maxXBinderPos;
                        }
                    }
                    break;
            }
        }
    } 
}
