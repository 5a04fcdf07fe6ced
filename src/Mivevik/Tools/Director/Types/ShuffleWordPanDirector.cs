/*
 * Shuffles the letter pan. Letter positions start randomizing when the director begins, and the
 * director closes itself once the letters stop moving.
 */
using UnityEngine;
using SelmeRel.WordsWithFam.Level;

namespace Mivevik.Tools.Director.Types {
    public class ShuffleWordPanDirector : GameDirector {
        public override string DirectorID {
            get {
                return "ShuffleWordPanDirector";
            }
        }

        public override void BeginDirectorActions() {
            LevelController.singleton.LetterPanObject.RandomizeLetterPositions();
            base.BeginDirectorActions();
        }

        /// <summary>
        /// This is checked on every late update, so the director stays in front for the whole move.
        /// </summary>
        public override void LateUpdateOccured() {
            if (!LevelController.singleton.LetterPanObject.LettersArePositioning)
                GameDirectorManager.CloseActiveDirector();
        }
    }
}
