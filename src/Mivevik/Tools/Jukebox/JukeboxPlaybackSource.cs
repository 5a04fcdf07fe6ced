/*
 * Wraps one AudioSource with the play, pause, fade and stop state the jukebox pool relies on. A
 * source counts as in use while playing or paused. StopTrack clears every flag, stops and
 * deactivates the GameObject, and drops the clip and track, which makes the source available for
 * reuse. Fades move forward only through repeated calls to UpdateVolumeFade.
 */
using UnityEngine;
using UnityEngine.Audio;
using Mivevik.Tools.Jukebox;

namespace Mivevik.Tools.Jukebox {
//The Jukebox Playback Source is a "virtual" wrapper for audio source objects.
//On playing a track, one of these objects is instantiated with a unity audiosource
//component to playback the track.
public class JukeboxPlaybackSource {

	public JukeboxTrack currTrack;
	AudioSource sourceObj;
	float fadeOutSpeed=0f;
	float fadeInSpeed=0f;
	bool isPlaying=false;
	bool isPaused=false;
	bool doesLoop=false;

	public bool isInUse {
		get { return (isPlaying||isPaused); }
	}
	public bool trackPaused {
		get { return isPaused; }
	}
	public bool isFading {
		get { return (fadeInSpeed>0f||fadeOutSpeed>0f); }
	}
	public bool isLooping {
		get { return doesLoop; }
	}
	public bool SourceObjIsPlaying {
		get { return sourceObj.isPlaying; }
	}
	public void AssignSourceObject (AudioSource inSource) {
		sourceObj = inSource;
		sourceObj.outputAudioMixerGroup = JukeboxController.mainAudioMixer.FindMatchingGroups(MivevikToolSettings.AUDIOMIXER_MUSICGROUP)[0];
	}
	public void FadeInTrack (JukeboxTrack inTrack, float inFadeSpeed, bool loopTrack) {
		fadeInSpeed = inFadeSpeed;
		PlayTrack (inTrack, true, loopTrack);
	}
	/// <summary>
	/// With startAtZero the volume starts at 0 for a fade-in, and inVolume is ignored.
	/// </summary>
	public void PlayTrack (JukeboxTrack inTrack, bool startAtZero=false, bool loopTrack=false, float inVolume=1f) {
		currTrack = inTrack;
		isPlaying = true;
		doesLoop = loopTrack;
		sourceObj.clip = inTrack.clip;
		sourceObj.time = 0f;
		sourceObj.loop = loopTrack;
		sourceObj.volume = ((startAtZero)?0f:inVolume);
		// The GameObject must be reactivated before Play, because StopTrack deactivates it and an
		// AudioSource on an inactive object does not play.
		sourceObj.gameObject.SetActive (true);
		sourceObj.Play ();
	}
	public void FadeOutTrack (float inFadeSpeed) {
		// UpdateVolumeFade checks fade-in first, so a running fade-in has to be cleared for the
		// fade-out to take effect.
		fadeInSpeed = 0f;
		fadeOutSpeed = inFadeSpeed;
	}
	public void StopTrack () {
		isPlaying = false;
		isPaused = false;
		doesLoop = false;
		fadeInSpeed = 0f;
		fadeOutSpeed = 0f;
		sourceObj.Stop ();
		sourceObj.gameObject.SetActive (false);
		sourceObj.clip = null;
		currTrack = null;
	}
	public void PauseTrack () {
		isPaused = true;
		sourceObj.Pause ();
	}
	public void UnpauseTrack () {
		isPaused = false;
		sourceObj.UnPause ();
	}
	/// <summary>
	/// Speeds are in volume units per second. At fadeOutSpeed 0.45, volume falls from 1 to 0 in
	/// about 2.2 seconds. A fade-in always aims at 1 and then stops fading, while a fade-out that
	/// reaches 0 stops the track and frees the source.
	/// </summary>
	public void UpdateVolumeFade () {
		if (fadeInSpeed > 0f) {
			sourceObj.volume = Mathf.MoveTowards (sourceObj.volume,1f,Time.deltaTime*fadeInSpeed);
			if (sourceObj.volume >= 1f ) {
				fadeInSpeed = 0f;
			}
		} else if (fadeOutSpeed > 0f) {
			sourceObj.volume = Mathf.MoveTowards (sourceObj.volume,0f,Time.deltaTime*fadeOutSpeed);
			if (sourceObj.volume <= 0f ) {
				StopTrack ();
			}
		}
	}
}
}
