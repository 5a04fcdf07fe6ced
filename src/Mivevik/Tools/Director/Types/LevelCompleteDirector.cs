/*
 * Decides, on entering the level-complete director, whether the finished level moves the saved
 * progress forward. The last completed level is read from the save as world, sub-world and index.
 * A level in an earlier world, an earlier sub-world of the same world, or at or before that index
 * in the same sub-world only logs a warning. Otherwise the active level becomes the last completed
 * one and the stage counter steps forward. The counter rolls over into the next sub-world and
 * world, reporting those milestones through Tapjoy.
 */
using System;
using UnityEngine;
using Mivevik.Tools.Director;
using SelmeRel.WordsWithFam;
using Mivevik.Tools.StateFlagSystem;
using SelmeRel.WordsWithFam.Data;
using TapjoyUnity;

namespace Mivevik.Tools.Director.Types {
    public class LevelCompleteDirector : GameDirector {
        public override string DirectorID {
            get { return "LevelCompleteDirector"; }
        }

        public override void TransitionToDirector() {
            // Saved as "world-subworld-index", for example "1-2-5"; empty until the first level is
            // completed. The state save string uses '_' and ':' itself, so neither may appear here.
            var lastCompletedLevel = WordWithFamSettings.PLAYERSAVE_LastCompletedLevel;
            // These stay zero when nothing is saved, so a first completion always advances.
            int lastLevelWorld = 0;
            int lastLevelSubWorld = 0;
            int lastLevelIndex = 0;

            // Is this the first time the player is beating this level?
            if (!String.IsNullOrEmpty(lastCompletedLevel)) {
                // The parts are read in order as world, sub-world and index.
                var splitStr = lastCompletedLevel.Split('-');
                if (splitStr != null) {
                    lastLevelWorld = Convert.ToInt32(splitStr[0]);
                    lastLevelSubWorld = Convert.ToInt32(splitStr[1]);
                    lastLevelIndex = Convert.ToInt32(splitStr[2]);

                    // Is this a new world for the player?
                    if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelWorld < lastLevelWorld) {
                        Debug.LogWarning("--- Completed a level in a world that was already completed!");
                        base.TransitionToDirector();
                        return;
                    }

                    // Is this a new sub world for the player?
                    if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelWorld == lastLevelWorld &&
                        WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelSubWorld == lastLevelSubWorld) {
                        // Is this a level not already completed?
                        if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelIdx <=
                            lastLevelIndex) {
                            Debug.LogWarning(
                                "--- Completed a level that was already completed!");
                            base.TransitionToDirector();
                            return;
                        }
                    } else if (WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelWorld == lastLevelWorld &&
                               WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelSubWorld < lastLevelSubWorld) {
                        Debug.LogWarning(
                            "--- Completed a level in a sub-world was already completed!");
                        base.TransitionToDirector();
                        return;
                    }
                }
            }

            lastLevelWorld = WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelWorld;
            lastLevelSubWorld = WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelSubWorld;
            lastLevelIndex = WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelIdx;
            // Advancing steps the save's own world, sub-world and stage counters, not the indices
            // of the level just played.
            WordWithFamSettings.PLAYERSAVE_CurrentStageIdx++;

            // World and sub-world are found by their index fields, not by list position.
            WorldData currentWorld = WordWithFamSettings.SETTINGS_WorldData.Find(s => { return s.WorldIdx == WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx; });
            SubWorldData currentSubWorld = currentWorld.SubWorldList.Find(s => { return s.SubWorldIdx == WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx; });

            // This runs once the stage reaches the level count, for example stage 10 in a
            // sub-world of 10 levels. The stage then resets to 0 and the sub-world moves on.
            if (WordWithFamSettings.PLAYERSAVE_CurrentStageIdx >= currentSubWorld.LevelList.Count) {
                //Report the Tapjoy Subworld Progress Event
                Tapjoy.TrackEvent("Game Progress", "Completed SubWorld " + WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx.ToString() + " - " + WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx.ToString(), 1);

                WordWithFamSettings.PLAYERSAVE_CurrentStageIdx = 0;
                WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx++;
                // Past the last sub-world of the world, the sub-world wraps to the first one.
                if (WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx >= currentWorld.SubWorldList.Count) {
                    WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx = 0;
                    // The world index only grows while a later world exists. After the last world
                    // it stays put, while the sub-world still resets to 0.
                    if (WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx < WordWithFamSettings.SETTINGS_WorldData.Count - 1) {
                        //Report the Tapjoy World Progress Event
                        Tapjoy.TrackEvent("Game Progress", "Completed World " + WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx.ToString(), 1);
                        WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx++;
                    }
                }
            }

            // Written as world-subworld-index so the next completion can parse it back with
            // Split('-').
            WordWithFamSettings.PLAYERSAVE_LastCompletedLevel = lastLevelWorld.ToString() + "-" + lastLevelSubWorld.ToString() + "-" + lastLevelIndex.ToString();
            base.TransitionToDirector();

        }
    }
}
