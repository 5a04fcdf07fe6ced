// Jobs 1 to 9 of JOBS.md, each driven through the host program as a player does: typed touches,
// then checks on what the program printed and on the save file it left behind.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

public class GameScreensAndPlayTests
{
    // HELPERS ------------------------------------------------------------------------------

    /// <summary>A saved avatar (the default pieces), so Play leads to the world map.</summary>
    const string Avatar = "7:0!0!1!0!0!0!0";

    /// <summary>From the title of a game with a saved avatar to the first level, help closed.</summary>
    static readonly string[] ToFirstLevel =
        { "tap Play", "wait 1", "tap World1Sub1", "wait 1", "tap Stage1", "wait 2", "tap CloseHelp", "wait 1" };

    static string Run(string save, params string[][] parts)
    {
        return HostRun.Run(save, parts.SelectMany(p => p).ToArray());
    }

    /// <summary>What the program printed before the first command.</summary>
    static string Boot(string output)
    {
        return output.Substring(0, output.IndexOf("\n> ", StringComparison.Ordinal));
    }

    /// <summary>What the n-th (from 1) occurrence of the command printed, up to the next command.</summary>
    static string Reply(string output, string command, int n = 1)
    {
        int at = -1;
        for (int i = 0; i < n; i++)
        {
            at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
            Assert.True(at >= 0, "command not echoed: " + command + " #" + n);
        }
        string rest = output.Substring(at + command.Length + 3);
        int next = rest.IndexOf("\n> ", StringComparison.Ordinal);
        return next < 0 ? rest : rest.Substring(0, next + 1);
    }

    static string Director(string screen)
    {
        return Regex.Match(screen, @"director: (\S+)").Groups[1].Value;
    }

