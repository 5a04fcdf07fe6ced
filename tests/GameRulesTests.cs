using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.SpawnSystem;
using Mivevik.Tools.StateFlagSystem;
using SelmeRel.WordsWithFam;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.Data;
using SelmeRel.WordsWithFam.Level;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the game's jobs rest on, run in this process: the level data, the progress saved on
/// level complete, the avatar's part choices and their save string, and the word-block layout.
/// Each test starts from Engine.Fresh() and puts back every shared static it touched.
/// </summary>
public class GameRulesTests
{
    // LEVEL DATA -------------------------------------------------------------------------------

    /// <summary>
    /// A level can only be finished if every valid word can be formed from the ring, once each:
    /// an empty or duplicated valid word, or a word needing a letter the ring lacks, makes the
    /// level impossible. Saved progress and the map address levels by index, so indices must be
    /// the positions in the layout.
    /// </summary>
    [Fact]
    public void EveryLevelCanBeCompletedFromItsOwnLettersAndIsIndexedByPosition()
    {
        Engine.Fresh();
        try
        {
            WordWithFamSettings.LoadLevelData();
            List<WorldData> worlds = WordWithFamSettings.SETTINGS_WorldData;
            var faults = new List<string>();

            Assert.Equal(LevelLayout.WorldData.Count, worlds.Count);
            for (int w = 0; w < worlds.Count; w++)
            {
                if (worlds[w].WorldIdx != w) faults.Add("world at " + w + " has index " + worlds[w].WorldIdx);
                if (worlds[w].SubWorldList.Count == 0) faults.Add("world " + w + " has no sub-worlds");
                for (int s = 0; s < worlds[w].SubWorldList.Count; s++)
                {
                    SubWorldData sub = worlds[w].SubWorldList[s];
                    if (sub.SubWorldIdx != s) faults.Add("sub-world " + w + "/" + s + " has index " + sub.SubWorldIdx);
                    if (sub.LevelList.Count == 0) faults.Add("sub-world " + w + "/" + s + " has no levels");
                    for (int i = 0; i < sub.LevelList.Count; i++)
                    {
                        LevelData level = sub.LevelList[i];
                        string at = "level " + w + "-" + s + "-" + i + " (" + level.LevelWord + ")";
                        if (level.LevelWorld != worlds[w].WorldIdx || level.LevelSubWorld != s || level.LevelIdx != i)
                            faults.Add(at + " is indexed " + level.LevelWorld + "-" + level.LevelSubWorld + "-" + level.LevelIdx);
                        if (string.IsNullOrEmpty(level.LevelWord)) faults.Add(at + " has no level word");
                        if (level.ValidWords.Count == 0) faults.Add(at + " has no valid words");
                        foreach (string word in level.ValidWords)
                        {
                            if (string.IsNullOrEmpty(word)) faults.Add(at + " has an empty valid word");
                            else if (!UsesOnlyLettersOf(word, level.LevelWord)) faults.Add(at + ": valid word '" + word + "' is not made of its letters");
                        }
                        foreach (string twice in level.ValidWords.GroupBy(v => v).Where(g => g.Count() > 1).Select(g => g.Key))
                            faults.Add(at + ": valid word '" + twice + "' is listed twice, so the found count never reaches the total");
                        foreach (string word in level.ExtraWords)
                            if (!UsesOnlyLettersOf(word, level.LevelWord)) faults.Add(at + ": extra word '" + word + "' is not made of its letters");
                    }
                }
            }
            // The reader takes the extras only when one '+' splits the stage; a second drops them all.
            foreach (string text in LevelLayout.WorldData.Values)
                foreach (string stage in text.Split('>')[1].Split('=').SelectMany(sw => sw.Split('_')[1].Split(':')))
                    if (stage.Count(c => c == '+') > 1) faults.Add("level '" + stage.Split('~')[0] + "' has a second '+', so its extra words are never read");

            Assert.True(faults.Count == 0, string.Join("\n", faults));
        }
        finally
        {
            WordWithFamSettings.SETTINGS_WorldData.Clear();
            DeleteSave();
        }
    }

    static bool UsesOnlyLettersOf(string word, string letters)
    {
        var ring = letters.ToList();
        foreach (char c in word)
            if (!ring.Remove(c)) return false;
        return true;
    }

    // LEVEL-COMPLETE PROGRESS -----------------------------------------------------------------

