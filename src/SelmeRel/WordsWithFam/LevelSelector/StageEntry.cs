/*
 * One button in the level grid. It shows a level's number and word, picks a completed, current or
 * locked look from the saved progress, and reports a press to SubWorldSelectorController.
 * InitForLevelEntry must run before input arrives: it sets the level, the availability flag and
 * the highlight sprite that inputActionUpdate and Update use, and it registers the collider with
 * the input controller. DeInitLevelEntry removes that registration. Update fades out the highlight
 * that a press turns on.
 */
using System.Collections.Generic;
using UnityEngine;

using Mivevik.Tools.InputController;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.Director;

using SelmeRel.WordsWithFam.Data;

namespace SelmeRel.WordsWithFam.LevelSelector
{
    public class StageEntry : MonoBehaviour
    {
        //PUBLIC//
        [SerializeField] public List<SuperTextMesh> LetterPool = new List<SuperTextMesh>();

        [SerializeField] public SuperTextMesh LevelNumberLabel;

        [Header("Button State Assets")]
        [SerializeField] public GameObject CurrentStageSprite;
        [SerializeField] public GameObject StageCompleteSprite;
        [SerializeField] public GameObject StageLockedSprite;

        [Header("ButtonDownAssets")]
        [SerializeField] public SpriteRenderer CurrentStageDownSprite;
        [SerializeField] public SpriteRenderer StageCompleteDownSprite;
        [SerializeField] public BoxCollider2D boxCol;

        //PRIVATE//
        LevelData targetLevel;
        /// <summary>
        /// Angle in radians added to every letter's position on the circle in SetupLevelWord.
        /// </summary>
        float RadialOffset = 0.5f;
        List<Vector3> LevelLetterPositions = new List<Vector3>();
        bool StageIsAvailable;

        bool wasPressed = false;
        /// <summary>
        /// White with zero alpha, the hidden state of both press highlights.
        /// </summary>
        Color ClearButton = new Color(1, 1, 1, 0);
        SpriteRenderer ButtonDownSprite;

        //METHODS//
        private void Update()
        {
            // Stays idle until InitForLevelEntry has chosen a highlight sprite; ReferenceEquals
            // tests the plain reference, not Unity's overloaded null check.
            if (ReferenceEquals(ButtonDownSprite, null))
                return;

            if (wasPressed == false)
            {
                ButtonDownSprite.color = ClearButton;
            }
            else
            {
                Color tempCol = ButtonDownSprite.color;
                // The press highlight fades over half a second of frame time.
                tempCol.a = Mathf.MoveTowards(tempCol.a, 0, Time.deltaTime * 2);
                ButtonDownSprite.color = tempCol;

                if (tempCol.a <= 0)
                    wasPressed = false;
            }
        }

