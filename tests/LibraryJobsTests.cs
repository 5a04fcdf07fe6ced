// One test per tool-library job (JOBS.md 18 to 27): its public calls made as a game makes them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames.BasicApi;
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.InputController;
using Mivevik.Tools.Jukebox;
using Mivevik.Tools.SequenceManager;
using Mivevik.Tools.SpawnSystem;
using Mivevik.Tools.StateFlagSystem;
using Mivevik.Tools.UI;
using Mivevik.Tools.UI.Buttons;
using SelmeRel.WordsWithFam.Level;
using UnityEngine;
using Xunit;
using Audio = Mivevik.Tools.AudioSystem.AudioSystem;
using Dir = Mivevik.Tools.Director.GameDirectorManager;
using Input = UnityEngine.Input;

public class LibraryJobsTests
{
    /// <summary>Records what the library sends it: input states, state changes, callbacks.</summary>
    public class Probe : MonoBehaviour
    {
        /// <summary>
        /// Entries are kept in arrival order, and the tests compare whole sequences with it, so the
        /// order of callbacks is part of what they check.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        /// <summary>
        /// Stores the input state's ToString, so the tests compare against state names such as
        /// DownOver and UpOver.
        /// </summary>
        void inputActionUpdate(InputAction a) { Got.Add(a.inputState.ToString()); }
        /// <summary>
        /// The watcher's stateId is appended so a test can check which state fired, as in "state "
        /// plus the coins state's innerStateId.
        /// </summary>
        void StateChanged(StateChangeWatcher w) { Got.Add("state " + w.stateId); }
        /// <summary>
        /// The button's GameObject name is appended; with SendSelfOnAction set, the button test
        /// expects "pressed Play".
        /// </summary>
        void Pressed(UIButton b) { Got.Add("pressed " + b.name); }
        /// <summary>
        /// Carries no data; the transition test counts these entries to tell how many completion
        /// callbacks have arrived.
        /// </summary>
        void Done() { Got.Add("Done"); }
    }

