using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;

namespace Mivevik.Tools.Director
{
	/// <summary>
	/// Director manager sits on the very outer layer of the game, and controls the in-game menu navigation.
	/// Any transitions will go through the director manager.
	/// 
	/// Director Manager will place the current directors in a stack keeping track of them in the static DirectorStack. Only one director manager can control the director stack.
	/// </summary>
	public class GameDirectorManager 
	{
		#region Events
		// Director changed to subscribe to
		public static GameDirectorEvent gameDirectorChanged;
		
		public delegate void GameDirectorEvent(GameDirector inType);
		#endregion Events

		/// <summary>
		/// One instance of every GameDirector subclass, created by reflection; lookups return these
		/// shared instances.
		/// </summary>
		static List<GameDirector> DirectorList = new List<GameDirector>();
		public static bool ShowDebugOutput = false;
		static string DebugColor = "<color=#ffa500ff>";
        
        // Director load queue - loading a director while one is still loading will be valid, but receive an error
        public static Queue<GameDirector> DirectorLoadStack = new Queue<GameDirector>();
        // Directors toggled on
        public static Stack<GameDirector> ActiveDirectorStack = new Stack<GameDirector>();
        
        /// <summary>
        /// Cached null check kept in step by the ActiveGameDirector setter, read on every update.
        /// </summary>
        static bool ActiveGameDirectorExists = false;
        static GameDirector _ActiveGameDirector;
        
        public static GameDirector ActiveGameDirector
        {
            get
            {
                return _ActiveGameDirector;
            }
            set
            {
                _ActiveGameDirector = value;
                ActiveGameDirectorExists = _ActiveGameDirector == null ? false : true;
            }
        }

        public static bool DirectorsInitialized = false;
        
        /// <summary>
        /// Runs only once; directors are never recreated afterwards.
        /// </summary>
        public static void InitializeDirectors()
        {
            if(DirectorsInitialized)
                return;
            CacheAllDirectors();
            DirectorsInitialized = true;
        }
        
        public static bool IsInitialized()
        {
            if (DirectorsInitialized)
                return true;
            
            // try to re-init
            InitializeDirectors();
            
            if (DirectorsInitialized)
                return true;
            
            Debug.LogError("--- ERROR: Unable to initialize Directors.");
            return false;
        }
        
        /// <summary>
        /// Each subclass needs a public parameterless constructor or Activator.CreateInstance
        /// throws. Duplicate ids are logged but still added, and id lookups return the first.
        /// </summary>
        static void CacheAllDirectors()
        {
            var derivedTypes = ExtensionMethods.FindDerivedTypes(typeof(GameDirector)).ToList();
            List<string> prohibitedDuplicates = new List<string>();

            foreach (var type in derivedTypes)
            {
                GameDirector newDirector = (GameDirector)Activator.CreateInstance(type);
                // Add this element to the list of game directors
                DirectorList.Add(newDirector);

                // Check for dupes for convenience sake
                if (prohibitedDuplicates.Contains(newDirector.DirectorID))
                {
                    Debug.LogError("--- GameDirector: There are multiple directors with the name " + newDirector.DirectorID + "! This will cause problems - ensure no two directors have the same DirectorID.");            
                }
                else
                {
                    prohibitedDuplicates.Add(newDirector.DirectorID);
                }
            }
        }
        
        #region Functions
		
        #region Navigation
        /// <summary>
        /// Opens a director on top of the current one. Requests queue in arrival order; only the
        /// first request starts loading, later ones wait for completion.
        /// </summary>
        public static void ToggleActiveDirector(Type inDirectorType)
        {
            if (!IsInitialized())
                return;
            
            // An unknown type gives null, which passes the checks below and is queued.
            GameDirector thisDirector = GetDirectorObject(inDirectorType);
            
            // Stop if the director is already loaded
            if (ActiveDirectorStack.Contains(thisDirector))
            {
                if(ShowDebugOutput)
                    Debug.Log(DebugColor + "--- ToggleActiveDirector: Unable to load director " + thisDirector.DirectorID + " because it is already active.</color>");
                return;
            }
            
            // Stop if the director is in load process
            if (DirectorLoadStack.Contains(thisDirector))
            {
                if(ShowDebugOutput)
                    Debug.Log(DebugColor + "--- ToggleActiveDirector: Unable to load director " + thisDirector.DirectorID + " because it is already queued up to load.</color>");
                return;    
            }

            // Otherwise, load it.
            if(ShowDebugOutput)
                Debug.Log(DebugColor + "--- ToggleActiveDirector: Pushing to load stack: " + thisDirector.DirectorID + "</color>");
            
            DirectorLoadStack.Enqueue(thisDirector);
            
            if(ShowDebugOutput)
            {
                Debug.Log(DebugColor + "Director Load Stack now contains:</color>");
                Queue<GameDirector> tempDebug = new Queue<GameDirector>(DirectorLoadStack);
                while(tempDebug.Count > 0)
                {
                    Debug.Log(DebugColor + "-- " + tempDebug.Peek().DirectorID + "</color>");
                    tempDebug.Dequeue();
                }
            }
            
            // Onyl perform actual load, if this is the first load
            if (DirectorLoadStack.Count > 1)
                return;
            
            // Reached only when the queue holds just this director, i.e. nothing else is mid-load.
            PerformDirectorLoad();            
        }
        
