using UnityEngine;

namespace Mivevik.Tools.Jukebox {
//JukeboxTrack objects are simple containers
//which hold a reference to audio clip objects.
//They are simply for convinience - you can directly reference
//the AudioClip objects if you want to.
[System.Serializable]
public class JukeboxTrack {
	[SerializeField]
	public AudioClip clip;
	[SerializeField]
	public int entryId;
	[SerializeField]
	public string songName = string.Empty; //Song name is used by the editor; it is never referenced directly 
	[SerializeField]
	public string songKey = string.Empty;  // by the game at run-time. The Song key is a more guaranteed
										   //method of identifying any given track in the jukebox library.
	
}
}
