/*
 * Shows the levels of one sub world as a grid of StageEntry buttons and moves on to gameplay when
 * one is chosen. Entries are pooled in two lists. GenerateStagePrefabs fills
 * AvailableStageEntryList, PopulateStageEntries moves entries into InUseStageEntryList and sets
 * them up, and ClearStageEntries moves them back. A selection stores the level and starts a fade
 * to black. Its callback, FadeToBlackCompleted, closes the selector, prepares the character and
 * the level data, and swaps to the level director.
 */
using System.Collections.Generic;
using UnityEngine;

using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.UI.Buttons;
using Mivevik.Tools.Jukebox;

using SelmeRel.WordsWithFam.Data;
using SelmeRel.WordsWithFam.BodyParts;

namespace SelmeRel.WordsWithFam.LevelSelector {
    public class SubWorldSelectorController : MonoBehaviour
    {
        [SerializeField] public SubWorldSelectorScroller subWorldScroller;

        //Stage Elements
        [Header("Stage Elements")]
        [SerializeField] public GameObject StageEntryPrefab;
        [SerializeField] public Transform StageContainer;
        [SerializeField] public Transform FirstStagePosition;
        [SerializeField] public Vector2 spaceBetweenEntries;

        /// <summary>
        /// World y of the top edge of the first entry's collider, taken as its position plus half
        /// the box height; both this value and the bottom one need at least one entry in use.
        /// </summary>
        public float LevelEntriesTopPosition
        {
            get
            {
                return InUseStageEntryList[0].transform.position.y + (InUseStageEntryList[0].boxCol.size.y / 2);
            }
        }
        public float LevelEntriesBottomPosition
        {
            get
            {
                return InUseStageEntryList[InUseStageEntryList.Count - 1].transform.position.y - (InUseStageEntryList[InUseStageEntryList.Count - 1].boxCol.size.y / 2);
            }
        }

        [HideInInspector]
        public bool CanSelectLevel = false;

        //PUBLIC//
        [SerializeField]
        [Header("Interactives")]

        public List<UIButton> DialogButtonList = new List<UIButton>();
        public List<StageEntry> AvailableStageEntryList = new List<StageEntry>();
        public List<StageEntry> InUseStageEntryList = new List<StageEntry>();

        /// <summary>
        /// Set in Start and read by each StageEntry when it is pressed.
        /// </summary>
        public static SubWorldSelectorController singleton;

        public bool TransitionInActive = false;

        /// <summary>
        /// The sub world whose levels are shown.
        /// </summary>
        public SubWorldData targetSubWorldData;
        
        /// <summary>
        /// The Level data that was selected by the user.
        /// </summary>
        LevelData SelectedLevelData;
        
        private void Start()
        {
            singleton = this;
        }

        public void TransitionInFinished()
        {
            TransitionInActive = false;
            WorldSelectorController.singleton.CloseWorldSelector();
        }

        public void Button_Back()
        {
            CloseSubWorldSelector();
            GameDirectorManager.SwapActiveDirector(typeof(WorldSelectDirector));
            WorldSelectorController.singleton.gameObject.SetActive(true);
        }

        public void LevelSelected(LevelData inData)
        {
            // Kept in a field because the fade callback is named by a string and receives no level
            // argument.
            SelectedLevelData = inData;

            WordWithFamSettings.RUNTIME_SelectedLevelIdx = inData.LevelIdx;
            WordWithFamSettings.RUNTIME_RecordInputTime();

            // FadeToBlackCompleted runs on this object once the fade ends, while the front page
            // track fades out alongside it.
            TransitionController.singleton.DoTransition_FadeToBlack(this.gameObject, "FadeToBlackCompleted");

            JukeboxController.FadeOutTrackByKey("FrontPage", 3);
        }
        public void FadeToBlackCompleted()
        {
            CloseSubWorldSelector();

            BodyPartManager.singleton.SetupCharacterForGameplay();
            WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(SelectedLevelData);

            GameDirectorManager.SwapActiveDirector(typeof(FamLevelDirector));
        }

        public void ShowSubWorldSelector(SubWorldData inData)
        {
            // The director swap comes first. targetSubWorldData must be set before
            // PopulateStageEntries, which reads its level list, and selection is enabled only
            // after the entries exist.
            GameDirectorManager.SwapActiveDirector(typeof(SubWorldSelectorDirector));

            DialogButtonList.ForEach(s =>
            {
                s.DialogOpened();
            });

            subWorldScroller.InitScroller();

            targetSubWorldData = inData;
            PopulateStageEntries();

            CanSelectLevel = true;

            gameObject.SetActive(true);
        }

        public void CloseSubWorldSelector()
        {
            // Selection is disabled first, so entries ignore presses while they are being
            // returned.
            CanSelectLevel = false;

            DialogButtonList.ForEach(s =>
            {
                s.DialogClosed();
            });

            subWorldScroller.DeInitScroller();

            ClearStageEntries();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces the whole available pool with 20 new entries under StageContainer, leaving
        /// entries in use untouched; DestroyImmediate removes the old ones at once rather than at
        /// the end of the frame.
        /// </summary>
        public void GenerateStagePrefabs()
        {
            while (AvailableStageEntryList.Count > 0)
            {
                DestroyImmediate(AvailableStageEntryList[0].gameObject);
                AvailableStageEntryList.RemoveAt(0);
            }

            for (int i = 0; i < 20; i++)
            {
                GameObject newObj = Instantiate(StageEntryPrefab, StageContainer.transform.position, Quaternion.identity, StageContainer);

                AvailableStageEntryList.Add(newObj.GetComponent<StageEntry>());
            }
        }

        public void PopulateStageEntries()
        {
            // Hides every pooled entry; the ones taken below are shown again one by one.
            AvailableStageEntryList.ForEach(s => { s.gameObject.SetActive(false); });

            int subCounter = 0;
            Vector3 resultantPos = FirstStagePosition.localPosition;

            // Entries fill rows of three. With a first position (x0, y0), levels 0 to 2 sit at x0,
            // x0 + dx and x0 + 2dx, and level 3 starts a new row at (x0, y0 - dy). The available
            // list must hold at least as many entries as the sub world has levels.
            for (int i = 0; i < targetSubWorldData.LevelList.Count; i++)
            {
                StageEntry entryObj = AvailableStageEntryList[0];
                AvailableStageEntryList.RemoveAt(0);
                InUseStageEntryList.Add(entryObj);

                entryObj.transform.localPosition = resultantPos;

                entryObj.InitForLevelEntry(targetSubWorldData.LevelList[i]);

                entryObj.gameObject.SetActive(true);

                subCounter++;

                if (subCounter == 3)
                {
                    subCounter = 0;
                    resultantPos.x = FirstStagePosition.localPosition.x;
                    resultantPos.y -= spaceBetweenEntries.y;
                }
                else
                {
                    resultantPos.x += spaceBetweenEntries.x;
                }
            }
        }

        public void ClearStageEntries()
        {
            // Each entry drops its input registration before it goes back to the available list;
            // the entries are not hidden here, since PopulateStageEntries hides the available
            // ones.
            while (InUseStageEntryList.Count > 0)
            {
                InUseStageEntryList[0].DeInitLevelEntry();

                AvailableStageEntryList.Add(InUseStageEntryList[0]);
                InUseStageEntryList.RemoveAt(0);
            }
        }
    }
}
