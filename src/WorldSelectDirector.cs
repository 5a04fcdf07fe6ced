/*
 * Director for the world selector. Entering shows the selector and leaving closes it, each before
 * the base GameDirector transition runs.
 */
using Mivevik.Tools.Director.Types;
using SelmeRel.WordsWithFam.LevelSelector;

public class WorldSelectDirector : GameDirector {
    public override string DirectorID {
        get { return "WorldSelectDirector"; }
    }

    public override void TransitionToDirector() {
        WorldSelectorController.singleton.ShowWorldSelector();
        base.TransitionToDirector();
    }

    public override void TransitionFromDirector() {
        WorldSelectorController.singleton.CloseWorldSelector();
        base.TransitionFromDirector();
    }
}
