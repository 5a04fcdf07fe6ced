/*
 * A serializable record of one dialog's pool: the prefab, its pre-built instances and their
 * container, and runtime lists that split instances into available and in use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Mivevik.Tools.UI
{
    [System.Serializable]
    public class UIManagerPoolEntry
    {
        [SerializeField]
        public string DialogID;

        [SerializeField]
        public bool dialogDoesBlockBackSceneInteractions;

        [SerializeField]
        public GameObject DialogPrefabObject;

        [SerializeField]
        public GameObject[] PooledEntries;

        [SerializeField]
        public Transform containerObject;

        [SerializeField]
        public List<GameObject> RuntimeAvailableEntryList = new List<GameObject>();

        [SerializeField]
        public List<GameObject> RuntimeInUseEntryList = new List<GameObject>();

    }
}
