/*
 * Fills one binder page with a world and up to five of its sub-worlds, and turns a sub-world press
 * into a transition to the sub-world selector. PopulateBinderWithWorldData compares the world and
 * sub-world indexes with the saved progress to decide which sub-world buttons are shown and what
 * progress they read. It stores that availability for ChooseSubworld to check. The five Button_
 * methods all route to ChooseSubworld. DeInitBinder closes the buttons that population opened.
 */
using System;
using UnityEngine;
using Mivevik.Tools;
using Mivevik.Tools.InputController;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.UI.Buttons;
using Mivevik.Tools.Director;
using Mivevik.Tools.AudioSystem;

namespace SelmeRel.WordsWithFam.LevelSelector
{
    public class WorldSelectorBinder : MonoBehaviour
    {
        /// <summary>
        /// Slots are fixed at five; SubWorldContainers needs five entries, and SubWorldNames and
        /// SubWorldProgress need one for each sub-world the world has.
        /// </summary>
        bool[] availableSubWorlds = new bool[5] { false, false, false, false, false };
        public GameObject[] SubWorldContainers = null;
        public SuperTextMesh WorldNameLabel = null;
        public SuperTextMesh[] SubWorldNames = null;
        public SuperTextMesh[] SubWorldProgress = null;
        public Data.WorldData targetData = null;

        public void PopulateBinderWithWorldData(Data.WorldData inData)
        {
            targetData = inData;
            WorldNameLabel.Text = inData.WorldName;
            for (int i = 0; i < 5; i += 1)
            {
                // Slots past the world's sub-world count are hidden and skipped.
                if (i >= inData.SubWorldList.Count)
                {
                    SubWorldContainers[i].SetActive(false);
                    continue;
                }
                int numCompletedLevels = 0;
                // Example with saved world 2, sub-world 1 and stage 3: world 1 shows every
                // sub-world full, and world 3 shows none. World 2 shows sub-world 0 full and
                // sub-world 1 as "3 / N", and hides sub-world 2 onward.
                if (inData.WorldIdx < WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx)
                {
                    numCompletedLevels = inData.SubWorldList[i].LevelList.Count;
                    availableSubWorlds[i] = true;
                }
                else if (inData.WorldIdx > WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx)
                {
                    numCompletedLevels = 0;
                    availableSubWorlds[i] = false;
                }
                else if (inData.WorldIdx == WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx)
                {
                    if (i < WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx)
                    {
                        numCompletedLevels = inData.SubWorldList[i].LevelList.Count;
                        availableSubWorlds[i] = true;
                    }
                    else if (i == WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx)
                    {
                        numCompletedLevels = WordWithFamSettings.PLAYERSAVE_CurrentStageIdx;
                        availableSubWorlds[i] = true;
                    }
                    else
                    {
                        numCompletedLevels = 0;
                        availableSubWorlds[i] = false;
                    }
                }
                // The debug unlock changes only availability; the progress count still follows the
                // save.
                if (WordWithFamSettings.DEBUG_UnlockEverything)
                    availableSubWorlds[i] = true;
                // Locked slots are hidden, yet DialogOpened is still called on their button.
                SubWorldContainers[i].SetActive(availableSubWorlds[i]);
                SubWorldContainers[i].GetComponent<UIButton>().DialogOpened();
                SubWorldNames[i].Text = inData.SubWorldList[i].SubWorldName.ToUpper();
                SubWorldProgress[i].Text = numCompletedLevels.ToString() + " / " + inData.SubWorldList[i].LevelList.Count.ToString();
            }
        }

        public void DeInitBinder()
        {
            for (int i = 0; i < 5; i += 1)
            {
                // This covers the same range as population, so PopulateBinderWithWorldData must
                // have set targetData first.
                if (i >= targetData.SubWorldList.Count)
                {
                    continue;
                }
                SubWorldContainers[i].GetComponent<UIButton>().DialogClosed();
            }
        }

        public void Button_SelectBinderSubworld1() { ChooseSubworld(0); }
        public void Button_SelectBinderSubworld2() { ChooseSubworld(1); }
        public void Button_SelectBinderSubworld3() { ChooseSubworld(2); }
        public void Button_SelectBinderSubworld4() { ChooseSubworld(3); }
        public void Button_SelectBinderSubworld5() { ChooseSubworld(4);  }

        void ChooseSubworld(int inIdx)
        {
            // Nothing happens for a locked sub-world, during a drag, while input is cooling or
            // while the clout shop is active.
            if (!availableSubWorlds[inIdx] || !WorldSelectorController.singleton.CanSelectSubworld || WordWithFamSettings.RUNTIME_InputIsCooling || GameDirectorManager.ActiveGameDirector.GetType() == typeof(CloutShopDirector))
                return;
            // The selection is stored in runtime settings before the sub-world selector opens,
            // starting at level 0.
            SubWorldSelectorController.singleton.TransitionInActive = true;
            WordWithFamSettings.RUNTIME_SelectedWorldIdx = targetData.WorldIdx;
            WordWithFamSettings.RUNTIME_SelectedSubWorldIdx = inIdx;
            WordWithFamSettings.RUNTIME_SelectedLevelIdx = 0;
            // The screen is frozen into a screenshot before the sub-world selector is shown. The
            // screenshot is then slid to 3 units past the camera's left edge, with the selector
            // object and the name TransitionInFinished passed to the transition.
            ScreenshotObject.singleton.FreezeScreen();
            SubWorldSelectorController.singleton.ShowSubWorldSelector(targetData.SubWorldList[inIdx]);
            WordWithFamSettings.RUNTIME_RecordInputTime();
            Vector3 camMin = WordsController.GameCamera.ViewportToWorldPoint(Vector3.zero);
            TransitionController.singleton.DoTransition_SlideOffScreen(ScreenshotObject.singleton.gameObject, camMin.x - 3, SubWorldSelectorController.singleton.gameObject, "TransitionInFinished");
            AudioSystem.PlayAudio("BinderSelect", false);
        }
    }
}