    /// <summary>
    /// Makes a named GameObject at a world position, the origin by default; the tests use it for
    /// scene objects and for inactive prefabs alike.
    /// </summary>
    internal static GameObject Obj(string name, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    /// <summary>The game camera ("Main Camera" at z -10) and an InputController reading through it.</summary>
    internal static Camera CameraAndInput()
    {
        // A camera named "Main Camera" at z -10; the anchor test measures the screen edges from
        // this camera.
        Camera cam = Obj("Main Camera", 0, 0, -10).AddComponent<Camera>();
        GameObject input = Obj("Input");
        input.SetActive(false); // its cameras are set before its Awake
        // The camera must be in the list before the object is activated again.
        input.AddComponent<InputController>().sourceInputCameras.Add(cam);
        input.SetActive(true);
        return cam;
    }

    /// <summary>One frame with one touch at a screen point; the screen centre is world (0, 0).</summary>
    internal static void Touch(TouchPhase phase, float sx = 540, float sy = 960)
    {
        // The touch lasts exactly one step and is then cleared, so following frames see no finger
        // unless Touch is called again; the default point is the screen centre, where objects at
        // the world origin are hit.
        Input.touches = new[] { new Touch { fingerId = 0, phase = phase, position = new Vector2(sx, sy) } };
        EngineLoop.Step();
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// Counts every AudioSource in the scene that is playing right now; the tests use it to confirm
    /// that stops and fades have finished.
    /// </summary>
    static int Playing() { return Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying); }

    /// <summary>
    /// Lists the playback entries under the "Audio Playback" object; the audio test expects this
    /// list to be empty once every clip has ended and gone back to the pool.
    /// </summary>
    static AudioPlaybackEntry[] Sources() { return GameObject.Find("Audio Playback").GetComponentsInChildren<AudioPlaybackEntry>(); }

    [Fact]
    public void Job18_DirectorsToggleSwapCloseAndReceiveUpdates()
    {
        Engine.Fresh();
        // Fetched before the try so the finally block can clear the LineBuilderList this test
        // fills, because the same director object is handed out by type in other tests.
        var fam = (FamLevelDirector)Dir.GetDirectorObject(typeof(FamLevelDirector));
        try
        {
            // The director control object is put in the scene before any director is toggled, and
            // the frame steps below run with it in place.
            Obj("Director").AddComponent<GameDirectorControlObject>();
            Dir.ToggleActiveDirector(typeof(PauseMenuDirector));
            // A second toggle of the director already on top leaves the stack at one entry.
            Dir.ToggleActiveDirector(typeof(PauseMenuDirector)); // already active: ignored
            Assert.IsType<PauseMenuDirector>(Dir.ActiveGameDirector);
            Assert.Single(Dir.ActiveDirectorStack);
            // A different director is pushed on top, giving the stack Pause then HowToPlay, with
            // HowToPlay active.
            Dir.ToggleActiveDirector(typeof(HowToPlayMenuDirector));
            Assert.IsType<HowToPlayMenuDirector>(Dir.ActiveGameDirector);
            Dir.CloseActiveDirector(typeof(HowToPlayMenuDirector));
            Assert.IsType<PauseMenuDirector>(Dir.ActiveGameDirector);
            // The first type is brought in and the second is taken out, so the stack ends up as
            // exactly one CloutShopDirector.
            Dir.SwapActiveDirector(typeof(CloutShopDirector), typeof(PauseMenuDirector));
            Assert.Equal(new[] { "CloutShopDirector" }, Dir.ActiveDirectorStack.Select(d => d.DirectorID));

            // Late updates: the shuffle director closes itself in LateUpdate once no letter moves.
            GameObject level = Obj("Level");
            // The level object stays inactive for the whole test, so its LevelController's Awake
            // and Start never run; the singleton and its fields are assigned by hand.
            level.SetActive(false);
            LevelController.singleton = level.AddComponent<LevelController>();
            LevelController.singleton.LetterPanObject = Obj("Pan").AddComponent<LetterPan>();
            LevelController.singleton.LetterPanObject.GenerateLevelWord("");
            // The LineRenderer is the line that the level director's FixedUpdate fills later in
            // this test.
            LevelController.singleton.LetterSelectionLine = level.AddComponent<LineRenderer>();
            Dir.ToggleActiveDirector(typeof(ShuffleWordPanDirector));
            Assert.IsType<ShuffleWordPanDirector>(Dir.ActiveGameDirector);
            // One frame is enough for the shuffle director to close itself in LateUpdate and
            // uncover the CloutShopDirector beneath it.
            EngineLoop.Step();
            Assert.IsType<CloutShopDirector>(Dir.ActiveGameDirector);
            Dir.CloseActiveDirector(typeof(CloutShopDirector)); // the last one: no director is active
            Assert.Null(Dir.ActiveGameDirector);

            // Fixed updates: the level director draws its letter line in FixedUpdate.
            GameObject letter = Obj("Letter", 1, 2);
            // Only the letter's position is used; the object is never activated.
            letter.SetActive(false);
            fam.LineBuilderList.Add(letter.AddComponent<LetterPanLetter>());
            // Set directly instead of through the stack, so the level director is the one that
            // receives the next FixedUpdate.
            Dir.ActiveGameDirector = fam;
            EngineLoop.Step();
            // With one letter listed the line holds two points; the first point is the letter's
            // (1, 2) with z set to -1.
            Assert.Equal(2, LevelController.singleton.LetterSelectionLine.positionCount);
            Assert.Equal(new Vector3(1, 2, -1), LevelController.singleton.LetterSelectionLine.GetPosition(0));
        }
        finally
        {
            // Undoes every piece of shared state the test changed: the director's letter list, the
            // level singleton, and the engine.
            fam.LineBuilderList.Clear();
            LevelController.singleton = null;
            Engine.Fresh();
        }
    }

    [Fact]
    public void Job19_InputReachesRegisteredListeners()
    {
        Engine.Fresh();
        Camera cam = CameraAndInput();
        Probe probe = Obj("Button").AddComponent<Probe>();
        // A default BoxCollider2D on an object at the origin; centre-screen touches land on it.
        BoxCollider2D box = probe.gameObject.AddComponent<BoxCollider2D>();
        // Registration returns non-null when it succeeds, and null when refused, as the last check
        // in this test shows.
        Assert.NotNull(InputController.registerInputListener(probe, box, cam));
        Touch(TouchPhase.Began);
        Touch(TouchPhase.Ended);
        // A single press and release over the box gives these four states, in this order.
        Assert.Equal(new[] { "DragEntered", "DownOver", "HoveringOver", "UpOver" }, probe.Got);
        probe.Got.Clear();
        Touch(TouchPhase.Began);
        Touch(TouchPhase.Canceled); // cancelled by the system: released too, so the next press counts
        Touch(TouchPhase.Began);
        // Three frames give six states: the cancel produces UpOver just as an Ended touch would,
        // and the next Began reports DownOver again.
        Assert.Equal(new[] { "HoveringOver", "DownOver", "HoveringOver", "UpOver", "HoveringOver", "DownOver" }, probe.Got);

        // With a mouse, its buttons press and release the listener under it.
        probe.Got.Clear();
        // With a mouse present, the pointer is placed at the screen centre over the box, and
        // button 0 is forced down for one step.
        Input.mousePresent = true;
        Input.mousePosition = new Vector3(540, 960, 0);
        InputController.singleton.forceMouseButtonDown[0] = true;
        EngineLoop.Step();
        Assert.Contains("DownOver", probe.Got);
        InputController.singleton.forceMouseButtonUp[0] = true;
        EngineLoop.Step();
        Assert.Contains("UpOver", probe.Got);
        // The pointer goes back to zero; mousePresent is left true.
        Input.mousePosition = Vector3.zero;

        // This camera was never added to sourceInputCameras, so registering with it gives null and
        // an error that Engine.Output captures.
        Camera other = Obj("Other").AddComponent<Camera>(); // not an input camera: refused
        Assert.Contains("[Error] --- Listener registered with a camera that is not part",
            Engine.Output(() => Assert.Null(InputController.registerInputListener(Obj("B").AddComponent<Probe>(), box, other))));
    }

    [Fact]
    public void Job20_AudioSystemLibraryAndPlayback()
    {
        Engine.Fresh();
        // A category helper as the very first call sets the system up itself.
        typeof(Audio).GetField("audioSystemIsInitalized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Audio.audioLib = null;
        // Both are created before the try so the finally block can always remove them from the
        // shared library.
        AudioSystemCategory cat = Audio.AddCategory();
        AudioSystemEntry entry = Audio.addSystemEntry();
        try
        {
            // With ids 0 to 3 already taken, the new entry gets 4.
            Assert.Equal(4, entry.clipIdentifier); // the library holds ids 0 to 3
            entry.clipKeyName = "Beep";
            entry.audioClip = new AudioClip { name = "Beep", length = 0.1f };
            entry.targetCategoryIdentifer = cat.CategoryIdentifier;
            Assert.Same(entry, Audio.GetEntryByKey("Beep"));
            Assert.Same(entry, Audio.GetEntryByIdentifier(4));
            Assert.Equal(new[] { entry }, Audio.GetAllEntriesInCategory(cat));
            // The names array is not checked; only the ids of the one entry in this category are
            // compared.
            Audio.GetEntryArraysForCategory(cat.CategoryIdentifier, out int[] ids, out string[] names);
            Assert.Equal(new[] { 4 }, ids);
            Audio.DeleteCategory(cat);
            // Deleting a category moves its entries to category 0.
            Assert.Equal(0, entry.targetCategoryIdentifer); // back to Uncategorized

            string played = Engine.Output(() =>
            {
                Audio.PlayAudio("ClickButton", false);
                Audio.PlayAudio("TattooGun", true);
                Audio.PlayAudio(1, false);
                Audio.PlayAudio("BinderSelect", 1.5f);
                Audio.PlayAudio(entry, false);
                Audio.PlayAudioClip(new AudioClip { name = "Loose" }, false);
            });
            // Each log line has its "\r", the "[audio] " prefix and the " on Sound Effects" suffix
            // removed, and its newline turned into "|", which leaves six names and a trailing "|";
            // id 1 logs ItsAWord, a looping play adds " (loop)", and a loose clip logs its own
            // name.
            Assert.Equal("ClickButton|TattooGun (loop)|ItsAWord|BinderSelect|Beep|Loose|",
                played.Replace("\r", "").Replace("[audio] ", "").Replace(" on Sound Effects", "").Replace("\n", "|"));
            // The float overload of PlayAudio sets the source's pitch to 1.5.
            Assert.Equal(1.5f, Sources().Single(s => s.playingEntry?.clipKeyName == "BinderSelect").audioSource.pitch);
            // The looping clip has to be stopped, or it would never end and the pool would not
            // empty.
            Audio.StopAudio(Audio.GetEntryByKey("TattooGun"));
            EngineLoop.Run(1.5f); // every other clip ends and its source goes back to the pool
            Assert.Empty(Sources());
            // An unknown key logs an error rather than throwing.
            Assert.Contains("[Error] --- ERROR: Unable to find audio system entry with key Nope", Engine.Output(() => Audio.PlayAudio("Nope", false)));
        }
        finally
        {
            Audio.DeleteSystemEntry(entry);
            // The category is also removed by hand, so a failure before DeleteCategory ran does
            // not leave it in the shared library.
            Audio.audioLib.audioCategoryList.Remove(cat);
        }
    }

    [Fact]
    public void Job21_JukeboxTracksAndPlayback()
    {
        Engine.Fresh();
        JukeboxTrack track = JukeboxController.newTrack();
        try
        {
            // Tracks 0 to 2 already exist, so the new track gets id 3, and GetTrackIdxArray
            // returns 0 to 3.
            Assert.Equal(3, track.entryId);
            track.songKey = "Test";
            Assert.Same(track, JukeboxController.getTrackByKey("Test"));
            Assert.Same(track, JukeboxController.getTrackById(3));
            Assert.Equal("Untitled Track", JukeboxController.GetTrackNameArray()[3]);
            Assert.Equal(new[] { 0, 1, 2, 3 }, JukeboxController.GetTrackIdxArray());
        }
        finally
        {
            // Deleting in the finally keeps the track list as it was; the check right after
            // confirms id 3 is gone.
            JukeboxController.deleteTrack(track);
        }
        Assert.Null(JukeboxController.getTrackById(3));

        Assert.Equal("[audio] FrontPage on Music (loop)\n", Engine.Output(() => JukeboxController.PlayTrackByKey("FrontPage", true)).Replace("\r", ""));
        // Id 0 is the FrontPage track started just before, so a second play only warns.
        Assert.Contains("[Warning] --- Track FrontPage is already playing", Engine.Output(() => JukeboxController.PlayTrackById(0, true)));
        // The 2f reads as a rate: after 0.6 s the volume is already 1, which a two-second fade
        // from silence would not reach. The fade-out below finishes in the same 0.6 s.
        JukeboxController.FadeInTrackByKey("Gameplay", 2f, true);
        AudioSource gameplay = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip?.name == "Gameplay");
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, gameplay.volume);
        JukeboxController.FadeOutTrackByKey("Gameplay", 2f);
        // FrontPage is stopped too, so no source is playing afterwards.
        JukeboxController.StopTrackByKey("FrontPage");
        EngineLoop.Run(0.6f);
        Assert.Equal(0, Playing());

        // JukeboxPlayer: plays its scene track on Start, then fades it out at 0.45 a second.
        JukeboxPlayer player = Obj("Player").AddComponent<JukeboxPlayer>();
        player.jukeboxTrackIdx = 2;
        player.PlaySceneTrackOnStart = true;
        // Index 2 is the StageCompleted track; the first Step runs the player's Start, which plays
        // it.
        Assert.Equal("[audio] StageCompleted on Music (loop)\n", Engine.Output(EngineLoop.Step).Replace("\r", ""));
        player.FadeOutTrack();
        // Fading from volume 1 at 0.45 a second reaches silence after about 2.22 s, so the track
        // is still playing after 2 s and has stopped by 2.3 s.
        EngineLoop.Run(2f);
        Assert.Equal(1, Playing());
        EngineLoop.Run(0.3f);
        Assert.Equal(0, Playing());

        JukeboxController.PlayTrackById(0, true);
        JukeboxController.PlayTrackById(1, true);
        // StopAllTracks ends both tracks in one call.
        JukeboxController.StopAllTracks();
        Assert.Equal(0, Playing());
    }

