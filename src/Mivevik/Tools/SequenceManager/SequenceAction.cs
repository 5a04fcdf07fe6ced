/*
 * Holds one sequence step: the action it waits for, a handler that gets an object when that action
 * occurs, and callbacks run when the step begins and ends.
 */
namespace Mivevik.Tools.SequenceManager {
	public class SequenceAction {
		public SequenceManagerActions.Actions ReactsToAction;
		public SequenceActionDelegate actionOccuredDelegate;
		public SequenceActionTransitionDelegate beginActionDelegate;
		public SequenceActionTransitionDelegate endActionDelegate;
	}
}