        // This method requires an inExpectedCurrent just to double-check statechanges to
        // help determine if any odd state operations were performed (ex: calling for a swap while a close operation is already in place would yield a statechange contradiction)
        public static void SwapActiveDirector(Type inSwitchToDirector, Type inExpectedCurrent = null)
        {
            // Does not call IsInitialized; GetDirectorObject does, returning null if that fails.
            GameDirector switchToDirector = GetDirectorObject(inSwitchToDirector);
            
            if (ActiveGameDirector == switchToDirector)
            {
                // already active
                return;
            }
            
            if (inExpectedCurrent != null)
            {
                // Double-check this swap is valid
                GameDirector expectedCurrentDirector = GetDirectorObject(inExpectedCurrent);

                if (ActiveGameDirector != expectedCurrentDirector)
                {
                    if(ShowDebugOutput)
                        Debug.Log(DebugColor + "--- Director Order Mixup! Unable to Swap Active Director as the expected director to close was " + expectedCurrentDirector.DirectorID + " however actual active director is " + ActiveGameDirector.DirectorID);
                    return;
                }
            }
                
            DirectorLoadStack.Enqueue(switchToDirector);
            // Throws if no director is active, with the target already queued.
            ActiveGameDirector.TransitionFromDirector();

            // The loading procedure will set the new director as active, since the Transition To statechange will occur
            // Transition From will occur first, then the rest will be queued up
        }
            
        #region Private Navigation Methods
        /// <summary>
        /// Starts the head of the queue without dequeuing it; it stays queued until
        /// TransitionToDirectorCompleted dequeues it.
        /// </summary>
        static void PerformDirectorLoad()
        {
            // A valid load operation has been triggered
            // we need to get the next item to load from the next director. If this is the first director being opened, then
            // the loading process will simply say that there are no more directors to close - start the next one
            
            // This method will then perform a ToDirectorMethod which when finished will call the TransitionToDirectorCompleted
            
            if (DirectorLoadStack.Count == 0)
            {
                if(ShowDebugOutput)
                    Debug.Log(DebugColor + "--- PerformDirectorLoad: No directors queued to load!</color>");
                return;
            }
            
            // The next "Load" request will occur right before the transition, by design. This next part sets up the transition portion
            // of the loading cycle
            // A director that has just closed is off the stack and is not placed in the background.
            if (ActiveGameDirectorExists && ActiveDirectorStack.Contains(ActiveGameDirector))
            {
                Debug.Log(DebugColor + "--- Director Placed in Background: " + ActiveGameDirector.DirectorID + "</color>");
                ActiveGameDirector.DirectorPlacedInBackground();
            }            
            
            // Peek, not Dequeue, is what keeps ToggleActiveDirector from starting a second load
            // while one is in progress.
            SetActiveDirector(DirectorLoadStack.Peek());
        }
        
        static void SetActiveDirector(GameDirector inDirector)
        {
            if(ShowDebugOutput)
                Debug.Log(DebugColor + "--- Transitioning to Director: " + inDirector.DirectorID + "</color>");

            // All methods simply notify this project "to director completed" which they hook into
            inDirector.TransitionToDirector(); // Call TransitionToDirectorCompleted(); to complete the next statechange
        }
    #endregion Private Navigation Methods

    #region Public Navigation Methods
    /// <summary>
    /// Begins closing the active director; the stack pop happens later, when the director reports
    /// completion.
    /// </summary>
    public static void CloseActiveDirector(Type inDirectorType = null)
        {
            // Validate this director is the one that needs to be closed
            if (inDirectorType != null)
            {
                // Throws if no director is active.
                if (inDirectorType != ActiveGameDirector.GetType())
                {
                    if(ShowDebugOutput)
                        Debug.Log(DebugColor + "--- CloseActiveDirector: Active director does not match closing type! Active: " + ActiveGameDirector.GetType() + " / Requested Close: " + inDirectorType + "</color>");
                    return;
                }
            }
            
            ActiveGameDirector.TransitionFromDirector();
            
            // The close request will occur whenever a certain director finishes
            
            // This will do any animating it needs to to close down, then call TransitionFromDirectorCompleted() when finished which will pop
            // the element off the director stack (controlled by the Director Manager)
        }
        #endregion Public Navigation Methods
        #endregion Navigation

