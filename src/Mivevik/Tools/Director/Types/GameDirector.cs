using UnityEngine;
using Mivevik.Tools.Director.Types;

namespace Mivevik.Tools.Director.Types {
/// <summary>
/// A game director is a generic class described in detail in the Scene Director wiki.
///
/// Subclass this class to make your own GameDirectors.
///
/// GameDirectors are meant to be used to transition between major UI game states. This can include things like the title
/// screen, the map, the score screen, etc.
/// </summary>
public class GameDirector
{
    // ALL methods can be overwritten but no methods can be REQUIRED to be overwritten. Place this class in a new file with a name that
    // matches your new GameDirector subclass
    public virtual string DirectorID { get { return "NoID"; } }

    // Methods can still be overridden. Need to call TransitionToDirectorCompleted and TransitionFromDirectorCompleted manually.
    // This gives you an extra frame of time to do any sorts of loading or transitions
    // Call TransitionToDirectorCompleted by referencing the static singleton method.
    protected void TransitionToDirectorCompleted()
    {
        // Completion must reach the manager or the load queue never advances.
        GameDirectorManager.TransitionToDirectorCompleted(this);
    }

    protected void TransitionFromDirectorCompleted()
    {
        GameDirectorManager.TransitionFromDirectorCompleted(this);
    }

    // Override these transition methods if you wish to gain control of the director transitioning. Make sure the bottom line of each method is:
    // TransitionToDirectorCompleted();
    // TransitionFromDirectorCompleted();
    // or otherwise your game will not progress to the next director since it will never complete the transition
    public virtual void TransitionToDirector()
    {
        // The default completes immediately; an override that delays must call this itself, once.
        TransitionToDirectorCompleted();
    }

    public virtual void TransitionFromDirector()
    {
        TransitionFromDirectorCompleted();
    }

    // Occurs once the ToDirector transition has been completed and this director is in full control now.
    public virtual void BeginDirectorActions()
    {
    }

    // If another director is opened during this director's usage, this method will be called when this no longer has control. FromDirector wiull be called
    // on any new pushed directors
    public virtual void DirectorPlacedInBackground()
    {
    }

    // If this was the previous director and when it's taken the latest FromDirector method and is told to resume, this method will be called
    public virtual void DirectorPlacedInForeground()
    {
    }

    // Override these normal Unity methods if required, using these names. This is for if you need to perform confirms
    // after the fixed update so that no screen snaps occur.
    public virtual void LateUpdateOccured()
    {
    }

    /// <summary>
    /// Called from the control object's FixedUpdate only while this director is active.
    /// </summary>
    public virtual void FixedUpdateOccured()
    {
    }
}
}
