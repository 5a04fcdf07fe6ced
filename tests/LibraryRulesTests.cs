// Rules, branches and error paths under the tool library's jobs (helpers in LibraryJobsTests.cs).
using System.Collections.Generic;
using System.Linq;
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.InputController;
using Mivevik.Tools.Jukebox;
using Mivevik.Tools.SequenceManager;
using Mivevik.Tools.SpawnSystem;
using Mivevik.Tools.StateFlagSystem;
using Mivevik.Tools.UI;
using SelmeRel.WordsWithFam;
using UnityEngine;
using Xunit;
using static LibraryJobsTests;
using Actions = Mivevik.Tools.SequenceManager.SequenceManagerActions.Actions;
using Audio = Mivevik.Tools.AudioSystem.AudioSystem;
using Dir = Mivevik.Tools.Director.GameDirectorManager;
using Seq = Mivevik.Tools.SequenceManager.SequenceManagerControl;

public class LibraryRulesTests
{
    /// <summary>Records input states; on a state change it asks for directors while one is loading.</summary>
    public class Listener : MonoBehaviour
    {
        /// <summary>
        /// Holds every recorded entry in arrival order. Tests compare it as a whole or drain it
        /// through Take, so leftover entries from an earlier step would show up in a later
        /// assertion.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        /// <summary>
        /// Appends the name of the input state carried by each action, so a test can compare the
        /// sequence of states a listener received as plain strings.
        /// </summary>
        void inputActionUpdate(InputAction a) { Got.Add(a.inputState.ToString()); }

        /// <summary>
        /// This is the method that the first test names by string when it registers the watcher, so
        /// renaming it would break that link without any compile error.
        /// </summary>
        void StageChanged(StateChangeWatcher w)
        {
            // The count is recorded before any toggle. The expected "stack 0" shows that the
            // level-complete director was not yet on the stack when the watcher ran.
            Got.Add("stack " + Dir.ActiveDirectorStack.Count);
            Dir.ToggleActiveDirector(typeof(PauseMenuDirector));
            Dir.ToggleActiveDirector(typeof(HowToPlayMenuDirector));
            // The expected stack holds only one PauseMenuDirector, so a second request for a
            // director that is already queued adds nothing.
            Dir.ToggleActiveDirector(typeof(PauseMenuDirector)); // already queued
        }

        public List<string> Take()
        {
            // Copies the list before clearing it, so the returned list survives the Clear. Each
            // call yields only what arrived since the previous Take.
            var got = Got.ToList();
            Got.Clear();
            return got;
        }
    }

    /// <summary>
    /// Lists director IDs in the stack's enumeration order. The first test's expectations put the
    /// active director first, so the last one opened comes first.
    /// </summary>
    static string[] Stack() { return Dir.ActiveDirectorStack.Select(d => d.DirectorID).ToArray(); }

    [Fact]
    public void DirectorQueueStartsInOrderAndCloseOrSwapOfAnotherIsIgnored()
    {
        // Clears both director stacks and the active director, resets player state to its defaults
        // and points PlayerPrefs at a new temporary save.
        Engine.Fresh();
        Listener watcher = Obj("Watcher").AddComponent<Listener>();
        try
        {
            // Completing a level bumps the stage; a watcher of that state asks for two directors
            // while the level-complete director is still loading: they wait, then open in order.
            WordWithFamSettings.LoadLevelData();
            // Sets the active level to the first level of the first sub-world of the first world
            // in the data just loaded. The finally block sets it back to null.
            WordWithFamSettings.GAMEPLAY_ActiveLevelData = WordWithFamSettings.SETTINGS_WorldData[0].SubWorldList[0].LevelList[0];
            StateManager.AddStateChangeWatcher(watcher, StateManager.GetStateByStringId("Current_StageIdx"), "StageChanged");
            // This is the only director opened directly; the other two come from the watcher while
            // this one is loading.
            Dir.ToggleActiveDirector(typeof(LevelCompleteDirector));
            // One entry means the watcher fired exactly once, with an empty stack.
            Assert.Equal(new[] { "stack 0" }, watcher.Got);
            // The queued directors open after LevelCompleteDirector in the order they were asked
            // for, each above the last. So HowToPlayMenuDirector, asked for second, ends on top
            // and is active.
            Assert.Equal(new[] { "HowToPlayMenuDirector", "PauseMenuDirector", "LevelCompleteDirector" }, Stack());
            Assert.IsType<HowToPlayMenuDirector>(Dir.ActiveGameDirector);
            // An empty load stack shows that every queued request was handled during the toggle.
            Assert.Empty(Dir.DirectorLoadStack);

            Dir.CloseActiveDirector(typeof(PauseMenuDirector)); // not the active one: ignored
            Dir.SwapActiveDirector(typeof(ExtraWordsPopupDirector), typeof(PauseMenuDirector)); // idem
            Assert.Equal(new[] { "HowToPlayMenuDirector", "PauseMenuDirector", "LevelCompleteDirector" }, Stack());
            Assert.IsType<HowToPlayMenuDirector>(Dir.ActiveGameDirector);
        }
        finally
        {
            // The state manager keeps watchers in static state, so removing this one stops it from
            // firing when a later test changes the stage.
            StateManager.RemoveStateChangeWatchers(watcher);
            WordWithFamSettings.GAMEPLAY_ActiveLevelData = null;
            Engine.Fresh();
        }
    }

