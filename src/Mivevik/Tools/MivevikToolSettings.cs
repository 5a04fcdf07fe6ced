/*
 * Holds constant names for the master audio mixer resource and its music and sound-effect groups.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Mivevik.Tools
{
    public class MivevikToolSettings
    {
        public const string AUDIOMIXER_RESOURCE_NAME = "MasterAudioMixer";
        public const string AUDIOMIXER_MUSICGROUP = "Music";
        public const string AUDIOMIXER_SFXGROUP = "Sound Effects";
    }
}
