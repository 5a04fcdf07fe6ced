/*
 * Plain data for the level layout: a world holds sub-worlds, a sub-world holds levels, and each
 * level keeps its word plus its lists of valid and extra words. Index fields are set by the
 * constructors and used for lookups elsewhere.
 */
using System.Collections.Generic;
using SelmeRel.WordsWithFam.Level;
using UnityEngine;

namespace SelmeRel.WordsWithFam.Data {
    public class GameData {
    }

    public class WorldData {
        public int WorldIdx;
        public string WorldName = "Unnamed World";
        public List<SubWorldData> SubWorldList = new List<SubWorldData>();

        public WorldData(int inWorldIdx, string inWorldName) {
            WorldIdx = inWorldIdx;
            WorldName = inWorldName;
        }

        /// <summary>
        /// True only for the last list position; with 4 sub-worlds, 3 returns true. An empty list
        /// gives -1, so no valid index matches.
        /// </summary>
        public bool isLastSubworldInWorld(int inSubworldIdx) {
            return inSubworldIdx == SubWorldList.Count - 1;
        }
    }

    public class SubWorldData {
        public int SubWorldIdx;
        public string SubWorldName = "Unnamed SubWorld";
        public List<LevelData> LevelList = new List<LevelData>();

        public SubWorldData(int inSubWorldIdx, string inSubWorldName) {
            SubWorldIdx = inSubWorldIdx;
            // inSubWorldName must not be null, since ToUpper is called on it.
            SubWorldName = inSubWorldName.ToUpper();
        }

        public bool isLastLevelInSubwold(int inIdx) {
            return inIdx == LevelList.Count - 1;
        }
    }

    public class LevelData {
        public int LevelIdx;
        public int LevelWorld;
        public int LevelSubWorld;
        public string LevelWord = string.Empty;
        public List<string> ValidWords = new List<string>();
        public List<string> ExtraWords = new List<string>();

        public LevelData(int inLevelWorld, int inLevelSubWorld, int inLevelNum, string inLevelWord) {
            LevelWorld = inLevelWorld;
            LevelSubWorld = inLevelSubWorld;
            // The level number is stored as LevelIdx, which LevelCompleteDirector compares with
            // the saved index.
            LevelIdx = inLevelNum;
            LevelWord = inLevelWord;
        }
    }
}
