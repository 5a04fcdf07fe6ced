using UnityEngine;
using Mivevik;
using Mivevik.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace Mivevik.Tools.SpawnSystem
{
    // This object should always be the parent object for any pool functionality
     [ExecuteInEditMode]
    /// <summary>
    /// Main manager for the pool system.
    /// 
    /// Pool Overlord is meant to be the parent object of any pool setup.
    /// Pools in the overlord are manually entered in the inspector via the editor
    /// script.
    /// 
    /// Each pool child entry generates a new object pool before the scene is ran,
    /// and additional pools can be created / modified / removed at runtime as well.
    /// </summary>
    public class MivevikSpawnPoolOverlord : MonoBehaviour
    {
        /// <summary>
        /// Set by generateSpawnPools once every child pool has finished generating; a second call
        /// to that coroutine then only logs a warning and returns.
        /// </summary>
        [HideInInspector]
        public bool initialPoolGenerationCompleted = false;
        [HideInInspector]
        public bool poolSystemReady = false;
    
        public const string OverlordObjName = "Spawn Pool Overlord";
    
        public List<MivevikSpawnPool> masterPoolList = new List<MivevikSpawnPool>();
        
        /// <summary>
        /// Last overlord to run Awake; cleared in OnDestroy, so callers such as the particle return
        /// script must check it for null.
        /// </summary>
        public static MivevikSpawnPoolOverlord singleton;
        
        private void Awake()
        {
            singleton = this;
        }
        
        private void OnDestroy()
        {
            singleton = null;
        }

        // Entry point for the pool system
        private void Start()
        {
            // Start also runs in edit mode because of ExecuteInEditMode; runtime setup and the
            // ready flag are only applied while playing.
            if(Application.isPlaying)
            {
                // Be sure to store the production list so all entries can be found
                masterPoolList.ForEach( (MivevikSpawnPool s) =>
                {
                    s.setupPoolForRuntime();
                });
    
                // Lookups log a warning but still search until this is true, so early calls can
                // return null without failing.
                poolSystemReady = true;
            }
        }
    
        /// <summary>
        /// Editor-side rebuild: every child pool is cleared and the list emptied before
        /// regenerating, so each pool ends up in masterPoolList once.
        /// </summary>
        public void preGenerateSpawnPools()
        {
            // Find all spawn pools
            MivevikSpawnPool[] foundPools = GetComponentsInChildren<MivevikSpawnPool>();
    
            // Remove old entries
            for(int i=0;i<foundPools.Length;i++)
            {
                // keepSpawnPoolObject is passed but removeSpawnPool does not read it; only the
                // generated entries are cleared.
                removeSpawnPool(foundPools[i], true);
            }
            masterPoolList.Clear();
    
            // And now generate each one
            for(int i=0;i<foundPools.Length;i++)
            {
                addSpawnPoolForEditor(foundPools[i]);
            }
        }

        /// <summary>
        /// Runtime generation, one pool at a time; each pool's coroutine finishes before the next
        /// starts, so load work is spread over frames.
        /// </summary>
        public IEnumerator generateSpawnPools()
        {
            if(initialPoolGenerationCompleted)
            {
                Debug.LogWarning("--- Initial spawn pools already generated.");
                yield break;
            }
            
            // Get all pool objects from this transform, since Pool Overlord is the parent
            MivevikSpawnPool[] spawnComponents = transform.GetComponentsInChildren<MivevikSpawnPool>();
            
            
            // Zero pools is only logged; the completed flag is still set below.
            if (spawnComponents.Length == 0)
                Debug.LogWarning("--- No spawn pools to generate!");
            else
                Debug.Log("--- Found " + spawnComponents.Length + " spawn pools to generate.");
            
            for (int i = 0; i < spawnComponents.Length; i++)
            {
                yield return StartCoroutine(addSpawnPool(spawnComponents[i]));
            }

            // Set only after the loop, so a coroutine stopped partway leaves this false and a
            // later call will run again.
            initialPoolGenerationCompleted = true; // flag that the major work is done
        }
        /// <summary>
        /// No duplicate check: adding a pool already in the list adds it twice and generates it
        /// again.
        /// </summary>
        public IEnumerator addSpawnPool(MivevikSpawnPool inPool)
        {
            Debug.Log("--- Adding Spawn Pool: " + inPool.poolId);
            
            // Create pool list for this new pool
            masterPoolList.Add(inPool);
            
            // Generate Component Pool
            yield return StartCoroutine(inPool.generateObjectPool());
        }

        // Only difference here, being that this method will return instantly, as opposed to yielding for the async loaders
        public void addSpawnPoolForEditor(MivevikSpawnPool inPool)
        {
            Debug.Log("--- Adding Spawn Pool: " + inPool.poolId);
            
            // Create pool list for this new pool
            masterPoolList.Add(inPool);

            // Generate Component Pool
            inPool.generateObjectPoolForEditor();
        }
        
        /// <summary>
        /// Compares by poolId only; the first match wins if ids repeat.
        /// </summary>
        public bool doesPoolExist(string inPoolId)
        {
            return masterPoolList.Find(s => s.poolId == inPoolId) != null;
        }

        // Destroy all entries and remove, mostly for editor use
        public void removeSpawnPool(MivevikSpawnPool inPool, bool keepSpawnPoolObject = false)
        {
            // Remove this pool from the list
            masterPoolList.Remove(inPool);
            // Clears the pool's generated objects even when it was not in the list.
            inPool.clearGeneratedPoolEntries();
        }
        
        /// <summary>
        /// Returns null when no pool has this id.
        /// </summary>
        public MivevikSpawnPool getSpawnPool(string poolId)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }
            
            return masterPoolList.Find(s => s.poolId == poolId);
        }
        
        // These are shortcuts for simple grabs from the spawn pool
        // 1. Grab a prefab from whatever pool is available, not specifying which pool it should come from 
        public GameObject getObjectFromPool(string prefabId)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }

            // A missing pool makes Find return null and the chained call throw; the catch turns
            // that, or any failure inside getObjFromPool, into a logged error and a null result.
            try
            {
                GameObject retObj = masterPoolList.Find(s => s.isObjectMine(prefabId)).getObjFromPool(prefabId);
                
                return retObj;
            }
            catch
            {
                Debug.LogError("--- ERROR:: Failed to getObjectFromPool for prefab id " + prefabId);
                return null;
            }
           
        }
        
        // 1b. Grab and place a prefab from whatever pool is available, not specifying which pool it should come from 
        public GameObject getObjectFromPool(string prefabId, Vector3 pos, Quaternion rotation)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }
            
            // First pool in list order that claims the prefab id is used, so the order of
            // masterPoolList decides between pools sharing an id.
            MivevikSpawnPool pool = masterPoolList.Find(s => s.isObjectMine(prefabId));
            if (pool == null)
            {
                Debug.LogError("--- getObjectFromPool:: failed to find a pool with prefabid " + prefabId);
                return null;
            }
            return pool.getObjFromPool(prefabId, pos, rotation);
        }
        
        // 1c. Grab and place a prefab from whatever pool is available, not specifying which pool it should come from 
        public GameObject getObjectFromPool(GameObject prefabObject, Vector3 pos, Quaternion rotation)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }
            
            MivevikSpawnPool pool = masterPoolList.Find(s => s.isPrefabMine(prefabObject));
            if (pool == null)
            {
                // Reads prefabObject.name, so a null prefab throws here rather than returning
                // null.
                Debug.LogError("--- getObjectFromPool:: failed to find a pool with prefabObject " + prefabObject.name);
                return null;
            }
            return pool.getObjFromPool(prefabObject, pos, rotation);
        }
        // 2. Grab a prefab from a specified pool and prefab id
        public GameObject getObjectFromPool(string poolId, string prefabId)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }
            
            // shortcuts for simple grabs from the spawn pool, saves us a few keystrokes
            MivevikSpawnPool pool = masterPoolList.Find(s => s.poolId == poolId);
            if (pool == null)
            {
                Debug.LogError("--- ERROR: No pool could be found with id " + poolId);
                return null;
            }

            return pool.getObjFromPool(prefabId);
        }
        
        // 2b. Grab a prefab (object) from a specified pool
        public GameObject getObjectFromPool(string poolId, GameObject prefab)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }
            
            // shortcuts for simple grabs from the spawn pool, saves us a few keystrokes
            MivevikSpawnPool pool = masterPoolList.Find(s => s.poolId == poolId);
            if (pool == null)
            {
                Debug.LogError("--- ERROR: No pool could be found with id " + poolId);
                return null;
            }

            return pool.getObjFromPool(prefab);
        }
        
        /// <summary>
        /// Returns the object to the first pool that claims it; an object no pool claims is renamed
        /// "FAIL" and left active in the scene.
        /// </summary>
        public void returnObjectToPool(GameObject inObject)
        {
            if (!poolSystemReady)
            {
                Debug.LogWarning("--- Pool system not yet ready - could cause problems!");
            }
            
            if (inObject == null)
            {
                Debug.LogError("--- returnObjectToPool:: cannot remove a null entry!");
                return;
            }

            foreach (MivevikSpawnPool pool in masterPoolList)
            {
                if (pool.isObjectMine(inObject))
                {
                    pool.returnObjToPool(inObject);
                    return;
                }
            }
            
            Debug.LogError("--- ERROR: No spawn pool could be found to return object " + inObject.name);
            // The rename makes unreturned objects easy to spot in the hierarchy.
            inObject.name = "FAIL";
        }
    }
}