    internal static MivevikSpawnPool Pool(MivevikSpawnPoolOverlord overlord, string id, GameObject prefab, int count, int limit = 0)
    {
        // Makes a pool under the overlord with one entry; the prefab's name becomes its prefabId,
        // so it can be looked up by the prefab's name alone.
        MivevikSpawnPool pool = Obj(id).AddComponent<MivevikSpawnPool>();
        pool.transform.parent = overlord.transform;
        pool.poolId = id;
        pool.entryArray = new[] { new MivevikSpawnPoolEntry { prefabId = prefab.name, myPrefab = prefab, generationCount = count, generationLimit = limit } };
        return pool;
    }

    [Fact]
    public void Job22_SpawnPoolsGenerateHandOutAndTakeBack()
    {
        Engine.Fresh();
        // Editor mode lasts until the pools are laid out; the switch to play mode comes after
        // regeneration.
        Application.isPlaying = false; // laid out in the editor
        GameObject spark = Obj("Spark");
        // The particle lasts 0.1 s, and the return component sends the spark back to its pool once
        // it has finished.
        spark.AddComponent<ParticleSystem>().duration = 0.1f;
        spark.AddComponent<MivevikSpawnPoolReturnParticle>();
        // Prefabs are kept inactive, so copies start out inactive until they are handed out.
        spark.SetActive(false);
        GameObject coin = Obj("Coin");
        coin.SetActive(false);
        var overlord = Obj(MivevikSpawnPoolOverlord.OverlordObjName).AddComponent<MivevikSpawnPoolOverlord>();
        MivevikSpawnPool fx = Pool(overlord, "Effects", spark, 2);
        overlord.preGenerateSpawnPools();
        // Without the clear, the pool would hold both the pre-generated copies and the new ones;
        // the check below expects exactly two.
        fx.clearPrefabEntriesFromPool(spark); // cleared and made again in the editor: only the new ones stay
        fx.generateObjectPoolForEditor();
        Assert.Equal(2, fx.entryArray[0].availableObjectArray.Length);
        Application.isPlaying = true;
        EngineLoop.Step(); // the overlord's Start readies the editor-made objects for play

        // A pool added while playing is generated over the next frames.
        MivevikSpawnPool items = Pool(overlord, "Items", coin, 2);
        // addSpawnPool is a coroutine, so the pool fills over the frames run next rather than at
        // once.
        overlord.StartCoroutine(overlord.addSpawnPool(items));
        EngineLoop.Run(0.1f);
        Assert.Equal(2, items.entryArray[0].runtimeAvailableObjectArray.Count);

        // Three ways to ask for a coin: by prefab name, by pool id and prefab, and by prefab with
        // a position and rotation.
        GameObject c1 = overlord.getObjectFromPool("Coin");
        GameObject c2 = overlord.getObjectFromPool("Items", coin);
        GameObject c3 = overlord.getObjectFromPool(coin, new Vector3(3, 4, 0), Quaternion.identity);
        Assert.True(c1.activeSelf && c2.activeSelf && c3.activeSelf && c3.transform.position == new Vector3(3, 4, 0));
        // Three coins are counted in use from a pool generated with two and a generationLimit of
        // 0.
        Assert.Equal(3, items.entryArray[0].runtimeInUseObjectArray.Count);
        overlord.returnObjectToPool(c1);
        Assert.False(c1.activeSelf);
        // A returned object is deactivated and listed as available again.
        Assert.Contains(c1, items.entryArray[0].runtimeAvailableObjectArray);

        GameObject s1 = overlord.getObjectFromPool("Effects", "Spark");
        Assert.True(s1.activeSelf);
        EngineLoop.Run(0.2f); // a particle goes back by itself once it has finished
        Assert.False(s1.activeSelf);
        // Once the spark has come back by itself, both effect copies are available again.
        Assert.Equal(2, fx.entryArray[0].runtimeAvailableObjectArray.Count);

        GameObject stray = Obj("Stray"); // no pool handed it out: refused and marked
        Assert.Contains("No spawn pool could be found to return object Stray", Engine.Output(() => overlord.returnObjectToPool(stray)));
        // A refused object has its name changed to "FAIL".
        Assert.Equal("FAIL", stray.name);
    }