    /// <summary>
    /// Plays the whole first world in order through the director manager, then the first levels
    /// of the second: each new level moves the stage on and is recorded as LastComplete; the last
    /// stage of a sub-world moves to the next sub-world, the last sub-world (Count-1) is reached,
    /// and after it comes the next world's first. Levels of an earlier sub-world or world change
    /// nothing.
    /// </summary>
    [Fact]
    public void LevelCompleteRecordsProgressThroughSubWorldsAndWorlds()
    {
        Engine.Fresh();
        try
        {
            WordWithFamSettings.LoadLevelData();
            WorldData first = WordWithFamSettings.SETTINGS_WorldData[0];
            int lastSub = first.SubWorldList.Count - 1;

            for (int s = 0; s <= lastSub; s++)
            {
                int levels = first.SubWorldList[s].LevelList.Count;
                for (int i = 0; i < levels; i++)
                {
                    Complete(0, s, i);
                    string done = "0-" + s + "-" + i;
                    if (i < levels - 1) AssertProgress(0, s, i + 1, done, "next stage");
                    else if (s < lastSub) AssertProgress(0, s + 1, 0, done, "last stage of sub-world " + s + " leads to sub-world " + (s + 1));
                    else AssertProgress(1, 0, 0, done, "last stage of the last sub-world leads to the next world");
                }
                if (s == 0)
                {
                    // An earlier sub-world of the same world: already done.
                    Complete(0, 0, 5);
                    AssertProgress(0, 1, 0, "0-0-" + (levels - 1), "a level of an earlier sub-world");
                }
            }

            // The next world's first level is new, although its sub-world and level indices are
            // below the recorded ones.
            Complete(1, 0, 0);
            AssertProgress(1, 0, 1, "1-0-0", "first level of the next world");

            // An earlier world, although its sub-world and level indices are above the recorded
            // ones: already done.
            Complete(0, lastSub, 3);
            AssertProgress(1, 0, 1, "1-0-0", "a level of an earlier world");
        }
        finally
        {
            GameDirectorManager.ActiveDirectorStack.Clear();
            GameDirectorManager.DirectorLoadStack.Clear();
            GameDirectorManager.ActiveGameDirector = null;
            WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(null);
            WordWithFamSettings.SETTINGS_WorldData.Clear();
            StateManager.ResetAllPlayerStateDataToDefaults();
            DeleteSave();
        }
    }

    /// <summary>The level's words are all found: the level-complete director opens, then Next/Levels close it.</summary>
    static void Complete(int world, int sub, int index)
    {
        WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(WordWithFamSettings.SETTINGS_WorldData[world].SubWorldList[sub].LevelList[index]);
        string printed = Engine.Output(() =>
        {
            GameDirectorManager.ToggleActiveDirector(typeof(LevelCompleteDirector));
            Assert.IsType<LevelCompleteDirector>(GameDirectorManager.ActiveGameDirector);
            GameDirectorManager.CloseActiveDirector(typeof(LevelCompleteDirector));
        });
        Assert.DoesNotContain("[Exception]", printed);
        Assert.Empty(GameDirectorManager.ActiveDirectorStack);
    }

    static void AssertProgress(int world, int sub, int stage, string lastComplete, string when)
    {
        string actual = WordWithFamSettings.PLAYERSAVE_CurrentWorldIdx + "/" + WordWithFamSettings.PLAYERSAVE_CurrentSubWorldIdx + "/" +
                        WordWithFamSettings.PLAYERSAVE_CurrentStageIdx + " last " + WordWithFamSettings.PLAYERSAVE_LastCompletedLevel;
        Assert.True(actual == world + "/" + sub + "/" + stage + " last " + lastComplete,
            when + ": expected " + world + "/" + sub + "/" + stage + " last " + lastComplete + ", got " + actual);
    }

    // BODY PARTS ------------------------------------------------------------------------------

    static readonly BodyPartManager.BodyParts[] SaveOrder =
    {
        BodyPartManager.BodyParts.Brow, BodyPartManager.BodyParts.Eye, BodyPartManager.BodyParts.Hair,
        BodyPartManager.BodyParts.Nose, BodyPartManager.BodyParts.Mouth, BodyPartManager.BodyParts.SkinColor,
        BodyPartManager.BodyParts.ShirtColor
    };