    [Fact]
    public void InputStatesOverOutsideDragsModalAndDeferredRegistration()
    {
        Engine.Fresh();
        Camera cam = CameraAndInput();
        InputController input = InputController.singleton;
        // A modal popup in front of (nearer the camera than) a button at the same place.
        Listener popup = Obj("Popup", 0, 0, -1).AddComponent<Listener>();
        // The collider is kept because the popup registers again with it near the end of the test.
        BoxCollider2D popupBox = popup.gameObject.AddComponent<BoxCollider2D>();
        Listener button = Obj("Button").AddComponent<Listener>();
        // Only the popup passes the extra true flag. At the first press the pointer is over both
        // boxes, yet the button receives outside states.
        InputController.registerInputListener(popup, popupBox, cam, true);
        InputController.registerInputListener(button, button.gameObject.AddComponent<BoxCollider2D>(), cam);
        Assert.Empty(input.activeInputListeners); // they join on the next frame

        const float ox = 100, oy = 100; // a point off both boxes; the default is the centre, on both
        // Called without coordinates, the touch lands at the default centre, which is over both
        // boxes.
        Touch(TouchPhase.Began);
        Assert.Equal(new[] { "DragEntered", "DownOver" }, popup.Take());
        Assert.Equal(new[] { "DragMovedOutside", "DownOutside" }, button.Take()); // blocked by the popup
        Touch(TouchPhase.Moved, ox, oy);
        Touch(TouchPhase.Moved);
        // Moving off and then back onto the popup yields DragExited and then DragEntered; no Take
        // between the two moves, so both appear in one list.
        Assert.Equal(new[] { "DragExited", "DragEntered" }, popup.Take());
        Touch(TouchPhase.Ended);
        // A release over the popup gives HoveringOver followed by UpOver.
        Assert.Equal(new[] { "HoveringOver", "UpOver" }, popup.Take());
        // The button gets one DragMovedOutside for each of the two moves, then the outside forms
        // of hover and release.
        Assert.Equal(new[] { "DragMovedOutside", "DragMovedOutside", "HoveringOutside", "UpOutside" }, button.Take());
        Touch(TouchPhase.Began, ox, oy);
        Touch(TouchPhase.Ended, ox, oy);
        // A press and release entirely off the popup starts with DragExited, then gives the
        // outside forms of down, hover and up.
        Assert.Equal(new[] { "DragExited", "DownOutside", "HoveringOutside", "UpOutside" }, popup.Take());
        // Drains the button's entries; its states for the off-box touch are not checked.
        button.Take();

        // Removal is queued to the next frame; until then the popup cannot register again.
        InputController.deRegisterInputListener(popup, cam);
        // While the removal is pending, registering the same listener returns null.
        Assert.Null(InputController.registerInputListener(popup, popupBox, cam, true));
        Touch(TouchPhase.Began);
        // Got is read directly: it was drained before deregistration, so any entry here would come
        // from this touch.
        Assert.Empty(popup.Got);
        // After that touch, the same registration returns non-null again.
        Assert.NotNull(InputController.registerInputListener(popup, popupBox, cam, true));
    }