        public void InitForLevelEntry(LevelData inData)
        {
            CurrentStageDownSprite.color = ClearButton;
            StageCompleteDownSprite.color = ClearButton;

            targetLevel = inData;

            // Any level in an earlier world, or in an earlier sub world of the saved world, counts
            // as complete. Otherwise the stage index decides: with saved stage 4, level 3 is
            // complete, level 4 is current, level 5 is locked, and only levels 0 to 4 can be
            // pressed.
            if(WordWithFamSettings.RUNTIME_SelectedWorldIdx < WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx)
            {
                CurrentStageSprite.SetActive(false);
                StageCompleteSprite.SetActive(true);
                StageLockedSprite.SetActive(false);
                StageIsAvailable = true;
                ButtonDownSprite = StageCompleteDownSprite;
            }
            else if (WordWithFamSettings.RUNTIME_SelectedWorldIdx == WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx)
            {
                if (WordWithFamSettings.RUNTIME_SelectedSubWorldIdx < WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx)
                {
                    CurrentStageSprite.SetActive(false);
                    StageCompleteSprite.SetActive(true);
                    StageLockedSprite.SetActive(false);
                    StageIsAvailable = true;
                    ButtonDownSprite = StageCompleteDownSprite;
                }
                else
                {
                    CurrentStageSprite.SetActive(inData.LevelIdx == WordWithFamSettings.PLAYERSAVE_CurrentStageIdx);
                    StageCompleteSprite.SetActive(inData.LevelIdx < WordWithFamSettings.PLAYERSAVE_CurrentStageIdx);
                    StageLockedSprite.SetActive(inData.LevelIdx > WordWithFamSettings.PLAYERSAVE_CurrentStageIdx);
                    StageIsAvailable = inData.LevelIdx <= WordWithFamSettings.PLAYERSAVE_CurrentStageIdx;
                    // Only completed levels use the completed highlight; the current and locked
                    // levels use the current-stage one.
                    ButtonDownSprite = inData.LevelIdx < WordWithFamSettings.PLAYERSAVE_CurrentStageIdx ? StageCompleteDownSprite : CurrentStageDownSprite;
                }
            }
            
            // This debug setting makes every entry pressable but leaves the chosen sprites as they
            // are.
            if (WordWithFamSettings.DEBUG_UnlockEverything == true)
                StageIsAvailable = true;

            // LevelIdx counts from 0, so the label counts from 1.
            LevelNumberLabel.Text = (inData.LevelIdx + 1).ToString();

            SetupLevelWord(targetLevel.LevelWord);

            // The box collider is registered against the game camera; ClearStageEntries undoes
            // this through DeInitLevelEntry when the entry goes back to the pool.
            Mivevik.Tools.InputController.InputController.registerInputListener(this, boxCol, WordsController.GameCamera, false);
        }
        public void DeInitLevelEntry()
        {
            Mivevik.Tools.InputController.InputController.deRegisterInputListener(this, WordsController.GameCamera);
        }

        /// <summary>
        /// Spreads the word's letters evenly around a unit circle in local space; a four-letter
        /// word puts them at 0.5, 0.5 + π/2, 0.5 + π and 0.5 + 3π/2 radians. Labels beyond the
        /// word's length are left blank, and LetterPool must hold at least as many labels as the
        /// word has letters.
        /// </summary>
        public void SetupLevelWord(string inWord)
        {
            LetterPool.ForEach(s =>
            {
                s.Text = string.Empty;
            });

            char[] chars = inWord.ToCharArray();

            LevelLetterPositions.Clear();

            for (int i = 0; i < chars.Length; i++)
            {
                var theta = i * 2 * Mathf.PI / chars.Length;
                LevelLetterPositions.Add( new Vector3(Mathf.Cos(RadialOffset + theta), Mathf.Sin(RadialOffset + theta), 0));
            }

            for (int i = 0; i < chars.Length; i++)
            {
                char targetChar = chars[i];

                SuperTextMesh targetLabel = LetterPool[i];
                targetLabel.transform.localPosition = LevelLetterPositions[i];
                targetLabel.Text = targetChar.ToString();
            }
        }

        //INPUT METHODS//
        public void inputActionUpdate(InputAction inAction)
        {
            // Presses are ignored while the entry is locked, selection is disabled, input is
            // cooling down, a transition is running, or CloutShopDirector is the active director.
            if (StageIsAvailable == false || SubWorldSelectorController.singleton.CanSelectLevel == false || 
                WordWithFamSettings.RUNTIME_InputIsCooling == true || SubWorldSelectorController.singleton.TransitionInActive == true)
                return;

            if (GameDirectorManager.ActiveGameDirector.GetType() == typeof(CloutShopDirector))
                return;

            // Only the UpOver state selects the level; the highlight goes fully opaque and Update
            // then fades it out.
            if (inAction.inputState == InputListeners.inputStates.UpOver)
            {
                ButtonDownSprite.color = Color.white;
                wasPressed = true;
                SubWorldSelectorController.singleton.LevelSelected(targetLevel);
            }
        }

    }
}
