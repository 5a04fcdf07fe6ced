/*
 * Describes a named test of one state against a stored comparison value, set up as serialized
 * data. StateValueEntry looks the state up by id through StateManager and compares it using the
 * field that matches the state's flag type.
 */
using UnityEngine;


namespace Mivevik.Tools.StateFlagSystem
{
    [System.Serializable]
    public class StateValueCheck
    {
        [SerializeField]
        public string valueCheckName;

        [SerializeField]
        public StateValueEntry valueEntry = new StateValueEntry();
  
        public bool IsActive { get { return valueEntry.IsEntryActive(); } }
    }

    [System.Serializable]
    public class StateValueEntry
    {
        [SerializeField]
        public int stateIdToCheck;
        [SerializeField]
        public int stateCatId;

        [SerializeField]
        public int compareInt;
        [SerializeField]
        public bool compareBool;
        [SerializeField]
        public float compareFloat;
        [SerializeField]
        public string compareString;
        [SerializeField]
        public long compareLong;

        /// <summary>
        /// Recomputed on every read, so each use in IsEntryActive makes a fresh lookup, which can
        /// also start the manager's initialization.
        /// </summary>
        public State stateToCheck { get { return StateManager.GetStateByIndexId(stateIdToCheck); } }

        public bool IsEntryActive()
        {
            switch (stateToCheck.myFlagType)
            {
                case State.flagTypes.boolType:
                    return stateToCheck.ValueCompare(compareBool);
                case State.flagTypes.intType:
                    return stateToCheck.ValueCompare(compareInt);
                case State.flagTypes.floatType:
                    return stateToCheck.ValueCompare(compareFloat);
                case State.flagTypes.stringType:
                    return stateToCheck.ValueCompare(compareString);
                case State.flagTypes.longType:
                    return stateToCheck.ValueCompare(compareLong);
            }
            // Reached only for a flag type that none of the cases above lists.
            return false;
        }
    }
}