    static HashSet<string> Touchable(string screen)
    {
        return new HashSet<string>(Regex.Match(screen, @"touch:(.*)").Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>All labels of that object name on the screen: text and place.</summary>
    static List<(string text, float x, float y)> Labels(string screen, string name)
    {
        return Regex.Matches(screen, @"^\s+" + Regex.Escape(name) + @": (.*) \((-?[\d.]+), (-?[\d.]+)\)\r?$", RegexOptions.Multiline)
            .Select(m => (m.Groups[1].Value, float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture)))
            .ToList();
    }

    /// <summary>The one label of that name (fails when it is not on the screen).</summary>
    static (string text, float x, float y) Label(string screen, string name)
    {
        var found = Labels(screen, name);
        Assert.True(found.Count == 1, name + " not shown once in:\n" + screen);
        return found[0];
    }

    /// <summary>The revealed letters of the word blocks, one string per row, top row first.</summary>
    static List<string> BlockRows(string screen)
    {
        return Labels(screen, "BlockLetterText").GroupBy(l => l.y).OrderByDescending(g => g.Key)
            .Select(g => string.Concat(g.OrderBy(l => l.x).Select(l => l.text))).ToList();
    }

    static Dictionary<string, (float x, float y)> LetterPlaces(string screen)
    {
        return Enumerable.Range(1, 4).ToDictionary(i => Label(screen, "Letter" + i + "Text").text,
            i => (Label(screen, "Letter" + i + "Text").x, Label(screen, "Letter" + i + "Text").y));
    }

    // 1. BOOT ------------------------------------------------------------------------------

    [Fact]
    public void Boot_LoadsTheSave_SetsTheMixer_OpensTheTitle_AndFadesTheFaderOut()
    {
        string save = HostRun.SaveWith("2:12_9:1_" + Avatar);

        string output = HostRun.Run(save, "screen", "tap Play", "screen", "wait 1", "screen");
        List<string> s = HostRun.Screens(output);

        Assert.Contains("[mixer] MusicVolume = -80", Boot(output));
        Assert.Contains("[mixer] SFXVolume = 0", Boot(output));
        Assert.Equal("TitleScreenDirector", Director(s[0]));
        Assert.Equal("12", Label(s[0], "TokenCount").text);
        Assert.Equal("music off", Label(s[0], "MusicOff").text);
        // The fader was faded out at boot, so the fade to black after Play takes its half second
        // (it would end at once from a still black fader); then the map shows the level data read.
        Assert.Equal("TitleScreenDirector", Director(s[1]));
        Assert.Equal("WorldSelectDirector", Director(s[2]));
        Assert.Equal("Fuego", Label(s[2], "World1Name").text);
        Assert.Equal("12", HostRun.Saved(save)[2]);
        Assert.Equal("1", HostRun.Saved(save)[9]);

        // With the ResetEverything flag set in the game's data, the save is not loaded but written afresh.
        string folder = Path.Combine(Path.GetTempPath(), "game-reset-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Resources"));
        foreach (string file in new[] { "Host.dll", "Host.runtimeconfig.json", "Host.deps.json", "Game.dll", "Stubs.dll" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(folder, file));
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources")))
            File.Copy(file, Path.Combine(folder, "Resources", Path.GetFileName(file)));
        string library = Path.Combine(folder, "Resources", "StateManagerLibrary.json");
        File.WriteAllText(library, File.ReadAllText(library).Replace("\\\"ResetEverything\\\",", "\\\"ResetEverything\\\",\\\"defaultBoolValue\\\":true,"));
        string reset = HostRun.RunFrom(folder, save, "screen");
        Directory.Delete(folder, true);

        Assert.Equal("0", Label(HostRun.Screens(reset)[0], "TokenCount").text);
        Assert.Equal("0", HostRun.Saved(save)[2]);
    }

    // 2. TITLE SCREEN ----------------------------------------------------------------------

    [Fact]
    public void Title_TogglesAndSavesSound_OpensShopAndFacebook_IgnoresButtonsUnderTheShop_PlayOpensTheBuilder()
    {
        string save = HostRun.NewSave();

        string output = HostRun.Run(save,
            "screen", "tap Music", "screen", "tap Sfx", "tap Music", "screen", "tap Facebook",
            "tap Shop", "wait 1", "screen", "tap Music", "tap Facebook", "tap Play", "screen",
            "tap CloseShop", "wait 1", "tap Play", "wait 1", "screen");
        List<string> s = HostRun.Screens(output);

        Assert.Contains("[audio] FrontPage on Music (loop)", Boot(output));
        Assert.Equal("0", Label(s[0], "TokenCount").text);
        Assert.Equal("music on", Label(s[0], "MusicOn").text);

        Assert.Contains("[mixer] MusicVolume = -80", Reply(output, "tap Music", 1));
        Assert.Equal("music off", Label(s[1], "MusicOff").text);
        Assert.Empty(Labels(s[1], "MusicOn"));
        Assert.Contains("[mixer] SFXVolume = -80", Reply(output, "tap Sfx"));
        Assert.Contains("[mixer] MusicVolume = 0", Reply(output, "tap Music", 2));
        Assert.Equal("music on", Label(s[2], "MusicOn").text);
        Assert.Equal("sfx off", Label(s[2], "SfxOff").text);
        Assert.Contains("[browser] https://www.facebook.com/examplegamestudio/", Reply(output, "tap Facebook", 1));

        Assert.Equal("CloutShopDirector", Director(s[3]));
        Assert.Equal("Token shop", Label(s[3], "ShopTitle").text);
        // While the shop is the active director the title's buttons do nothing.
        Assert.DoesNotContain("[mixer]", Reply(output, "tap Music", 3));
        Assert.DoesNotContain("[browser]", Reply(output, "tap Facebook", 2));
        Assert.Equal("CloutShopDirector", Director(s[4]));

        // No avatar saved yet: Play fades the title out and opens the avatar builder.
        Assert.Equal("CreateCharacterDirector", Director(s[5]));
        Assert.DoesNotContain("Play", Touchable(s[5]));

        Assert.Equal("0", HostRun.Saved(save)[9]);
        Assert.Equal("1", HostRun.Saved(save)[10]);
    }

    // 3. AVATAR BUILDER --------------------------------------------------------------------

    [Fact]
    public void AvatarBuilder_StepsAndWrapsEachPart_DoneSavesTheAvatarAndOpensTheMap()
    {
        string save = HostRun.NewSave();

        string output = HostRun.Run(save, "tap Play", "wait 1", "screen",
            "tap HairRight", "tap HairRight", "tap BrowsLeft", "tap EyesRight", "tap NoseLeft",
            "tap MouthRight", "tap SkinLeft", "tap ShirtRight", "screen", "tap Done", "wait 2.5", "screen");
        List<string> s = HostRun.Screens(output);

        Assert.Equal("CreateCharacterDirector", Director(s[0]));
        Assert.Equal("hair 2", Label(s[0], "Hair2").text);
        Assert.Equal("brows 1", Label(s[0], "Brow1").text);
        // Hair 2 -> 3 -> wraps to 1; brows 1 wraps back to 3; one piece of each part is shown.
        Assert.Equal("hair 1", Label(s[1], "Hair1").text);
        Assert.Empty(Labels(s[1], "Hair2").Concat(Labels(s[1], "Hair3")));
        Assert.Equal("brows 3", Label(s[1], "Brow3").text);
        Assert.Equal("eyes 2", Label(s[1], "Eye2").text);
        Assert.Equal("nose 3", Label(s[1], "Nose3").text);
        Assert.Equal("mouth 2", Label(s[1], "Mouth2").text);

        Assert.Equal("WorldSelectDirector", Director(s[2]));
        // Brow, eye, hair, nose, mouth, skin, shirt.
        Assert.Equal("2!1!0!2!1!2!1", HostRun.Saved(save)[7]);
    }

    // 4. WORLD MAP -------------------------------------------------------------------------

    [Fact]
    public void WorldMap_ShowsProgressAndHidesLockedSubWorlds_ScrollsWithinBounds_FaceAndBackLeave()
    {
        string save = HostRun.SaveWith("4:1_5:3_" + Avatar);

        string output = HostRun.Run(save, "tap Play", "wait 1", "screen", "tap World1Sub3",
            "drag MapScroller TokenHub World1Name", "drag MapScroller TokenHub World1Name", "wait 1", "screen",
            "drag MapScroller Back MapScroller", "drag MapScroller Back MapScroller", "wait 1", "screen",
            "tap Face", "wait 1", "screen", "tap Done", "wait 2.5", "tap Back", "wait 1", "screen");
        List<string> s = HostRun.Screens(output);

        Assert.Equal("WorldSelectDirector", Director(s[0]));
        Assert.Equal(("Fuego", 0f, 3.2f), Label(s[0], "World1Name"));
        Assert.Equal("FIRE", Label(s[0], "World1Sub1Name").text);
        Assert.Equal("12 / 12", Label(s[0], "World1Sub1Progress").text);
        Assert.Equal("LIT", Label(s[0], "World1Sub2Name").text);
        Assert.Equal("3 / 18", Label(s[0], "World1Sub2Progress").text);
        Assert.DoesNotContain("World1Sub3", Touchable(s[0]));
        Assert.Contains("not on screen: World1Sub3", Reply(output, "tap World1Sub3"));

        // Two drags to the right stop at the bound (a quarter screen), not twice as far.
        Assert.Equal(1.4f, Label(s[1], "World1Name").x);
        // Dragging left brings the second world's binder; its sub-worlds are all locked.
        Assert.Equal("Wavy", Label(s[2], "World2Name").text);
        Assert.DoesNotContain("World2Sub1", Touchable(s[2]));

        Assert.Equal("CreateCharacterDirector", Director(s[3]));
        Assert.Equal("TitleScreenDirector", Director(s[4]));
    }

    // 5. STAGE LIST ------------------------------------------------------------------------

    [Fact]
    public void StageList_MarksStages_ScrollsWithinBorders_LockedDoesNothing_OpenStageStarts()
    {
        string save = HostRun.SaveWith("4:1_5:3_" + Avatar);

        string output = HostRun.Run(save, "tap Play", "wait 1", "tap World1Sub2", "wait 1", "screen",
            "tap Stage6", "wait 1", "screen", "drag StageScroller TopBorder", "wait 1", "screen",
            "drag StageScroller TopBorder", "wait 1", "screen", "tap StageBack", "wait 1", "screen",
            "tap World1Sub2", "tap World1Sub2", "wait 2", "screen");
        List<string> s = HostRun.Screens(output);

        Assert.Equal("SubWorldSelectorDirector", Director(s[0]));
        Assert.Equal(Enumerable.Range(1, 18).Select(i => i.ToString()), Enumerable.Range(1, 18).Select(i => Label(s[0], "Stage" + i + "Number").text));
        Assert.Equal("that", string.Concat(Enumerable.Range(1, 4).Select(k => Label(s[0], "Stage1Letter" + k).text)));
        Assert.Equal("complete", Label(s[0], "Stage3Complete").text);
        Assert.Equal("current", Label(s[0], "Stage4Current").text);
        Assert.Equal("locked", Label(s[0], "Stage5Locked").text);
        Assert.Empty(Labels(s[0], "Stage4Locked").Concat(Labels(s[0], "Stage3Current")));

        // A locked stage does nothing.
        Assert.DoesNotContain("Gameplay", Reply(output, "tap Stage6"));
        Assert.Equal("SubWorldSelectorDirector", Director(s[1]));

        // Dragging up scrolls the list until its last row reaches the bottom border.
        float before = Label(s[1], "Stage16Number").y, scrolled = Label(s[2], "Stage16Number").y;
        Assert.True(scrolled > before + 1, "not scrolled: " + before + " -> " + scrolled);
        Assert.Equal(scrolled, Label(s[3], "Stage16Number").y);
        Assert.Equal("WorldSelectDirector", Director(s[4]));
        // Reopened (the first tap after a drag is ignored), the list starts unscrolled.
        Assert.Equal(Label(s[0], "Stage18Number").y, float.Parse(Regex.Match(s[5], @"Stage\d+Number: 18 \(-?[\d.]+, (-?[\d.]+)\)").Groups[1].Value,
            System.Globalization.CultureInfo.InvariantCulture));

        // The current stage starts its level (a new start: reopened lists reuse the entries in another order).
        string level = HostRun.Run(save, "tap Play", "wait 1", "tap World1Sub2", "wait 1", "tap Stage4", "wait 2", "screen");
        Assert.Contains("[audio] Gameplay on Music (loop)", Reply(level, "wait 2"));
        Assert.Equal("FamLevelDirector", Director(HostRun.LastScreen(level)));
        Assert.Equal(new[] { "f", "r", "o", "m" }, Enumerable.Range(1, 4).Select(i => Label(HostRun.LastScreen(level), "Letter" + i + "Text").text));
    }

    // 6. PLAY A LEVEL ----------------------------------------------------------------------

    [Fact]
    public void PlayLevel_FindsWordsOnce_LaysBlocksBySize_ClearsNonWords_CountsExtraWords()
    {
        string save = HostRun.SaveWith("1:4_" + Avatar);

        string output = Run(save, ToFirstLevel, new[] {
            "screen", "drag Letter2 Letter3 Letter2 Letter4", "screen", "wait 3",
            "drag Letter1 Letter2 Letter3 Letter4", "wait 3", "screen",
            "drag Letter1 Letter4", "screen", "drag Letter2 Letter3 Letter4", "wait 3", "screen",
            "drag Letter4 Letter3 Letter1", "wait 1", "screen" });
        List<string> s = HostRun.Screens(output);

        // The level word's letters stand on a ring of radius 1 round the pan at (0, -1.9).
        Assert.Equal(new[] { "s", "w", "a", "g" }, Enumerable.Range(1, 4).Select(i => Label(s[0], "Letter" + i + "Text").text));
        foreach (var place in LetterPlaces(s[0]).Values)
            Assert.InRange(Math.Sqrt(place.x * place.x + (place.y + 1.9) * (place.y + 1.9)), 0.85, 1.15);

        // w-a-w-g: a letter counts once, so this forms "wag".
        Assert.Contains("[audio] ItsAWord", Reply(output, "drag Letter2 Letter3 Letter2 Letter4"));
        Assert.Equal("DiscoverWordBlockDirector", Director(s[1]));
        Assert.Equal("wag", Label(s[1], "WordLabel").text);
        // Both revealed; blocks are ordered by size: the 4-letter block above the 3-letter ones.
        Assert.Equal("FamLevelDirector", Director(s[2]));
        Assert.Equal(new[] { "swag", "wag" }, BlockRows(s[2]));

        // Not a word: the label is cleared and nothing is revealed.
        Assert.DoesNotContain("ItsAWord", Reply(output, "drag Letter1 Letter4"));
        Assert.Empty(Labels(s[3], "WordLabel"));
        // A word found before does nothing.
        Assert.DoesNotContain("ItsAWord", Reply(output, "drag Letter2 Letter3 Letter4"));
        Assert.Equal("FamLevelDirector", Director(s[4]));
        Assert.Equal(new[] { "swag", "wag" }, BlockRows(s[4]));

        // The extra word "gas" flies to the book (the ExtraWords button) and counts toward the bonus.
        Assert.DoesNotContain("ItsAWord", Reply(output, "drag Letter4 Letter3 Letter1"));
        Assert.Equal(("gas", 2.2f, -0.2f), Label(s[5], "WordLabel"));
        Assert.Equal("5", HostRun.Saved(save)[1]);
        Assert.Equal("-gas", HostRun.Saved(save)[0]);
    }

    // 7. SHUFFLE ---------------------------------------------------------------------------

    [Fact]
    public void Shuffle_MovesLettersToOtherRingPlaces_NotDuringAReveal()
    {
        string save = HostRun.SaveWith(Avatar);

        string output = Run(save, ToFirstLevel, new[] {
            "screen", "tap Shuffle", "screen", "drag Letter2 Letter3 Letter4", "tap Shuffle", "screen" });
        List<string> s = HostRun.Screens(output);
        var before = LetterPlaces(s[0]);
        var after = LetterPlaces(s[1]);

        Assert.Contains("[analytics] Features: Shuffled Letters", Reply(output, "tap Shuffle", 1));
        Assert.Equal(before.Values.OrderBy(p => p.x).ThenBy(p => p.y), after.Values.OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.True(before.Count(kv => after[kv.Key] != kv.Value) >= 3, "letters did not move:\n" + s[1]);
        // The letters keep working in their new places.
        Assert.Contains("[audio] ItsAWord", Reply(output, "drag Letter2 Letter3 Letter4"));

        // During the word reveal another director is active: Shuffle does nothing.
        Assert.DoesNotContain("Shuffled Letters", Reply(output, "tap Shuffle", 2));
        Assert.Equal(after, LetterPlaces(s[2]));
    }

    // 8. HINT ------------------------------------------------------------------------------

    [Fact]
    public void Hint_WithoutTokensOpensTheShop_OtherwiseCostsTwoAndRevealsALetter_ACompletedBlockCounts()
    {
        string save = HostRun.SaveWith(Avatar);

        string output = Run(save, ToFirstLevel, new[] {
            "tap Hint", "wait 1", "screen", "tap ShopFacebook", "tap CloseShop", "wait 1",
            "drag Letter2 Letter3 Letter4", "wait 3", "drag Letter1 Letter2 Letter3 Letter4", "wait 3",
            "tap Hint", "screen", "tap Hint", "tap Hint", "wait 1", "screen" });
        List<string> s = HostRun.Screens(output);

        // 0 tokens: the shop opens and nothing is spent.
        Assert.DoesNotContain("Got a Hint", Reply(output, "tap Hint", 1));
        Assert.Equal("CloutShopDirector", Director(s[0]));
        Assert.Equal("0", Label(s[0], "TokenCount").text);
        Assert.Contains("[browser] https://links.example/facebook", Reply(output, "tap ShopFacebook"));

        // 30 tokens: a hint costs 2 and shows the first letter of the one hidden block ("was").
        Assert.Contains("[analytics] Features: Got a Hint", Reply(output, "tap Hint", 2));
        Assert.Equal("28", Label(s[1], "TokenCount").text);
        Assert.Equal(new[] { "swag", "w", "wag" }, BlockRows(s[1]));

        // Two more hints complete "was": it counts as found, and the level is complete.
        Assert.Equal("LevelCompleteDirector", Director(s[2]));
        Assert.Equal("24", HostRun.Saved(save)[2]);
    }

    // 9. EXTRA-WORDS POPUP -----------------------------------------------------------------

    [Fact]
    public void ExtraWordsPopup_ShowsProgress_CollectAtFiveGivesTokensAndResets_CloseReturns()
    {
        // Five extra words already counted; "gas" makes a sixth, but the count stops at 5.
        string save = HostRun.SaveWith("1:5_" + Avatar);

        string output = Run(save, ToFirstLevel, new[] {
            "drag Letter4 Letter3 Letter1", "wait 1", "tap ExtraWords", "wait 1", "screen",
            "tap Collect", "wait 1", "screen", "tap ExtraWords", "wait 1", "screen",
            "tap CloseExtraWords", "wait 1", "screen" });
        List<string> s = HostRun.Screens(output);

        Assert.Equal("ExtraWordsPopupDirector", Director(s[0]));
        Assert.Equal(1.5f, Label(s[0], "ProgressMask").x);
        Assert.Contains("Collect", Touchable(s[0]));

        Assert.Equal("FamLevelDirector", Director(s[1]));
        Assert.Equal("5", Label(s[1], "TokenCount").text);
        Assert.Empty(Labels(s[1], "ExtraWordsTitle"));

        Assert.Equal(-1.5f, Label(s[2], "ProgressMask").x);
        Assert.DoesNotContain("Collect", Touchable(s[2]));

        Assert.Equal("FamLevelDirector", Director(s[3]));
        Assert.Empty(Labels(s[3], "ExtraWordsTitle"));
        Assert.Equal("0", HostRun.Saved(save)[1]);
        Assert.Equal("5", HostRun.Saved(save)[2]);
    }
}