    /// <summary>
    /// Every part has its own count (2 brows ... 8 shirt colours, in save order), so a wrap that
    /// uses another part's count shows, and the last entries 1..7 make the save order readable.
    /// Left below 0 wraps to the last entry, right past the last wraps to 0, and only the chosen
    /// piece (or colour) is shown. The saved choices, after a restart, give a new manager the
    /// same choices.
    /// </summary>
    [Fact]
    public void BodyPartChoicesWrapAtBothEndsAndSaveAndLoadAsOneString()
    {
        Engine.Fresh();
        EyeController.singleton = null;
        try
        {
            BodyPartManager first = BuildAvatar("AvatarA");
            string printed = Engine.Output(EngineLoop.Step); // Start loads the (empty) saved avatar
            Assert.DoesNotContain("[Exception]", printed);
            Assert.Equal(new[] { 0, 0, 1, 0, 0, 0, 0 }, SaveOrder.Select(p => first.BodyPartIndexes[p]));
            AssertShown(first);

            first.DecreaseEntryIdx(BodyPartManager.BodyParts.Hair);
            Assert.Equal(0, first.BodyPartIndexes[BodyPartManager.BodyParts.Hair]);
            foreach (BodyPartManager.BodyParts part in SaveOrder)
            {
                first.DecreaseEntryIdx(part);
                Assert.True(Count(first, part) - 1 == first.BodyPartIndexes[part], part + " below 0 should wrap to the last entry");
                AssertShown(first);
            }

            first.SaveBodyData();

            foreach (BodyPartManager.BodyParts part in SaveOrder)
            {
                first.IncreaseEntryIdx(part);
                Assert.True(first.BodyPartIndexes[part] == 0, part + " past the last entry should wrap to 0");
                AssertShown(first);
            }

            // A restart: the states come back from the save, then a new avatar loads them.
            StateManager.ResetAllPlayerStateDataToDefaults();
            WordWithFamSettings.LoadPlayerData();
            BodyPartManager second = BuildAvatar("AvatarB");
            printed = Engine.Output(EngineLoop.Step);
            Assert.DoesNotContain("[Exception]", printed);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, SaveOrder.Select(p => second.BodyPartIndexes[p]));
            AssertShown(second);
        }
        finally
        {
            BodyPartManager.singleton = null;
            EyeController.singleton = null;
            StateManager.ResetAllPlayerStateDataToDefaults();
            EngineLoop.Reset();
            DeleteSave();
        }
    }

    static BodyPartManager BuildAvatar(string name)
    {
        var root = new GameObject(name);
        BodyPartManager m = root.AddComponent<BodyPartManager>();
        m.EndLevelWords = new SuperTextMesh[0];
        m.ScalingContainer = Child(root.transform, name + "Scale").transform;
        m.EyeContainer = Child(m.ScalingContainer, name + "Eyes").transform;
        m.FaceSkinRenderer = Child(m.ScalingContainer, name + "Face").AddComponent<SpriteRenderer>();
        m.BodyOutlineRenderer = Child(m.ScalingContainer, name + "Outline").AddComponent<SpriteRenderer>();
        m.ShirtRenderer = Child(m.ScalingContainer, name + "Shirt").AddComponent<SpriteRenderer>();
        Pieces(m.Brows, m.ScalingContainer, name + "Brow", 2);
        for (int i = 0; i < 3; i++)
        {
            GameObject eye = Child(m.EyeContainer, name + "Eye" + i);
            EyeController ec = eye.AddComponent<EyeController>();
            ec.eyesSprite = eye.AddComponent<SpriteRenderer>();
            ec.pupilsTransform = Child(eye.transform, name + "Eye" + i + "Pupils").AddComponent<SpriteRenderer>().transform;
            ec.eyeLidObject = Child(eye.transform, name + "Eye" + i + "Lid").AddComponent<SpriteRenderer>().gameObject;
            m.Eyes.Add(eye);
        }
        Pieces(m.Hair, m.ScalingContainer, name + "Hair", 4);
        Pieces(m.Noses, m.ScalingContainer, name + "Nose", 5);
        Pieces(m.Mouths, m.ScalingContainer, name + "Mouth", 6);
        for (int i = 0; i < 7; i++) m.SkinColors.Add(new Color(0.1f * i, 0.5f, 0.5f));
        for (int i = 0; i < 8; i++) m.ShirtColors.Add(new Color(0.5f, 0.1f * i, 0.5f));
        return m;
    }

    static void Pieces(List<GameObject> list, Transform parent, string name, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject piece = Child(parent, name + i);
            piece.AddComponent<SpriteRenderer>();
            list.Add(piece);
        }
    }

    static GameObject Child(Transform parent, string name)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        return g;
    }

    static int Count(BodyPartManager m, BodyPartManager.BodyParts part)
    {
        switch (part)
        {
            case BodyPartManager.BodyParts.Brow: return m.Brows.Count;
            case BodyPartManager.BodyParts.Eye: return m.Eyes.Count;
            case BodyPartManager.BodyParts.Hair: return m.Hair.Count;
            case BodyPartManager.BodyParts.Nose: return m.Noses.Count;
            case BodyPartManager.BodyParts.Mouth: return m.Mouths.Count;
            case BodyPartManager.BodyParts.SkinColor: return m.SkinColors.Count;
            default: return m.ShirtColors.Count;
        }
    }

    /// <summary>Exactly the chosen piece of each part is active; face, eyelid and shirt show the chosen colours.</summary>
    static void AssertShown(BodyPartManager m)
    {
        var pieces = new[]
        {
            Tuple.Create(BodyPartManager.BodyParts.Brow, m.Brows), Tuple.Create(BodyPartManager.BodyParts.Eye, m.Eyes),
            Tuple.Create(BodyPartManager.BodyParts.Hair, m.Hair), Tuple.Create(BodyPartManager.BodyParts.Nose, m.Noses),
            Tuple.Create(BodyPartManager.BodyParts.Mouth, m.Mouths)
        };
        foreach (var part in pieces)
        {
            int chosen = m.BodyPartIndexes[part.Item1];
            Assert.Equal(Enumerable.Range(0, part.Item2.Count).Select(i => i == chosen), part.Item2.Select(p => p.activeSelf));
        }
        Color skin = m.SkinColors[m.BodyPartIndexes[BodyPartManager.BodyParts.SkinColor]];
        Assert.Equal(skin, m.FaceSkinRenderer.color);
        Assert.Equal(skin, m.Eyes[m.BodyPartIndexes[BodyPartManager.BodyParts.Eye]].GetComponent<EyeController>().eyeLidObject.GetComponent<SpriteRenderer>().color);
        Assert.Equal(m.ShirtColors[m.BodyPartIndexes[BodyPartManager.BodyParts.ShirtColor]], m.ShirtRenderer.color);
    }

    // WORD-BLOCK LAYOUT -----------------------------------------------------------------------

    /// <summary>
    /// With a letter height of 0.75: three words stand in one column, shortest first, one letter
    /// height apart from y = -2.375 up, and the widest word (4) gives scale 1 at (0.77, 0.57). Six
    /// words of 2 to 4 letters make columns of ceil(6/2) = 3; the fourth word starts a new column
    /// 3 letters + a quarter letter to the right (2.4375), although it is as long as the third,
    /// and the widths 3 + 4 = 7 give scale 0.81 at (0.06, 0).
    /// </summary>
    [Fact]
    public void WordBlocksStandInOneColumnUpToFourWordsAndInFullColumnsBeyond()
    {
        Engine.Fresh();
        try
        {
            BuildWordBlockPools();

            LevelController three = NewLevelController("LevelThree");
            WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(Level("swag", "wag", "swag", "was"));
            Engine.Output(three.WordBlocks_GenerateBlocks);
            AssertBlocks(three, new[] { "wag", "was", "swag" }, new[] { 0f, 0f, 0f }, new[] { -2.375f, -1.625f, -0.875f });
            AssertVector(new Vector3(1f, 1f, 1f), three.WordBlockContainerTrans.localScale);
            AssertVector(new Vector3(0.77f, 0.57f, 0f), three.WordBlockContainerTrans.localPosition);

            // An empty entry gets no block; it still counts toward the spacing.
            LevelController gap = NewLevelController("LevelGap");
            WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(Level("swag", "wag", "", "swag"));
            Engine.Output(gap.WordBlocks_GenerateBlocks);
            AssertBlocks(gap, new[] { "wag", "swag" }, new[] { 0f, 0f }, new[] { -2.375f, -1.625f });

            LevelController six = NewLevelController("LevelSix");
            WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(Level("with", "it", "hi", "wit", "hit", "with", "whit"));
            Engine.Output(six.WordBlocks_GenerateBlocks);
            AssertBlocks(six, new[] { "it", "hi", "wit", "hit", "with", "whit" },
                new[] { 0f, 0f, 0f, 2.4375f, 2.4375f, 2.4375f }, new[] { 0f, -0.75f, -1.5f, 0f, -0.75f, -1.5f });
            AssertVector(new Vector3(0.81f, 0.81f, 0.81f), six.WordBlockContainerTrans.localScale);
            AssertVector(new Vector3(0.06f, 0f, 0f), six.WordBlockContainerTrans.localPosition);
        }
        finally
        {
            LevelController.singleton = null;
            MivevikSpawnPoolOverlord.singleton = null;
            WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel(null);
            Application.isPlaying = true;
            EngineLoop.Reset();
            DeleteSave();
        }
    }

    static LevelData Level(string levelWord, params string[] validWords)
    {
        var level = new LevelData(0, 0, 0, levelWord);
        level.ValidWords.AddRange(validWords);
        return level;
    }

    /// <summary>The pools as host/Scene.cs lays them out in the editor, then one frame of play to set them up.</summary>
    static void BuildWordBlockPools()
    {
        Application.isPlaying = false;
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject wordBlock = Child(prefabs.transform, "WordBlock");
        wordBlock.AddComponent<LevelWordBlock>();
        GameObject blockLetter = Child(prefabs.transform, "BlockLetter");
        LevelWordBlockLetter letter = blockLetter.AddComponent<LevelWordBlockLetter>();
        letter.ParchmentSprite = Child(blockLetter.transform, "Parchment").AddComponent<SpriteRenderer>();
        letter.LetterLabel = Child(blockLetter.transform, "BlockLetterText").AddComponent<SuperTextMesh>();

        MivevikSpawnPoolOverlord overlord = new GameObject("SpawnPools").AddComponent<MivevikSpawnPoolOverlord>();
        MivevikSpawnPool pool = Child(overlord.transform, "WordBlockPool").AddComponent<MivevikSpawnPool>();
        pool.poolId = "WordBlocks";
        pool.entryArray = new[]
        {
            new MivevikSpawnPoolEntry { prefabId = "Word Block Word", myPrefab = wordBlock, generationCount = 10 },
            new MivevikSpawnPoolEntry { prefabId = "Word Block Letter", myPrefab = blockLetter, generationCount = 50 }
        };
        Engine.Output(overlord.preGenerateSpawnPools);
        Application.isPlaying = true;
        Engine.Output(EngineLoop.Step);
        Assert.True(overlord.poolSystemReady);
    }

    /// <summary>Only what the layout uses; no frame runs after this, so its Start never does.</summary>
    static LevelController NewLevelController(string name)
    {
        var levelObj = new GameObject(name);
        LevelController level = levelObj.AddComponent<LevelController>();
        GameObject anchor = Child(levelObj.transform, name + "WordBlockAnchor");
        level.WordBlockContainerTrans = Child(anchor.transform, name + "WordBlockArea").transform;
        level.WordBlocksContainer = Child(level.WordBlockContainerTrans, name + "WordBlocks").transform;
        return level;
    }

    static void AssertBlocks(LevelController level, string[] words, float[] xs, float[] ys)
    {
        Assert.Equal(words, level.WordBlockList.Select(b => b.WordString));
        for (int i = 0; i < words.Length; i++)
        {
            LevelWordBlock block = level.WordBlockList[i];
            Assert.Same(level.WordBlocksContainer, block.transform.parent);
            AssertVector(new Vector3(xs[i], ys[i], 0f), block.transform.localPosition, words[i]);
            Assert.Equal(words[i], string.Concat(block.Letters.Select(l => l.LetterString)));
        }
    }

    static void AssertVector(Vector3 expected, Vector3 actual, string what = "")
    {
        Assert.True(Math.Abs(expected.x - actual.x) < 1e-4f && Math.Abs(expected.y - actual.y) < 1e-4f && Math.Abs(expected.z - actual.z) < 1e-4f,
            what + " expected (" + expected.x + ", " + expected.y + ", " + expected.z + ") but was (" + actual.x + ", " + actual.y + ", " + actual.z + ")");
    }

    static void DeleteSave()
    {
        try { File.Delete(PlayerPrefs.FilePath); } catch (IOException) { }
    }
}
