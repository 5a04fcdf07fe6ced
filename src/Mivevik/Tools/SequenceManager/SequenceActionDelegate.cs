namespace Mivevik.Tools.SequenceManager {
	/// <summary>
	/// Run when the step's action occurs; receives the object passed to SequenceActionOccured.
	/// </summary>
	public delegate void SequenceActionDelegate(object inObj);
	/// <summary>
	/// Run when a step begins or ends.
	/// </summary>
	public delegate void SequenceActionTransitionDelegate();
}