    [Fact]
    public void StateSaveEntriesWithoutAValueTakeTheDefaultOfEveryType()
    {
        Engine.Fresh();
        // A new category holds the test's states, so deleting it in finally removes all five.
        StateCategory cat = StateManager.AddStateCategory();
        try
        {
            State i = StateManager.addNewState(State.flagTypes.intType, cat);
            State b = StateManager.addNewState(State.flagTypes.boolType, cat);
            State f = StateManager.addNewState(State.flagTypes.floatType, cat);
            State s = StateManager.addNewState(State.flagTypes.stringType, cat);
            State l = StateManager.addNewState(State.flagTypes.longType, cat);
            // Reads the current values in the same order as the expected array.
            object[] Values() { return new object[] { i.IntValue, b.BoolValue, f.FloatValue, s.StringValue, l.LongValue }; }
            // Defaults are set for four types; the bool keeps none, so its default stays false.
            i.defaultIntValue = 3;
            f.defaultFloatValue = 0.5f;
            s.defaultStringValue = "def";
            l.defaultlongValue = 9;
            // Non-default values are set so that a load which left a state untouched would show up
            // in the assertion.
            i.IntValue = -7;
            b.BoolValue = true;
            f.FloatValue = 2.25f;
            s.StringValue = "hi there";
            l.LongValue = 1234567890123;

            // Each entry is a bare inner id with no ":value" part, joined by underscores. For
            // example, ids 5 and 6 would give "5_6". The full "id:value" form appears in
            // HostRun.SaveWith.
            StateManager.LoadPlayerStateSaveData(string.Format("{0}_{1}_{2}_{3}_{4}", i.innerStateId, b.innerStateId, f.innerStateId, s.innerStateId, l.innerStateId));
            // Assert.Equal compares the boxed elements with Equals, so the long must be written 9L
            // and the float 0.5f. A boxed int 9 does not equal a boxed long 9.
            Assert.Equal(new object[] { 3, false, 0.5f, "def", 9L }, Values());
        }
        finally
        {
            StateManager.DeleteStateCategory(cat);
        }
    }

    [Fact]
    public void SequenceDropsActionsWhileAStepBeginsOrEndsAndAfterTheLast()
    {
        Engine.Fresh();
        var log = new List<string>();
        // Builds a step that logs its begin, its end and each action it receives, each tagged with
        // the step's name.
        SequenceAction StepOf(string n, Actions a)
        {
            return new SequenceAction
            {
                ReactsToAction = a,
                beginActionDelegate = () => log.Add(n + " begin"),
                endActionDelegate = () => log.Add(n + " end"),
                actionOccuredDelegate = o => log.Add(n + " " + o)
            };
        }
        try
        {
            Seq.OrderedSequenceList.Add(StepOf("one", Actions.AcquiredItem));
            Seq.OrderedSequenceList.Add(StepOf("two", Actions.SpokeToHunk));
            // Starts at the first step and runs its begin delegate.
            Seq.BeginSequenceAtStart();
            Seq.SequenceActionOccured(Actions.AcquiredItem, "early"); // still beginning
            // Only after the begin is completed are actions delivered to the step.
            Seq.ActiveSequenceBeginCompleted();
            Seq.SequenceActionOccured(Actions.AcquiredItem, "got");
            Seq.EndActiveSequence();
            Seq.SequenceActionOccured(Actions.AcquiredItem, "ending"); // still ending
            // The log shows "two begin" right after "one end" with no begin call in between, so
            // completing an end starts the next step.
            Seq.ActiveSequenceEndCompleted();
            // Dropped: the log has no "two early".
            Seq.SequenceActionOccured(Actions.SpokeToHunk, "early");
            Seq.ActiveSequenceBeginCompleted();
            Seq.SequenceActionOccured(Actions.SpokeToHunk, "spoke");
            Seq.EndActiveSequence();
            Seq.ActiveSequenceEndCompleted();
            // Becomes true once the last step's end is completed.
            Assert.True(Seq.AllSequencesCompleted);
            Seq.SequenceActionOccured(Actions.SpokeToHunk, "late"); // after the last
            Assert.Equal(new[] { "one begin", "one got", "one end", "two begin", "two spoke", "two end" }, log);
        }
        finally
        {
            // The controller's list and index are static, so they are cleared here for the
            // following tests.
            Seq.OrderedSequenceList.Clear();
            Seq.CurrentSequenceIdx = 0;
            Seq.ActiveSequenceBeginCompleted();
        }
    }