    [Fact]
    public void Job23_StateFlagsValuesChecksWatchersAndSave()
    {
        Engine.Fresh();
        // The category is deleted in the finally, and its states go with it, as the check at the
        // end shows.
        StateCategory cat = StateManager.GetCategoryByName("JobTest");
        Probe probe = Obj("Watcher").AddComponent<Probe>();
        try
        {
            State coins = StateManager.addNewState(State.flagTypes.intType, cat, "JobCoins");
            State door = StateManager.addNewState(State.flagTypes.boolType, cat, "JobDoor");
            Assert.Same(coins, StateManager.GetStateByStringId("JobCoins"));
            Assert.Same(door, StateManager.GetStateByIndexId(door.innerStateId, cat.CategoryIdx));
            // States come back in the order they were added, and GetStatesInCategoryArrays gives
            // their names in the same order.
            Assert.Equal(new[] { coins, door }, StateManager.GetAllStatesInCategory(cat));
            StateManager.GetStatesInCategoryArrays(cat.CategoryIdx, out string[] names, out int[] ids);
            Assert.Equal(new[] { "JobCoins", "JobDoor" }, names);
            Assert.Same(cat, StateManager.GetCategoryForState(coins));

            // The watcher is named by method, so the probe's private StateChanged is the method
            // that receives the change.
            StateManager.AddStateChangeWatcher(probe, coins, "StateChanged");
            // A single assignment gives exactly one watcher callback.
            coins.IntValue = 5;
            Assert.Equal(new[] { "state " + coins.innerStateId }, probe.Got);
            Assert.Equal(5, StateManager.GetStateIntValue("JobCoins"));
            Assert.True(coins.ValueCompare(5));
            // Comparing an int state with a bool logs a warning and returns false rather than
            // converting.
            Assert.Contains("[Warning] --- State is not Bool!", Engine.Output(() => Assert.False(coins.ValueCompare(true))));
            var check = new StateValueCheck();
            check.valueEntry.stateIdToCheck = coins.innerStateId;
            check.valueEntry.compareInt = 5;
            // A check is active when the state's value matches compareInt, here 5 against 5.
            Assert.True(check.IsActive);

            // StateValueDebugger paints the multi-check's result: red until the door is open too.
            StateValueDebugger debugger = Obj("Debugger").AddComponent<StateValueDebugger>();
            // The material is kept so the test can read the colour the debugger sets.
            Material mat = debugger.gameObject.AddComponent<MeshRenderer>().material = new Material();
            // The coins entry is shared with the standalone check, and a second entry asks for the
            // door to be true; red is shown until both hold.
            debugger.multiValueCheck.valueEntryList.Add(check.valueEntry);
            StateValueEntry open = debugger.multiValueCheck.AddStateCheck();
            open.stateIdToCheck = door.innerStateId;
            open.compareBool = true;
            EngineLoop.Step();
            Assert.Equal(Color.red, mat.color);
            door.BoolValue = true;
            EngineLoop.Step();
            Assert.Equal(Color.green, mat.color);

            State name = StateManager.addNewState(State.flagTypes.stringType, cat, "JobName");
            // The underscore is the same character that separates entries in the save string; the
            // check after loading shows it comes through intact.
            name.StringValue = "a_b";
            string save = StateManager.BuildPlayerStateSaveData();
            // Entries take the form "_id:value", and a true bool is saved as 1.
            Assert.Contains("_" + coins.innerStateId + ":5_" + door.innerStateId + ":1", save);
            StateManager.SetDefaultStateValue("JobCoins", 30);
            // The reset applies the default of 30 set just before, proving the earlier value 5 is
            // gone before the save is loaded back.
            StateManager.ResetAllPlayerStateDataToDefaults();
            Assert.Equal(30, coins.IntValue);
            StateManager.LoadPlayerStateSaveData(save);
            Assert.True(coins.IntValue == 5 && door.BoolValue && name.StringValue == "a_b");
        }
        finally
        {
            StateManager.RemoveStateChangeWatchers(probe);
            StateManager.DeleteStateCategory(cat);
        }
        Assert.Null(StateManager.GetStateByStringId("JobCoins"));
    }

