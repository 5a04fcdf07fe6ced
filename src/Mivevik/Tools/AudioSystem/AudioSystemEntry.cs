using UnityEngine;
using System;


namespace Mivevik.Tools.AudioSystem
{
    // One playable sound in the library: found by identifier or key, filed under a category.
    [Serializable]
    public class AudioSystemEntry
    {
        [SerializeField]
        public int                  clipIdentifier;

        [SerializeField]
        public string               clipKeyName;

        [SerializeField]
        public string               clipName;

        [SerializeField]
        public int                  targetCategoryIdentifer;

        [SerializeField]
        public AudioClip            audioClip;
    }
}
