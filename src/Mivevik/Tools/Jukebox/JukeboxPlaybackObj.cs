/*
 * Keeps a growing pool of audio sources and assigns tracks to them. Play and fade-in requests take
 * the first idle source; when none is free, a new child AudioSource routed to the music mixer
 * group is created. Stop and fade-out requests find the source whose current track has the same
 * entryId. Each FixedUpdate advances fades and releases non-looping sources whose clip has ended,
 * which returns them to the pool.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using Mivevik.Tools.Jukebox;

namespace Mivevik.Tools.Jukebox {
public class JukeboxPlaybackObj : MonoBehaviour {

	//Internal vars
	public List<JukeboxPlaybackSource> sourceObjList = new List<JukeboxPlaybackSource>();

	void FixedUpdate() {
		//if any sources are fading, update their volume
		sourceObjList.ForEach (delegate(JukeboxPlaybackSource s) {
			// Paused sources are skipped, so they neither fade nor get released while paused.
			// Time.deltaTime read inside FixedUpdate gives the fixed timestep, and that is what
			// each fade step uses.
			if (s.isInUse && s.trackPaused == false) {
				if(s.isFading) {
					s.UpdateVolumeFade();
				}
				if(s.isLooping == false && s.SourceObjIsPlaying == false) {
					s.StopTrack();
				}
			}
		});
	}

	public void PlayTrack(JukeboxTrack inTrack, bool loopTrack) {
		PlayTrack (inTrack, loopTrack, 1f);
	}
	public void PlayTrack(JukeboxTrack inTrack, bool loopTrack, float inVolume) {
		if (getPlayingTrack (inTrack) != null) {
			Debug.LogWarning("--- Track " + inTrack.songName + " is already playing. Aborting playback.");
			return;
		}

		JukeboxPlaybackSource o = getAvailableSource ();
		o.PlayTrack (inTrack, false, loopTrack, inVolume);
	}
	JukeboxPlaybackSource getAvailableSource () {
		// Idle means neither playing nor paused. Nothing removes sources from the list, so the
		// pool only grows, up to the largest number of tracks played at once.
		JukeboxPlaybackSource o = sourceObjList.Find (s => s.isInUse == false);
		if (o == null) {
			GameObject gObj = new GameObject();
			gObj.transform.parent = transform;
			gObj.transform.localPosition = Vector3.zero;
			gObj.name = "Jukebox Playback Source";
			o = new JukeboxPlaybackSource();
			AudioSource audioObj = gObj.AddComponent<AudioSource>();
			o.AssignSourceObject(audioObj);
			// FindMatchingGroups returns every group matching the name, and the first one is used.
			audioObj.outputAudioMixerGroup = JukeboxController.mainAudioMixer.FindMatchingGroups(MivevikToolSettings.AUDIOMIXER_MUSICGROUP)[0];
			sourceObjList.Add (o);
		}
		return o;
	}
	public void StopTrack (JukeboxTrack inTrack) {
		JukeboxPlaybackSource o = getPlayingTrack (inTrack);
		if (o == null) {
			Debug.LogWarning("--- Unable to stop track " + inTrack.songName + " because it is not playing.");
			return;
		}
		o.StopTrack ();
	}
	public void FadeInTrack (JukeboxTrack inTrack, float inFadeSpeed, bool loopTrack) {
		JukeboxPlaybackSource o = getAvailableSource ();
		o.FadeInTrack (inTrack,inFadeSpeed,loopTrack);
	}
	public void FadeOutTrack (JukeboxTrack inTrack, float inFadeSpeed) {
		JukeboxPlaybackSource o = getPlayingTrack (inTrack);
		if (o != null) {
			o.FadeOutTrack (inFadeSpeed);
		}
	}
	public void StopAllTracks() {
		sourceObjList.ForEach (delegate(JukeboxPlaybackSource s) {
			s.StopTrack();
		});
	}
	JukeboxPlaybackSource getPlayingTrack (JukeboxTrack inTrack) {
		// Matching is by entryId rather than by reference, so a different JukeboxTrack object with
		// the same id counts as the same track.
		return sourceObjList.Find (s => s.currTrack != null && s.currTrack.entryId == inTrack.entryId);
	}
}
}
