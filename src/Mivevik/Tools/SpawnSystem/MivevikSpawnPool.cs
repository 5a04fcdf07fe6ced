/*
 * Keeps per-prefab pools of pre-made, inactive GameObjects that are switched on when requested and
 * switched off when handed back, rather than instantiated and destroyed. Each
 * MivevikSpawnPoolEntry has two stores: a serialized array filled when objects are generated
 * outside play mode, and runtime available and in-use lists used during play. setupPoolForRuntime
 * copies the serialized array into the available list, while generateObjectPool fills that list
 * directly. After that, getObjFromPool moves objects from available to in-use, creating more on
 * demand up to generationLimit, and returnObjToPool moves them back, with OnSpawned and
 * OnDespawned messages sent along the way.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

namespace Mivevik.Tools.SpawnSystem
{
	/// <summary>
	/// Pool settings and storage for one prefab, found either by prefab reference or by prefabId.
	/// </summary>
	[Serializable]
	public class MivevikSpawnPoolEntry 
	{
		/// <summary>
		/// Key used by the string lookups such as getObjFromPool(string) and getPrefabById.
		/// </summary>
		public string prefabId = string.Empty;
		
		public GameObject	myPrefab;
		/// <summary>
		/// Number of instances each generate method creates up front.
		/// </summary>
		public int			generationCount;
		/// <summary>
		/// When above zero, caps available plus in-use instances; zero or less lets the pool grow
		/// without bound.
		/// </summary>
		public int			generationLimit;
		/// <summary>
		/// Serialized store filled during generation outside play mode; each add or remove replaces
		/// it with a new array.
		/// </summary>
		public GameObject[] availableObjectArray;
		
		/// <summary>
		/// Runtime lists that objects move between during play; their combined count is what
		/// generationLimit is checked against.
		/// </summary>
		public List<GameObject>	runtimeAvailableObjectArray = new List<GameObject>();
		public List<GameObject> runtimeInUseObjectArray = new List<GameObject>();
	}


    // This script will allow us to generate a pool of enemies that our spawn system can draw from.
    // We'll use it internally as a way to integrate with the rest of how the Unit Extension Actions
    // are designed.
    public class MivevikSpawnPool : MonoBehaviour {

        public string poolId = string.Empty;

		[SerializeField]
		public MivevikSpawnPoolEntry[] entryArray;
		
		/// <summary>
		/// Read only to log an error in getObjFromPool; both generate methods reset it to false.
		/// </summary>
		private bool poolIsBeingDestroyed;

		/// <summary>
		/// Holds the object most recently instantiated by a generate method and keeps it across
		/// coroutine yields.
		/// </summary>
		private GameObject newEntry;

		// GENERATING OUR POOL ETC -------------------- 
        public virtual IEnumerator generateObjectPool()
        {
            Debug.Log("--- Generating Object Pool for " + poolId);
			
			poolIsBeingDestroyed = false;
			
            Vector3 genPosition = transform.position;

			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
			    if ( thisEntry.myPrefab == null )
			    {
				    continue;
			    }
			
			    // Iterate over what we've been told to generate
			    GameObject thisPrefab = thisEntry.myPrefab;
			    
			    // Makes one instance per frame: each is created and hidden, then the coroutine
			    // waits for the end of the frame before parenting and storing it. This spreads the
			    // cost of a large generationCount across frames.
			    for ( int i = 0; i < thisEntry.generationCount; i++ )
                {
                    // Instantiate the entry we've been told to create
                    newEntry = GameObject.Instantiate(thisPrefab, genPosition, Quaternion.identity);

                    // Deactivate the entry we just instantiated.
                    newEntry.SetActive(false);

                    // Wait a bit between object generations
                    yield return new WaitForEndOfFrame();

                    // Reparent the entry we just instantiated.
                    newEntry.transform.parent = this.transform;
                    // Reset after parenting, so the object sits at the pool's origin with unit
                    // scale wherever it was instantiated.
                    newEntry.transform.localPosition = Vector3.zero;
                    newEntry.transform.localScale = Vector3.one;
                    // During play this adds the object to the runtime available list.
                    addObjectToEntry( thisEntry, newEntry );
                }
                
                // Thank you!  I'm all generated!
            }
            
			Debug.Log("--- Spawn pool generated for " + this.gameObject.name);
            yield return (true);
        }
		
		/// <summary>
		/// Synchronous form of generateObjectPool with no frame waits. Outside play mode,
		/// addObjectToEntry writes each instance into the serialized availableObjectArray.
		/// </summary>
		public void generateObjectPoolForEditor()
		{
			Debug.Log("--- Generating Object Pool for " + poolId);
			
			poolIsBeingDestroyed = false;
			
			// Unlike the coroutine, this returns early when the entry array is null or empty.
			if ( entryArray == null || entryArray.Length == 0 )
			{
				return;
			}
			Vector3 genPosition = transform.position;
			
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
			    if ( thisEntry.myPrefab == null )
			    {
				    continue;
			    }
			    // Iterate over what we've been told to generate
			    GameObject thisPrefab = thisEntry.myPrefab;
			    
			    for ( int genIdx = 0; genIdx < thisEntry.generationCount; genIdx ++ )
                {
                    // Instantiate the entry we've been told to create
                    newEntry = GameObject.Instantiate(thisPrefab, genPosition, Quaternion.identity);

                    // Deactivate the entry we just instantiated.
                    newEntry.SetActive(false);

                    // Reparent the entry we just instantiated.
                    newEntry.transform.parent = transform;
                    newEntry.transform.localPosition = Vector3.zero;
					newEntry.transform.localScale = Vector3.one;
				
					// Add to our list of available scripts
					addObjectToEntry( thisEntry, newEntry );
				}
                
                // Thank you!  I'm all generated!
            }
			
			Debug.Log("--- Spawn pool generated for " + gameObject.name);
		}
		
		/// <summary>
		/// Copies each serialized instance into the runtime available list, for pools generated
		/// outside play mode. It appends without clearing, so calling it twice lists each instance
		/// twice.
		/// </summary>
		public void setupPoolForRuntime ()
		{
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				// We've been setup, so copy the array entries into the runtime list
				
				if ( thisEntry.availableObjectArray != null && thisEntry.availableObjectArray.Length > 0 )
				{
					foreach ( GameObject thisInstance in thisEntry.availableObjectArray )
					{
						thisEntry.runtimeAvailableObjectArray.Add ( thisInstance );
					}
				}
				
			}
		}
		
		/// <summary>
		/// Destroys every instance held in the serialized arrays and nulls those arrays.
		/// DestroyImmediate also works outside play mode. The runtime lists are left as they are.
		/// </summary>
		public void clearGeneratedPoolEntries ()
		{
			if ( entryArray == null || entryArray.Length == 0 )
			{
				return;
			}
			
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.availableObjectArray != null && thisEntry.availableObjectArray.Length > 0 )
				{
					foreach ( GameObject thisInstance in thisEntry.availableObjectArray )
					{
						GameObject.DestroyImmediate( thisInstance );
					}
				
					thisEntry.availableObjectArray = null;
				}
				
			}
			
		}
		
		/// <summary>
		/// Same cleanup for one prefab's entry, found by prefab reference.
		/// </summary>
		public void clearPrefabEntriesFromPool ( GameObject inPrefab )
		{
			MivevikSpawnPoolEntry thisEntry = getEntryWithPrefab( inPrefab );
			
						
			if ( thisEntry.availableObjectArray != null && thisEntry.availableObjectArray.Length > 0 )
			{
				foreach ( GameObject thisInstance in thisEntry.availableObjectArray )
				{
					GameObject.DestroyImmediate( thisInstance );
				}
				
				thisEntry.availableObjectArray = null;
			}
		}
		// OBJECT POOL DESTROY
		//--------------------
		public void destroyObjectPool ()
		{
			// The instances are destroyed first, then the entry configuration itself is dropped.
			clearGeneratedPoolEntries();		
			entryArray = null;
		}
		
		/// <summary>
		/// The store depends on Application.isPlaying. During play, the object joins the runtime
		/// available list. Otherwise the serialized array grows by one slot: length 3 becomes 4,
		/// with the new object at index 3.
		/// </summary>
		public void addObjectToEntry ( MivevikSpawnPoolEntry thisEntry, GameObject inObj )
		{
			if ( Application.isPlaying )
			{
				thisEntry.runtimeAvailableObjectArray.Add( inObj );
			}
			else 
			{
				thisEntry.availableObjectArray = cloneCurrentArray ( thisEntry, 1 );
				thisEntry.availableObjectArray[thisEntry.availableObjectArray.Length - 1] = inObj;
			}
		}
		
		public void removeObjectFromEntry ( MivevikSpawnPoolEntry thisEntry,  GameObject inObj )
		{
			// A one-element array is cleared outright, without checking which object it holds.
			if ( thisEntry.availableObjectArray.Length == 1 )
			{
				thisEntry.availableObjectArray = null;
				return;
			}
			
			// The old contents are copied aside and the array is rebuilt one shorter, skipping
			// each element that is the same reference as inObj: [A, B, C] minus B gives [A, C].
			GameObject[] copyArray = cloneCurrentArray( thisEntry, 0 );
			thisEntry.availableObjectArray = new GameObject[thisEntry.availableObjectArray.Length - 1];
			
			int destAryIdx = 0;			
			for ( int oldAryIdx = 0; oldAryIdx < copyArray.Length; oldAryIdx++ )
			{
				if ( ( object.ReferenceEquals ( copyArray[oldAryIdx], inObj ) ) == false )
				{
					thisEntry.availableObjectArray[destAryIdx] = copyArray[oldAryIdx];
					destAryIdx ++;
				}
			}
		}
		
		private GameObject[] cloneCurrentArray ( MivevikSpawnPoolEntry thisEntry, int addEntryCount = 0 )
		{
			// A null array counts as empty, so the result is just addEntryCount empty slots.
			if ( thisEntry.availableObjectArray == null )
			{
				GameObject[] newArray = new GameObject[addEntryCount];
				return ( newArray );
			}
			
			// Copies the existing items into the front of a larger array, leaving the extra
			// addEntryCount slots null for the caller to fill.
			GameObject[] returnArray = new GameObject[thisEntry.availableObjectArray.Length + addEntryCount];
			for ( int i = 0; i < thisEntry.availableObjectArray.Length; i++ )
			{
				returnArray[i] = thisEntry.availableObjectArray[i];
			}
			return ( returnArray );
		}
		
		
		// ENTRY MANAGEMENT OTHER FUNCTIONS ---------------------
		private MivevikSpawnPoolEntry getEntryWithPrefabId ( string inPrefabId )
		{
			// Linear scan in which the first entry with a matching id wins; a miss is logged and
			// returns null.
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.prefabId == inPrefabId )
				{
					return ( thisEntry );
				}
			}
			
			Debug.LogError("--- No entry could be found for inPrefabId " + inPrefabId);
			return ( null );
		}

		private MivevikSpawnPoolEntry getEntryWithPrefab ( GameObject inPrefab )
		{
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				// Compares against the prefab asset reference, not against spawned instances.
				if ( thisEntry.myPrefab == inPrefab )
				{
					return ( thisEntry );
				}
			}
			
			Debug.LogError("--- No entry could be found for inPrefab " + inPrefab.name );
			return ( null );		
		}
		
		private void flipObjFromAvailableToInUse ( MivevikSpawnPoolEntry entry, GameObject flipThisObj )
		{
			// Remove takes out the first occurrence and does nothing if the object is absent; Add
			// always appends.
			entry.runtimeAvailableObjectArray.Remove ( flipThisObj );
			entry.runtimeInUseObjectArray.Add ( flipThisObj );
		}
		
		private void flipObjFromInUseToAvailable ( MivevikSpawnPoolEntry entry, GameObject flipThisObj )
		{
			entry.runtimeInUseObjectArray.Remove ( flipThisObj );
			entry.runtimeAvailableObjectArray.Add ( flipThisObj );
	
		}

		// OBJECT RETURN FUNCTIONS -----------------
		public GameObject getObjFromPool ( string prefabId )
		{
			// The string overloads resolve the prefab through its id, then take the prefab path.
			return ( getObjFromPool ( getEntryWithPrefabId ( prefabId ).myPrefab, Vector3.zero, Quaternion.identity ) );
		}
		
		public GameObject getObjFromPool ( Transform prefabTrans )
		{
			return ( getObjFromPool ( prefabTrans.gameObject) );
		}
		
		public GameObject getObjFromPool ( Transform prefabTrans, Vector3 genPosition, Quaternion genRotation )
		{
			return ( getObjFromPool ( prefabTrans.gameObject, genPosition, genRotation) );
		}
		
		public GameObject getObjFromPool( string prefabId, Vector3 genPosition, Quaternion genRotation )
		{
			return ( getObjFromPool ( getEntryWithPrefabId ( prefabId).myPrefab, genPosition, genRotation) );
		}
		
		public GameObject getObjFromPool( GameObject targPrefab )
		{
			return ( getObjFromPool ( targPrefab, Vector3.zero, Quaternion.identity));
		}
		
		public GameObject getObjFromPool( GameObject targPrefab, Vector3 genPosition, Quaternion genRotation )
		{
			// Only logs; the request still goes ahead.
			if ( poolIsBeingDestroyed == true )
			{
				Debug.LogError ("--- ERROR: Attempting to get object from a pool that is being destroyed: " + poolId );
			}
			
			GameObject newObj = null;
			// An unregistered prefab logs an error and gets nothing, as at the limit.
			MivevikSpawnPoolEntry thisEntry = getEntryWithPrefab ( targPrefab );
			
			if ( thisEntry == null )
			{
				return ( null );
			}
			
			// The pool has no free object for this prefab, so it grows unless the limit is
			// reached. With generationLimit 5 and 5 objects in use, 0 + 5 >= 5, so nothing is made
			// and null is returned. With a limit of 0 the check is skipped.
			if ( thisEntry.runtimeAvailableObjectArray.Count == 0 )
			{
			 	// #1 - No more objects to grab from the pool -- do we need to generate a new one?
				if ( thisEntry.generationLimit > 0 )
				{
					Debug.Log("--- TOTAL MADE COUNT FOR: " + thisEntry.prefabId + " = " + ( thisEntry.runtimeAvailableObjectArray.Count + thisEntry.runtimeInUseObjectArray.Count ));
					if ( thisEntry.runtimeAvailableObjectArray.Count + thisEntry.runtimeInUseObjectArray.Count >= thisEntry.generationLimit )
					{
						Debug.LogError("--- Hit generation limit for prefab " + targPrefab.name + " in pool " + poolId);
						return ( null );
					}
				}
				
				// During play, addObjectToEntry places the new object in the available list, so
				// the flip below moves it to in-use just like a reused object.
				newObj = GameObject.Instantiate ( thisEntry.myPrefab, genPosition, genRotation );
				
				// Add our new entry to our pool
				addObjectToEntry( thisEntry, newObj );
			}
			else 
			{
			 	// #2 - No, there's still objects to grab from the pool
				newObj = thisEntry.runtimeAvailableObjectArray[0];
			}
			
            // Move the object that we found into our in-use array
            flipObjFromAvailableToInUse ( thisEntry, newObj );
			
			// Placement is applied to reused objects too, since a reused object still sits where
			// returnObjToPool left it.
			newObj.transform.position = genPosition;
			newObj.transform.rotation = genRotation;	
			
			// let our system know we've been moving around!
			
			newObj.SetActive(true);
			// Sent after activation, so OnSpawned handlers run on an active object; an object with
			// no receiver is not an error.
			newObj.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);

			// All done :D!
			return ( newObj );
		}		
		// OBJECT RETURN FUNCTIONS ------------------
		public virtual void returnObjToPool ( Transform thisTrans )
		{
			returnObjToPool ( thisTrans.gameObject );
		}
		
		public virtual void returnObjToPool ( GameObject thisObj )
		{
			MivevikSpawnPoolEntry foundEntry = null;
			
			// The owner is found by searching the in-use lists. An object not currently handed out
			// is logged and left alone, so returning the same object twice only logs.
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.runtimeInUseObjectArray.Contains ( thisObj ) )
				{
					foundEntry = thisEntry;
					break;
				}
			}
			
			if ( foundEntry == null )
			{
				Debug.LogError("--- ERROR: No in use entry pool could be found for object " + thisObj.name);
				return;
			}
			
			// Reset us to the pool obj! 
			thisObj.transform.parent = transform;
			// Parked one unit along each axis from the pool's origin; getObjFromPool sets the real
			// placement on the next spawn.
			thisObj.transform.localPosition = Vector3.one;
			
			// OnDespawned goes out while the object is still active, before it is switched off.
			thisObj.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
			
			thisObj.SetActive(false);
			
			// Appended to the end of the available list while getObjFromPool takes from the front,
			// so the object returned longest ago is reused first.
			flipObjFromInUseToAvailable( foundEntry, thisObj );

		}
		
		// SAVE NON-INSTANCE VAR UTILITY FUNCTIONS ---
		// so that we can get prefabs of different types
		public GameObject getPrefabById ( string inId )
		{
			// Returns the prefab asset itself, not a pooled instance.
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.prefabId == inId )
				{
					return ( thisEntry.myPrefab );
				}
			}
			
			Debug.LogError ("--- ERROR: No prefab could be found with id " + inId);
			return ( null );
		}

		public bool isPrefabMine ( GameObject inPrefab )
		{
			// True if any entry is set up for this prefab asset.
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.myPrefab == inPrefab )
				{
					return ( true );
				}
			}
			
			return ( false );
		}

		// CHECKING THINS ------------
		public bool isObjectMine ( GameObject inObject )
		{
			// Checks in-use objects first. An object found only among the available ones still
			// counts as this pool's, with a warning that it isn't handed out.
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.runtimeInUseObjectArray.Contains( inObject ) )
				{
					return ( true );
				}
			}
			
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.runtimeAvailableObjectArray.Contains( inObject ) )
				{
					Debug.LogWarning("--- Object " + inObject.GetInstanceID() + " is in " + poolId + " but it's not currently in use!");
					return ( true );
				}
			}
			
			return ( false );
		}
		
		/// <summary>
		/// Compares the string against entry prefab ids, so it reports whether the pool serves that
		/// prefab, not whether it owns a given instance.
		/// </summary>
		public bool isObjectMine ( string inObjectId )
		{
			foreach ( MivevikSpawnPoolEntry thisEntry in entryArray )
			{
				if ( thisEntry.prefabId == inObjectId )
				{
					return ( true );
				}
			}
			
			return ( false );			
		}
	}
}