    [Fact]
    public void Job24_SequenceDemoRunsFromItsTwoButtons()
    {
        Engine.Fresh();
        try
        {
            Obj("Tutorial").AddComponent<SequenceManagerDebug>();
            // The debug object starts the first action on its first frame.
            Assert.Contains("[Log] First Action Begin.", Engine.Output(EngineLoop.Step));
            // Clicks are registered by button label and take effect in the next Step; this label
            // belongs to the second action, so the first action ignores it.
            GUILayout.Click("CYOA Event"); // not the first step's action
            Assert.DoesNotContain("pressed", Engine.Output(EngineLoop.Step));
            GUILayout.Click("Acquire Item");
            Assert.Equal("[Log] The First object pressed was \n[Log] First Action Ended.\n[Log] Second Action Begin.\n",
                Engine.Output(EngineLoop.Step).Replace("\r", ""));
            // After one completed action the save data is the index "1".
            Assert.Equal("1", SequenceManagerControl.GetSequenceManagerSaveData());
            GUILayout.Click("CYOA Event");
            Assert.Contains("[Log] Second Action Ended.", Engine.Output(EngineLoop.Step));
            Assert.True(SequenceManagerControl.AllSequencesCompleted);
            // From "1_extra" only the leading number is used, giving index 1.
            new SequenceManagerControl().LoadSequenceManagerFromSavedata("1_extra");
            Assert.Equal(1, SequenceManagerControl.CurrentSequenceIdx);
        }
        finally
        {
            // The sequence list and index are static, so they are reset for later tests.
            SequenceManagerControl.OrderedSequenceList.Clear();
            SequenceManagerControl.CurrentSequenceIdx = 0;
            SequenceManagerControl.ActiveSequenceBeginCompleted();
        }
    }

