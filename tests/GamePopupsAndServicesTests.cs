// Jobs 10 to 17 of JOBS.md: pause menu, how to play, level complete, token shop, token hub, ads,
// purchases and saving. Driven through the host with typed commands; in-process only where a
// player can't reach the job (a paid purchase, the interstitial reload after an ad).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using SelmeRel;
using SelmeRel.WordsWithFam;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Most tests start a host run from a save file given by path and read back one text log. The log
/// holds each command echoed as "&gt; command", bracketed lines such as "[ads]" or "[store]", and
/// one dump per "screen" command. Passing the same save path to several Run calls carries progress
/// from one start to the next.
/// </summary>
public class GamePopupsAndServicesTests
{
    // ---- helpers ------------------------------------------------------------------------------

    /// <summary>Fresh game: title, avatar builder, map, first stage list, level 1 ("swag") with how-to-play open by itself.</summary>
    static readonly string[] ToStage1 = { "tap Play", "wait 1", "tap Done", "wait 2.5", "tap World1Sub1", "wait 1", "tap Stage1", "wait 2" };
    /// <summary>As ToStage1, with how-to-play closed: the ring is Letter1=s, Letter2=w, Letter3=a, Letter4=g.</summary>
    static readonly string[] ToFirstLevel = Cmds(ToStage1, "tap CloseHelp", "wait 1");
    /// <summary>wag, swag, was: the level-complete screen is up with its buttons in place.</summary>
    static readonly string[] FinishFirstLevel = Words("Letter2 Letter3 Letter4", "Letter1 Letter2 Letter3 Letter4", "Letter2 Letter3 Letter1");

    /// <summary>Each drag followed by the reveal's wait, then time for the level-complete buttons.</summary>
    static string[] Words(params string[] drags)
    {
        // Example: Words("A B", "C D") gives "drag A B", "wait 3", "drag C D", "wait 3", "wait 2",
        // so FinishFirstLevel expands to seven commands.
        return drags.SelectMany(d => new[] { "drag " + d, "wait 3" }).Concat(new[] { "wait 2" }).ToArray();
    }

    /// <summary>Flattens commands and arrays of commands into one list.</summary>
    static string[] Cmds(params object[] parts)
    {
        // A string part is not a string[], so the as-cast gives null and the part is wrapped
        // alone; a part of any other type makes the (string) cast throw. Example: ToFirstLevel is
        // the eight commands of ToStage1 plus two more, ten in all.
        return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
    }

    /// <summary>
    /// The save path is handed on as given; the parts are flattened first, so arrays and single
    /// commands can be mixed in one call.
    /// </summary>
    static string Run(string save, params object[] parts)
    {
        return HostRun.Run(save, Cmds(parts));
    }

    /// <summary>The output from the echo of the command on.</summary>
    static string After(string output, string command)
    {
        // Ordinal IndexOf finds the first echo that begins with this text, so a command run twice
        // yields the output from its first run on.
        int at = output.IndexOf("> " + command, StringComparison.Ordinal);
        // Failing here names the missing command; without it Substring would throw on -1 with no
        // hint.
        Assert.True(at >= 0, "command not run: " + command);
        return output.Substring(at);
    }

