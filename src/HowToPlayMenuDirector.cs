/*
 * Director that supplies only its ID and keeps the rest of the GameDirector behaviour.
 */
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using SelmeRel.WordsWithFam;
using UnityEngine;

public class HowToPlayMenuDirector : GameDirector {
    public override string DirectorID {
        get { return "HowToPlayMenuDirector"; }
    }
}