    /// <summary>A "_GameUI" object with a UIManager whose pools are built from the given dialogs.</summary>
    internal static UIManager BuildUI(params UIDialog[] dialogs)
    {
        // The manager needs a dialog root and a pool container before generateObjectPool runs.
        UIManager manager = Obj("_GameUI").AddComponent<UIManager>();
        manager.DialogRoot = Obj("DialogRoot").transform;
        manager.SpawnPoolContainer = Obj("Pools").transform;
        manager.AllDialogList.AddRange(dialogs);
        manager.generateObjectPool();
        UIManager.Initalized = false; // pools are read once per process; an earlier test's manager is gone
        // The returned manager is the one the tests then call.
        return UIManager.GetSingleton;
    }

    internal static UIDialog DialogPrefab(string id, UIManager.UILayers layer, bool canStack = false, int pool = 1)
    {
        GameObject prefab = Obj(id);
        // Inactive as a prefab, so pooled copies stay hidden until opened; by default one copy is
        // pooled.
        prefab.SetActive(false);
        UIDialog dialog = prefab.AddComponent<UIDialog>();
        dialog.DialogID = id;
        dialog.DialogLayer = layer;
        dialog.DialogCanStack = canStack;
        dialog.PoolCountToGenerate = pool;
        dialog.TargetPanel = prefab.AddComponent<UIPanel>();
        return dialog;
    }

    [Fact]
    public void Job25_UIManagerDialogsAndButtons()
    {
        Engine.Fresh();
        UIDialog menuPrefab = DialogPrefab("Menu", UIManager.UILayers.Menus);
        // While this dialog is open, OpenDialogsBlocksBackInteractions reports true.
        menuPrefab.DialogBlocksBackSceneInteractions = true;
        UIManager ui = BuildUI(menuPrefab, DialogPrefab("Note", UIManager.UILayers.Messages, true));
        try
        {
            GameObject menu = ui.OpenDialog("Menu");
            Assert.True(menu.activeSelf && menu.transform.parent == ui.DialogRoot && ui.IsDialogOpen("Menu"));
            Assert.Same(menu.GetComponent<UIDialog>(), ui.getOpenedDialog("Menu"));
            Assert.Equal(31, menu.GetComponent<UIPanel>().depth);
            Assert.True(ui.OpenDialogsBlocksBackInteractions());
            // A dialog with DialogCanStack false cannot be opened twice; the second call warns and
            // gives null.
            Assert.Contains("[Warning] --- Attempted to open a single-use dialog twice", Engine.Output(() => Assert.Null(ui.OpenDialog("Menu"))));
            menu.GetComponent<UIDialog>().CloseThisDialog();
            Assert.False(menu.activeSelf || ui.IsDialogOpen("Menu") || ui.OpenDialogsBlocksBackInteractions());
            // The reopened dialog is the same pooled object, not a new copy.
            Assert.Same(menu, ui.OpenDialog("Menu")); // the pooled copy comes back

            // A stackable dialog opens once per pooled copy; one more open gets nothing and counts for nothing.
            Assert.NotNull(ui.OpenDialog("Note"));
            // Note has one pooled copy, so the second open fails and logs an error.
            Assert.Contains("[Error] --- OpenDialog::ERROR: No free pooled copy of dialog Note", Engine.Output(() => Assert.Null(ui.OpenDialog("Note"))));
            ui.CloseDialog("Note");
            Assert.False(ui.IsDialogOpen("Note"));
            // Rebuilding the pools while Note is closed still leaves it available to open.
            ui.generateObjectPool(); // pools rebuilt while playing still open
            Assert.NotNull(ui.OpenDialog("Note"));

            // A button: a release over it sends its message, with itself, to the target.
            CameraAndInput();
            Probe target = Obj("Target").AddComponent<Probe>();
            UIButton button = Obj("Play").AddComponent<UIButton>();
            button.ButtonTarget = target.gameObject;
            button.ButtonMethod = "Pressed";
            button.SendSelfOnAction = true;
            // DialogOpened makes the button respond, and 0.2 s is run before touching; after
            // DialogClosed the same wait leaves it ignoring touches.
            button.DialogOpened();
            EngineLoop.Run(0.2f);
            Touch(TouchPhase.Began);
            Assert.Empty(target.Got);
            // The press alone sends nothing; the release over the button plays ClickButton and
            // then sends the message.
            Assert.Contains("[audio] ClickButton", Engine.Output(() => Touch(TouchPhase.Ended)));
            Assert.Equal(new[] { "pressed Play" }, target.Got);
            button.DialogClosed();
            EngineLoop.Run(0.2f);
            Touch(TouchPhase.Began);
            Touch(TouchPhase.Ended);
            // After DialogClosed the touch sends nothing, so the target still holds only the first
            // press.
            Assert.Single(target.Got);
        }
        finally
        {
            // Cleared again so the next test's BuildUI does not reuse this manager's pools.
            UIManager.Initalized = false;
        }
    }

