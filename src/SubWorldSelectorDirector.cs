/*
 * Director for choosing a sub-world. On entering, it stores itself in the static singleton and
 * reports the transition complete directly, without the base transition. SelectedSubworld is a
 * static slot for the chosen sub-world and is not set here.
 */
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.StateFlagSystem;
using SelmeRel.WordsWithFam;
using SelmeRel.WordsWithFam.Data;
using UnityEngine;

public class SubWorldSelectorDirector : GameDirector {
    public static SubWorldSelectorDirector singleton;

    public static SubWorldData SelectedSubworld;

    public override string DirectorID {
        get { return "SubWorldSelectorDirector"; }
    }

    public override void TransitionToDirector() {
        singleton = this;
        TransitionToDirectorCompleted();
    }
}
