using UnityEngine;
using System.Collections.Generic;
using Mivevik.Tools.Jukebox;

namespace Mivevik.Tools.Jukebox {
[System.Serializable]
public class JukeboxLibrary : MonoBehaviour {
	[SerializeField]
	//Keeps track of all jukebox tracks.
	public List<JukeboxTrack> trackList = new List<JukeboxTrack>();
}
}
