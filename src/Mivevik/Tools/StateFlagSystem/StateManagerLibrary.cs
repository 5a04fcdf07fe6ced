/*
 * Stores states and categories as JSON strings in Unity-serialized lists and rebuilds live State
 * and StateCategory objects from them. LoadStateList replaces the live lists from the strings, and
 * SaveStateList rewrites the strings from the live lists. List order carries through in both
 * directions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Mivevik.Tools.StateFlagSystem
{
    [System.Serializable]
    public class StateManagerLibrary : MonoBehaviour
    {
        [SerializeField]
        public List<string> serializedStateList = new List<string>();
        [SerializeField]
        public List<string> serializedStateCategoryList = new List<string>();

        /// <summary>
        /// These are working copies edited by StateManager, and their changes reach the string
        /// lists only when SaveStateList runs.
        /// </summary>
        public List<State> stateList = new List<State>();
        public List<StateCategory> stateCategoryList = new List<StateCategory>();

        public void SaveStateList()
        {
            serializedStateList.Clear();
            stateList.ForEach(delegate(State thisState) {
                serializedStateList.Add(JsonUtility.ToJson(thisState));
            });

            serializedStateCategoryList.Clear();
            stateCategoryList.ForEach(delegate(StateCategory thisCat) {
                serializedStateCategoryList.Add(JsonUtility.ToJson(thisCat));
            });
        }

        public void LoadStateList()
        {
            stateList.Clear();
            serializedStateList.ForEach(delegate(string thisState) {
                stateList.Add(JsonUtility.FromJson<State>(thisState));
            });

            stateCategoryList.Clear();
            serializedStateCategoryList.ForEach(delegate(string thisCat) {
                stateCategoryList.Add(JsonUtility.FromJson<StateCategory>(thisCat));
            });
        }

        /// <summary>
        /// Delegates to each State's own reset; it does not touch the serialized strings.
        /// </summary>
        public void ResetAllStatesToDefaultValues()
        {
            stateList.ForEach(s => s.ResetToDefaultValue());
        }

    }
}