    [Fact]
    public void Job26_TransitionsAndScreenshot()
    {
        Engine.Fresh();
        // This test makes the camera without an InputController; only the screenshot object reads
        // it.
        Camera cam = Obj("Main Camera", 0, 0, -10).AddComponent<Camera>();
        TransitionController transitions = Obj("Transitions").AddComponent<TransitionController>();
        SpriteRenderer fader = transitions.BlackFaderSprite = transitions.gameObject.AddComponent<SpriteRenderer>();
        fader.color = Color.clear;
        GameObject shotObj = Obj("Screenshot");
        shotObj.AddComponent<MeshFilter>();
        MeshRenderer quad = shotObj.AddComponent<MeshRenderer>();
        ScreenshotObject shot = shotObj.AddComponent<ScreenshotObject>();
        shot.mainCam = cam;
        shot.ScreenshotCamera = Obj("ShotCamera").AddComponent<Camera>();
        shot.SolidMat = new Material();
        shot.BlurFadeMat = new Material();
        Probe target = Obj("Target").AddComponent<Probe>();
        EngineLoop.Step();
        // The first frame moves the screenshot to (15, 15, 15), away from the camera's view.
        Assert.Equal(Vector3.one * 15, shot.transform.position); // parked off screen

        GameObject panel = Obj("Panel");
        panel.SetActive(false);
        transitions.DoTransition_SlideOnScreen(panel, 5f, 0f, target.gameObject, "Done");
        // Sliding on activates the panel at once and places it at the given x of 5, then moves it
        // to 0 within 0.6 s.
        Assert.True(panel.activeSelf && panel.transform.localPosition.x == 5f);
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, panel.transform.localPosition.x);
        transitions.DoTransition_SlideOffScreen(panel, 5f, target.gameObject, "Done");
        EngineLoop.Run(0.6f);
        Assert.False(panel.activeSelf);
        // Each finished slide calls Done once, so two slides give two entries.
        Assert.Equal(2, target.Got.Count);

        transitions.DoTransition_FadeToBlack(target.gameObject, "Done");
        EngineLoop.Run(0.3f);
        // Halfway through, neither the callback nor full opacity has arrived yet.
        Assert.True(target.Got.Count == 2 && fader.color.a < 1f); // still fading
        EngineLoop.Run(0.3f);
        Assert.True(target.Got.Count == 3 && fader.color.a == 1f);
        transitions.DoTransition_FadeFromBlack(target.gameObject, "Done");
        EngineLoop.Run(0.6f);
        Assert.True(target.Got.Count == 4 && fader.color.a == 0f);

        shot.FreezeScreen();
        // Freezing swaps in the solid material and moves the quad to MainCenterPosition.
        Assert.True(quad.material == shot.SolidMat && shot.transform.position == shot.MainCenterPosition);
        shot.BlurScreen();
        Assert.True(quad.material == shot.BlurFadeMat && shot.isFadingIn);
        EngineLoop.Run(0.7f);
        Assert.False(shot.isFadingIn);
        shot.FadeOut();
        EngineLoop.Run(0.7f);
        Assert.False(shot.isFadingOut);
        // Once faded out, the screenshot is parked back at (15, 15, 15).
        Assert.Equal(Vector3.one * 15, shot.transform.position);

