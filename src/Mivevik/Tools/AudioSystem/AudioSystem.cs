/*
 * Static front end for a data-driven sound library: it loads an AudioSystemLibrary component from
 * a Resources prefab, edits and searches that component's entry and category lists, and sends
 * playback requests to one AudioPlaybackObject kept on a persistent scene object. Nearly every
 * public method first calls IsInitalized, which retries the load until it succeeds, and returns
 * null, zero, empty arrays or nothing while it still fails. Entries and categories are linked only
 * by integer identifiers: each entry stores the identifier of its category. New identifiers are
 * the lowest non-negative value not yet used in their list. Key and identifier lookups log an
 * error on a miss and return null.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace Mivevik.Tools.AudioSystem
{
	public class AudioSystem
	{
		/// <summary>
		/// DeleteCategory looks this name up and reads its identifier, so it expects a category
		/// with exactly this name in the library.
		/// </summary>
		public static string					UncategorizedCatName =	"Uncategorized";
        /// <summary>
        /// Loaded library that every lookup and edit works on; it stays null until InitAudioSystem
        /// finds the resource.
        /// </summary>
        public static AudioSystemLibrary        audioLib;
        
        /// <summary>
        /// Stays false while the library resource can't be loaded, so IsInitalized keeps retrying
        /// the load on each call.
        /// </summary>
        private static bool                     audioSystemIsInitalized = false;
        /// <summary>
        /// Name of the scene object that getAudioObj searches for, or creates, to host the playback
        /// component.
        /// </summary>
        static string                           audioObjName = "Audio Playback";
		
		/// <summary>
		/// Cached playback component, filled lazily by getAudioObj.
		/// </summary>
		private static AudioPlaybackObject		audioPlaybackObj;
		private static AudioMixer               _mainAudioMixer = null;

		// MAIN AUDIO MIXER GETTERS
		//---------------------------------
		public static AudioMixer mainAudioMixer
		{ 
			// Loads the mixer from Resources on first use and caches it; if the load yields
			// nothing or a non-mixer, the 'as' cast leaves null and the next get tries again.
			// AudioPlaybackObject routes each source it creates to a group of this mixer.
			get { 
				if ( _mainAudioMixer == null )
				{
					_mainAudioMixer = Resources.Load(MivevikToolSettings.AUDIOMIXER_RESOURCE_NAME) as AudioMixer;
				}
				return ( _mainAudioMixer ); 
				
			}
			
		}
		
		public static void InitAudioSystem()
		{
            // Repeat calls return at once, so the library is loaded only once.
            if ( audioSystemIsInitalized == true )
            {
                return;
            }
            
            // The library lives on a prefab named AudioSystemLibrary in a Resources folder, and
            // the cast expects that asset to be a GameObject.
            GameObject audioSystemObj = (GameObject)Resources.Load("AudioSystemLibrary");
            
            // If the resource can't be found, the flag stays false and audioLib is unchanged, so
            // the next IsInitalized call tries again.
            if ( audioSystemObj == null )
            {
                return;
            }
            
            audioLib = audioSystemObj.GetComponent<AudioSystemLibrary>();
            
            audioSystemIsInitalized = true;
		}
        
        /// <summary>
        /// Used as the guard at the top of nearly every public method: once loaded it returns at
        /// once, otherwise it runs InitAudioSystem and reports whether that worked.
        /// </summary>
        public static bool IsInitalized()
        {
            if ( audioSystemIsInitalized == true )
            {
                return ( true );
            }
            
            // Make sure we're initalized!
            InitAudioSystem();
            
            return ( audioSystemIsInitalized );
        }
        
        // IDENTIFIERS -------------------------------
        
        private static int GetIdentifier()
		{
			int checkIdx = 0;
			int returnIdx = -1;
			
			// Scans upward from 0 and stops at the first value no entry uses, so gaps left by
			// DeleteSystemEntry are reused. With identifiers 0, 1 and 3 in the list, it finds 0
			// and 1 taken, then 2 free, and returns 2. Each step is a linear Find over the entry
			// list.
			while ( returnIdx == -1 )
			{
				if ( audioLib.audioEntryList.Find( s => s.clipIdentifier == checkIdx ) == null )
				{
					returnIdx = checkIdx;
				}
				checkIdx++;
			}
			
			return ( returnIdx );
		}
		
		// AUDIO SYSTEM LIBRARY ACCESS -------------------------------
		
		public static AudioSystemEntry getAudioEntry( int inIdent )
		{
            if ( IsInitalized() == false )
            {
                return null;
            }

            // Matches on the clipIdentifier stored in the entry, not on its position in the list;
            // Find returns the first match.
            AudioSystemEntry returnEntry = audioLib.audioEntryList.Find( s => s.clipIdentifier == inIdent );

			// A miss is logged, but null still goes back to the caller.
			if ( returnEntry == null )
			{
				Debug.LogError("--- No audio entry exists with identifier " + inIdent);
			}
			
			return ( returnEntry );
		}

        // CATEGORIZATION FUNCTIONS ------------------
        public static AudioSystemCategory AddCategory()
		{
            if ( IsInitalized() == false )
            {
                return null;
            }

			AudioSystemCategory returnCategory = new AudioSystemCategory();
			
			// Uses the same lowest-free-identifier scheme as entries.
			returnCategory.CategoryIdentifier = GetAvailableCategoryIdentifer();
			returnCategory.CategoryName = "Unnamed Category";
			
			// Appended, so the new category takes the last index that GetCategoryIndex can report.
			audioLib.audioCategoryList.Add( returnCategory );
			
			return ( returnCategory );
		}

        
		public static void DeleteCategory( AudioSystemCategory inCat )
		{
            if ( IsInitalized() == false )
            {
                return;
            }

            int uncatCatId = GetCategoryByString(UncategorizedCatName).CategoryIdentifier;

            // Uncategorized itself stays, so its entries keep a category to point at.
            if ( inCat.CategoryIdentifier == uncatCatId )
            {
                return;
            }

			// Find all audio entries with this category and set their cat back to uncategorized
			List<AudioSystemEntry> foundEntries = GetAllEntriesInCategory(inCat);
			// Entries are moved to Uncategorized before their category is removed, so none is left
			// pointing at an identifier that is gone from the list. A later AddCategory may reuse
			// the freed identifier.
			foundEntries.ForEach( s => s.targetCategoryIdentifer = uncatCatId );

            // AudioSystemCategory has no Equals override, so Remove matches this exact object by
            // reference.
            audioLib.audioCategoryList.Remove( inCat );
		}
        
        
        private static int GetAvailableCategoryIdentifer()
		{
			int checkId = -1;
			int returnId = -1;
            
			// Starts one below zero and increments before each test, so the first value tried is
			// 0. With identifiers 0 and 2 in use it returns 1.
			while ( returnId == -1 )
			{
                checkId++;

                if ( audioLib.audioCategoryList.Find( s => s.CategoryIdentifier == checkId ) == null )
                {
                    returnId = checkId;
                }
			}
			
			return ( returnId );
		}

        /// <summary>
        /// Turns a stored category identifier into its position in audioCategoryList. For example,
        /// id 5 held by the third category gives 2. An unknown id or a failed init also gives 0,
        /// which can't be told apart from the first category.
        /// </summary>
        public static int GetCategoryIndex ( int inCatId )
        {
            if ( IsInitalized() == false )
            {
                return ( 0 );
            }

            for ( int aryIdx = 0; aryIdx < audioLib.audioCategoryList.Count; aryIdx++ )
            {
                if ( audioLib.audioCategoryList[aryIdx].CategoryIdentifier == inCatId )
                {
                    return (aryIdx);
                }
            }
            
            return ( 0 );
        }
        
        public static AudioSystemCategory GetCategoryById ( int inId )
        {
            if ( IsInitalized() == false )
            {
                return null;
            }

            // Returns null when no category has this identifier; unlike the entry lookups, nothing
            // is logged.
            return ( audioLib.audioCategoryList.Find ( s => s.CategoryIdentifier == inId ) );
        }
        
        public static AudioSystemCategory GetCategoryByString ( string inCatName )
        {
            if ( IsInitalized() == false )
            {
                return null;
            }

            // The name match is exact and case-sensitive, and the first category with that name is
            // returned.
            return ( audioLib.audioCategoryList.Find ( s => s.CategoryName == inCatName ) );
        }
        
        public static List<AudioSystemEntry> GetAllEntriesInCategory ( int inCatId )
        {
            if ( IsInitalized() == false )
            {
                return null;
            }
			// FindAll builds a new list, possibly empty, so adding to it or removing from it
			// leaves the library alone; the entries in it are still the library's own objects.
			return ( audioLib.audioEntryList.FindAll ( s => s.targetCategoryIdentifer == inCatId ) );
		}

		public static List<AudioSystemEntry> GetAllEntriesInCategory ( AudioSystemCategory inCat )
		{
            if ( IsInitalized() == false )
            {
                return null;
            }
			// Same filter as the int overload, keyed on the category's identifier; DeleteCategory
			// relies on it to re-point entries.
			return ( audioLib.audioEntryList.FindAll ( s => s.targetCategoryIdentifer == inCat.CategoryIdentifier ) );
			
		}
        
        public static void GetCategoryArrays( out int [] outCatIds, out string [] outCatNames )
        {
            if ( IsInitalized() == false )
            {
                outCatIds = null;
                outCatNames = null;
                return;
            }

            // Both arrays follow the indexing of audioCategoryList, so position i in each
            // describes the same category.
            outCatIds = new int [audioLib.audioCategoryList.Count];
            outCatNames = new string [audioLib.audioCategoryList.Count];
            
            for ( int aryIdx = 0; aryIdx < audioLib.audioCategoryList.Count; aryIdx++ )
            {
                outCatIds[aryIdx] = audioLib.audioCategoryList[aryIdx].CategoryIdentifier;
                outCatNames[aryIdx] = audioLib.audioCategoryList[aryIdx].CategoryName;
            }
        }
        
        public static void GetEntryArraysForCategory( int inCatId, out int [] outIdArray, out string [] outNameArray )
        {
            if ( IsInitalized() == false )
            {
                outIdArray = null;
                outNameArray = null;
                return;
            }

            // Produces parallel id and name arrays in library order; an empty category yields two
            // empty arrays.
            List<AudioSystemEntry> foundList = GetAllEntriesInCategory( inCatId );
            
            outIdArray = new int [foundList.Count];
            outNameArray = new string [foundList.Count];
            
            for ( int aryIdx = 0; aryIdx < foundList.Count; aryIdx++ )
            {
                outIdArray[aryIdx] = foundList[aryIdx].clipIdentifier;
                outNameArray[aryIdx] = foundList[aryIdx].clipName;
            }
        }
        

        // AUDIO PLAYBACK -------------------------------

		private static AudioPlaybackObject getAudioObj()
		{
            if ( IsInitalized() == false )
            {
                return null;
            }

			// The search runs only while the cached reference is null. Unity's null check also
			// treats a destroyed component as null, so a destroyed holder is replaced.
			if ( audioPlaybackObj == null )
			{
				// GameObject.Find only sees active objects, so an inactive holder with this name
				// is not reused.
				GameObject findPlaybackObj = GameObject.Find ( audioObjName );
				
				if ( findPlaybackObj == null )
				{
					findPlaybackObj = new GameObject();
					
					// The new holder survives scene loads, so the pooled sources under it survive
					// too.
					GameObject.DontDestroyOnLoad( findPlaybackObj );
					findPlaybackObj.name = audioObjName;
				}
				
				// An object found by name may lack the component, so it is fetched first and added
				// only if absent.
				audioPlaybackObj = findPlaybackObj.GetComponent<AudioPlaybackObject>();
				
				if ( audioPlaybackObj == null )
				{
					audioPlaybackObj = findPlaybackObj.AddComponent<AudioPlaybackObject>();
				}
			}

			return ( audioPlaybackObj );
		}
	
		// ADD/DELETE FUNCTIONS
		//-------------------------------------------------
		
		public static AudioSystemEntry addSystemEntry()
		{
            if ( IsInitalized() == false )
            {
                return null;
            }
            
			AudioSystemEntry newEntry = new AudioSystemEntry();
			
			// Takes the lowest free identifier, so a new entry can get the id of one deleted
			// earlier.
			newEntry.clipIdentifier = GetIdentifier();
			
			newEntry.clipKeyName = string.Empty;
			newEntry.clipName = "Unnamed Clip";
			
			audioLib.audioEntryList.Add( newEntry );
			
			return ( newEntry );
		}
		
		public static void DeleteSystemEntry( AudioSystemEntry inEntry )
		{
            if ( IsInitalized() == false )
            {
                return;
            }

			// Removal frees this entry's identifier for the next addSystemEntry.
			audioLib.audioEntryList.Remove( inEntry );
		}
		
		
		public static void GetEntryArrayData ( out string [] clipNameArray, out string [] clipKeyArray, out int [] clipIdentifierArray )
		{
            if ( IsInitalized() == false )
            {
                // Unlike most getters, a failed init gives empty arrays rather than null, so
                // callers can iterate without a null check.
                clipNameArray = new string[0];
                clipKeyArray = new string[0];
                clipIdentifierArray = new int[0];
                return;
            }

            clipNameArray = new string[audioLib.audioEntryList.Count];
			clipKeyArray = new string[audioLib.audioEntryList.Count];
			clipIdentifierArray = new int[audioLib.audioEntryList.Count];

            // One counter fills all three arrays, keeping them parallel in list order.
            int aryIdx = 0;
            foreach ( AudioSystemEntry thisEntry in audioLib.audioEntryList )
			{
				clipNameArray[aryIdx] = thisEntry.clipName;
				clipKeyArray[aryIdx] = thisEntry.clipKeyName;
				clipIdentifierArray[aryIdx] = thisEntry.clipIdentifier;
				
				aryIdx ++;
			}
		}
		
		public static AudioSystemEntry GetEntryByKey ( string inKey )
		{
            if ( IsInitalized() == false )
            {
                return null;
            }

            // The key match is exact, and the first entry with that key is returned.
            AudioSystemEntry returnEntry = audioLib.audioEntryList.Find( s => s.clipKeyName == inKey );

			if ( returnEntry == null )
			{
				Debug.LogError("--- ERROR: Unable to find audio system entry with key " + inKey );
			}
			
			return ( returnEntry );
		}
		
		public static AudioSystemEntry GetEntryByIdentifier ( int inId )
		{
            if ( IsInitalized() == false )
            {
                return null;
            }

            AudioSystemEntry returnEntry = audioLib.audioEntryList.Find( s => s.clipIdentifier == inId);
		
			if ( returnEntry == null )
			{
				Debug.LogError("--- ERROR: Unable to find audio system entry with identifier " + inId );
			}
			
			return ( returnEntry );
		}
		
		/// <summary>
		/// Looks the entry up by key and forwards to the entry overload, which plays at normal
		/// pitch. An unknown key is logged here and again in AudioPlaybackObject.PlayAudio, which
		/// returns without playing.
		/// </summary>
		public static void PlayAudio ( string inKey, bool inDoesLoop = false )
		{
			PlayAudio ( GetEntryByKey ( inKey ), inDoesLoop );
		}
		
		/// <summary>
		/// Never loops. The pitch goes straight to the AudioSource, so 2 plays twice as fast and an
		/// octave higher.
		/// </summary>
		public static void PlayAudio ( string inKey, float inPitch = 1.0f )
		{
			getAudioObj().PlayAudio ( GetEntryByKey ( inKey ), false, inPitch );
		}
		
		public static void PlayAudio ( string inKey, bool inDoesLoop = false, float inPitch = 1.0f )
		{
			getAudioObj().PlayAudio ( GetEntryByKey ( inKey ), inDoesLoop, inPitch );
		}
		
		/// <summary>
		/// Identifier version of the key path: it resolves the entry, then forwards.
		/// </summary>
		public static void PlayAudio ( int inIdentifier, bool inDoesLoop = false )
		{
			PlayAudio( GetEntryByIdentifier( inIdentifier ), inDoesLoop);
		}
		
		public static void PlayAudio ( AudioSystemEntry inEntry, bool inDoesLoop = false )
		{
			// getAudioObj creates the playback holder on first use. The pooled source that is
			// returned is dropped here, so callers of this class can stop a sound only through
			// StopAudio.
			getAudioObj().PlayAudio( inEntry, inDoesLoop );
		}
		
		/// <summary>
		/// Plays a clip directly, bypassing the library; no library entry is recorded on the pooled
		/// source.
		/// </summary>
		public static void PlayAudioClip ( AudioClip inClip, bool inDoesLoop )		
		{
			getAudioObj().PlayAudioClip( inClip, inDoesLoop );
		}
	
		/// <summary>
		/// Stops only the first in-use source whose current entry matches; other copies of the same
		/// sound keep playing.
		/// </summary>
		public static void StopAudio ( AudioSystemEntry inEntry )
		{
			getAudioObj().StopAudio( inEntry );
		}

	}
}
