/*
 * Keeps one static registry of typed game states (bool, int, float, string, long), grouped into
 * numbered categories and backed by a StateManagerLibrary component loaded from Resources.
 * InitStateManager loads that component and rebuilds its lists, and most lookups call
 * isStateManagerAvailable, which starts initialization on first use. Editing calls (adding or
 * deleting states and categories, setting defaults) change the library lists and then reserialize
 * them. Player progress travels as a flat string of id:value pairs, written by
 * BuildPlayerStateSaveData and applied by LoadPlayerStateSaveData. MonoBehaviours can register
 * watchers, which NotifyWatchersOfChange messages for a given state id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System;

namespace Mivevik.Tools.StateFlagSystem
{
    public class StateManager
    {
        /// <summary>
        /// Shared by every static method and null until InitStateManager finds the library prefab
        /// and its component; methods that skip the availability check expect it to be set already.
        /// </summary>
        public static StateManagerLibrary stateManLib;
        /// <summary>
        /// Set only once the library has loaded and its values have been reset;
        /// isStateManagerAvailable keys on it.
        /// </summary>
        static bool StateManagerInitalized = false;
        /// <summary>
        /// True only while InitStateManager runs, so a nested call returns at once instead of
        /// loading again, and the index lookups can reach the lists during initialization.
        /// </summary>
        static bool ManagerBeingInitalized = false;

        /// <summary>
        /// Watchers are matched by state id alone in NotifyWatchersOfChange, and one listener may
        /// hold several entries.
        /// </summary>
        static List<StateChangeWatcher> stateChangeWatcherList = new List<StateChangeWatcher>();


        /// <summary>
        /// Character used to seperate flag data in the exported data string
        /// </summary>
        static char stateSeperator = '_';
        /// <summary>
        /// Splits an id from its value inside one entry of the save string, as in 3:42.
        /// </summary>
        static char stateDataSeperator = ':';

        /// <summary>
        /// Creates instance of the flag manager singleton
        /// </summary>
        public static void InitStateManager()
        {
            //-- Only init once
            if (StateManagerInitalized || ManagerBeingInitalized)
                return;
            Debug.LogWarning("--- Initalizing State Manager");
            ManagerBeingInitalized = true;
            //-- Find instance of flag library - this requires the library to be loaded into memory as a resource
            GameObject stateManLibObject = Resources.Load("StateManagerLibrary") as GameObject;
            // On either failure below, both flags end false, so a later call tries again.
            if (stateManLibObject == null)
            {
                Debug.LogError("--- Unable to initalize State Manager - StateManagerLibrary object does not exist.");
                ManagerBeingInitalized = false;
                return;
            }
            //-- Load library
            stateManLib = stateManLibObject.GetComponent<StateManagerLibrary>();
            if (stateManLib == null)
            {
                Debug.LogError("--- Unable to initalize State Manager - StateManagerLibrary object does not have a StateManagerLibrary component.");
                ManagerBeingInitalized = false;
                return;
            }
            //-- Import & Setup Lists
            stateManLib.LoadStateList();
            // This runs after LoadStateList has rebuilt stateList from the serialized JSON, so
            // every loaded state starts at its default before any save data is applied.
            stateManLib.ResetAllStatesToDefaultValues();

            StateManagerInitalized = true;
            ManagerBeingInitalized = false;
            Debug.LogWarning("--- State Manager Initalization Complete!");
        }

        /// <summary>
        /// Returns True if initalized, tries to initalize otherwise
        /// </summary>
        public static bool isStateManagerAvailable()
        {
            if (!StateManagerInitalized)
            {
                InitStateManager();
                // InitStateManager returns early while another initialization is in progress, so
                // the flag can still be false here and the call then reports the manager as
                // unavailable.
                if (!StateManagerInitalized)
                {
                    Debug.LogError("State Manager Not Available");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Needs stateManLib to be set already, because this method does not check availability.
        /// The new state starts at zero or empty values, takes the lowest free id, is appended, and
        /// the whole library is reserialized at once.
        /// </summary>
        public static State addNewState(State.flagTypes inFlagType, StateCategory inStateCat, string inStateName = "UNNAMED")
        {

            State newState = new State();
            newState.myFlagType = inFlagType;
            newState.myStateCategoryIdx = inStateCat.CategoryIdx;
            newState.stateName = inStateName;
            newState.intValue = 0;
            newState.boolValue = false;
            newState.floatValue = 0.0f;
            newState.stringValue = string.Empty;
            newState.longValue = 0;
            newState.innerStateId = GetAvailableStateId();
            stateManLib.stateList.Add(newState);
            stateManLib.SaveStateList();

            return newState;
        }

        /// <summary>
        /// Removes by reference and then reserializes; a state that is not in the list leaves the
        /// list unchanged. Watchers registered on its id stay in place.
        /// </summary>
        public static void deleteState(State inState)
        {
            stateManLib.stateList.Remove(inState);
            stateManLib.SaveStateList();
        }


        /// <summary>
        /// Probes upward from 0 for the lowest id that no state uses, so freed ids are reused: with
        /// 0, 1 and 3 taken it returns 2. A saved entry under a deleted state's id will therefore
        /// load into whichever state later takes that id.
        /// </summary>
        static int GetAvailableStateId ()
        {
            bool idIsAvail = false;
            int nextAvailId = 0;

            while (!idIsAvail)
            {
                if(stateManLib.stateList.Find(s => s.innerStateId == nextAvailId) == null)
                    idIsAvail = true;
                else
                    nextAvailId++;
            }

            return nextAvailId;
        }

        /// <summary>
        /// Matches stateName by exact, case-sensitive equality. With duplicate names the first in
        /// list order wins, and no match gives null.
        /// </summary>
        public static State GetStateByStringId(string inStateId)
        {
            if (!isStateManagerAvailable())
                return null;

            return stateManLib.stateList.Find(s => s.stateName == inStateId);
        }

        public static State GetStateByIndexId(int inId)
        {
            // During initialization isStateManagerAvailable would report false, since
            // InitStateManager returns early while ManagerBeingInitalized is set, so the check is
            // skipped and the lookup goes straight to the list.
            if (!ManagerBeingInitalized && !isStateManagerAvailable())
                return null;

            return stateManLib.stateList.Find(s => s.innerStateId == inId);
        }

        public static State GetStateByIndexId(int inId, int inCatId)
        {
            if (!ManagerBeingInitalized && !isStateManagerAvailable())
                return null;

            // Both the id and the category index must agree, so a state with the right id in
            // another category gives null.
            return stateManLib.stateList.Find(s => s.innerStateId == inId && s.myStateCategoryIdx == inCatId);
        }

        /// <summary>
        /// Each getter returns a fixed fallback when the manager is unavailable (-1 here; false,
        /// 0.0f, "NULL" or 0 in the others) and otherwise reads the capitalized property of the
        /// state found by name.
        /// </summary>
        public static int GetStateIntValue (string inStateId)
        {
            if (!isStateManagerAvailable())
                return -1;

            return GetStateByStringId(inStateId).IntValue;
        }

        public static bool GetStateBoolValue (string inStateId)
        {
            if (!isStateManagerAvailable())
                return false;

            return GetStateByStringId(inStateId).BoolValue;
        }

        public static float GetStateFloatValue (string inStateId)
        {
            if (!isStateManagerAvailable())
                return 0.0f;

            return GetStateByStringId(inStateId).FloatValue;  
        }

        public static string GetStateStringValue(string inStateId)
        {
            if (!isStateManagerAvailable())
                return "NULL";

            return GetStateByStringId(inStateId).StringValue;
        }

        public static long GetStateLongValue(string inStateId)
        {
            if (!isStateManagerAvailable())
                return 0;

            return GetStateByStringId(inStateId).LongValue;
        }

        /// <summary>
        /// These setters write the default value field, and then reserialize
        /// the whole library.
        /// </summary>
        public static void SetDefaultStateValue (string inStateId, bool inDefaultValue)
        {
            GetStateByStringId(inStateId).defaultBoolValue = inDefaultValue;
            stateManLib.SaveStateList();
        }

        public static void SetDefaultStateValue(string inStateId, int inDefaultValue)
        {
            GetStateByStringId(inStateId).defaultIntValue = inDefaultValue;
            stateManLib.SaveStateList();
        }

        public static void SetDefaultStateValue(string inStateId, float inDefaultValue)
        {
            GetStateByStringId(inStateId).defaultFloatValue = inDefaultValue;
            stateManLib.SaveStateList();
        }

        public static void SetDefaultStateValue(string inStateId, string inDefaultValue)
        {
            GetStateByStringId(inStateId).defaultStringValue = inDefaultValue;
            stateManLib.SaveStateList();
        }

        public static void SetDefaultStateValue(string inStateId, long inDefaultValue)
        {
            GetStateByStringId(inStateId).defaultlongValue = inDefaultValue;
            stateManLib.SaveStateList();
        }


        public static List<State> GetAllStatesInCategory (int inCatIdx)
        {
            // An unknown index makes getCategoryByID return null, which the overload below turns
            // into an empty list.
            return GetAllStatesInCategory(getCategoryByID(inCatIdx));
        }

        public static List<State> GetAllStatesInCategory (StateCategory inCat)
        {
            // No category (an unknown index, or no manager) holds no states.
            if (inCat == null)
                return new List<State>();

            // Returns a new list on each call, so callers can change it without touching
            // stateList.
            return stateManLib.stateList.FindAll(s => s.myStateCategoryIdx == inCat.CategoryIdx);
        }

        /// <summary>
        /// Process for registering with this API - This API isn't persistent, so make sure to remove the watcher using RemoveStateChangeWatchers !
        /// </summary>
        /// <param name="inObj">In object.</param>
        /// <param name="inState">In state.</param>
        /// <param name="inMethod">In method.</param>
        /// <param name="inHash">In hash.</param>
        #region StateChange
        public static void AddStateChangeWatcher (MonoBehaviour inObj, State inState, string inMethod, Hashtable inHash = null)
        {
            // Only the state's id is stored, so the watcher fires for any State object carrying
            // that id.
            AddStateChangeWatcher(inObj, inState.innerStateId, inMethod, inHash);
        }

        public static void AddStateChangeWatcher(MonoBehaviour inObj, int inStateId, string inMethod, Hashtable inHash = null)
        {
            // The optional Hashtable travels on the watcher, and the listener reads it from the
            // watcher it is sent.
            StateChangeWatcher thisWatcher = new StateChangeWatcher();
            thisWatcher.listener = inObj;
            thisWatcher.stateId = inStateId;
            thisWatcher.stateChangeMethod = inMethod;
            thisWatcher.stateChangeHash = inHash;

            stateChangeWatcherList.Add(thisWatcher);
        }

        /// <summary>
        /// This API isn't persistent, so make sure to unregister all your watchers before restarting the scene !
        /// </summary>
        /// <param name="inObj">In object.</param>
        public static void RemoveStateChangeWatchers(UnityEngine.Object inObj)
        {
            // Every watcher whose listener is inObj is removed, whatever state it watches; the
            // FindAll copy is drained so the main list is not changed while it is being searched.
            List<StateChangeWatcher> watchersToRemove = stateChangeWatcherList.FindAll(s => s.listener == inObj);

            while (watchersToRemove.Count > 0)
            {
                stateChangeWatcherList.Remove(watchersToRemove[0]);
                watchersToRemove.RemoveAt(0);
            }
        }

        public static void NotifyWatchersOfChange(State inState)
        {
            // FindAll returns a separate list, so a listener that removes watchers during its
            // callback changes stateChangeWatcherList rather than the list being walked. Each
            // listener receives its own watcher object as the message argument.
            List<StateChangeWatcher> activeWatchers = stateChangeWatcherList.FindAll(s => s.stateId == inState.innerStateId);
            activeWatchers.ForEach(delegate(StateChangeWatcher stateWatcher) {
                stateWatcher.listener.SendMessage(stateWatcher.stateChangeMethod, stateWatcher);
            });
        }
        #endregion StateChange

        #region SaveLoad
        /// <summary>
        /// Writes every state in list order as id:value, joined by '_'. A bool with id 0 set true,
        /// an int with id 3 of 42 and a string with id 5 holding a_b give 0:1_3:42_5:a_b. Bools
        /// become 1 or 0, floats use the invariant culture so the decimal mark is a dot, and an
        /// empty list gives an empty string.
        /// </summary>
        public static string BuildPlayerStateSaveData()
        {
            string returnString = string.Empty;

            stateManLib.stateList.ForEach(delegate(State thisState) {
                string valueData = string.Empty;
                switch (thisState.myFlagType)
                {
                    case State.flagTypes.boolType:
                        valueData = (thisState.boolValue) ? "1" : "0";
                        break;
                    case State.flagTypes.intType:
                        valueData = (thisState.intValue).ToString();
                        break;
                    case State.flagTypes.floatType:
                        valueData = (thisState.floatValue).ToString(CultureInfo.InvariantCulture);
                        break;
                    case State.flagTypes.stringType:
                        // Only ':' is checked here; a '_' in a string value is kept on load unless
                        // digits follow it up to a ':', a '_' or the end, as at the next id.
                        if (thisState.stringValue.Contains(stateDataSeperator.ToString()))
                        {
                            Debug.LogWarning("---- WARNING: String state type named " + thisState.stateName + " uses the stateDataSeperator character of " + stateDataSeperator.ToString() + " which WILL cause problems!");
                        }
                        valueData = thisState.stringValue;
                        break;
                    case State.flagTypes.longType:
                        valueData = thisState.longValue.ToString();
                        break;
                }
                string idKeyValue = thisState.innerStateId + stateDataSeperator.ToString() + valueData;

                // The separator goes only between entries, never before the first one.
                if (!string.IsNullOrEmpty(returnString))
                {
                    returnString = returnString + stateSeperator + idKeyValue;
                }
                else
                {
                    returnString = idKeyValue;
                }
            });

            return returnString;
        }

		/// <summary>
		/// Applies saved values onto existing states by id. States with no entry keep their current
		/// values, and entries for unknown ids are logged and skipped. Continuing the save example,
		/// 0:1_3:42_5:a_b splits into 0:1, 3:42 and 5:a_b, since _b is not followed by digits.
		/// </summary>
		public static void LoadPlayerStateSaveData(string inString)
        {
            if (string.IsNullOrEmpty(inString))
                return;

            // Each entry must be id:value; a non-numeric id makes Convert.ToInt32 throw, and that
            // is not caught. Entries split only at a '_' before the next id, so a '_' followed by
            // other text inside a string value stays in the value.
            string[] stateEntries = Regex.Split(inString, stateSeperator + "(?=[0-9]+(?:" + stateDataSeperator + "|" + stateSeperator + "|$))");

            foreach (string thisStateData in stateEntries)
            {
                char[] dataSeperators = { stateDataSeperator };
                // Text after a second ':' in a string value does not reach stateData[1]. An entry
                // with no ':' has a single element, so stateData[1] throws below and the state
                // takes its default.
                string[] stateData = thisStateData.Split(dataSeperators);
                int stateId = System.Convert.ToInt32(stateData[0]);
                // This lookup starts initialization if needed, so the manager does not have to be
                // available before the call.
                State loadState = GetStateByIndexId(stateId);
                if (loadState == null)
                {
                    Debug.LogError("--- No state for ID " + stateId);
                    continue;
                }
                switch (loadState.myFlagType)
                {
                    case State.flagTypes.boolType:
                        try
                        {
                            // Any text other than 1 reads as false rather than as the default;
                            // only a missing value falls back to the default.
                            loadState.boolValue = (stateData[1] == "1") ? true : false;
                        }
                        catch
                        {
                            loadState.boolValue = loadState.defaultBoolValue;
                        }
                        break;
                    case State.flagTypes.intType:
                        try
                        {
                            // Non-numeric or out-of-range text throws and is replaced by the
                            // default.
                            loadState.intValue = System.Convert.ToInt32(stateData[1]);
                        }
                        catch
                        {
                            loadState.intValue = loadState.defaultIntValue;
                        }
                        break;
                    case State.flagTypes.floatType:
                        try
                        {
                            // Parsed in the invariant culture to match how
                            // BuildPlayerStateSaveData wrote the value.
                            loadState.floatValue = float.Parse(stateData[1], CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            loadState.floatValue = loadState.defaultFloatValue;
                        }
                        break;
                    case State.flagTypes.stringType:
                        try
                        {
                            loadState.stringValue = stateData[1];
                        }
                        catch
                        {
                            loadState.stringValue = loadState.defaultStringValue;
                        }
                        break;
                    case State.flagTypes.longType:
                        try
                        {
                            loadState.longValue = long.Parse(stateData[1]);
                        }
                        catch
                        {
                            loadState.longValue = loadState.defaultlongValue;
                        }
                        break;
                }
            }
        }

        public static void ResetAllPlayerStateDataToDefaults()
        {
            if (!isStateManagerAvailable())
                return;

            // Writes through the capitalized properties, whereas LoadPlayerStateSaveData sets the
            // lower-case fields directly.
            stateManLib.stateList.ForEach(delegate(State thisState) {
                switch (thisState.myFlagType)
                {
                    case State.flagTypes.boolType:
                        thisState.BoolValue = thisState.defaultBoolValue;
                        break;
                    case State.flagTypes.intType:
                        thisState.IntValue = thisState.defaultIntValue;
                        break;
                    case State.flagTypes.floatType:
                        thisState.FloatValue = thisState.defaultFloatValue;
                        break;
                    case State.flagTypes.stringType:
                        thisState.StringValue = thisState.defaultStringValue;
                        break;
                    case State.flagTypes.longType:
                        thisState.LongValue = thisState.defaultlongValue;
                        break;
                }
            });
        }
        #endregion SaveLoad

        #region Categories
        public static StateCategory GetCategoryForState (State inState)
        {
            // Requires stateCategoryList to hold at least one entry, because index 0 is read
            // outside the try.
            if(inState == null)
                return stateManLib.stateCategoryList[0];

            try {
                StateCategory foundCat = null;

                // Scans the whole list with no early exit, so with duplicate indices the last
                // match wins. No match returns null, not the first category.
                stateManLib.stateCategoryList.ForEach(delegate(StateCategory stateCat) {
                    if(stateCat.CategoryIdx == inState.myStateCategoryIdx)
                        foundCat = stateCat;
                });

                return foundCat;
            }
            catch {
                Debug.LogWarning("--- There was an error getting the category for the category " + inState.myStateCategoryIdx);
                return stateManLib.stateCategoryList[0];
            }
        }
        /// <summary>
        /// A new category is named UNNAMED and gets the lowest free index, and then the library is
        /// reserialized.
        /// </summary>
        public static StateCategory AddStateCategory()
        {
            StateCategory newCat = new StateCategory();
            newCat.CategoryName = "UNNAMED";
            newCat.CategoryIdx = GetAvailableCategoryId();
            stateManLib.stateCategoryList.Add(newCat);
            stateManLib.SaveStateList();

            return newCat;
        }

        public static void DeleteStateCategory (StateCategory inCat)
        {
            // States in the category are removed first and the category after them, and a single
            // save writes both lists.
            List<State> stateInCategory = stateManLib.stateList.FindAll(s => s.myStateCategoryIdx == inCat.CategoryIdx);
            foreach (State thisState in stateInCategory)
            {
                stateManLib.stateList.Remove(thisState);
            }
            stateManLib.stateCategoryList.Remove(inCat);
            stateManLib.SaveStateList();
        }


        /// <summary>
        /// Uses the same lowest-free-number probe as GetAvailableStateId, over category indices:
        /// with 0 and 2 in use it returns 1.
        /// </summary>
        static int GetAvailableCategoryId()
        {
            bool idIsAvail = false;
            int nextAvailId = 0;

            while (!idIsAvail)
            {
                if (stateManLib.stateCategoryList.Find(s => s.CategoryIdx == nextAvailId) == null)
                    idIsAvail = true;
                else
                    nextAvailId++;
            }

            return nextAvailId;
        }

        /// <summary>
        /// Matches the name exactly. With createIfNotFound true, a missing name adds a category and
        /// renames it to inName, so null comes back only when the manager is unavailable or
        /// creation is turned off.
        /// </summary>
        public static StateCategory GetCategoryByName(string inName, bool createIfNotFound = true)
        {
            if (!isStateManagerAvailable())
                return null;

            StateCategory retVal = stateManLib.stateCategoryList.Find(s => s.CategoryName == inName);

            //-- Create if requested & not found
            if (retVal == null && createIfNotFound)
            {
                retVal = AddStateCategory();
                retVal.CategoryName = inName;
            }

            return retVal;
        }

        public static StateCategory getCategoryByID(int inId)
        {
            if (!isStateManagerAvailable())
                return null;

            return stateManLib.stateCategoryList.Find(s => s.CategoryIdx == inId);
        }

        /// <summary>
        /// Fills parallel arrays in list order, so catNames[i] and catIds[i] describe the same
        /// category; both are null when the manager is unavailable.
        /// </summary>
        public static void GetCategoryArrays(out string[] catNames, out int[] catIds)
        {
            if (!isStateManagerAvailable())
            {
                catNames = null;
                catIds = null;
                return;
            }

            int catListSize = stateManLib.stateCategoryList.Count;
            catNames = new string[catListSize];
            catIds = new int[catListSize];
            for (int i = 0; i < catListSize; i++)
            {
                catNames[i] = stateManLib.stateCategoryList[i].CategoryName;
                catIds[i] = stateManLib.stateCategoryList[i].CategoryIdx;
            }
        }

        public static void GetStatesInCategoryArrays(int catIdx, out string[] stateNames, out int[] stateIds)
        {
            //-- Refresh data
            if (!isStateManagerAvailable())
            {
                stateNames = null;
                stateIds = null;
                return;
            }

            // Returns empty arrays when the category has states of none or catIdx names no
            // category.
            var stateList = GetAllStatesInCategory(catIdx);

            // These are parallel arrays as in GetCategoryArrays, with index i pairing a state's
            // name and its id.
            stateNames = new string[stateList.Count];
            stateIds = new int[stateList.Count];
            for (int i = 0; i < stateList.Count; i++)
            {
                stateNames[i] = stateList[i].stateName;
                stateIds[i] = stateList[i].innerStateId;
            }
        }
        #endregion Categories


    }
}
