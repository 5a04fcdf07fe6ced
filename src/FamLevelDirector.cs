/*
 * Runs the main word level. Letters arrive through BuildLine_AddLetter and touch positions through
 * BuildLine_UpdateTouchPosition. Each fixed update redraws the selection line from those letters
 * to the touch point. BuildLine_FinishLine checks the word against the active level's valid and
 * extra words, then clears the line. Once the found list matches the valid words in count, the
 * director swaps to LevelCompleteDirector, and hints can trigger that too. The static singleton is
 * set on entering so other code can reach the running level.
 */
using System.Collections.Generic;
using System.Linq;
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using SelmeRel.WordsWithFam;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.Level;
using UnityEngine;

public class FamLevelDirector : GameDirector {
    public static FamLevelDirector singleton;

    /// <summary>
    /// Letters in the order they were swiped; each letter appears at most once.
    /// </summary>
    public List<LetterPanLetter> LineBuilderList = new List<LetterPanLetter>();
    public Vector3 lastTouchPos;

    public override string DirectorID {
        get { return "FamLevelDirector"; }
    }

    /// <summary>
    /// Sets singleton and prepares the level, then calls TransitionToDirectorCompleted instead of
    /// the base transition.
    /// </summary>
    public override void TransitionToDirector() {
        singleton = this;
        BeginLevel();

        TransitionToDirectorCompleted();
    }

    /// <summary>
    /// A level finished while another director was in front is caught when this one comes back.
    /// </summary>
    public override void DirectorPlacedInForeground() {
        CheckForLevelComplete();

        base.DirectorPlacedInForeground();
    }

    public void BeginLevel() {
        BodyPartManager.singleton.gameObject.SetActive(true);
        BodyPartManager.singleton.SetupCharacterForGameplay();
        LevelController.singleton.PrepareLevelObject();
    }

    public override void BeginDirectorActions() {
    }

    public override void FixedUpdateOccured() {
        if (LineBuilderList.Count > 0) {
            // There is one slot more than the letters, for the touch point. For example, three
            // letters give four points, and the last is lastTouchPos.
            Vector3[] positions = new Vector3[LineBuilderList.Count + 1];
            for (int i = 0; i < LineBuilderList.Count; i++) {
                positions[i].x = LineBuilderList[i].transform.position.x;
                positions[i].y = LineBuilderList[i].transform.position.y;
                // Letter points sit at z -1, while the touch point keeps the z it was given.
                positions[i].z = -1;
            }

            positions[LineBuilderList.Count] = lastTouchPos;
            LevelController.singleton.LetterSelectionLine.positionCount = positions.Length;
            LevelController.singleton.LetterSelectionLine.SetPositions(positions);
        }
    }

    private void CheckForLevelComplete() {
        // Completion is judged by count: the level ends when the found list has as many entries as
        // ValidWords.
        if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.ValidWords.Count ==
            WordWithFamSettings.GAMEPLAY_ValidWordsFoundInActiveLevel.Count) {
            GameDirectorManager.SwapActiveDirector(typeof(Mivevik.Tools.Director.Types.LevelCompleteDirector));
            LevelController.singleton.LevelComplete_ShowDialog();
        }
    }

    public void BuildLine_AddLetter(LetterPanLetter inLetter) {
        // A letter already in the line is ignored, so swiping back over it neither repeats it nor
        // changes the word.
        if (LineBuilderList.Contains(inLetter))
            return;

        LineBuilderList.Add(inLetter);

        // The word is rebuilt from every letter on each add; for example, letters C, A, T give
        // "CAT".
        string updatedWord = string.Empty;
        LineBuilderList.ForEach(s => { updatedWord += s.CharacterString; });

        LevelController.singleton.UpdateConstructedWord(updatedWord);
        LevelController.singleton.BuildingWordLabel.Text = updatedWord;
    }

    public void BuildLine_UpdateTouchPosition(Vector3 inPos) {
        lastTouchPos = inPos;
    }

    public void BuildLine_FinishLine() {
        // Input time is recorded even when the line turns out empty and the method returns early.
        WordWithFamSettings.RUNTIME_RecordInputTime();

        string lineStr = string.Empty;
        foreach (LetterPanLetter Letter in LineBuilderList)
            lineStr += Letter.CharacterString;

        // With no letters, the list and the drawn line are left as they are.
        if (string.IsNullOrEmpty(lineStr))
            return;

        WordResolution_CheckForResolution(lineStr);
        LineBuilderList.Clear();
        LevelController.singleton.LetterSelectionLine.positionCount = 0;
    }

    /// <summary>
    /// A valid word not yet found is recorded and its blocks are shown. A valid word already found
    /// does nothing. An extra word not yet saved is saved and counts toward the bonus. Anything
    /// else, including a repeated extra word, gets the failure response.
    /// </summary>
    private void WordResolution_CheckForResolution(string inWord) {
        if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.ValidWords.Contains(inWord)) {
            if (!WordWithFamSettings.GAMEPLAY_ValidWordsFoundInActiveLevel.Contains(inWord)) {
                WordWithFamSettings.GAMEPLAY_ValidWordsFoundInActiveLevel.Add(inWord);
                LevelController.singleton.ConstructedWordSuccess();

                AudioSystem.PlayAudio("ItsAWord", false);
                LevelController.singleton.WordBlocks_ShowBlocksBeingDiscoveredInLevel(inWord);
            }
        } else {
            if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.ExtraWords.Contains(inWord) &&
                !WordWithFamSettings.PLAYERSAVE_WasExtraWordAlreadyFound(inWord)) {
                WordWithFamSettings.PLAYERSAVE_ExtraWordWasFound(inWord);
                LevelController.singleton.ConstructedWordIsExtraWord();

                // The counter stops at the admin limit. With a limit of 5, a sixth extra word is
                // still saved, but the count stays 5.
                if (WordWithFamSettings.PLAYERSAVE_ExtraWordCountFoundForBonus < WordWithFamSettings.ADMINSETTING_ExtraWordsToUnlockBonus)
                    WordWithFamSettings.PLAYERSAVE_ExtraWordCountFoundForBonus += 1;
            } else
                LevelController.singleton.ConstructedWordNotSuccess();
        }
    }

    public void Hint_RandomlyShowALetter() {
        // Picks one undiscovered block at random and reveals its first unrevealed letter. If that
        // letter completes the block, its word counts as found, which can end the level.
        List<LevelWordBlock> UnDiscoveredwordBlocks = LevelController.singleton.WordBlockList.FindAll(s => { return !s.WordBlockDiscovered; });
        LevelWordBlock wordBlock = UnDiscoveredwordBlocks[UnityEngine.Random.Range(0, UnDiscoveredwordBlocks.Count)];
        wordBlock.Letters[wordBlock.FirstUnrevealedLetterIdx].RevealLetter();

        if (wordBlock.WordBlockDiscovered)
            WordWithFamSettings.GAMEPLAY_ValidWordsFoundInActiveLevel.Add(wordBlock.WordString);

        CheckForLevelComplete();
    }
}
