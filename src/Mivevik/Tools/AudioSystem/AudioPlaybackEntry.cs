using UnityEngine;

namespace Mivevik.Tools.AudioSystem
{
	// This is a single instance of audio that can be played.  An AudioPlaybackObject will create a number of these
	// for us to use in our playback system

	public class AudioPlaybackEntry : MonoBehaviour
	{
		public AudioSource          audioSource;
		public AudioPlaybackObject  playbackObject;
		
		public AudioSystemEntry     playingEntry;

		private bool                IsInUse = false;
		
		private	void Update ()
		{
			// We need to see if the AudioSource is done with its playback, and if it has returned back to us
			if ( IsInUse == false )
			{
				return;
			}
			
			// A looping source keeps isPlaying true, so looped sounds only end through StopSound.
			if ( audioSource.isPlaying == false )
			{
				StopSound();
			}
		}
		
		public void PlaySound( AudioSystemEntry inEntry, float inPitch, bool isLooping = false )
		{
            // Flag that we're in use
                
            IsInUse = true;
            
            playingEntry = inEntry;
            
            // Pitch is reset to 1 in StopSound, so a reused source starts from normal pitch unless
            // a new pitch is given.
            audioSource.pitch = inPitch;
            audioSource.clip = inEntry.audioClip;
            audioSource.loop = isLooping;
            
            audioSource.Play();
		}
        
		public void PlaySoundClip( AudioClip inClip, bool isLooping = false )
		{
            // Flag that we're in use
                
            IsInUse = true;
            
            // Pitch is not set here, so it stays at the value StopSound left, which is 1.
            audioSource.clip = inClip;
            audioSource.loop = isLooping;
            
            audioSource.Play();
		}
		
		public void StopSound()
		{
            // Flag that we're not in use any more
                
            IsInUse = false;
            audioSource.pitch = 1.0f;
            
			audioSource.clip = null;
			
			// This must come last: it deactivates the object and returns it to the available list.
			playbackObject.PlaybackCompleted(this);
		}
	}
}