        #region Completions
        /// <summary>
        /// Order matters: the director is pushed and started before being dequeued, and the next
        /// queued load starts only after that.
        /// </summary>
        public static void TransitionToDirectorCompleted(GameDirector inTransitionedDirector)
        {
            // if on-screens are requested ... i.e. this is a valid opening - then this method is called to complete the last clean up
            // and resume the fixed update
            
            if(ShowDebugOutput)
            {
                // Peek throws on an empty queue; with debug output on, completing a transition
                // that was never queued fails here.
                if (DirectorLoadStack.Peek() != inTransitionedDirector)
                    Debug.Log(DebugColor + "--- TransitionToDirectorCompleted: Director order load mismatch. Loaded Was: " + inTransitionedDirector.DirectorID + " / Expected Was: " + DirectorLoadStack.Peek().DirectorID + "</color>");
            }
                
            // Place new director in active position
            ActiveGameDirector = inTransitionedDirector;
            // Pushed even if already on the stack, since nothing here checks for duplicates.
            ActiveDirectorStack.Push(ActiveGameDirector);
            ActiveGameDirector.BeginDirectorActions();
            
            // Get rid of the item that just loaded, now we can load the next item
            DirectorLoadStack.Dequeue();
            
            if(ShowDebugOutput)
            {
                Debug.Log(DebugColor + "Director Load completed. Stack now contains:</color>");
                Queue<GameDirector> tempDebug = new Queue<GameDirector>(DirectorLoadStack);
                    while(tempDebug.Count > 0)
                {
                    Debug.Log(DebugColor + "-- " + tempDebug.Peek().DirectorID + "</color>");
                    tempDebug.Dequeue();
                }
                Debug.Log(DebugColor + "--------------------------------</color>");
            }
               
            // If there are still items queued up to load, then load them
            if (DirectorLoadStack.Count > 0)
            {
                // Chains queued loads: each completion starts the next, so queued directors open
                // one after another.
                PerformDirectorLoad();
            }
        }
        
        // Called upon director closing
        public static void TransitionFromDirectorCompleted(GameDirector inTransitionedDirector)
        {
            if (ShowDebugOutput)
            {
                if (inTransitionedDirector != ActiveGameDirector)
                    Debug.Log(DebugColor + "--- TransitionFromDirectorCompleted: Closed director does not match the active director! Closed: " + inTransitionedDirector.DirectorID + " / Active: " + ActiveGameDirector.DirectorID + "</color>");
            
                if (ActiveDirectorStack.Peek() != inTransitionedDirector)
                    Debug.Log(DebugColor + "--- TransitionFromDirectorCompleted: Director Order Load Mismatch. Closed Was: " + inTransitionedDirector.DirectorID + " / Expected Was: " + ActiveDirectorStack.Peek().DirectorID + "</color>");
        
                Debug.Log(DebugColor + "--- Closed Director: " + inTransitionedDirector.DirectorID + "</color>");
            }
            
            // Throws on an empty stack. ActiveGameDirector is not changed here, so it still points
            // at the closed director until a new load, the foreground step or the clear below replaces it.
            ActiveDirectorStack.Pop();
            
            // If there is stuff queued up, load it!
            if (DirectorLoadStack.Count > 0)
                PerformDirectorLoad();
            else if (ActiveDirectorStack.Count > 0)
            {
                // Place the element back in the foreground if there are still active ones
                ActiveGameDirector = ActiveDirectorStack.Peek();
                ActiveGameDirector.DirectorPlacedInForeground();
            }
            else
                // Nothing is left open, so the closed director stops receiving updates.
                ActiveGameDirector = null;
        }
        #endregion Completions

        public static void ProcessLateUpdate()
        {
            if (ActiveGameDirectorExists)
            {
                ActiveGameDirector.LateUpdateOccured();
            }
        }
        
		public static void ProcessFixedUpdate()
        {
            if (ActiveGameDirectorExists)
            {
                ActiveGameDirector.FixedUpdateOccured();
            }
        }
        #endregion Functions
        
        #region Fring Methods And Global Method References
        // Generic Methods
        public static GameDirector GetDirectorObject(Type inDirectorType)
        {
            if (!IsInitialized())
                return null;
            
            // Exact type match; subclasses of inDirectorType are not returned.
            var foundDirector =DirectorList.Find(s => s.GetType() == inDirectorType);
            
            if(foundDirector == null)
                Debug.Log(DebugColor + "--- GetDirectorObject was unable to find a director of type " + inDirectorType);
            
            return foundDirector;
        }
        
        /// <summary>
        /// Ids in the order the directors were cached, including duplicates.
        /// </summary>
        public static string[] GetDirectorArrays()
        {
            if (!IsInitialized())
                return null;
            
            string[] directorIds = new string[DirectorList.Count];
            for (int i=0;i< DirectorList.Count;i++)
            {
                directorIds[i] = DirectorList[i].DirectorID;
            }
            
            return directorIds;
        }
        
        public static Type GetDirectorTypeById(string inId)
        {
            if (!IsInitialized())
                return null;
            
            foreach (GameDirector gd in DirectorList)
            {
                if (gd.DirectorID == inId)
                {
                    return gd.GetType();
                }
            }
            
            // Null for an unknown id, or if initialisation failed.
            return null;
        }
        #endregion Fring Methods And Global Method References
    }
}
