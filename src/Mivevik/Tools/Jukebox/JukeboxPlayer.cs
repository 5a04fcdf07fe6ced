/*
 * Scene component that plays one library track by entryId, looped, either on Start when
 * PlaySceneTrackOnStart is set or on demand. It fades the track out at 0.45 volume per second,
 * about 2.2 seconds from full volume.
 */
using UnityEngine;

namespace Mivevik.Tools.Jukebox {
	public class JukeboxPlayer : MonoBehaviour {
		public int jukeboxTrackIdx=0;
		public bool PlaySceneTrackOnStart = false;

		// Use this for initialization
		void Start () {
			if (PlaySceneTrackOnStart) {
				PlaySceneTrack ();
			}
		}
		public void PlaySceneTrack() {
			JukeboxController.PlayTrackById (jukeboxTrackIdx, true);
		}
		public void FadeOutTrack() {
			JukeboxController.FadeOutTrackById (jukeboxTrackIdx, 0.45f);
		}
	}
}