    [Fact]
    public void UIDepthIsLayerBasePlusOpenCountAndStackableDialogsOpenAgain()
    {
        Engine.Fresh();
        UIDialog hud = DialogPrefab("Hud", UIManager.UILayers.HUD);
        hud.DialogBlocksBackSceneInteractions = true;
        // The two extra arguments apply to Toast only. It is the dialog that opens twice.
        UIManager ui = BuildUI(DialogPrefab("Menu", UIManager.UILayers.Menus), DialogPrefab("Toast", UIManager.UILayers.Menus, true, 3), hud);
        int Depth(GameObject d) { return d.GetComponent<UIPanel>().depth; }
        try
        {
            ui.OpenDialog("Menu");
            // The numbers fit a Menus base of 30 plus the open count on that layer. Menu makes
            // one, the first Toast makes two (32) and the second makes three (33).
            Assert.Equal(new[] { 32, 33 }, new[] { Depth(ui.OpenDialog("Toast")), Depth(ui.OpenDialog("Toast")) });
            Assert.False(ui.OpenDialogsBlocksBackInteractions());
            // With one dialog open on the HUD layer, 21 fits a HUD base of 20.
            Assert.Equal(21, Depth(ui.OpenDialog("Hud")));
            // Hud was set to block back-scene interactions; Menu and Toast were not.
            Assert.True(ui.OpenDialogsBlocksBackInteractions());
            // Menu plus the two Toasts.
            Assert.Equal(3, ui.GetOpenPanelsOfDialogLayer(UIManager.UILayers.Menus).Count);

            ui.CloseDialog("Menu");
            ui.CloseDialog("Hud");
            Assert.False(ui.OpenDialogsBlocksBackInteractions());
            Assert.Equal(2, ui.GetOpenPanelsOfDialogLayer(UIManager.UILayers.Menus).Count);
            // Two Toasts remain open, so reopening Menu makes three on the layer: 30 + 3 = 33.
            Assert.Equal(33, Depth(ui.OpenDialog("Menu")));
            // Closing a dialog that is not open prints a message instead of throwing;
            // Engine.Output captures the console.
            Assert.Contains("ID Hud is not currently open.", Engine.Output(() => ui.CloseDialog("Hud")));
            Assert.Contains("[Error] --- OpenDialog::ERROR: No dialog", Engine.Output(() => Assert.Null(ui.OpenDialog("Nope"))));
        }
        finally
        {
            // UIManager.Initalized is static, so it is reset here to leave no initialised manager
            // for later tests.
            UIManager.Initalized = false;
        }
    }

    [Fact]
    public void SpawnPoolStopsAtItsGenerationLimitAndReusesReturnedObjects()
    {
        Engine.Fresh();
        GameObject coin = Obj("Coin");
        // The template is inactive; the object taken back from the pool is asserted active.
        coin.SetActive(false);
        var overlord = Obj("Overlord").AddComponent<MivevikSpawnPoolOverlord>();
        MivevikSpawnPoolEntry entry = Pool(overlord, "Items", coin, 0, 2).entryArray[0];
        EngineLoop.Step();
        overlord.StartCoroutine(overlord.generateSpawnPools());

        GameObject a = overlord.getObjectFromPool("Coin");
        GameObject b = overlord.getObjectFromPool("Coin");
        Assert.NotSame(a, b);
        // The third request exceeds the limit of two, returns null and logs an error.
        Assert.Contains("[Error] --- Hit generation limit", Engine.Output(() => Assert.Null(overlord.getObjectFromPool("Coin"))));
        overlord.returnObjectToPool(a);
        // The returned object is handed out again rather than a new one.
        Assert.Same(a, overlord.getObjectFromPool("Coin"));
        Assert.True(a.activeSelf);
        // After one return and one take, two objects are in use again and none wait in the
        // available list.
        Assert.Equal(2, entry.runtimeInUseObjectArray.Count);
        Assert.Empty(entry.runtimeAvailableObjectArray);
    }

    static GameObject AudioRoot() { return GameObject.Find("Audio Playback"); }
    /// <summary>
    /// Counts playback entries under the root; the test reads this as the number of sounds
    /// currently playing.
    /// </summary>
    static int ActiveSources() { return AudioRoot().GetComponentsInChildren<AudioPlaybackEntry>().Length; }

