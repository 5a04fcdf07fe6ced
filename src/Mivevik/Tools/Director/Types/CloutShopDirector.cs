/*
 * Director that stands for the open clout shop. Its transitions only call the base ones, and
 * CloutShopController checks for its type to tell whether the shop is already open.
 */
namespace Mivevik.Tools.Director.Types {
    public class CloutShopDirector : GameDirector {
        public override string DirectorID {
            get { return "CloutShopDirector"; }
        }

        public override void TransitionToDirector() {
            base.TransitionToDirector();
        }

        public override void TransitionFromDirector() {
            base.TransitionFromDirector();
        }
    }
}
