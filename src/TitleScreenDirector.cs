/*
 * Director for the title screen. Entering activates the title screen object, then asks the title
 * controller to show it before the base transition runs.
 */
using UnityEngine;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.StateFlagSystem;
using SelmeRel.WordsWithFam;

public class TitleScreenDirector : GameDirector {
    public override string DirectorID {
        get { return "TitleScreenDirector"; }
    }

    public override void TransitionToDirector() {
        WordsController.singleton.TitleScreenObject.SetActive(true);
        TitleScreenController.singleton.ShowTitleScreen();
        base.TransitionToDirector();
    }
}
