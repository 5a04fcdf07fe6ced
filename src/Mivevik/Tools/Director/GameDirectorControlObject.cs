using UnityEngine;
using Mivevik.Tools;
using Mivevik.Tools.Director;

namespace Mivevik.Tools.Director
{
	/// <summary>
	/// This object needs to be part of the very first scene (the cold boot scene, or the start menu).
	/// The scene will never be unloaded due to this script being attached, and will be required to control the
	/// director system
	/// </summary>
	public class GameDirectorControlObject : MonoBehaviour 
	{
	    /// <summary>
	    /// First instance kept for the whole game; later copies destroy themselves.
	    /// </summary>
	    public static GameDirectorControlObject singleton;

	    void Start () 
		{	
            // Persists throughout scene loads
            if (singleton != null)
            {
                // Destroys the whole duplicate object, so nothing else should live on the same
                // object as this component.
                DestroyImmediate(this.gameObject);
                return;
            }
            
            singleton = this;
            // Keeps the director driver alive across scene loads; without it updates to the active
            // director stop.
            DontDestroyOnLoad(gameObject);
		}
    
        /// <summary>
		/// In the window of FixedUpdate and LateUpdate, all fixed UI commands can be played, and no transitions will cause state errors with the UI
		/// </summary>
		void FixedUpdate()
		{
		    // Without an instance of this object no director receives FixedUpdateOccured or
		    // LateUpdateOccured.
		    GameDirectorManager.ProcessFixedUpdate();
		}

		
		void LateUpdate()
		{
		    GameDirectorManager.ProcessLateUpdate();
		}
	}
}
