/*
 * Director that supplies only its ID and keeps the rest of the GameDirector behaviour.
 */
using Mivevik.Tools;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;

public class ExtraWordsPopupDirector : GameDirector {
    public override string DirectorID {
        get { return "ExtraWordsPopupDirector"; }
    }
}
