/*
 * Director for the character builder screen. Entering activates the body part manager and the
 * builder screen object, then shows the builder before the base transition runs. Leaving hides the
 * builder before the base transition runs.
 */
using SelmeRel.WordsWithFam.BodyParts;
using Mivevik.Tools.Director.Types;

public class CreateCharacterDirector : GameDirector {
    public override string DirectorID {
        get { return "CreateCharacterDirector"; }
    }

    public override void TransitionToDirector() {
        BodyPartManager.singleton.gameObject.SetActive(true);
        SelmeRel.WordsWithFam.WordsController.singleton.CharacterBuilderScreenObject.SetActive(true);
        CharacterBuilderController.singleton.ShowCharacterBuilder();
        base.TransitionToDirector();
    }

    public override void TransitionFromDirector() {
        CharacterBuilderController.singleton.HideCharacterBuilder();
        base.TransitionFromDirector();
    }
}
