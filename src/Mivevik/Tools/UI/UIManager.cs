/*
 * Keeps one pool of inactive instances per dialog template and lends them out by DialogID.
 * generateObjectPool rebuilds the pools and their containers from AllDialogList. GetSingleton
 * finds or creates the "_GameUI" object, keeps it across scene loads and, on first use, marks
 * every pooled instance available. OpenDialog moves a free instance under DialogRoot, records it
 * in its layer and sets its panel depth. CloseDialog undoes each of those steps, and the query
 * methods read the same layer and open lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Mivevik.Tools;

namespace Mivevik.Tools.UI {
    [System.Serializable]
	public class UIManager : MonoBehaviour {
		public enum InputListenerCategories {
			Locked, Gameplay, GamePieceSelector, UI, Event, Cinema, ConversationDialog, Messages, Death
		};
        public enum UILayers {
            Messages, Menus, HUD, InScene, BlackFade, OverBlackFadeMessage
        }

        [SerializeField]
        public List<UIDialog> AllDialogList = new List<UIDialog>();
        [SerializeField]
        public Transform DialogRoot;

		[SerializeField]
		public List<UIManagerPoolEntry> PooledDialogList = new List<UIManagerPoolEntry>();
		/// <summary>
		/// Gets the pool entry once per opened instance, so a stacked dialog appears here several
		/// times.
		/// </summary>
		[SerializeField]
		public List<UIManagerPoolEntry> OpenedDialogList = new List<UIManagerPoolEntry>();

		public static UIManager singleton;
		/// <summary>
		/// While the singleton is being found or created, any nested call to GetSingleton returns
		/// null instead of starting a second build.
		/// </summary>
		private static bool singletonIsBuilding = false;
		public static bool Initalized = false;

		public Transform SpawnPoolContainer;

		private static InputListenerCategories _activeListenerCategory;

		/// <summary>
		/// Holds the UIDialog of each currently open instance, grouped by layer in the order they
		/// were opened.
		/// </summary>
		private Dictionary<UILayers, List<UIDialog>> LayeredDialogs = new Dictionary<UILayers, List<UIDialog>>{
            {UILayers.InScene, new List<UIDialog>()},
            {UILayers.HUD, new List<UIDialog>()},
            {UILayers.Menus, new List<UIDialog>() },
            {UILayers.BlackFade, new List<UIDialog>() },
			{UILayers.Messages, new List<UIDialog>() },
			{UILayers.OverBlackFadeMessage, new List<UIDialog>() }
        };
        /// <summary>
        /// Base panel depth per layer; an opened dialog's depth is its layer's base plus the number
        /// of open dialogs in that layer.
        /// </summary>
        Dictionary<UILayers, int> BaseLayerValues = new Dictionary<UILayers, int>{
            {UILayers.InScene, 1},
            {UILayers.HUD, 20},
            {UILayers.Menus, 30 },
            {UILayers.BlackFade, 40 },
			{UILayers.Messages, 50 },
			{UILayers.OverBlackFadeMessage, 60 }
        };
		
		public static UIManager GetSingleton {
			get {
				if (singletonIsBuilding) {
					return null;
				}

				if (UIManager.singleton == null) {
					Debug.LogWarning("--- SETTING UP UI SINGLETON.");
					singletonIsBuilding = true;
					GameObject existingSingleton = GameObject.Find("_GameUI");
					// With no "_GameUI" in the scene, the prefab of the same name is loaded from
					// Resources and instantiated.
					if (existingSingleton == null) {
                        UIManager.singleton = GameObject.Instantiate(Resources.Load("_GameUI") as GameObject).GetComponent<UIManager>();
					} else {
						UIManager.singleton = existingSingleton.GetComponent<UIManager>();
					}

					GameObject.DontDestroyOnLoad (UIManager.singleton.gameObject);
					singletonIsBuilding = false;
				}

				// Runs once per run because Initalized is static, copying every pooled instance
				// into its pool's available list.
				if (!Initalized) {
					Debug.LogWarning("INITALIZING UI SINGLETON");
					foreach (UIManagerPoolEntry pool in singleton.PooledDialogList) {
						foreach (GameObject entry in pool.PooledEntries) {
							pool.RuntimeAvailableEntryList.Add(entry);
						}
					}	
					Initalized = true;
				}

				if (UIManager.singleton == null) {
					Debug.LogError("--- UIManger failed to create singleton.");
				}
				return UIManager.singleton;				
			}
		}
		
		/// <summary>
		/// Only forces the singleton to be set up; the returned value is discarded.
		/// </summary>
		public static void LoadUI () {
			UIManager tmp = UIManager.GetSingleton;
		}

		
		/// <summary>
		/// Destroys each existing pool's instances and container with DestroyImmediate, then builds
		/// one new pool per entry in AllDialogList with PoolCountToGenerate inactive copies of it.
		/// </summary>
		public void generateObjectPool() {
			while (PooledDialogList.Count > 0) {
				foreach(GameObject Entry in PooledDialogList[0].PooledEntries) {
					if (Entry != null) {
						GameObject.DestroyImmediate(Entry);
					}
				}

				if (PooledDialogList[0].containerObject != null) {
					GameObject.DestroyImmediate(PooledDialogList[0].containerObject.gameObject);
				}
				PooledDialogList[0] = null;
				PooledDialogList.RemoveAt(0);
			}
			
			foreach (UIDialog Dialog in AllDialogList) {
				
				UIManagerPoolEntry pool = new UIManagerPoolEntry();
				pool.DialogPrefabObject = Dialog.gameObject;
				pool.containerObject = new GameObject().transform;
				pool.containerObject.name = "Pool - " + Dialog.DialogID;
				pool.containerObject.transform.parent = this.SpawnPoolContainer;
				pool.DialogID = Dialog.DialogID;
				// The blocking flag is copied at build time, so changing it on the template needs
				// a rebuild.
				pool.dialogDoesBlockBackSceneInteractions = Dialog.DialogBlocksBackSceneInteractions;
				PooledDialogList.Add(pool);
				
				List<GameObject> newEntryList = new List<GameObject>();
				for (int i = 0; i < Dialog.PoolCountToGenerate; i++) {
					GameObject tmp = GameObject.Instantiate(pool.DialogPrefabObject);
					// Removes the "(Clone)" suffix that Instantiate adds to the name.
					tmp.name = tmp.name.Replace("(Clone)", string.Empty);
					tmp.transform.parent = pool.containerObject.transform;
					tmp.transform.localScale = Vector3.one;
					tmp.transform.localPosition = Vector3.zero;
					tmp.SetActive(false);
					newEntryList.Add(tmp);
				}				
				pool.PooledEntries = newEntryList.ToArray();	
				// Pools rebuilt after the singleton's first set-up are seeded here instead.
				if (Initalized) {
					pool.RuntimeAvailableEntryList.AddRange(newEntryList);
				}
			}
		}



		public static InputListenerCategories activeListenerCategory
		{
			get
			{
				return _activeListenerCategory;
			} set
			{
				_activeListenerCategory = value;
			}
		}
		
		
		public GameObject OpenDialog(string inDialogId) {
		
			UIDialog Dialog = AllDialogList.Find(s => s.DialogID == inDialogId);
			if (Dialog == null) {
				Debug.LogError("--- OpenDialog::ERROR: No dialog exists with ID " + inDialogId);
				return null;
			}

			// A dialog that cannot stack is refused while any instance with the same ID is in its
			// layer.
			if (!Dialog.DialogCanStack) {
				if (LayeredDialogs[Dialog.DialogLayer].Find(s => s.DialogID == inDialogId) != null) {
					Debug.LogWarning ("--- Attempted to open a single-use dialog twice." );
					return null;
				}
			}
			Debug.LogWarning ("- OPENING DIALOG: " + inDialogId );
						
			UIManagerPoolEntry tmpEntry = PooledDialogList.Find(s => s.DialogID == inDialogId);
			// Takes the first free instance. PoolCountToGenerate and the number of open copies
			// decide how many can be open at once; with none free nothing opens.
			if (tmpEntry.RuntimeAvailableEntryList.Count == 0) {
				Debug.LogError("--- OpenDialog::ERROR: No free pooled copy of dialog " + inDialogId);
				return null;
			}
			this.OpenedDialogList.Add(tmpEntry);
			GameObject newDialog = tmpEntry.RuntimeAvailableEntryList[0];
			tmpEntry.RuntimeAvailableEntryList.RemoveAt(0);
			tmpEntry.RuntimeInUseEntryList.Add(newDialog);
			
			newDialog.transform.parent = this.DialogRoot; 
			newDialog.transform.localScale = Vector3.one;
			newDialog.transform.localPosition = Vector3.zero;
						
			
            UIDialog tmpDialogRef = newDialog.GetComponent<UIDialog>();
            LayeredDialogs[Dialog.DialogLayer].Add(tmpDialogRef);
            // Example: opening a third Menus dialog gives it depth 30 + 3 = 33, so it draws above
            // the two already open.
            tmpDialogRef.TargetPanel.depth = BaseLayerValues[tmpDialogRef.DialogLayer] + LayeredDialogs[Dialog.DialogLayer].Count;
			
			newDialog.SetActive(true);
			// DialogOpened runs after the instance is active and has its depth set.
			tmpDialogRef.DialogOpened();

			return newDialog;
		}

		public void CloseDialog(string inDialogId) {
			//----- FIND REFERENCE DATA
			UIDialog Dialog = AllDialogList.Find(s => s.DialogID == inDialogId);
			if (Dialog == null) {
				Debug.LogError("--- CloseDialog::ERROR: No dialog exists with ID " + inDialogId);
				return;
			}

			// Find returns the first match, so with stacked copies the earliest-opened one that is
			// still open is closed first.
			UIDialog DialogInScene = LayeredDialogs[Dialog.DialogLayer].Find(s => s.DialogID == inDialogId);
			
			if (DialogInScene == null) {
				Debug.LogError("--- CloseDialog::ERROR: Dialog with ID " + inDialogId + " is not currently open.");
				return;
			}
			Debug.LogWarning ("- CLOSING DIALOG: " + inDialogId );
			UIManagerPoolEntry tmpEntry = PooledDialogList.Find(s => s.DialogID == inDialogId);
			
			// ----- UPDATE POOL INFORMATION
			this.OpenedDialogList.Remove(tmpEntry);
			
			// DialogClosed runs while the instance is still active, before it is hidden and
			// returned to its pool container.
			DialogInScene.DialogClosed();
			LayeredDialogs[Dialog.DialogLayer].Remove(DialogInScene);

			DialogInScene.gameObject.SetActive(false);
			DialogInScene.transform.parent = tmpEntry.containerObject;
			
			tmpEntry.RuntimeInUseEntryList.Remove(DialogInScene.gameObject);
			tmpEntry.RuntimeAvailableEntryList.Add(DialogInScene.gameObject);
		}
		
		public bool IsDialogOpen(string inDialogId) {
			
			// Answers from OpenedDialogList, whereas getOpenedDialog searches the layer list; both
			// match by DialogID.
			return (this.OpenedDialogList.Find(s => s.DialogID == inDialogId) != null);
		}

        public UIDialog getOpenedDialog(string inDialogId) {
            UIDialog Dialog = AllDialogList.Find(s => s.DialogID == inDialogId);
            if (Dialog == null) {
                return null;
            }

            // Returns the earliest-opened instance still open with this ID, or null if none is
            // open.
            UIDialog DialogInScene = LayeredDialogs[Dialog.DialogLayer].Find(s => s.DialogID == inDialogId);

            return DialogInScene;
        }

		public bool OpenDialogsBlocksBackInteractions() {
			// True when any open instance came from a pool flagged to block back-scene
			// interactions.
			if (OpenedDialogList.Find(s => s.dialogDoesBlockBackSceneInteractions) != null) {
				return true;
			} 
			
			return false;
		}
        
        /// <summary>
        /// Panels are returned in the order their dialogs were opened in that layer.
        /// </summary>
        public List<UIPanel> GetOpenPanelsOfDialogLayer(UILayers inLayer) {
            List<UIPanel> tmpOpenPanels = new List<UIPanel>();
            foreach (var item in LayeredDialogs[inLayer]) {
                tmpOpenPanels.Add(item.TargetPanel);
            }
            return tmpOpenPanels;
        }
	}
}
