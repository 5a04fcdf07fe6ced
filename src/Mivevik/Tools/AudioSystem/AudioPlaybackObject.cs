using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace Mivevik.Tools.AudioSystem
{
	// This is a container that is designed to play individual AudioSystemEntry instances.
	// We'll make one of these for the game and have it stick around.  It'll be used to play any
	// doodad that's defined in the master list of system entries

	public class AudioPlaybackObject : MonoBehaviour
	{
		// these are lists of AudioSource containers, pre-generated so we don't have to create them
		// during gameplay (not a _huge_ deal, but let's be ok)

		private List<AudioPlaybackEntry>		availablePlaybackEntries = new List<AudioPlaybackEntry>();
		private List<AudioPlaybackEntry>		inUsePlaybackEntries = new List<AudioPlaybackEntry>();

		// FUNCTIONS ---------------------------------------------------
		private void Start()
		{
			// The pool outlives scene loads so in-flight sounds and the reusable sources are not
			// lost between scenes.
			DontDestroyOnLoad(gameObject);
			
			// Start out by making a bunch of audio playback containers:
			for ( int aryIdx = 0; aryIdx < 10; aryIdx++ )
			{
				AddPlaybackEntry();
			}
		}

		private void AddPlaybackEntry()
		{
			// Each playback entry gets its own child object so it can be switched on and off
			// independently of the pool root.
			GameObject newAudioContainer = new GameObject();
			
			newAudioContainer.transform.parent = transform;
			newAudioContainer.transform.localPosition = Vector3.zero;
			newAudioContainer.name = "Audio Playback Entry";
			
			AudioSource newAudioSource = newAudioContainer.AddComponent<AudioSource>();
			
			// Every source routes to the first mixer group matching "Sound Effects"; if the mixer
			// has no such group this indexing throws.
			AudioMixerGroup[] foundGroups = AudioSystem.mainAudioMixer.FindMatchingGroups(MivevikToolSettings.AUDIOMIXER_SFXGROUP);
			newAudioSource.outputAudioMixerGroup = foundGroups[0]; 
			newAudioSource.playOnAwake = false;
			
			AudioPlaybackEntry newPlaybackEntry = newAudioContainer.AddComponent<AudioPlaybackEntry>();
			newPlaybackEntry.audioSource = newAudioSource;
			newPlaybackEntry.playbackObject = this;
			
			// Idle entries stay inactive, so their Update never runs until PlayAudio switches them
			// back on.
			newAudioContainer.SetActive(false);
			availablePlaybackEntries.Add(newPlaybackEntry);
		}

		public AudioPlaybackEntry PlayAudio( AudioSystemEntry inEntry, bool inLoop = false, float playbackPitch = 1 )
		{
			if ( inEntry == null )
			{
				Debug.LogError("--- PlayAudio was given a null entry to play.");
				return null;
			}
			
			// The pool grows by one instead of failing when all sources are busy, so it never
			// shrinks and has no upper bound.
			if ( availablePlaybackEntries.Count == 0 )
			{
				AddPlaybackEntry();
			}
			
			// Entries are taken from the front and returned to the back, so the least recently
			// used source is reused first.
			AudioPlaybackEntry newEntry = availablePlaybackEntries[0];
			
			availablePlaybackEntries.RemoveAt(0);
			inUsePlaybackEntries.Add(newEntry);
			
			// The object must be active before Play, since an inactive AudioSource does not play.
			newEntry.audioSource.gameObject.SetActive(true);

			newEntry.PlaySound(inEntry, playbackPitch, inLoop);

			return ( newEntry );
		}

		public AudioPlaybackEntry PlayAudioClip ( AudioClip inClip, bool inLoop = false )
		{
			if ( inClip == null )
			{
				Debug.LogError("--- PlayAudioClip was given a null entry to play.");
				return null;
			}
			
			if ( availablePlaybackEntries.Count == 0 )
			{
				AddPlaybackEntry();
			}

			AudioPlaybackEntry newEntry = availablePlaybackEntries[0];

			availablePlaybackEntries.RemoveAt(0);
			inUsePlaybackEntries.Add(newEntry);

			newEntry.audioSource.gameObject.SetActive(true);

			// Clip playback leaves playingEntry unset, so StopAudio cannot find sounds started
			// this way.
			newEntry.PlaySoundClip( inClip, inLoop );

			return ( newEntry );
		}

		public void StopAudio ( AudioSystemEntry inEntry )
		{
			// Only the first in-use source playing this entry is stopped; other copies of the same
			// entry keep playing.
			AudioPlaybackEntry playEntry = inUsePlaybackEntries.Find( s => s.playingEntry == inEntry );

			if ( playEntry == null )
			{
				return;
			}

			playEntry.StopSound();
		}
		
		/// <summary>
		/// Called by the entry itself once stopped; it clears the entry and moves it from the
		/// in-use list back to the available list.
		/// </summary>
		public void PlaybackCompleted( AudioPlaybackEntry inEntry )
		{
			inEntry.playingEntry = null;
			
			// Reparenting brings back sources that callers may have attached elsewhere while they
			// were playing.
			inEntry.audioSource.gameObject.transform.parent = transform;
			inEntry.audioSource.gameObject.transform.localPosition = Vector3.one;
			
			inEntry.audioSource.gameObject.SetActive(false);
			
			inUsePlaybackEntries.Remove(inEntry);
			availablePlaybackEntries.Add(inEntry);
		}
	}
}