    static int Count(string text, string part)
    {
        // Regex.Escape makes the text literal, so the dots in the links and the brackets of
        // "[browser]" match only themselves; matches are counted without overlap.
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    // In-process host: the host's own scene and command handling, for what only a test can do.
    static readonly Type HostProgram = Type.GetType("Host.Program, Host", true);
    /// <summary>
    /// Both public and non-public statics, so private fields of Host.Program and of the purchase
    /// manager can be read and set.
    /// </summary>
    const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static string StartHostInProcess()
    {
        Engine.Fresh();
        // The purchase manager keeps its store in statics; a scene built earlier in this process must not count.
        typeof(WordsWithFamIAPManager).GetField("m_StoreController", Static).SetValue(null, null);
        typeof(WordsWithFamIAPManager).GetField("m_StoreExtensionProvider", Static).SetValue(null, null);
        // Engine.Output returns what the callback prints, so the boot text can be checked for the
        // store's start-up line.
        return Engine.Output(() =>
        {
            // Build is invoked with no arguments, and its return value is stored in Host.Program's
            // static camera field before any command runs through Do.
            object camera = Type.GetType("Host.Scene, Host", true).GetMethod("Build", Static).Invoke(null, null);
            HostProgram.GetField("camera", Static).SetValue(null, camera);
            // One second of the loop runs inside the capture, so what the scene prints while
            // starting ends up in the boot text.
            EngineLoop.Run(1f);
        });
    }

    static string Do(params string[] commands)
    {
        // Do keeps the state of earlier Do calls and of StartHostInProcess; only the output of
        // these commands is returned.
        MethodInfo runCommand = HostProgram.GetMethod("RunCommand", Static);
        return Engine.Output(() =>
        {
            // Each command is the same text that Run takes, e.g. "tap Buy3", invoked one at a time
            // in order.
            foreach (string command in commands) runCommand.Invoke(null, new object[] { command });
        });
    }

    // ---- 10. Pause menu -----------------------------------------------------------------------

    [Fact]
    public void PauseMenuSlidesInTogglesSoundContinuesAndGoesToTheMap()
    {
        // Dump 0 comes right after the first Menu tap with no wait; dump 1 after both toggles and
        // a second Menu tap; dump 2 after Continue; dump 3 after ToMenu and three seconds.
        string output = Run(HostRun.NewSave(), ToFirstLevel,
            "tap Menu", "screen", "wait 1", "tap PauseMusic", "tap PauseSfx", "tap Menu", "screen",
            "tap Continue", "wait 1", "screen",
            "tap Menu", "wait 1", "tap ToMenu", "wait 3", "screen");
        // One entry per "screen" command, in the order they ran.
        List<string> screens = HostRun.Screens(output);

        Assert.Contains("director: PauseMenuDirector", screens[0]);
        // "(-1.0, 2.0)" is where the music button stands once the menu has settled, as dump 1
        // shows for its off state.
        Assert.DoesNotContain("PauseMusicOn: music on (-1.0, 2.0)", screens[0]); // still sliding in
        // Menu tapped again with the menu open: it stays in place (no new slide).
        Assert.Contains("director: PauseMenuDirector", screens[1]);
        Assert.Contains("PauseMusicOff: music off (-1.0, 2.0)", screens[1]);
        Assert.Contains("PauseSfxOff: sfx off (1.0, 2.0)", screens[1]);
        Assert.Contains("[mixer] MusicVolume = -80", output);
        Assert.Contains("[mixer] SFXVolume = -80", output);
        Assert.Contains("director: FamLevelDirector", screens[2]);
        Assert.DoesNotContain("PauseMusic", screens[2]);
        // To menu: the world map, the menu music, and no pause menu left over it.
        Assert.Contains("director: WorldSelectDirector", screens[3]);
        // Checking only the output from the ToMenu tap on means the menu music must start on
        // leaving the level, not just at boot.
        Assert.Contains("[audio] FrontPage on Music", After(output, "tap ToMenu"));
        Assert.DoesNotContain("PauseMusic", screens[3]);
    }

    // ---- 11. How to play ----------------------------------------------------------------------

    [Fact]
    public void HowToPlayOpensOnTheFirstLevelAndFromThePauseMenu()
    {
        // Dump 0 is the first level with help open by itself, 1 after closing it, 2 after Help
        // from the pause menu and a second Help tap, 3 after closing help again.
        string output = Run(HostRun.NewSave(), ToStage1, "screen", "tap CloseHelp", "wait 1", "screen",
            "tap Menu", "wait 1", "tap Help", "wait 1", "tap Help", "screen", "tap CloseHelp", "wait 1", "screen");
        List<string> screens = HostRun.Screens(output);

        Assert.Contains("director: HowToPlayMenuDirector", screens[0]);
        Assert.Contains("HelpText: Drag across the letters", screens[0]);
        Assert.Contains("director: FamLevelDirector", screens[1]);
        Assert.DoesNotContain("HelpText", screens[1]);
        // Help tapped again with help open: it stays in place (no new slide); closing returns to the pause menu.
        Assert.Contains("director: HowToPlayMenuDirector", screens[2]);
        // The position (0.0, 1.0) shows help at rest despite the second tap.
        Assert.Contains("HelpText: Drag across the letters to form words (0.0, 1.0)", screens[2]);
        Assert.Contains("director: PauseMenuDirector", screens[3]);
        Assert.DoesNotContain("HelpText", screens[3]);
    }

    // ---- 12. Level complete -------------------------------------------------------------------

    [Fact]
    public void LevelCompleteSavesProgressAndNextStartsTheFollowingLevel()
    {
        string save = HostRun.NewSave();
        string output = Run(save, ToFirstLevel, FinishFirstLevel, "screen", "tap Next", "wait 3", "screen");
        List<string> screens = HostRun.Screens(output);

        Assert.Contains("director: LevelCompleteDirector", screens[0]);
        Assert.Contains("LevelCompleteText: Level complete", screens[0]);
        // The first end-word slot may hold any of the three words; the trailing space keeps the
        // match to a whole word.
        Assert.Matches(@"EndWord1: (wag|swag|was) ", screens[0]);
        Assert.Contains("[video] celebration", output);
        // Only the part of the dump after its first "touch:" is searched, so Next must be listed
        // there, not just named anywhere on screen.
        Assert.Contains("Next", screens[0].Split("touch:")[1]);

        // Level 2 ("and") without how-to-play and, as the first Next, without an interstitial.
        Assert.Contains("director: FamLevelDirector", screens[1]);
        // Each of a, n and d must sit in some LetterNText slot, whichever its number.
        foreach (string letter in new[] { "a", "n", "d" }) Assert.Matches(@"Letter\d+Text: " + letter + " ", screens[1]);
        Assert.DoesNotContain("HelpText", screens[1]);
        Assert.DoesNotContain("[ads] interstitial shown", output);

        Dictionary<int, string> saved = HostRun.Saved(save);
        // The stage moves from 0 to 1, and level 1 is recorded by world, sub-world and level as
        // "0-0-0".
        Assert.Equal("1", saved[5]);       // Current_StageIdx
        Assert.Equal("0-0-0", saved[8]);   // LastComplete
        Assert.Equal("1", saved[6]);       // LevelCountSinceAdDisplay
    }

    [Fact]
    public void EveryFourthNextShowsAnInterstitialBeforeTheNextLevel()
    {
        // Entry 6 starts at 3, so this Next makes it 4, shows the interstitial and sets the count
        // back to "0".
        string save = HostRun.SaveWith("6:3"); // three Next taps already counted
        string output = Run(save, ToFirstLevel, FinishFirstLevel, "tap Next", "wait 3", "screen");

        Assert.Contains("[ads] interstitial shown", After(output, "tap Next"));
        Assert.Contains("director: FamLevelDirector", HostRun.LastScreen(output));
        Assert.Equal("0", HostRun.Saved(save)[6]);
    }

    [Fact]
    public void LevelsReturnsToTheMapAndReplayingADoneLevelChangesNothing()
    {
        string save = HostRun.NewSave();
        string first = Run(save, ToFirstLevel, FinishFirstLevel, "tap Levels", "wait 3", "screen");
        Assert.Contains("director: WorldSelectDirector", HostRun.LastScreen(first));
        // The map counts the one finished level as soon as the level is left through Levels.
        Assert.Contains("World1Sub1Progress: 1 / 12", HostRun.LastScreen(first));
        Assert.DoesNotContain("Level complete", HostRun.LastScreen(first));

        // Level 1 played again (after a restart, so the stage list's entries have their first names).
        string replay = Run(save, "tap Play", "wait 2.5", "tap World1Sub1", "wait 1", "tap Stage1", "wait 2", "tap CloseHelp", "wait 1",
            FinishFirstLevel, "screen");
        Assert.Contains("director: LevelCompleteDirector", HostRun.LastScreen(replay));
        Assert.Contains("[Warning] --- Completed a level that was already completed!", replay);
        // A replay must neither move the stage back to 0 nor on to 2.
        Assert.Equal("1", HostRun.Saved(save)[5]);
        Assert.Equal("0-0-0", HostRun.Saved(save)[8]);
    }

    // ---- 13. Token shop -----------------------------------------------------------------------

    [Fact]
    public void TokenShopAsksTheStoreAndSocialPagesGiveTokensOnce()
    {
        string save = HostRun.NewSave();
        // Facebook is tapped twice to show that a second visit opens the page again but pays
        // nothing.
        string output = Run(save, "tap Shop", "wait 1", "screen",
            "tap Buy1", "tap RemoveAds", "tap ShopFacebook", "tap ShopFacebook", "tap ShopInstagram", "tap ShopYouTube", "wait 0.5", "screen",
            "tap CloseShop", "wait 1", "screen");
        List<string> screens = HostRun.Screens(output);

        Assert.Contains("director: CloutShopDirector", screens[0]);
        Assert.Contains("Buy1Text: 10 tokens (0.0, 2.6)", screens[0]);
        Assert.Contains("RemoveAdsText: Remove ads", screens[0]);
        // Unpaid purchases change nothing.
        Assert.Contains("[store] tokens_10: payment declined", output);
        Assert.Contains("[store] remove_ads: payment declined", output);
        // Each page opens every time but pays 30 only once.
        Assert.Equal(2, Count(output, "[browser] https://links.example/facebook"));
        Assert.Equal(1, Count(output, "[browser] https://links.example/instagram"));
        Assert.Equal(1, Count(output, "[browser] https://www.youtube.com/c/examplestudio"));
        Assert.Contains("TokenCount: 90 ", screens[1]);
        Assert.Contains("RemoveAdsText", screens[1]);
        // Closing the shop returns to the title, where it was opened.
        Assert.Contains("director: TitleScreenDirector", screens[2]);
        Assert.DoesNotContain("ShopTitle", screens[2]);
        // Entry 2 holds the token count, the same entry that SaveWith("2:7") and "99:1_2:5"
        // preset.
        Assert.Equal("90", HostRun.Saved(save)[2]);
    }

    // ---- 14. Token hub ------------------------------------------------------------------------

    [Fact]
    public void TokenHubOpensTheShopExceptDuringARevealOrLevelComplete()
    {
        // The save starts with 7 tokens; TokenHub is tapped right after the first word's drag,
        // while its reveal plays, then again once the level is idle, then after the level is
        // finished.
        string output = Run(HostRun.SaveWith("2:7"), ToFirstLevel,
            "drag Letter2 Letter3 Letter4", "tap TokenHub", "wait 3", "screen",
            "tap TokenHub", "wait 1", "screen", "tap CloseShop", "wait 1",
            Words("Letter1 Letter2 Letter3 Letter4", "Letter2 Letter3 Letter1"), "tap TokenHub", "wait 1", "screen");
        List<string> screens = HostRun.Screens(output);

        Assert.Contains("director: FamLevelDirector", screens[0]); // tap during the reveal: no shop
        // The count is still 7: the reveal tap opened no shop and the save's entry 2 was loaded.
        Assert.Contains("TokenCount: 7 ", screens[0]);
        Assert.Contains("director: CloutShopDirector", screens[1]);
        Assert.Contains("ShopTitle: Token shop", screens[1]);
        Assert.Contains("director: LevelCompleteDirector", screens[2]);
        Assert.DoesNotContain("ShopTitle", screens[2]);
    }

    // ---- 15. Ads ------------------------------------------------------------------------------

    [Fact]
    public void BannerShowsOnTitleAndLevelUnlessAdsWereRemoved()
    {
        string shown = Run(HostRun.NewSave(), ToFirstLevel);
        // Entry 11 preset to 1 stands for ads removed in this save.
        string removed = Run(HostRun.SaveWith("11:1"), ToFirstLevel);

        // Everything printed before Play is tapped, i.e. the title screen's start-up.
        string boot = shown.Substring(0, shown.IndexOf("> tap Play", StringComparison.Ordinal));
        Assert.Contains("[ads] banner shown", boot);
        // The banner goes on leaving the title and comes back on entering the level.
        Assert.Contains("[ads] banner hidden", After(shown, "tap Play"));
        Assert.Contains("[ads] banner shown", After(shown, "tap Stage1"));
        Assert.DoesNotContain("[ads] banner", removed);
    }

    [Fact]
    public void InterstitialsReloadAfterEachShowAndAlwaysReportCompletion()
    {
        Engine.Fresh();
        AdsManager ads = new GameObject("Ads").AddComponent<AdsManager>();
        // One frame runs so the manager's start-up is done before the first ShowInterstitial.
        EngineLoop.Step();
        int completed = 0;
        ads.InterstitialViewCompleteEvent.AddListener(() => completed++);

        // Two shows in a row both display, so the interstitial is ready again after each show.
        string output = Engine.Output(() => { ads.ShowInterstitial(); ads.ShowInterstitial(); });
        Assert.Equal(2, Count(output, "[ads] interstitial shown"));
        Assert.Equal(2, completed);

        // With ads removed nothing is shown, yet the completion event still fires, taking the
        // count from 2 to 3.
        WordWithFamSettings.PLAYERSETTINGS_RemoveAds = true;
        output = Engine.Output(() => ads.ShowInterstitial());
        Assert.DoesNotContain("[ads] interstitial shown", output);
        Assert.Equal(3, completed);
    }

    // ---- 16. Purchases ------------------------------------------------------------------------

    [Fact]
    public void PaidPurchasesAddTokensOrRemoveAdsAndUnknownProductsAreReported()
    {
        string boot = StartHostInProcess();
        Assert.Contains("[store] initialised with 6 products", boot);
        // The shop is opened first so its buy buttons can be tapped.
        Do("tap Shop", "wait 1");

        // Called once before each paid tap here, before Buy3 and again before RemoveAds.
        StandInStore.ApproveNextPurchase();
        string output = Do("tap Buy3");
        Assert.Contains("[store] tokens_60: paid", output);
        // Buy3 sells tokens_60, so a fresh engine goes from 0 to 60 tokens.
        Assert.Equal(60, WordWithFamSettings.PLAYERSAVE_CloutTokens);

        StandInStore.ApproveNextPurchase();
        output = Do("tap RemoveAds", "screen");
        Assert.True(WordWithFamSettings.PLAYERSETTINGS_RemoveAds);
        Assert.Contains("[ads] banner hidden", output);
        Assert.Contains("AdFreeNote: Ads removed", output);            // the shop's ad-free layout
        // Once ads are removed, no touchable item named RemoveAds is left in the dump.
        Assert.DoesNotContain("RemoveAds", output.Split("touch:")[1]);

        // No button sells an unknown product, so ProcessPurchase is called directly with the id
        // tokens_999.
        output = Engine.Output(() => WordsWithFamIAPManager.singleton.ProcessPurchase(new PurchaseEventArgs
        {
            purchasedProduct = new Product { definition = new ProductDefinition { id = "tokens_999" }, availableToPurchase = true }
        }));
        Assert.Contains("[Error] --- ERROR: Purchase failed because product ID not recognized. ID was: tokens_999", output);
        // The unknown product leaves the 60 tokens bought earlier unchanged.
        Assert.Equal(60, WordWithFamSettings.PLAYERSAVE_CloutTokens);

        Assert.Contains("[store] restore", Engine.Output(() => WordsWithFamIAPManager.singleton.RestorePurchases()));
    }

    // ---- 17. Saving ---------------------------------------------------------------------------

    [Fact]
    public void ASecondStartContinuesWhereTheFirstStoppedAndRecordsTheNextLevel()
    {
        string save = HostRun.NewSave();
        // The first start finishes level 1 and stops there.
        Run(save, ToFirstLevel, FinishFirstLevel);
        Dictionary<int, string> first = HostRun.Saved(save);
        Assert.Equal("1", first[5]);
        Assert.Equal("0-0-0", first[8]);

        // Second start: the avatar kept (Play goes straight to the map), progress shown; level 2 is played.
        string second = Run(save, "tap Play", "wait 2.5", "screen", "tap World1Sub1", "wait 1", "screen", "tap Stage2", "wait 2",
            Words("Letter1 Letter2", "Letter1 Letter3", "Letter1 Letter2 Letter3"), "screen");
        List<string> screens = HostRun.Screens(second);
        Assert.Contains("director: WorldSelectDirector", screens[0]);
        Assert.Contains("World1Sub1Progress: 1 / 12", screens[0]);
        Assert.Contains("Stage1Complete: complete", screens[1]);
        Assert.Contains("Stage2Current: current", screens[1]);
        Assert.Contains("director: LevelCompleteDirector", screens[2]);
        Assert.DoesNotContain("[Exception]", second);
        // Stage 2 is now current and level 2 is recorded as "0-0-1".
        Assert.Equal("2", HostRun.Saved(save)[5]);
        Assert.Equal("0-0-1", HostRun.Saved(save)[8]);

        // Third start: the map shows both levels done.
        Assert.Contains("World1Sub1Progress: 2 / 12", HostRun.LastScreen(Run(save, "tap Play", "wait 2.5", "screen")));
    }

    [Fact]
    public void ASaveWithAnUnknownEntryStillLoadsTheRest()
    {
        // Two entries joined by '_': the unknown id 99 and tokens 5; the error for 99 must not
        // stop entry 2 from loading.
        string output = Run(HostRun.SaveWith("99:1_2:5"), "screen");

        Assert.Contains("[Error] --- No state for ID 99", output);
        Assert.Contains("TokenCount: 5 ", HostRun.LastScreen(output));
    }
}
