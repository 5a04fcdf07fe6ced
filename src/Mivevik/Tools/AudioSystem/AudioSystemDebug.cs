using UnityEngine;

namespace Mivevik.Tools.AudioSystem
{
	// HELPER DEBUG SCRIPT ---- 
	// Holds an audio entry identifier for debugging the AudioSystem in a scene.
	public class AudioSystemDebug : MonoBehaviour
	{
		
		/// <summary>
		/// Identifier of the entry to look up with AudioSystem.getAudioEntry.
		/// </summary>
		public int audioEntryId;
		
	}
}