        shot.FreezeAndPulseOut();
        Assert.Equal(shot.MainCenterPosition, shot.transform.position);
        EngineLoop.Run(0.5f);
        // Within 0.5 s of the pulse, the black fader has started to rise.
        Assert.True(fader.color.a > 0f); // the fade to black has begun
        EngineLoop.Run(0.6f);
        // By 1.1 s in total, the pulse has shrunk the screenshot to half scale.
        Assert.Equal(Vector3.one * 0.5f, shot.transform.localScale);
    }

    [Fact]
    public void Job27_Helpers()
    {
        Engine.Fresh();
        // Values 0.00005 apart count as equal while values 0.00017 apart do not, so the tolerance
        // lies between the two.
        Assert.True(new Vector3(1.23456f, 2, 3).Approximately(new Vector3(1.23461f, 2, 3)));
        Assert.False(new Vector3(1.23444f, 2, 3).Approximately(new Vector3(1.23461f, 2, 3)));
        // A difference of 0.00001 degrees counts as equal; one whole degree does not.
        Assert.True(Quaternion.Euler(new Vector3(10, 20, 30)).Approximately(Quaternion.Euler(new Vector3(10, 20, 30.00001f))));
        Assert.False(Quaternion.Euler(new Vector3(10, 20, 30)).Approximately(Quaternion.Euler(new Vector3(10, 20, 31))));
        Assert.True(ExtensionMethods.Intersect(new Rect(0, 0, 2, 2), new Rect(1, 1, 2, 2)));
        // Rects that only touch at x 2 do not intersect.
        Assert.False(ExtensionMethods.Intersect(new Rect(0, 0, 2, 2), new Rect(2, 0, 2, 2))); // sharing an edge
        // A negative width is read as extending left, so (3, 0, -2, 2) covers x 1 to 3 and
        // overlaps the rect at 2.5.
        Assert.True(ExtensionMethods.Intersect(new Rect(3, 0, -2, 2), new Rect(2.5f, 1, 1, 1)));
        var r = new Rect(10, 5, -4, -2);
        ExtensionMethods.FlipNegative(ref r);
        // Each negative size is added to its origin and made positive: x 10 plus -4 gives 6 with
        // width 4, and y 5 plus -2 gives 3 with height 2.
        Assert.Equal(new[] { 6f, 3f, 4f, 2f }, new[] { r.x, r.y, r.width, r.height });
        var directors = ExtensionMethods.FindDerivedTypes(typeof(GameDirector)).ToList();
        Assert.Contains(typeof(PauseMenuDirector), directors);
        // Only subclasses are listed, never the base type itself.
        Assert.DoesNotContain(typeof(GameDirector), directors);

        // AnchorToScreenEdge: on enabling, the game camera's left or right edge (x -+2.8125) plus the offset.
        CameraAndInput();
        AnchorToScreenEdge anchor = Obj("Anchored", 5, 5).AddComponent<AnchorToScreenEdge>();
        // Added at (5, 5) with the default left edge and a zero offset, the object moves to
        // (-2.8125, 0, 0); its own y is not kept.
        Assert.Equal(new Vector3(-2.8125f, 0, 0), anchor.transform.position);
        anchor.AnchorToEdge = AnchorToScreenEdge.ScreenEdges.Right;
        anchor.OffsetFromEdge = new Vector3(-0.5f, 1, 0);
        anchor.enabled = false;
        // Disabling and re-enabling reapplies the anchor with the new edge and offset: 2.8125 plus
        // -0.5 gives 2.3125, and y takes the offset's 1.
        anchor.enabled = true;
        Assert.Equal(new Vector3(2.3125f, 1, 0), anchor.transform.position);

        // InputDebugObject: registers itself on Start and shows each state as text and colour.
        InputDebugObject dbg = Obj("Debug").AddComponent<InputDebugObject>();
        dbg.collider2DObj = dbg.gameObject.AddComponent<BoxCollider2D>();
        dbg.textMesh = dbg.gameObject.AddComponent<TextMesh>();
        dbg.spriteRend = dbg.gameObject.AddComponent<SpriteRenderer>();
        // One frame runs Start, which registers the object as a listener before any touch arrives.
        EngineLoop.Step();
        Touch(TouchPhase.Began);
        Assert.True(dbg.textMesh.text == "DownOver" && dbg.spriteRend.color.Equals(Color.red));
        Touch(TouchPhase.Ended);
        // Each state gives its own text and colour: DownOver red, UpOver blue.
        Assert.True(dbg.textMesh.text == "UpOver" && dbg.spriteRend.color.Equals(Color.blue));

        AudioSystemDebug audioDebug = Obj("AudioDebug").AddComponent<AudioSystemDebug>();
        audioDebug.audioEntryId = 1;
        // Entry id 1 is ItsAWord, the same clip that PlayAudio(1) logged in the audio test.
        Assert.Equal("ItsAWord", Audio.getAudioEntry(audioDebug.audioEntryId).clipKeyName);
        Assert.Contains("[Error] --- No audio entry exists with identifier 99", Engine.Output(() => Assert.Null(Audio.getAudioEntry(99))));
        // StatusIsSuccess accepts Success and rejects Failure.
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Failure));
    }
}
