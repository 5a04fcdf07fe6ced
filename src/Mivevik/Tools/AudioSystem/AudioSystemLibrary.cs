/*
 * Component holding the serialized lists of sound entries and categories that AudioSystem loads
 * from a Resources prefab and edits.
 */
using UnityEngine;
using System.Collections.Generic;



namespace Mivevik.Tools.AudioSystem
{
    public class AudioSystemLibrary : MonoBehaviour
    {
        [SerializeField]
        public List<AudioSystemEntry>		audioEntryList = new List<AudioSystemEntry>();

        [SerializeField]
        public List<AudioSystemCategory>	audioCategoryList = new List<AudioSystemCategory>();
    }
}
