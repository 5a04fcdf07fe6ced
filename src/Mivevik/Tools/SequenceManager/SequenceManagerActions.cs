/*
 * Lists the game events fed to SequenceManagerControl.SequenceActionOccured; None comes first, so
 * it is the default value.
 */
namespace Mivevik.Tools.SequenceManager {
public class SequenceManagerActions {
	public enum Actions {
		None,
		PlacedItemInTank,
		AcquiredItem,
		HunkEggHatched,
		SpokeToHunk,
		CYOAEventCompleted,
	}
}
}
