/*
 * Static front end for a jukebox. It lazily loads a JukeboxLibrary prefab from Resources to get
 * the track list, looks tracks up by numeric entryId or by songKey, and forwards play, fade and
 * stop requests to one JukeboxPlaybackObj kept on a persistent scene object. Each library method
 * first calls IsInitalized, which retries loading until it succeeds, so callers need not call
 * InitJukebox themselves. The library, the mixer and the playback object are held in static fields
 * that are shared across scenes.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using Mivevik.Tools.Jukebox;

namespace Mivevik.Tools.Jukebox {
public class JukeboxController {

	//Internal vars
	static AudioMixer _mainAudioMixer;
	/// <summary>
	/// Loaded from Resources on first read. If the load fails, the field stays null and the next
	/// read tries again.
	/// </summary>
	public static AudioMixer mainAudioMixer { 
		get{ 
			if (_mainAudioMixer == null) {
				_mainAudioMixer = Resources.Load (MivevikToolSettings.AUDIOMIXER_RESOURCE_NAME) as AudioMixer;
			}
			return _mainAudioMixer; 
		}
	}
	private static string jukeboxObjName = "Jukebox Playback";
	private static JukeboxPlaybackObj jukeboxAudioObj;
	private static bool jukeboxIsInitalized = false;
	public static JukeboxLibrary jukeLib;

	public static void InitJukebox() {
		//InitJukebox is invoked by any method which uses the jukebox;
		//the jukeboxIsInitalized boolean is checked in each method as well
		//for cases where this method is not invoked directly by your code.
		if (jukeboxIsInitalized) {
			return;
		}
		GameObject L = Resources.Load ("JukeboxLibrary") as GameObject;
		// If the prefab is missing, the flag stays false, so the next call to any library method
		// retries the load.
		if (L == null) {
			return;
		}
		jukeLib = L.GetComponent<JukeboxLibrary> ();
		jukeboxIsInitalized = true;
	}
	public static bool IsInitalized() {
		if (jukeboxIsInitalized) {
			return true;
		}
		InitJukebox ();
		return jukeboxIsInitalized;
	}

	/// <summary>
	/// Finds or builds the single playback object. It reuses the cached component, or else a scene
	/// object with the expected name, or else a new object marked DontDestroyOnLoad so playback
	/// survives scene changes; the component is added if it is absent.
	/// </summary>
	private static JukeboxPlaybackObj getAudioObj () {
		if (jukeboxAudioObj == null) {
			GameObject o = GameObject.Find (jukeboxObjName);
			if(o == null) {
				o = new GameObject();
				GameObject.DontDestroyOnLoad(o);
				o.name = jukeboxObjName;
			}
			jukeboxAudioObj = o.GetComponent<JukeboxPlaybackObj>();
			if (jukeboxAudioObj == null) {
				jukeboxAudioObj = o.AddComponent<JukeboxPlaybackObj>();
			}
		}
		return jukeboxAudioObj;
	}
	public static int TrackCount {
		get { 
			if (!IsInitalized ()) {
				return 0;
			} 
			return jukeLib.trackList.Count; 
		}
	}
	/// <summary>
	/// Names come back in trackList order, as ids do in GetTrackIdxArray, so the two arrays line up
	/// index by index. Both return null when the library could not load.
	/// </summary>
	public static string[] GetTrackNameArray() {
		if (!IsInitalized ()) {
			return null;
		}
		string[] o = new string[jukeLib.trackList.Count];
		for(int i=0;i<jukeLib.trackList.Count;i++) {
			o [i] = jukeLib.trackList [i].songName;
		}
		return o;
	}
	public static int[] GetTrackIdxArray() {
		if (!IsInitalized ()) {
			return null;
		}
		int[] o = new int[jukeLib.trackList.Count];
		for(int i=0;i<jukeLib.trackList.Count;i++) {
			o [i] = jukeLib.trackList [i].entryId;
		}
		return o;
	}
	/// <summary>
	/// The new track gets the lowest free id and a placeholder name, and it goes straight into the
	/// shared library list.
	/// </summary>
	public static JukeboxTrack newTrack() {
		if (!IsInitalized ()) {
			return null;
		}
		JukeboxTrack t = new JukeboxTrack ();
		t.entryId = getNextTrackIdx ();
		t.songName = "Untitled Track";
		jukeLib.trackList.Add (t);
		return t;
	}
	/// <summary>
	/// Returns the smallest non-negative id not yet used, testing 0, 1, 2 in turn. With ids 0, 1
	/// and 3 in the list it returns 2, so ids freed by deleteTrack are handed out again.
	/// </summary>
	static int getNextTrackIdx() {
		int testIdx=-1;
		int foundIdx=-1;
		while (foundIdx == -1) {
			testIdx++;
			if (jukeLib.trackList.Find (s => s.entryId == testIdx) == null) {
				foundIdx = testIdx;
			}
		}
		return foundIdx;
	}
	public static void deleteTrack (JukeboxTrack inTrack) {
		if (!IsInitalized ()) {
			return;
		}
		jukeLib.trackList.Remove (inTrack);
	}
	/// <summary>
	/// Returns the first track whose id matches, or null when none matches or the library is not
	/// loaded; getTrackByKey does the same for songKey.
	/// </summary>
	public static JukeboxTrack getTrackById (int inId) {
		if (!IsInitalized ()) {
			return null;
		}
		return jukeLib.trackList.Find (s => s.entryId == inId);
	}
	public static JukeboxTrack getTrackByKey (string inKey) {
		if (!IsInitalized ()) {
			return null;
		}
		return jukeLib.trackList.Find (s => s.songKey == inKey);
	}
	/// <summary>
	/// Each playback call resolves the track here and hands the result straight to the playback
	/// object, which then matches running tracks by entryId.
	/// </summary>
	public static void PlayTrackById (int inId, bool loopTrack) {
		getAudioObj ().PlayTrack (getTrackById(inId), loopTrack);
	}
	public static void PlayTrackByKey (string inKey, bool loopTrack) {
		getAudioObj ().PlayTrack (getTrackByKey(inKey), loopTrack);
	}
	public static void PlayTrackByKey (string inKey, bool loopTrack, float playbackVolume) {
		getAudioObj ().PlayTrack (getTrackByKey(inKey), loopTrack, playbackVolume);
	}
	public static void FadeOutTrackById (int inId, float fadeSpeed) {
		getAudioObj ().FadeOutTrack (getTrackById(inId),fadeSpeed);
	}
	public static void FadeOutTrackByKey (string inKey, float fadeSpeed) {
		getAudioObj ().FadeOutTrack(getTrackByKey(inKey),fadeSpeed);
	}
	public static void FadeInTrackById (int inId, float fadeSpeed, bool loopTrack) {
		getAudioObj ().FadeInTrack(getTrackById(inId),fadeSpeed,loopTrack);
	}
	public static void FadeInTrackByKey (string inKey, float fadeSpeed, bool loopTrack) {
		getAudioObj ().FadeInTrack(getTrackByKey(inKey),fadeSpeed,loopTrack);
	}
	public static void StopTrackById (int inId) {
		getAudioObj ().StopTrack(getTrackById(inId));
	}
	public static void StopTrackByKey (string inKey) {
		getAudioObj ().StopTrack(getTrackByKey(inKey));
	}
	public static void StopAllTracks () {
		getAudioObj ().StopAllTracks();
	}
}
}