    [Fact]
    public void AudioPoolGrowsWhenAllSourcesAreBusyReusesThemAndKeepsLoopsPlaying()
    {
        Engine.Fresh();
        Audio.PlayAudio("ClickButton", false);
        EngineLoop.Run(0.3f); // the pool's Start adds its ten sources; the click has ended
        int made = AudioRoot().transform.childCount;
        // From 0 up to made inclusive gives made + 1 plays, one more than the sources. For
        // example, ten sources give eleven plays and eleven children.
        for (int n = 0; n <= made; n++) Audio.PlayAudio("ClickButton", false);
        Assert.Equal(made + 1, ActiveSources());
        Assert.Equal(made + 1, AudioRoot().transform.childCount);
        EngineLoop.Run(0.3f);
        Audio.PlayAudio("ClickButton", false);
        Assert.Equal(made + 1, AudioRoot().transform.childCount); // reused, not made anew

        Audio.PlayAudio("ClickButton", true); // a looping sound plays on until it is stopped
        // One second far outlasts the click, yet the looping one is still counted.
        EngineLoop.Run(1f);
        Assert.Equal(1, ActiveSources());
        Audio.StopAudio(Audio.GetEntryByKey("ClickButton"));
        Assert.Equal(0, ActiveSources());
    }

    /// <summary>
    /// Returns null when no source has the clip; SingleOrDefault throws if two match.
    /// </summary>
    static AudioSource Source(string clip) { return Object.FindObjectsOfType<AudioSource>().SingleOrDefault(s => s.clip?.name == clip); }

    [Fact]
    public void JukeboxFadesStepByStepFreesFinishedSourcesAndWarnsOnStoppingSilence()
    {
        Engine.Fresh();
        JukeboxTrack jingle = JukeboxController.newTrack();
        jingle.songKey = jingle.songName = "Jingle";
        // A length of 0.1 s means a 0.2 s run outlasts the clip.
        jingle.clip = new AudioClip { name = "Jingle", length = 0.1f };
        try
        {
            JukeboxController.PlayTrackByKey("Gameplay", true, 0.5f);
            Assert.Equal(0.5f, Source("Gameplay").volume);
            JukeboxController.FadeInTrackById(0, 1f, true);
            AudioSource front = Source("FrontPage");
            EngineLoop.Run(0.2f);
            // After 0.2 s of a one-second fade from zero, the volume is 0.2 / 1 = 0.2, checked to
            // three decimal places.
            Assert.Equal(0.2f, front.volume, 3);

            // A fade-out takes over a fade-in, and at zero the track stops and frees its source.
            JukeboxController.FadeInTrackById(2, 1f, true);
            AudioSource stage = Source("StageCompleted");
            EngineLoop.Run(0.4f);
            // Fading in has reached 0.4 by this point. The fade-out starts from there at one per
            // second, so after 0.2 s the volume is 0.2, and after 0.2 s more it is zero, which
            // stops the track and clears its clip.
            JukeboxController.FadeOutTrackById(2, 1f);
            EngineLoop.Run(0.2f);
            Assert.Equal(0.2f, stage.volume, 3);
            EngineLoop.Run(0.2f);
            Assert.False(stage.isPlaying);
            Assert.Null(stage.clip);
            // The single playback object's source list is recorded so that later growth would show
            // up in the count.
            List<JukeboxPlaybackSource> sources = Object.FindObjectsOfType<JukeboxPlaybackObj>().Single().sourceObjList;
            int count = sources.Count;

            JukeboxController.PlayTrackByKey("Jingle", false); // reuses the freed source
            Assert.Same(stage, Source("Jingle"));
            Assert.Equal(count, sources.Count);
            EngineLoop.Run(0.2f); // a track that does not loop frees its source when it ends
            // The finished track's clip was cleared, so no source carries it.
            Assert.Null(Source("Jingle"));
            // Stopping a track that is not playing logs a warning.
            Assert.Contains("[Warning] --- Unable to stop track Jingle", Engine.Output(() => JukeboxController.StopTrackByKey("Jingle")));
            JukeboxController.StopTrackById(0);
            // Stopping by id 0 stops FrontPage only; Gameplay keeps playing.
            Assert.False(front.isPlaying);
            Assert.True(Source("Gameplay").isPlaying);
        }
        finally
        {
            // Removes the track that newTrack added.
            JukeboxController.deleteTrack(jingle);
        }
    }
}
